// Stand-in for the Unity engine: its value types (vectors, rotations, colours, rects, rays) and maths helpers.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float inX, float inY)
        {
            x = inX;
            y = inY;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float inX, float inY, float inZ)
        {
            x = inX;
            y = inY;
            z = inZ;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }

        public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }
        public Vector3 normalized { get { float length = magnitude; return length > 1e-5f ? this / length : zero; } }

        public static float Dot(Vector3 inA, Vector3 inB) { return inA.x * inB.x + inA.y * inB.y + inA.z * inB.z; }
        public static Vector3 Cross(Vector3 inA, Vector3 inB)
        {
            return new Vector3(inA.y * inB.z - inA.z * inB.y, inA.z * inB.x - inA.x * inB.z, inA.x * inB.y - inA.y * inB.x);
        }

        public static Vector3 operator +(Vector3 inA, Vector3 inB) { return new Vector3(inA.x + inB.x, inA.y + inB.y, inA.z + inB.z); }
        public static Vector3 operator -(Vector3 inA, Vector3 inB) { return new Vector3(inA.x - inB.x, inA.y - inB.y, inA.z - inB.z); }
        public static Vector3 operator -(Vector3 inA) { return new Vector3(-inA.x, -inA.y, -inA.z); }
        public static Vector3 operator *(Vector3 inA, float inF) { return new Vector3(inA.x * inF, inA.y * inF, inA.z * inF); }
        public static Vector3 operator *(float inF, Vector3 inA) { return inA * inF; }
        public static Vector3 operator /(Vector3 inA, float inF) { return new Vector3(inA.x / inF, inA.y / inF, inA.z / inF); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    /// <summary>
    /// Euler angles are in degrees and applied as Unity does: z first, then x, then y.
    /// </summary>
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float inX, float inY, float inZ, float inW)
        {
            x = inX;
            y = inY;
            z = inZ;
            w = inW;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion Euler(Vector3 inEuler)
        {
            return Axis(new Vector3(0, 1, 0), inEuler.y) * Axis(new Vector3(1, 0, 0), inEuler.x) * Axis(new Vector3(0, 0, 1), inEuler.z);
        }

        static Quaternion Axis(Vector3 inAxis, float inDegrees)
        {
            double half = inDegrees * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(inAxis.x * s, inAxis.y * s, inAxis.z * s, (float)Math.Cos(half));
        }

        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2 * (y * z - w * x);
                float m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
                float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
                return new Vector3(Degrees(Math.Asin(Math.Clamp(-m12, -1.0f, 1.0f))), Degrees(Math.Atan2(m02, m22)), Degrees(Math.Atan2(m10, m11)));
            }
        }

        static float Degrees(double inRadians)
        {
            float degrees = (float)(inRadians * 180.0 / Math.PI);
            return degrees < 0 ? degrees + 360.0f : degrees;
        }

        /// <summary>
        /// The rotation whose +z looks along inForward and whose +y leans toward inUp.
        /// </summary>
        public static Quaternion LookRotation(Vector3 inForward, Vector3 inUp)
        {
            // A zero inForward leaves f, r and u all zero here, so the last branch runs with t = 2
            // and returns the non-unit (0, 0, 0.5, 0) without a message, where Unity logs that the
            // look rotation viewing vector is zero and returns identity.
            Vector3 f = inForward.normalized;
            Vector3 r = Vector3.Cross(inUp, f).normalized;
            Vector3 u = Vector3.Cross(f, r);
            float trace = r.x + u.y + f.z;
            if (trace > 0)
            {
                float s = (float)Math.Sqrt(trace + 1.0f) * 2;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            if (r.x > u.y && r.x > f.z)
            {
                float s = (float)Math.Sqrt(1.0f + r.x - u.y - f.z) * 2;
                return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                float s = (float)Math.Sqrt(1.0f + u.y - r.x - f.z) * 2;
                return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float t = (float)Math.Sqrt(1.0f + f.z - r.x - u.y) * 2;
            return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, 0.25f * t, (r.y - u.x) / t);
        }

        public static Quaternion Inverse(Quaternion inQ) { return new Quaternion(-inQ.x, -inQ.y, -inQ.z, inQ.w); }

        public static Quaternion operator *(Quaternion inA, Quaternion inB)
        {
            return new Quaternion(
                inA.w * inB.x + inA.x * inB.w + inA.y * inB.z - inA.z * inB.y,
                inA.w * inB.y - inA.x * inB.z + inA.y * inB.w + inA.z * inB.x,
                inA.w * inB.z + inA.x * inB.y - inA.y * inB.x + inA.z * inB.w,
                inA.w * inB.w - inA.x * inB.x - inA.y * inB.y - inA.z * inB.z);
        }

        public static Vector3 operator *(Quaternion inQ, Vector3 inV)
        {
            Vector3 axis = new Vector3(inQ.x, inQ.y, inQ.z);
            Vector3 t = 2 * Vector3.Cross(axis, inV);
            return inV + inQ.w * t + Vector3.Cross(axis, t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float inR, float inG, float inB) : this(inR, inG, inB, 1.0f) { }

        public Color(float inR, float inG, float inB, float inA)
        {
            r = inR;
            g = inG;
            b = inB;
            a = inA;
        }

        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f); } }
        public static Color white { get { return new Color(1, 1, 1); } }

        public static Color Lerp(Color inA, Color inB, float inT)
        {
            inT = Mathf.Clamp(inT, 0, 1);
            return new Color(inA.r + (inB.r - inA.r) * inT, inA.g + (inB.g - inA.g) * inT, inA.b + (inB.b - inA.b) * inT, inA.a + (inB.a - inA.a) * inT);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float inX, float inY, float inWidth, float inHeight)
        {
            x = inX;
            y = inY;
            width = inWidth;
            height = inHeight;
        }

        public bool Contains(Vector2 inPoint)
        {
            return inPoint.x >= x && inPoint.x < x + width && inPoint.y >= y && inPoint.y < y + height;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 inOrigin, Vector3 inDirection)
        {
            origin = inOrigin;
            direction = inDirection.normalized;
        }
    }

    public static class Mathf
    {
        public static float Abs(float inF) { return Math.Abs(inF); }
        public static float Clamp(float inValue, float inMin, float inMax) { return inValue < inMin ? inMin : inValue > inMax ? inMax : inValue; }
        public static float Lerp(float inA, float inB, float inT) { return inA + (inB - inA) * Clamp(inT, 0, 1); }
        public static float Pow(float inF, float inP) { return (float)Math.Pow(inF, inP); }

        /// <summary>
        /// Critically damped approach toward the target over about inSmoothTime seconds, one frame of
        /// Time.deltaTime at a time, never passing the target.
        /// </summary>
        public static float SmoothDamp(float inCurrent, float inTarget, ref float ioVelocity, float inSmoothTime)
        {
            float delta_time = Time.deltaTime;
            float omega = 2.0f / Math.Max(0.0001f, inSmoothTime);
            float x = omega * delta_time;
            float decay = 1.0f / (1.0f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = inCurrent - inTarget;
            float temp = (ioVelocity + omega * change) * delta_time;
            ioVelocity = (ioVelocity - omega * temp) * decay;
            float result = inTarget + (change + temp) * decay;
            if ((inTarget - inCurrent > 0.0f) == (result > inTarget))
            {
                result = inTarget;
                ioVelocity = 0.0f;
            }
            return result;
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        /// <summary>Between 0 and 1, both included.</summary>
        public static float value { get { return Math.Min(1.0f, generator.Next() / (float)(int.MaxValue - 1)); } }
        /// <summary>From inMin up to but not including inMax.</summary>
        public static int Range(int inMin, int inMax) { return inMax <= inMin ? inMin : generator.Next(inMin, inMax); }
        public static float Range(float inMin, float inMax) { return inMin + (inMax - inMin) * value; }
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float inTime, float inValue)
        {
            time = inTime;
            value = inValue;
        }
    }

    /// <summary>
    /// Linear between its keys and flat past either end.
    /// </summary>
    public class AnimationCurve
    {
        Keyframe[] keys;

        public AnimationCurve(params Keyframe[] inKeys)
        {
            keys = inKeys;
        }

        public float Evaluate(float inTime)
        {
            if (keys.Length == 0)
                return 0;
            if (inTime <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                // Unity evaluates each span as a Hermite curve using the keys' tangents, and a
                // Keyframe built from time and value alone has flat tangents, so Unity eases in
                // and out of every key where this stub goes in a straight line.
                if (inTime <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (inTime - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            }
            return keys[keys.Length - 1].value;
        }
    }
}
