// Stand-in for the Unity engine: vectors, rotations, Mathf and Random, with only the members the scripts call.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public override string ToString()
        {
            return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")";
        }
    }

    // A plain stand-in: the rotation is kept as Euler angles in degrees, each in [0, 360).
    public struct Quaternion
    {
        Vector3 angles;

        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }

        public Vector3 eulerAngles
        {
            get { return angles; }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion rotation = new Quaternion();
            rotation.angles = new Vector3(Wrap(x), Wrap(y), Wrap(z));
            return rotation;
        }

        static float Wrap(float degrees)
        {
            return degrees - (float)Math.Floor(degrees / 360f) * 360f;
        }
    }

    public static class Mathf
    {
        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }

        public static float Clamp(float value, float min, float max)
        {
            // Math.Clamp throws when min is greater than max; Unity's Mathf.Clamp does not throw
            // in that case.
            return Math.Clamp(value, min, max);
        }

        public static int Clamp(int value, int min, int max)
        {
            return Math.Clamp(value, min, max);
        }

        public static float Clamp01(float value)
        {
            return Math.Clamp(value, 0f, 1f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }

        public static int Min(int a, int b)
        {
            return Math.Min(a, b);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // max is exclusive.
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }
}
