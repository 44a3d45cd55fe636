// Stand-in for Unity's Unity.Collections native containers (the engine can't be had here): the same shapes over
// managed storage. Copies of a container share its storage, and Dispose releases it for every copy.
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator
    {
        /// <summary>
        /// Unity's Allocator also has Invalid and None values below Temp; this enum starts at Temp.
        /// </summary>
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }

    /// <summary>
    /// Has no effect here, whereas Unity's job safety checks read it to let parallel jobs read a
    /// container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    internal sealed class NativeStorage<TData> where TData : class
    {
        private TData m_Data;

        internal NativeStorage(TData data)
        {
            m_Data = data;
        }

        internal bool IsCreated
        {
            get { return m_Data != null; }
        }

        internal TData Data
        {
            get { return m_Data ?? throw new ObjectDisposedException("The native container has been deallocated, it is not allowed to access it"); }
        }

        internal void Release()
        {
            m_Data = null;
        }

        internal static TData Of(NativeStorage<TData> storage)
        {
            if (storage == null)
                throw new ObjectDisposedException("The native container has not been allocated");
            return storage.Data;
        }
    }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        private readonly NativeStorage<T[]> m_Storage;

        public NativeArray(int length, Allocator allocator)
        {
            if (length < 0)
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            // The allocator argument is ignored and storage is a garbage-collected array, whereas
            // Unity allocates native memory that stays allocated until Dispose.
            m_Storage = new NativeStorage<T[]>(new T[length]);
        }

        public T this[int index]
        {
            get { return NativeStorage<T[]>.Of(m_Storage)[index]; }
            set { NativeStorage<T[]>.Of(m_Storage)[index] = value; }
        }

        public int Length
        {
            get { return NativeStorage<T[]>.Of(m_Storage).Length; }
        }

        public void Dispose()
        {
            NativeStorage<T[]>.Of(m_Storage);
            m_Storage.Release();
        }
    }

    public struct NativeList<T> : IDisposable where T : struct
    {
        private readonly NativeStorage<List<T>> m_Storage;

        public NativeList(int initialCapacity, Allocator allocator)
        {
            m_Storage = new NativeStorage<List<T>>(new List<T>(Math.Max(0, initialCapacity)));
        }

        public T this[int index]
        {
            get { return NativeStorage<List<T>>.Of(m_Storage)[index]; }
            set { NativeStorage<List<T>>.Of(m_Storage)[index] = value; }
        }

        public int Length
        {
            get { return NativeStorage<List<T>>.Of(m_Storage).Count; }
        }

        public void Add(in T value)
        {
            NativeStorage<List<T>>.Of(m_Storage).Add(value);
        }

        public void Dispose()
        {
            NativeStorage<List<T>>.Of(m_Storage);
            m_Storage.Release();
        }
    }

    public struct NativeParallelHashMap<TKey, TValue> : IDisposable
        where TKey : struct, IEquatable<TKey>
        where TValue : struct
    {
        private readonly NativeStorage<Dictionary<TKey, TValue>> m_Storage;

        public NativeParallelHashMap(int capacity, Allocator allocator)
        {
            m_Storage = new NativeStorage<Dictionary<TKey, TValue>>(new Dictionary<TKey, TValue>(Math.Max(0, capacity)));
        }

        public bool IsCreated
        {
            get { return m_Storage != null && m_Storage.IsCreated; }
        }

        public bool TryAdd(TKey key, TValue item)
        {
            return NativeStorage<Dictionary<TKey, TValue>>.Of(m_Storage).TryAdd(key, item);
        }

        public bool TryGetValue(TKey key, out TValue item)
        {
            return NativeStorage<Dictionary<TKey, TValue>>.Of(m_Storage).TryGetValue(key, out item);
        }

        public void Clear()
        {
            NativeStorage<Dictionary<TKey, TValue>>.Of(m_Storage).Clear();
        }

        public void Dispose()
        {
            NativeStorage<Dictionary<TKey, TValue>>.Of(m_Storage);
            m_Storage.Release();
        }
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableContainerSafetyRestrictionAttribute : Attribute
    {
    }
}
