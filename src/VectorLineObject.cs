/*
 * Pairs a Vectrosity VectorLine with an int array; only the constructor sets either readonly
 * field.
 */
using UnityEngine;
using Vectrosity;

public struct VectorLineObject
{
    public readonly VectorLine mVectorLine;
    public readonly int[] mWorldPoints;

    public VectorLineObject(VectorLine inVectorLine, int[] inWorldPoints)
    {
        mVectorLine = inVectorLine;
        mWorldPoints = inWorldPoints;
    }
}
