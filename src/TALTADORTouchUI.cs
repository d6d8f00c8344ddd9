/*
 * Component whose Start and Update are both empty, so it has no effect.
 */
using UnityEngine;

public class TALTADORTouchUI : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
