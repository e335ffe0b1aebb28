using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// Base of the game's entities: on show the transform takes the pose of its EntityData.
    /// </summary>
    public abstract class Entity : EntityLogic
    {
        protected override void OnShow(object userData)
        {
            base.OnShow(userData);
            EntityData data = (EntityData)userData;
            transform.position = data.Position;
            transform.rotation = data.Rotation;
            transform.localScale = data.Scale;
        }
    }
}
