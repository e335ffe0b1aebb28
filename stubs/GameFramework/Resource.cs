// Working replacement for GameFramework.Resource / UnityGameFramework.Runtime ResourceComponent, written from the game's callers.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameFramework.Resource;
using UnityEngine;

namespace GameFramework.Resource
{
    public enum LoadResourceStatus
    {
        /// <summary>
        /// This stub has only NotExist. The library's enum has more statuses, Success among them.
        /// </summary>
        NotExist,
    }

    public delegate void LoadAssetSuccessCallback(string assetName, object asset, float duration, object userData);

    public delegate void LoadAssetFailureCallback(string assetName, LoadResourceStatus status, string errorMessage, object userData);

    public sealed class LoadAssetCallbacks
    {
        /// <summary>
        /// A null success callback is accepted here and then simply not called. The library's
        /// constructor throws for it.
        /// </summary>
        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback, LoadAssetFailureCallback loadAssetFailureCallback = null)
        {
            LoadAssetSuccessCallback = loadAssetSuccessCallback;
            LoadAssetFailureCallback = loadAssetFailureCallback;
        }

        internal LoadAssetSuccessCallback LoadAssetSuccessCallback { get; }

        internal LoadAssetFailureCallback LoadAssetFailureCallback { get; }
    }
}

namespace UnityGameFramework.Runtime
{
    // Answers on the next frame with a blank asset of the kind its extension names: .png a Sprite, .prefab a GameObject (kept under an inactive holder, like a prefab outside the scene).
    public sealed class ResourceComponent : MonoBehaviour
    {
        readonly List<(string Asset, LoadAssetCallbacks Callbacks, object UserData, int Frame, float Started)> m_Loading = new List<(string, LoadAssetCallbacks, object, int, float)>();
        readonly Dictionary<string, object> m_Loaded = new Dictionary<string, object>();

        public void LoadAsset(string assetName, LoadAssetCallbacks loadAssetCallbacks, object userData = null) =>
            m_Loading.Add((assetName, loadAssetCallbacks, userData, Time.frameCount, Time.realtimeSinceStartup));

        object Load(string assetName)
        {
            if (m_Loaded.TryGetValue(assetName, out var asset)) return asset;
            var name = Path.GetFileNameWithoutExtension(assetName);
            if (name.Length == 0) return null;
            switch (Path.GetExtension(assetName).ToLowerInvariant())
            {
                case ".png":
                    asset = new Sprite { name = name };
                    break;
                case ".prefab":
                    var holder = transform.Find("Loaded Assets").gameObject;
                    holder.SetActive(false);
                    asset = Blank.Make(holder.transform, assetName);
                    break;
                default:
                    return null;
            }
            return m_Loaded[assetName] = asset;
        }

        void Update()
        {
            foreach (var l in m_Loading.Where(l => l.Frame < Time.frameCount).ToArray())
            {
                m_Loading.Remove(l);
                var asset = Load(l.Asset);
                if (asset != null) l.Callbacks.LoadAssetSuccessCallback?.Invoke(l.Asset, asset, Time.realtimeSinceStartup - l.Started, l.UserData);
                else l.Callbacks.LoadAssetFailureCallback?.Invoke(l.Asset, LoadResourceStatus.NotExist, "No such asset kind: " + l.Asset, l.UserData);
            }
        }
    }
}
