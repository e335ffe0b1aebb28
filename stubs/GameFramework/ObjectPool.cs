// Working replacement for GameFramework.ObjectPool / UnityGameFramework.Runtime ObjectPoolComponent, written from the game's callers.
using System.Collections.Generic;
using GameFramework;
using GameFramework.ObjectPool;
using UnityEngine;

namespace GameFramework.ObjectPool
{
    public abstract class ObjectBase : IReference
    {
        public object Target { get; private set; }

        internal bool InUse;

        protected void Initialize(object target) => Target = target;

        protected abstract void Release(bool isShutdown);

        internal void RunRelease() => Release(false);

        public virtual void Clear()
        {
            Target = null;
            InUse = false;
        }
    }

    public interface IObjectPool<T> where T : ObjectBase
    {
        void Register(T obj, bool spawned);

        T Spawn();
    }

    // Single-spawn: an object is handed out again only when not in use; Spawn gives null when none is free.
    sealed class ObjectPool<T> : IObjectPool<T> where T : ObjectBase
    {
        internal readonly List<T> Objects = new List<T>();

        public void Register(T obj, bool spawned)
        {
            obj.InUse = spawned;
            Objects.Add(obj);
        }

        public T Spawn()
        {
            var obj = Objects.Find(o => !o.InUse);
            if (obj != null) obj.InUse = true;
            return obj;
        }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class ObjectPoolComponent : MonoBehaviour
    {
        public IObjectPool<T> CreateSingleSpawnObjectPool<T>(string name) where T : ObjectBase => new ObjectPool<T>();

        // Releases every object of the pool (ObjectBase.Release, then back to the reference pool).
        public void DestroyObjectPool<T>(IObjectPool<T> objectPool) where T : ObjectBase
        {
            var pool = (ObjectPool<T>)objectPool;
            foreach (var obj in pool.Objects)
            {
                obj.RunRelease();
                ReferencePool.Release(obj);
            }
            pool.Objects.Clear();
        }
    }
}
