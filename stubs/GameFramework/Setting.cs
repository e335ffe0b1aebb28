// Working replacement for UnityGameFramework.Runtime SettingComponent, written from the game's callers: settings kept as strings, saved as JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class SettingComponent : MonoBehaviour
    {
        // Host side: where the settings live; read at Awake, written on every change.
        public static string SaveFile = Path.Combine(AppContext.BaseDirectory, "save", "settings.json");
        Dictionary<string, string> m_Settings = new Dictionary<string, string>();

        void Awake()
        {
            if (File.Exists(SaveFile)) m_Settings = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(SaveFile));
        }

        /// <summary>
        /// This is private, so callers have no Save to call. The library's SettingComponent has a
        /// public Save.
        /// </summary>
        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(SaveFile)));
            File.WriteAllText(SaveFile, JsonSerializer.Serialize(m_Settings, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true }));
        }

        public bool HasSetting(string settingName) => m_Settings.ContainsKey(settingName);

        public void RemoveSetting(string settingName)
        {
            if (m_Settings.Remove(settingName)) Save();
        }

        public void RemoveAllSettings()
        {
            m_Settings.Clear();
            Save();
        }

        public string GetString(string settingName, string defaultValue = null) => m_Settings.TryGetValue(settingName, out var v) ? v : defaultValue;

        public void SetString(string settingName, string value)
        {
            m_Settings[settingName] = value;
            Save();
        }

        public int GetInt(string settingName, int defaultValue = 0) =>
            int.TryParse(GetString(settingName), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public void SetInt(string settingName, int value) => SetString(settingName, value.ToString(CultureInfo.InvariantCulture));

        public bool GetBool(string settingName, bool defaultValue = false)
        {
            var s = GetString(settingName);
            return int.TryParse(s, out var i) ? i != 0 : bool.TryParse(s, out var b) ? b : defaultValue;
        }

        public void SetBool(string settingName, bool value) => SetInt(settingName, value ? 1 : 0);
    }
}
