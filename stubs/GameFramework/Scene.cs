// Working replacement for UnityGameFramework.Runtime SceneComponent and its LoadScene* events, written from the game's callers.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameFramework;
using GameFramework.Event;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public abstract class LoadSceneEventArgs<T> : GameEventArgs where T : LoadSceneEventArgs<T>, new()
    {
        public static readonly int EventId = typeof(T).GetHashCode();

        public override int Id => EventId;

        public object UserData { get; private set; }

        internal static T Create(object userData)
        {
            var e = ReferencePool.Acquire<T>();
            e.UserData = userData;
            return e;
        }

        public override void Clear() => UserData = null;
    }

    public sealed class LoadSceneUpdateEventArgs : LoadSceneEventArgs<LoadSceneUpdateEventArgs>
    {
        public float Progress { get; internal set; }
    }

    public sealed class LoadSceneSuccessEventArgs : LoadSceneEventArgs<LoadSceneSuccessEventArgs>
    {
    }

    public sealed class LoadSceneFailureEventArgs : LoadSceneEventArgs<LoadSceneFailureEventArgs>
    {
    }

    public sealed class LoadSceneDependencyAssetEventArgs : LoadSceneEventArgs<LoadSceneDependencyAssetEventArgs>
    {
    }

    // A scene is a placeholder root object named after the scene; it loads over two frames (LoadSceneUpdate at each), a second load of it fails, and unloading destroys it.
    public sealed class SceneComponent : MonoBehaviour
    {
        sealed class Scene
        {
            internal string Asset;
            internal object UserData;
            internal float Progress;
            internal GameObject Root;
        }

        readonly List<Scene> m_Scenes = new List<Scene>();

        EventComponent Event => GetComponent<EventComponent>();

        public string[] GetLoadedSceneAssetNames() => m_Scenes.Where(s => s.Root != null).Select(s => s.Asset).ToArray();

        public void LoadScene(string sceneAssetName, object userData)
        {
            // A second load of the same scene fires LoadSceneFailure here. The library's LoadScene
            // throws for a scene that is already loading or loaded.
            if (m_Scenes.Exists(s => s.Asset == sceneAssetName)) Event.Fire(this, LoadSceneFailureEventArgs.Create(userData));
            else m_Scenes.Add(new Scene { Asset = sceneAssetName, UserData = userData });
        }

        public void UnloadScene(string sceneAssetName, object userData = null)
        {
            var scene = m_Scenes.Find(s => s.Asset == sceneAssetName);
            // An unknown scene is ignored here, while the library throws for a scene that isn't
            // loaded. Unloading is also immediate here, with no unload events.
            if (scene == null) return;
            m_Scenes.Remove(scene);
            if (scene.Root != null) Destroy(scene.Root);
        }

        void Update()
        {
            foreach (var s in m_Scenes.Where(s => s.Root == null).ToArray())
            {
                s.Progress += 0.5f;
                var update = LoadSceneUpdateEventArgs.Create(s.UserData);
                update.Progress = s.Progress;
                Event.Fire(this, update);
                if (s.Progress < 1f) continue;
                s.Root = new GameObject(Path.GetFileNameWithoutExtension(s.Asset));
                Event.Fire(this, LoadSceneSuccessEventArgs.Create(s.UserData));
            }
        }
    }
}
