// Working replacement for GameFramework.Sound / UnityGameFramework.Runtime SoundComponent, written from the game's callers; the speaker prints what it plays.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Sound;
using UnityEngine;

namespace GameFramework.Sound
{
    public sealed class PlaySoundParams : IReference
    {
        public bool Loop { get; set; }

        public float FadeInSeconds { get; set; }

        public static PlaySoundParams Create() => ReferencePool.Acquire<PlaySoundParams>();

        public void Clear()
        {
            Loop = false;
            FadeInSeconds = 0f;
        }
    }

    public interface ISoundGroup
    {
        void StopAllLoadedSounds();
    }

    // A group keeps its looping sounds until they are stopped; a one-shot ends as it is played.
    sealed class SoundGroup : ISoundGroup
    {
        internal readonly string Name;
        internal readonly List<string> Loaded = new List<string>();

        internal SoundGroup(string name) => Name = name;

        public void StopAllLoadedSounds()
        {
            foreach (var asset in Loaded) Console.WriteLine($"[sound] stop {asset} on {Name}");
            Loaded.Clear();
        }
    }
}

namespace UnityGameFramework.Runtime
{
    // Groups are made on first use (no inspector here).
    public sealed class SoundComponent : MonoBehaviour
    {
        readonly Dictionary<string, SoundGroup> m_Groups = new Dictionary<string, SoundGroup>();

        public ISoundGroup GetSoundGroup(string soundGroupName)
        {
            if (!m_Groups.TryGetValue(soundGroupName, out var group)) m_Groups[soundGroupName] = group = new SoundGroup(soundGroupName);
            return group;
        }

        public void PlaySound(string soundAssetName, string soundGroupName, PlaySoundParams playSoundParams = null)
        {
            var group = (SoundGroup)GetSoundGroup(soundGroupName);
            Console.WriteLine($"[sound] play {soundAssetName} on {soundGroupName}");
            if (playSoundParams != null)
            {
                if (playSoundParams.Loop) group.Loaded.Add(soundAssetName);
                ReferencePool.Release(playSoundParams);
            }
        }

        /// <summary>
        /// fadeOutSeconds is ignored: every looping sound stops at once, where the library fades it
        /// out over that many seconds.
        /// </summary>
        public void StopAllLoadedSounds(float fadeOutSeconds = 0f)
        {
            foreach (var group in m_Groups.Values) group.StopAllLoadedSounds();
        }
    }
}
