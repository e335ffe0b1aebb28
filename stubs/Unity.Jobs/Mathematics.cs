// Working replacement for Unity.Mathematics: float3 and math.length as the game uses them.
#pragma warning disable CS8981
using System;

namespace Unity.Mathematics;

public struct float3
{
    public float x, y, z;

    public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);
    public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
}

public static class math
{
    public static float length(float3 v) => MathF.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
}
