/*
 * Plain record for one skin entry: its scene object, name, class, and unlock and equip flags.
 */
using UnityEngine;
namespace PrivoNix
{
    public class SkinItemData
    {
        public GameObject EnityGb;
        public string Name;
        public bool isUnlock;
        public bool IsEquipp;
        public int ItemClass;
    }
}
