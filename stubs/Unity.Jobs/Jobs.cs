// Working replacement for Unity.Jobs: parallel-for jobs run synchronously at Schedule, not Unity's job system.
namespace Unity.Jobs;

public interface IJobParallelFor
{
    void Execute(int index);
}

public struct JobHandle
{
    public void Complete() { }
}

public static class IJobParallelForExtensions
{
    public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount) where T : struct, IJobParallelFor
    {
        for (int i = 0; i < arrayLength; i++) jobData.Execute(i);
        return default;
    }
}
