using UnityEngine;

/// <summary>
/// Sorting-layer helper; its fields are set from code, not in the Inspector.
/// </summary>
public class Puppet2D_SortingLayer : MonoBehaviour
{
    [HideInInspector]
    public Vector2 offsetAmount;

    [HideInInspector]
    public Vector2[] uvsDefault;

    [HideInInspector]
    public bool initialized = false;

    
}
