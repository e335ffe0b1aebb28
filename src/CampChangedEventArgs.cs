/*
 * Carries a camp change, the old and the new camp id, as a framework event; Create fills an
 * instance taken from the reference pool, and subscribers match it through Id, which returns
 * EventId.
 */
using GameFramework;
using GameFramework.Event;

namespace PrivoNix
{
    public class CampChangedEventArgs : GameEventArgs
    {
        /// <summary>
        /// Computed once from the type's hash code, so every instance of this class reports the
        /// same id within a run.
        /// </summary>
        public static readonly int EventId = typeof(CampChangedEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        /// <summary>
        /// 原来阵营Id
        /// </summary>
        public int OldCamp { get; set; }

        /// <summary>
        /// 新阵营Id
        /// </summary>
        public int NewCamp { get; set; }


        public static CampChangedEventArgs Create(int oldCamp, int newCamp)
        {
            CampChangedEventArgs campChangedEventArgs = ReferencePool.Acquire<CampChangedEventArgs>();           
            campChangedEventArgs.OldCamp = oldCamp;
            campChangedEventArgs.NewCamp = newCamp;

            return campChangedEventArgs;
        }

        public override void Clear()
        {
            
        }
    }
}
