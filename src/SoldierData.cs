/*
 * Data handed to a Soldier when shown: its camp, fanned and straight directions, speed, goal city
 * id, the owning Army and the wave number.
 */
using GameFramework.Procedure;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    public class SoldierData : EntityData
    {
        public int CampId;
        public Vector3 MoveDir { get; set; }
        public Vector3 MoveDir1 { get; set; }
        public float Speed { get; set; }
        /// <summary>
        /// хЯ║чбАчЫочЪДхЬ░
        /// </summary>
        public int GoalCity { get; set; }

        /// <summary>
        /// хЗ║хЕ╡ч╝ЦхП╖
        /// </summary>
        public int ExpeditionIndex { get; set; }
        public Army Owner { get; set; }
        public Vector3 UpDir { get; set; }
        /// <summary>
        /// Wave number set by Army.SpawnSolider; City.UnderAttack vibrates once per new value.
        /// </summary>
        public int groupId = 1;
        public SoldierData(int entityId, int typeId) : base(entityId, typeId)
        {
        }


    }

}
