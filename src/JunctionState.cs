using UnityEngine;

/// <summary>
/// Sits on each junction object and holds the world point that the junction stands for.
/// </summary>
public class JunctionState : MonoBehaviour
{
    WorldPoint bound_point;

    public WorldPoint mBoundPoint
    {
        get { return bound_point; }
        set { bound_point = value; }
    }
}
