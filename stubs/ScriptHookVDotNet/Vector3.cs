// Stand-in for ScriptHookVDotNet (GTA V's .NET script host): its vector type.
using System;

namespace GTA.Math
{
    public struct Vector3
    {
        private static readonly Random Random = new Random();
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero => new Vector3();
        public Vector3 Normalized => this / Length();

        public float Length()
        {
            return (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public float DistanceTo(Vector3 position)
        {
            return (position - this).Length();
        }

        // A random point within distance around this one, at the same height.
        public Vector3 Around(float distance)
        {
            // The radius here is random up to distance. ScriptHookVDotNet's Around puts the point
            // exactly distance away.
            double angle = Random.NextDouble() * 2 * System.Math.PI, radius = Random.NextDouble() * distance;
            return this + new Vector3((float)(System.Math.Cos(angle) * radius), (float)(System.Math.Sin(angle) * radius), 0f);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.X * f, a.Y * f, a.Z * f);
        public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.X / f, a.Y / f, a.Z / f);
    }
}
