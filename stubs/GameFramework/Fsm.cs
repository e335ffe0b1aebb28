// Working replacement for GameFramework.Fsm / GameFramework.Procedure and their UnityGameFramework.Runtime components, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework;
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityEngine;

namespace GameFramework.Fsm
{
    public interface IFsm<T> where T : class
    {
        T Owner { get; }

        void Start(Type stateType);
    }

    public abstract class FsmState<T> where T : class
    {
        protected virtual void OnInit(IFsm<T> fsm) { }

        protected virtual void OnEnter(IFsm<T> fsm) { }

        protected virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds) { }

        protected virtual void OnLeave(IFsm<T> fsm, bool isShutdown) { }

        protected virtual void OnDestroy(IFsm<T> fsm) { }

        // The FSM's entry points into the protected lifecycle.
        internal void RunInit(IFsm<T> fsm) => OnInit(fsm);
        internal void RunEnter(IFsm<T> fsm) => OnEnter(fsm);
        internal void RunTick(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds) => OnUpdate(fsm, elapseSeconds, realElapseSeconds);
        internal void RunLeave(IFsm<T> fsm, bool isShutdown) => OnLeave(fsm, isShutdown);
        internal void RunDestroy(IFsm<T> fsm) => OnDestroy(fsm);

        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T> => ((Fsm<T>)fsm).ChangeState(typeof(TState));
    }

    abstract class FsmBase
    {
        internal abstract void Update(float elapseSeconds, float realElapseSeconds);

        internal abstract void Shutdown();
    }

    sealed class Fsm<T> : FsmBase, IFsm<T> where T : class
    {
        readonly Dictionary<Type, FsmState<T>> m_States = new Dictionary<Type, FsmState<T>>();

        internal Fsm(T owner, IEnumerable<FsmState<T>> states)
        {
            Owner = owner;
            foreach (var s in states) m_States.Add(s.GetType(), s);
            foreach (var s in m_States.Values) s.RunInit(this);
        }

        public T Owner { get; }

        internal FsmState<T> CurrentState { get; private set; }

        public void Start(Type stateType)
        {
            if (CurrentState != null) throw new InvalidOperationException("FSM is already running.");
            CurrentState = m_States[stateType];
            CurrentState.RunEnter(this);
        }

        internal void ChangeState(Type stateType)
        {
            var next = m_States[stateType];
            CurrentState.RunLeave(this, false);
            CurrentState = next;
            next.RunEnter(this);
        }

        internal override void Update(float elapseSeconds, float realElapseSeconds) => CurrentState?.RunTick(this, elapseSeconds, realElapseSeconds);

        internal override void Shutdown()
        {
            CurrentState?.RunLeave(this, true);
            CurrentState = null;
            foreach (var s in m_States.Values) s.RunDestroy(this);
        }
    }
}

namespace GameFramework.Procedure
{
    public interface IProcedureManager
    {
    }

    public abstract class ProcedureBase : FsmState<IProcedureManager>
    {
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class FsmComponent : MonoBehaviour
    {
        readonly List<FsmBase> m_Fsms = new List<FsmBase>();

        /// <summary>
        /// The name is ignored here, so two FSMs of the same owner type and name can coexist. The
        /// library's CreateFsm throws for a name already in use.
        /// </summary>
        public IFsm<T> CreateFsm<T>(string name, T owner, params FsmState<T>[] states) where T : class
        {
            var fsm = new Fsm<T>(owner, states);
            m_Fsms.Add(fsm);
            return fsm;
        }

        public void DestroyFsm<T>(IFsm<T> fsm) where T : class
        {
            if (m_Fsms.Remove((FsmBase)fsm)) ((FsmBase)fsm).Shutdown();
        }

        void Update()
        {
            foreach (var fsm in m_Fsms.ToArray())
                if (m_Fsms.Contains(fsm)) fsm.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }

    // Host side: the start names the procedures by full type name (resolved by Utility.Assembly.GetType); the entrance one is entered at Start.
    public sealed class ProcedureComponent : MonoBehaviour, IProcedureManager
    {
        public string[] AvailableProcedureTypeNames;
        public string EntranceProcedureTypeName;
        Fsm<IProcedureManager> m_Fsm;

        public ProcedureBase CurrentProcedure => (ProcedureBase)m_Fsm?.CurrentState;

        void Start()
        {
            // The library needs the entrance type among the available ones, logs an error and
            // stops for an unknown type, and enters the entrance procedure only after a frame's
            // wait. Here the entrance name is appended, an unknown name throws, and the entrance
            // is entered within this Start call.
            var names = (AvailableProcedureTypeNames ?? new string[0]).Append(EntranceProcedureTypeName).Distinct();
            m_Fsm = new Fsm<IProcedureManager>(this, names.Select(n => (ProcedureBase)Activator.CreateInstance(Type(n))));
            m_Fsm.Start(Type(EntranceProcedureTypeName));
        }

        static Type Type(string name) => Utility.Assembly.GetType(name) ?? throw new ArgumentException("Unknown procedure type " + name);

        void Update() => m_Fsm?.Update(Time.deltaTime, Time.unscaledDeltaTime);
    }
}
