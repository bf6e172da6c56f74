// Stand-in for the Vectrosity line library: the geometry is done for real; drawing is the renderer's
// part and here only marks a line as drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete }
    public enum Joins { Fill, Weld, None }

    /// <summary>
    /// A continuous line of n points has n-1 segments, a discrete one n/2 (pairs of points). 2D
    /// lines hold screen points, 3D lines world points.
    /// </summary>
    public class VectorLine
    {
        /// <summary>The lines drawn so far, in the order of their first Draw.</summary>
        public static List<VectorLine> mDrawnLines = new List<VectorLine>();

        public string name;
        public float lineWidth;
        public bool continuousTexture;

        Vector3[] points;
        bool screen_space;
        LineType line_type;
        Color[] colors;
        float[] widths;

        VectorLine(string inName, Vector3[] inPoints, bool inScreenSpace, Color inColor, float inWidth, LineType inType)
        {
            name = inName;
            points = inPoints;
            screen_space = inScreenSpace;
            lineWidth = inWidth;
            line_type = inType;
            colors = new Color[SegmentCount];
            Array.Fill(colors, inColor);
        }

        public VectorLine(string inName, Vector3[] inPoints, Material inMaterial, float inWidth, LineType inType, Joins inJoins)
            : this(inName, inPoints, false, Color.white, inWidth, inType) { }

        public VectorLine(string inName, Vector3[] inPoints, Color inColor, Material inMaterial, float inWidth, LineType inType, Joins inJoins)
            : this(inName, inPoints, false, inColor, inWidth, inType) { }

        public VectorLine(string inName, Vector2[] inPoints, Color[] inColors, Material inMaterial, float inWidth)
            : this(inName, inPoints, inMaterial, inWidth, LineType.Discrete)
        {
            SetColors(inColors);
        }

        public VectorLine(string inName, Vector2[] inPoints, Material inMaterial, float inWidth)
            : this(inName, inPoints, inMaterial, inWidth, LineType.Discrete) { }

        public VectorLine(string inName, Vector2[] inPoints, Material inMaterial, float inWidth, LineType inType)
            : this(inName, Array.ConvertAll(inPoints, point => new Vector3(point.x, point.y, 0)), true, Color.white, inWidth, inType) { }

        public int pointCount { get { return points.Length; } }
        int SegmentCount { get { return line_type == LineType.Continuous ? Math.Max(points.Length - 1, 0) : points.Length / 2; } }
        int SegmentStart(int inSegment) { return line_type == LineType.Continuous ? inSegment : inSegment * 2; }

        /// <summary>
        /// Where a point of the line lies on the screen; 3D points are seen through Camera.main.
        /// </summary>
        public Vector2 ScreenPoint(int inIndex)
        {
            Vector3 point = screen_space ? points[inIndex] : Camera.main.WorldToScreenPoint(points[inIndex]);
            return new Vector2(point.x, point.y);
        }

        /// <summary>
        /// One entry a segment: extra entries are ignored, segments past a short array keep theirs.
        /// </summary>
        public void SetColors(Color[] inColors)
        {
            if (inColors != null)
                Array.Copy(inColors, colors, Math.Min(inColors.Length, colors.Length));
        }

        public void SetColorsSmooth(Color[] inColors)
        {
            SetColors(inColors);
        }

        public void SetWidths(float[] inWidths)
        {
            if (widths == null)
            {
                widths = new float[SegmentCount];
                Array.Fill(widths, lineWidth);
            }
            Array.Copy(inWidths, widths, Math.Min(inWidths.Length, widths.Length));
        }

        float SegmentWidth(int inSegment)
        {
            return widths == null ? lineWidth : widths[inSegment];
        }

        /// <summary>Texture scaling belongs to the renderer: nothing to do here.</summary>
        public void SetTextureScale(float inScale) { }

        /// <summary>Tangents belong to the renderer: nothing to do here.</summary>
        public void AddTangents() { }

        public void Draw()
        {
            if (!mDrawnLines.Contains(this))
                mDrawnLines.Add(this);
        }

        /// <summary>Drawn from now on every frame.</summary>
        public void Draw3DAuto()
        {
            Draw();
        }

        /// <summary>
        /// Writes sampled points from inIndex: all of them on a continuous line, as pairs on a
        /// discrete one.
        /// </summary>
        void Write(int inIndex, Vector3[] inSamples)
        {
            if (line_type == LineType.Continuous)
            {
                Array.Copy(inSamples, 0, points, inIndex, inSamples.Length);
                return;
            }
            for (int i = 0; i < inSamples.Length - 1; i++)
            {
                points[inIndex + i * 2] = inSamples[i];
                points[inIndex + i * 2 + 1] = inSamples[i + 1];
            }
        }

        public void MakeSpline(Vector3[] inPoints)
        {
            MakeSpline(inPoints, SegmentCount);
        }

        /// <summary>
        /// A Catmull-Rom spline through every given point, sampled into inSegments segments from
        /// point 0.
        /// </summary>
        public void MakeSpline(Vector3[] inPoints, int inSegments)
        {
            Vector3[] samples = new Vector3[inSegments + 1];
            int last = inPoints.Length - 1;
            for (int i = 0; i <= inSegments; i++)
            {
                float along = (float)i / inSegments * last;
                int k = Math.Min((int)along, last - 1);
                float t = along - k;
                Vector3 p0 = inPoints[Math.Max(k - 1, 0)], p1 = inPoints[k], p2 = inPoints[k + 1], p3 = inPoints[Math.Min(k + 2, last)];
                samples[i] = 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (t * t) + (3 * p1 - p0 - 3 * p2 + p3) * (t * t * t));
            }
            Write(0, samples);
        }

        /// <summary>
        /// A cubic Bezier curve from {anchor1, control1, anchor2, control2}, written from inIndex.
        /// </summary>
        public void MakeCurve(Vector2[] inCurvePoints, int inSegments, int inIndex)
        {
            Vector3[] curve = Array.ConvertAll(inCurvePoints, point => new Vector3(point.x, point.y, 0));
            Vector3[] samples = new Vector3[inSegments + 1];
            for (int i = 0; i <= inSegments; i++)
            {
                float t = (float)i / inSegments, u = 1 - t;
                samples[i] = curve[0] * (u * u * u) + curve[1] * (3 * u * u * t) + curve[3] * (3 * u * t * t) + curve[2] * (t * t * t);
            }
            Write(inIndex, samples);
        }

        /// <summary>
        /// The four sides of the rect from inIndex.
        /// </summary>
        public void MakeRect(Rect inRect, int inIndex)
        {
            Vector3 bottom_left = new Vector3(inRect.x, inRect.y, 0), top_right = new Vector3(inRect.x + inRect.width, inRect.y + inRect.height, 0);
            Write(inIndex, new Vector3[] { bottom_left, new Vector3(top_right.x, bottom_left.y, 0), top_right, new Vector3(bottom_left.x, top_right.y, 0), bottom_left });
        }

        /// <summary>
        /// The point at fraction inT (clamped to 0..1) of the line's length.
        /// </summary>
        public Vector3 GetPoint3D01(float inT)
        {
            float total = 0;
            for (int s = 0; s < SegmentCount; s++)
                total += (points[SegmentStart(s) + 1] - points[SegmentStart(s)]).magnitude;
            float left = Mathf.Clamp(inT, 0, 1) * total;
            for (int s = 0; s < SegmentCount; s++)
            {
                Vector3 start = points[SegmentStart(s)], end = points[SegmentStart(s) + 1];
                float length = (end - start).magnitude;
                if (left <= length && length > 0)
                    return start + (end - start) * (left / length);
                left -= length;
            }
            return points[points.Length - 1];
        }

        /// <summary>
        /// True when the screen point lies within half a segment's width plus inExtraDistance pixels
        /// of that segment.
        /// </summary>
        public bool Selected(Vector2 inScreenPoint, int inExtraDistance)
        {
            for (int s = 0; s < SegmentCount; s++)
            {
                Vector2 a = ScreenPoint(SegmentStart(s)), b = ScreenPoint(SegmentStart(s) + 1);
                float dx = b.x - a.x, dy = b.y - a.y;
                float length_squared = dx * dx + dy * dy;
                float t = length_squared > 0 ? Mathf.Clamp(((inScreenPoint.x - a.x) * dx + (inScreenPoint.y - a.y) * dy) / length_squared, 0, 1) : 0;
                float px = a.x + dx * t - inScreenPoint.x, py = a.y + dy * t - inScreenPoint.y;
                if (Math.Sqrt(px * px + py * py) <= SegmentWidth(s) / 2 + inExtraDistance)
                    return true;
            }
            return false;
        }
    }
}
