/*
 * Base data passed to an entity when it is shown: a fixed id and type id set at construction, plus
 * position, rotation and scale that can be changed later. The fields carry SerializeField, so
 * Unity can serialize and show them although they are private.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    [System.Serializable]
    public abstract class EntityData
    {
        [SerializeField]
        private int m_Id = 0;

        [SerializeField]
        private int m_TypeId = 0;

        /// <summary>
        /// Defaults are the origin, no rotation and unit scale.
        /// </summary>
        [SerializeField]
        private Vector3 m_Position = Vector3.zero;

        [SerializeField]
        private Quaternion m_Rotation = Quaternion.identity;

        [SerializeField]
        private Vector3 m_Scale = Vector3.one;

        public EntityData(int entityId, int typeId)
        {
            // Id is the key that the entity component uses in the shown code for ShowEntity,
            // HideEntity and HasEntity.
            m_Id = entityId;
            m_TypeId = typeId;
        }

        /// <summary>
        /// шО╖хПЦхоЮф╜Ух║ПхП╖ф╕╗щФоуАВ
        /// </summary>
        public int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// шО╖хПЦхоЮф╜УчЪДч▒╗хЮЛ ID уАВ
        /// </summary>
        public int TypeId
        {
            get
            {
                return m_TypeId;
            }
        }

        /// <summary>
        /// шО╖хПЦцИЦшо╛ч╜охоЮф╜Ух╜УхЙНф╜Нч╜оуАВ
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }

        /// <summary>
        /// шО╖хПЦцИЦшо╛ч╜охоЮф╜УцЧЛш╜муАВ
        /// </summary>
        public Quaternion Rotation
        {
            get
            {
                return m_Rotation;
            }
            set
            {
                m_Rotation = value;
            }
        }

        /// <summary>
        /// шО╖хПЦцИЦшо╛ч╜охоЮф╜УчЪДч╝йцФ╛хА╝уАВ
        /// </summary>
        public Vector3 Scale
        {
            get
            {
                return m_Scale;
            }
            set
            {
                m_Scale = value;
            }
        }
    }
}
