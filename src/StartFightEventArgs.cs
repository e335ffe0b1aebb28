/*
 * Describes a fight between two cities for one camp, as a pooled framework event that subscribers
 * pick out by EventId. It holds the same three ids as DstroyArmyEventArgs but has a separate
 * EventId computed from its own type.
 */
using GameFramework;
using GameFramework.Event;

namespace PrivoNix
{
    public class StartFightEventArgs : GameEventArgs
    {

        public static readonly int EventId = typeof(StartFightEventArgs).GetHashCode();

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
        /// Arguments go from, to, camp, in the same order as the properties above.
        /// </summary>
        public static StartFightEventArgs Create(int fromCityId,int toCityId, int campId)
        {
            StartFightEventArgs startFightEventArgs = ReferencePool.Acquire<StartFightEventArgs>();
            startFightEventArgs.FromCity = fromCityId;
            startFightEventArgs.ToCity = toCityId;
            startFightEventArgs.CampId = campId;
            return startFightEventArgs;
        }

        public override void Clear()
        {
            
        }
    }
}
