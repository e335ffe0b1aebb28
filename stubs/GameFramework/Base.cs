// Working replacement for GameFramework / UnityGameFramework.Runtime (reference pool, type lookup, variables, base component), written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GameFramework
{
    public interface IReference
    {
        void Clear();
    }

    public static class ReferencePool
    {
        static readonly Dictionary<Type, Stack<IReference>> s_Free = new Dictionary<Type, Stack<IReference>>();

        static ReferencePool() => EngineHost.Resetting += s_Free.Clear;

        public static T Acquire<T>() where T : class, IReference, new()
        {
            return s_Free.TryGetValue(typeof(T), out var free) && free.Count > 0 ? (T)free.Pop() : new T();
        }

        public static void Release(IReference reference)
        {
            reference.Clear();
            if (!s_Free.TryGetValue(reference.GetType(), out var free)) s_Free[reference.GetType()] = free = new Stack<IReference>();
            if (!free.Contains(reference)) free.Push(reference);
        }
    }

    public static class Utility
    {
        public static class Assembly
        {
            public static Type GetType(string typeName)
            {
                return Type.GetType(typeName) ?? GetTypes().FirstOrDefault(t => t.FullName == typeName);
            }

            internal static IEnumerable<Type> GetTypes()
            {
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (var t in types) if (t != null) yield return t;
                }
            }
        }
    }

    public abstract class Variable<T>
    {
        public T Value { get; set; }

        public void SetValue(T value) => Value = value;
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class BaseComponent : MonoBehaviour
    {
        /// <summary>
        /// Fixed at false in this stub; in UnityGameFramework it follows the component's inspector
        /// setting.
        /// </summary>
        public bool EditorResourceMode => false;

        public void ResetNormalGameSpeed() => Time.timeScale = 1f;
    }

    static class Blank
    {
        static int s_Count;

        // A blank object standing for an instance of a missing prefab, made through the engine's placeholder path.
        internal static GameObject Make(Transform parent, string assetName)
        {
            var go = parent.Find("~blank" + ++s_Count).gameObject;
            go.name = Path.GetFileNameWithoutExtension(assetName);
            return go;
        }
    }
}
