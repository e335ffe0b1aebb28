/*
 * Announces that a named player attribute took a new value, as a pooled framework event that
 * subscribers match by EventId.
 */
using GameFramework;
using GameFramework.Event;

namespace PrivoNix
{
    public class PlayerAttributeChanged : GameEventArgs
    {
        public static readonly int EventId = typeof(PlayerAttributeChanged).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public string Name
        {
            get;set;
        }

        /// <summary>
        /// Typed as object, so subscribers must cast it to the attribute's real type, and value
        /// types are boxed when passed to Create.
        /// </summary>
        public object Value
        {
            get;set;
        }

        public static PlayerAttributeChanged Create(string name , object value)
        {
            PlayerAttributeChanged playerAttributeChanged = ReferencePool.Acquire<PlayerAttributeChanged>();
            playerAttributeChanged.Name = name;
            playerAttributeChanged.Value = value;

            return playerAttributeChanged;
        }

        public override void Clear()
        {
           
        }
    }
}
