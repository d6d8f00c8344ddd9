using Lean;
using UnityEngine;

public class SimpleOrthographicZoom : MonoBehaviour
{
    //the camera zoom is restricted by this min and max
    public float MinSize = 10.0f;
    public float MaxSize = 60.0f;

    protected virtual void LateUpdate()
    {
        if (Camera.main != null)
        {
            
            if (ENKUIMainMenu.Instance.Pause) return;

            // Modify the OrthographicSize based on the pinch
            var pinchScale = LeanTouch.PinchScale;
            // A zero scale would divide by zero.
            if (pinchScale > 0.0f)
            {
                // Spreading fingers gives a scale above 1, so dividing shrinks the view and zooms
                // in; e.g. 30 / 1.5 = 20.
                Camera.main.orthographicSize /= pinchScale;
                Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, MinSize, MaxSize);
            }

            if (Camera.main.orthographicSize == 5)
            {
                Camera.main.transform.position = new Vector3(0, 0, Camera.main.transform.position.z);
            }

            
        }        
    }
}
