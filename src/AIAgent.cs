/*
 * Builds one AI controller per camp. Init looks up the TBAI row for the given id and stores its
 * settings in an AIAgentData that every state reads through GetData. It then creates the four
 * state objects by reflection from their type names and registers them in a framework FSM. Init
 * must run before Start, which enters the state named first in stateNames. StopAndDstroy passes
 * the FSM back to the FSM component to be destroyed.
 */
using GameFramework.Fsm;

using UnityEngine;
using UnityGameFramework.Runtime;
using GameFramework;
using System;
using System.Reflection;

namespace PrivoNix
{
    public class AIAgentData
    {
        public int Id { get; set; }

        public float Percent { get; set; }

        public int Type { get; set; }

        public float Cooldown { get; set; }

        public int CampId { get; set; }
    }

    public class AIAgent
    {
        /// <summary>
        /// These full type names are resolved at runtime, and the first entry is the starting
        /// state. If a state class is renamed or moved, its string here must change too, or its
        /// type lookup fails.
        /// </summary>
        string[] stateNames = new string[] {
            "PrivoNix.IdleState",
            "PrivoNix.AttackState",
            "PrivoNix.DefenseState",
            "PrivoNix.ManiaState"
        };
         
        IFsm<AIAgent> _fsm;

        AIAgentData _data;

        public AIAgentData GetData()
        {
            return _data;
        }

        public void Init(int id, int campId)
        {
            var table = GameEntry.DataTable.GetDataTable<TBAI>();
            TBAI aiRow = table.GetDataRow(id);
            // LevelAICooldown becomes seconds and LevelAIOutPercent becomes a fraction, so 2500
            // and 60 become 2.5 and 0.6. The float literals keep both divisions from truncating to
            // integers.
            _data = new AIAgentData { Id = id, Type = aiRow.LevelAIType, Cooldown = aiRow.LevelAICooldown / 1000f,
                Percent= aiRow.LevelAIOutPercent / 100f, CampId = campId
            };

            var states = new FsmState<AIAgent>[stateNames.Length];
            for (int i = 0; i < stateNames.Length; i++)
            {
                Type t = Utility.Assembly.GetType(stateNames[i]);
                FsmState<AIAgent> state = (FsmState<AIAgent>)Activator.CreateInstance(t);
                states[i] = state;
            }

            // The FSM name is built from the camp id, so each camp's agent gets its own name.
            _fsm = GameEntry.Fsm.CreateFsm("AIAgent" + campId,
                this, states);
        }

        public void Start()
        {
            _fsm.Start(Utility.Assembly.GetType(stateNames[0]));
        }

        public void StopAndDstroy()
        {
            GameEntry.Fsm.DestroyFsm(_fsm);
        }
    }
}
