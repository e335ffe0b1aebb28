/*
 * Holds two GameObjects, StopObjs and AddObj, for one City.
 */
using UnityEngine;
namespace PrivoNix
{
    public class StopObj
    {
        public GameObject StopObjs;
        public GameObject AddObj;
        public City Citys;
    }
}
