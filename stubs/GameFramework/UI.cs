// Working replacement for GameFramework.UI / UnityGameFramework.Runtime UIComponent and UIFormLogic, written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameFramework;
using GameFramework.UI;
using UnityEngine;

namespace GameFramework.UI
{
    // One open (or cached) form: its logic, the asset it came from and its group state.
    sealed class UIFormInfo
    {
        internal UnityGameFramework.Runtime.UIFormLogic Logic;
        internal string Asset, Group;
        internal bool PauseCovered, Paused;
        internal object UserData;
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract class UIFormLogic : MonoBehaviour
    {
        public bool Visible
        {
            get => gameObject.activeSelf;
            protected set => gameObject.SetActive(value);
        }

        protected virtual void OnInit(object userData) { }

        protected virtual void OnOpen(object userData) { }

        protected virtual void OnClose(bool isShutdown, object userData) { }

        protected virtual void OnPause() => Visible = false;

        protected virtual void OnResume() => Visible = true;

        protected virtual void OnUpdate(float elapseSeconds, float realElapseSeconds) { }

        // The UI component's entry points into the protected lifecycle.
        internal void RunInit(object userData) => OnInit(userData);
        internal void RunOpen(object userData) => OnOpen(userData);
        internal void RunClose(object userData) => OnClose(false, userData);
        internal void RunPause(bool paused) { if (paused) OnPause(); else OnResume(); }
        internal void RunTick() => OnUpdate(Time.deltaTime, Time.unscaledDeltaTime);
    }

    // The UI root is this component's object (it holds the UI camera); a form sits at <root>/UI Form Instances/<group>/<form>.
    public sealed class UIComponent : MonoBehaviour
    {
        readonly Dictionary<string, List<UIFormInfo>> m_Groups = new Dictionary<string, List<UIFormInfo>>();
        readonly List<UIFormInfo> m_Closed = new List<UIFormInfo>();
        readonly Dictionary<string, Type> m_FormTypes = new Dictionary<string, Type>();

        void Awake()
        {
            if (GetComponent<Camera>() == null) gameObject.AddComponent<Camera>();
        }

        public void OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm = false, object userData = null)
        {
            // An unknown group name is not rejected here, and its list is made on demand. The
            // library's OpenUIForm throws for a group that was never added.
            var group = transform.Find("UI Form Instances/" + uiGroupName);
            if (!m_Groups.TryGetValue(uiGroupName, out var forms)) m_Groups[uiGroupName] = forms = new List<UIFormInfo>();
            var form = m_Closed.Find(f => f.Asset == uiFormAssetName);
            if (form != null)
            {
                m_Closed.Remove(form);
                form.Logic.transform.SetParent(group, false);
                form.Logic.gameObject.SetActive(true);
            }
            else
            {
                var go = Blank.Make(group, uiFormAssetName);
                // The library uses the UIFormLogic already on the loaded prefab; here the logic is
                // added by the class FormType finds. The form also opens within this call and no
                // serial id is returned, while the library may load the asset first and returns an
                // int id.
                form = new UIFormInfo { Asset = uiFormAssetName, Logic = (UIFormLogic)go.AddComponent(FormType(uiFormAssetName)) };
                EngineHost.FillInspectorFields(form.Logic);
                form.Logic.RunInit(userData);
            }
            form.Group = uiGroupName;
            form.PauseCovered = pauseCoveredUIForm;
            form.Paused = false;
            form.UserData = userData;
            form.Logic.transform.SetAsLastSibling();
            forms.Add(form);
            form.Logic.RunOpen(userData);
            Refresh(forms);
        }

        public void CloseUIForm(UIFormLogic uiForm)
        {
            var form = m_Groups.Values.SelectMany(g => g).FirstOrDefault(f => f.Logic == uiForm);
            if (form == null) return;
            var forms = m_Groups[form.Group];
            forms.Remove(form);
            form.Logic.RunClose(form.UserData);
            form.Logic.gameObject.SetActive(false);
            m_Closed.Add(form);
            Refresh(forms);
        }

        // From the top of a group down, forms under one opened with pauseCoveredUIForm are paused; the others resume.
        void Refresh(List<UIFormInfo> forms)
        {
            // Only pause and resume are driven here. The library's group refresh also calls the
            // cover, reveal, refocus and depth-change hooks, which this UIFormLogic lacks.
            bool covered = false;
            foreach (var form in Enumerable.Reverse(forms.ToArray()))
            {
                if (!forms.Contains(form)) continue;
                if (covered != form.Paused)
                {
                    form.Paused = covered;
                    form.Logic.RunPause(covered);
                }
                covered |= form.PauseCovered;
            }
        }

        // "Assets/.../GameUIPanel.prefab" stands for the form class named GameUIPanel or GameUIPanelForm, case aside.
        Type FormType(string assetName)
        {
            var name = Path.GetFileNameWithoutExtension(assetName);
            if (m_FormTypes.TryGetValue(name, out var type)) return type;
            var forms = Utility.Assembly.GetTypes().Where(t => typeof(UIFormLogic).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            type = forms.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? forms.FirstOrDefault(t => string.Equals(t.Name, name + "Form", StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("No form class for UI asset " + assetName);
            return m_FormTypes[name] = type;
        }

        void Update()
        {
            foreach (var form in m_Groups.Values.SelectMany(g => g).ToArray())
                if (m_Groups[form.Group].Contains(form)) form.Logic.RunTick();
        }
    }
}
