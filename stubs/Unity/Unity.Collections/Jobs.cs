// Stand-in for Unity's Unity.Jobs and Unity.Burst (the engine can't be had here): a scheduled parallel-for job
// runs every index on worker threads before Schedule returns, so its handle is complete at once.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        public bool IsCompleted
        {
            get { return true; }
        }

        public void Complete()
        {
        }
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default)
            where T : struct, IJobParallelFor
        {
            dependsOn.Complete();
            int batch = Math.Max(1, innerloopBatchCount);
            int batches = (arrayLength + batch - 1) / batch;
            try
            {
                Parallel.For(0, batches, b =>
                {
                    T job = jobData;
                    int end = Math.Min(arrayLength, (b + 1) * batch);
                    for (int i = b * batch; i < end; i++)
                        job.Execute(i);
                });
            }
            catch (AggregateException e)
            {
                // Unity logs an exception thrown by a job; the caller goes on.
                foreach (Exception inner in e.InnerExceptions)
                    Engine.LogException(inner);
            }
            return default;
        }
    }
}

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public sealed class BurstCompileAttribute : Attribute
    {
    }
}
