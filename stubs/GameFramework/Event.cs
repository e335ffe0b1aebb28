// Working replacement for GameFramework.Event / UnityGameFramework.Runtime EventComponent, written from the game's callers.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;
using UnityEngine;

namespace GameFramework.Event
{
    public abstract class GameEventArgs : EventArgs, IReference
    {
        public abstract int Id { get; }

        public abstract void Clear();
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class EventComponent : MonoBehaviour
    {
        readonly Dictionary<int, List<EventHandler<GameEventArgs>>> m_Handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();
        readonly Queue<(object Sender, GameEventArgs Args)> m_Fired = new Queue<(object, GameEventArgs)>();

        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (!m_Handlers.TryGetValue(id, out var list)) m_Handlers[id] = list = new List<EventHandler<GameEventArgs>>();
            list.Add(handler);
        }

        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (m_Handlers.TryGetValue(id, out var list)) list.Remove(handler);
        }

        // Delivered on the next frame, in the order fired; then the args go back to the reference pool.
        public void Fire(object sender, GameEventArgs e) => m_Fired.Enqueue((sender, e));

        void Update()
        {
            for (int n = m_Fired.Count; n > 0; n--)
            {
                var (sender, e) = m_Fired.Dequeue();
                if (m_Handlers.TryGetValue(e.Id, out var list))
                    foreach (var handler in list.ToArray())
                    {
                        if (!list.Contains(handler)) continue;
                        // A handler that throws is logged here, and the remaining handlers still
                        // run. The library's event pool doesn't catch the exception.
                        try { handler(sender, e); }
                        catch (Exception ex) { Debug.LogException(ex); }
                    }
                ReferencePool.Release(e);
            }
        }
    }
}
