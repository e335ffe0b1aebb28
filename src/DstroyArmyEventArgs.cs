/*
 * Describes an army destroyed on a move between two cities for one camp, as a pooled framework
 * event that subscribers pick out by EventId. Create is the entry point: it takes an instance from
 * the reference pool and sets all three ids.
 */
using GameFramework;
using GameFramework.Event;

namespace PrivoNix
{
    public class DstroyArmyEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(DstroyArmyEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        /// <summary>
        /// 出发城市
        /// </summary>
        public int FromCity { get; set; }

        /// <summary>
        /// 移动目标
        /// </summary>
        public int ToCity { get; set; }

        /// <summary>
        /// 阵营
        /// </summary>
        public int CampId { get; set; }


        /// <summary>
        /// Parameter order is from, to, camp; since all three are int, swapping the two city ids
        /// still compiles.
        /// </summary>
        public static DstroyArmyEventArgs Create(int fromCityId, int toCityId, int campId)
        {
            DstroyArmyEventArgs dstroyArmyEventArgs = ReferencePool.Acquire<DstroyArmyEventArgs>();
            dstroyArmyEventArgs.FromCity = fromCityId;
            dstroyArmyEventArgs.ToCity = toCityId;
            dstroyArmyEventArgs.CampId = campId;
            return dstroyArmyEventArgs;
        }

        public override void Clear()
        {
            
        }

    }
}
