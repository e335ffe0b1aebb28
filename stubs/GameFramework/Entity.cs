// Working replacement for UnityGameFramework.Runtime EntityComponent, Entity and EntityLogic, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework;
using GameFramework.Event;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public abstract class EntityLogic : MonoBehaviour
    {
        protected virtual void OnInit(object userData) { }

        protected virtual void OnShow(object userData) { }

        protected virtual void OnHide(bool isShutdown, object userData) { }

        protected virtual void OnUpdate(float elapseSeconds, float realElapseSeconds) { }

        // The entity component's entry points into the protected lifecycle.
        internal void RunInit(object userData) => OnInit(userData);
        internal void RunShow(object userData) => OnShow(userData);
        internal void RunHide(object userData) => OnHide(false, userData);
        internal void RunTick() => OnUpdate(Time.deltaTime, Time.unscaledDeltaTime);
    }

    // Sits on an entity's object beside its logic.
    public sealed class Entity : MonoBehaviour
    {
        public int Id { get; internal set; }

        public EntityLogic Logic { get; internal set; }

        internal string Asset;
        internal EntityGroup Group;
        internal object UserData;
    }

    public sealed class EntityGroup
    {
        internal readonly List<Entity> Entities = new List<Entity>();
        internal Transform Root;

        public int EntityCount => Entities.Count;
    }

    public sealed class ShowEntitySuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(ShowEntitySuccessEventArgs).GetHashCode();

        public override int Id => EventId;

        public Entity Entity { get; private set; }

        public Type EntityLogicType { get; private set; }

        /// <summary>
        /// These args carry no duration and no user data, though the library's
        /// ShowEntitySuccessEventArgs has both.
        /// </summary>
        internal static ShowEntitySuccessEventArgs Create(Entity entity, Type entityLogicType)
        {
            var e = ReferencePool.Acquire<ShowEntitySuccessEventArgs>();
            e.Entity = entity;
            e.EntityLogicType = entityLogicType;
            return e;
        }

        public override void Clear()
        {
            Entity = null;
            EntityLogicType = null;
        }
    }

    // Entities load on the frame after ShowEntity; a hidden entity's object is kept and reused for the same asset and logic.
    public sealed class EntityComponent : MonoBehaviour
    {
        sealed class Loading
        {
            internal int Id, Frame;
            internal Type LogicType;
            internal string Asset, Group;
            internal object UserData;
        }

        readonly Dictionary<string, EntityGroup> m_Groups = new Dictionary<string, EntityGroup>();
        readonly Dictionary<int, Entity> m_Shown = new Dictionary<int, Entity>();
        readonly List<Loading> m_Loading = new List<Loading>();
        readonly List<Entity> m_Hidden = new List<Entity>();

        public EntityGroup GetEntityGroup(string entityGroupName) => m_Groups.GetValueOrDefault(entityGroupName);

        public bool HasEntity(int entityId) => m_Shown.ContainsKey(entityId);

        public void ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, object userData) =>
            ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, 0, userData);

        /// <summary>
        /// The priority is ignored here, while the library orders asset loading by it. Nothing is
        /// checked either: the library's ShowEntity throws for an id already shown or loading and
        /// for a group never added, but here both are queued.
        /// </summary>
        public void ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority, object userData)
        {
            m_Loading.Add(new Loading { Id = entityId, Frame = Time.frameCount, LogicType = entityLogicType, Asset = entityAssetName, Group = entityGroupName, UserData = userData });
        }

        public void HideEntity(int entityId)
        {
            // An id that is neither loading nor shown is silently ignored here, where the
            // library's HideEntity throws for it.
            if (m_Loading.RemoveAll(l => l.Id == entityId) > 0 || !m_Shown.Remove(entityId, out var entity)) return;
            entity.Group.Entities.Remove(entity);
            entity.Logic.RunHide(entity.UserData);
            entity.gameObject.SetActive(false);
            m_Hidden.Add(entity);
        }

        public void HideAllLoadingEntities() => m_Loading.Clear();

        public void HideAllLoadedEntities()
        {
            foreach (var id in m_Shown.Keys.ToArray()) HideEntity(id);
        }

        void Show(Loading l)
        {
            if (!m_Groups.TryGetValue(l.Group, out var group)) {
                m_Groups[l.Group] = group = new EntityGroup { Root = transform.Find("Entity Instances/" + l.Group) };
                group.Root.localPosition = group.Root.parent.localPosition = Vector3.zero;
            }
            var entity = m_Hidden.Find(e => e.Asset == l.Asset && e.Logic.GetType() == l.LogicType);
            if (entity != null)
            {
                m_Hidden.Remove(entity);
                entity.transform.SetParent(group.Root, false);
            }
            else
            {
                var go = Blank.Make(group.Root, l.Asset);
                entity = go.AddComponent<Entity>();
                entity.Asset = l.Asset;
                entity.Logic = (EntityLogic)go.AddComponent(l.LogicType);
                EngineHost.FillInspectorFields(entity.Logic);
                entity.Logic.RunInit(l.UserData);
            }
            entity.Id = l.Id;
            entity.Group = group;
            entity.UserData = l.UserData;
            m_Shown.Add(l.Id, entity);
            group.Entities.Add(entity);
            entity.gameObject.SetActive(true);
            entity.Logic.RunShow(l.UserData);
            GetComponent<EventComponent>().Fire(this, ShowEntitySuccessEventArgs.Create(entity, l.LogicType));
        }

        void Update()
        {
            foreach (var l in m_Loading.Where(l => l.Frame < Time.frameCount).ToArray())
                if (m_Loading.Remove(l)) Show(l);
            foreach (var entity in m_Shown.Values.ToArray())
                if (m_Shown.TryGetValue(entity.Id, out var e) && e == entity) entity.Logic.RunTick();
        }
    }
}
