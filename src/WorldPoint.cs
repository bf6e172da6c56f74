/*
 * Mutable holder for a point's position, color, width and unsigned number, all set by the
 * constructor.
 */
using UnityEngine;
using Vectrosity;

public class WorldPoint
{
    public WorldPoint(Vector3 inPosition, Color inColor, float inWidth, uint inNumber)
    {
        mPosition = inPosition;
        mColor = inColor;
        mWidth = inWidth;
        mNumber = inNumber;
    }

    public Vector3 mPosition;
    public Color mColor;
    public float mWidth;
    public uint mNumber;
}
