// Working replacement for Unity.Collections: NativeArray over a managed array, not Unity's native memory.
using System;

namespace Unity.Collections;

public enum Allocator { TempJob }

[AttributeUsage(AttributeTargets.Field)]
public sealed class ReadOnlyAttribute : Attribute { }

public struct NativeArray<T> : IDisposable where T : struct
{
    T[] items;

    public NativeArray(int length, Allocator allocator) => items = new T[length];

    public int Length => items.Length;

    public T this[int index]
    {
        get => items[index];
        set => items[index] = value;
    }

    public void Dispose() => items = null;
}
