/*
 * Per-camp record holding a camp id, ArrmyCount, an ArrmyColor string, an interpolation value and
 * two UI objects.
 */
using UnityEngine;

namespace PrivoNix
{
    public class CampData
    {
        public int CampID;
        /// <summary>
        /// 兵
        /// </summary>
        public int ArrmyCount;
        /// <summary>
        /// 颜色
        /// </summary>
        public string ArrmyColor;

        public float lerpVelue;

        public GameObject UiEntry;

        public GameObject UiEntryInterval;
    }
}
