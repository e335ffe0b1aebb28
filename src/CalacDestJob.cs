/*
 * A Burst-compiled parallel job that fills results with the distance from every point in froms to
 * every point in tos, one pair per index. results needs froms.Length times tos.Length entries.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace PrivoNix
{
    [BurstCompile]
    public struct CalacDestJob : IJobParallelFor
    {
        [ReadOnly]
        public NativeArray<float3> froms;
        [ReadOnly]
        public NativeArray<float3> tos;
        public NativeArray<float> results;

        public void Execute(int index)
        {
            // The index splits as y * froms.Length + x. With 3 froms, index 7 gives y 2 and x 1,
            // so froms[1] is compared with tos[2].
            int y = index / froms.Length;
            int x = index - y * froms.Length;
            results[index] = math.length(froms[x] - tos[y]);
        }
    }
}
