// Stand-in for Unity.Burst: the BurstCompile marker only; code runs as plain C#.
using System;

namespace Unity.Burst;

[AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class)]
public sealed class BurstCompileAttribute : Attribute { }
