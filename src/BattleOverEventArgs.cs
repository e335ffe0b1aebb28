/*
 * Event raised when a battle ends, carrying whether it was won; Create takes instances from
 * GameFramework's ReferencePool.
 */
using GameFramework;
using GameFramework.Event;

namespace PrivoNix
{
    //ш╡вф║Ж
    public class BattleOverEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(BattleOverEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        public bool IsWin { get;  set; }

        public static BattleOverEventArgs Create(bool isWin)
        {
            BattleOverEventArgs battleOverEventArgs = ReferencePool.Acquire<BattleOverEventArgs>();
            battleOverEventArgs.IsWin = isWin;
            return battleOverEventArgs;
        }

        /// <summary>
        /// IsWin is not reset here; Create sets it on every acquire.
        /// </summary>
        public override void Clear()
        {
        }
    }
}
