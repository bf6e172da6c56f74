using UnityEngine;

/// <summary>
/// The camera a level was made with: position, rotation as Euler degrees, near and far clipping
/// planes as x and y, and the field of view. Readonly, like VectorLineObject.
/// </summary>
public struct CameraPackage
{
    public readonly Vector3 mPosition;
    public readonly Vector3 mRotation;
    public readonly Vector2 mClippingPlanes;
    public readonly float mFieldOfView;

    public CameraPackage(Vector3 inPosition, Vector3 inRotation, Vector2 inClippingPlanes, float inFieldOfView)
    {
        mPosition = inPosition;
        mRotation = inRotation;
        mClippingPlanes = inClippingPlanes;
        mFieldOfView = inFieldOfView;
    }
}
