/*
 * Signals that the game has started; the event carries no data, so Create only takes an instance
 * from the framework's reference pool, and subscribers match it by EventId.
 */
using GameFramework;
using GameFramework.Event;

namespace PrivoNix
{
    public class GameStartEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(GameStartEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }


        public static GameStartEventArgs Create()
        {
            GameStartEventArgs gameStartEventArgs = ReferencePool.Acquire<GameStartEventArgs>();
            return gameStartEventArgs;
        }

        public override void Clear()
        {
            
        }
    }
}
