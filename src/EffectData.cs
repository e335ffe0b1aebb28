/*
 * Entity data for effects, adding nothing beyond id, type, position, rotation and scale.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    public class EffectData : EntityData
    {
        public EffectData(int entityId, int typeId) : base(entityId, typeId)
        {
        }
    }
}
