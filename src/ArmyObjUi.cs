/*
 * Pairs a GameObject named Entity with a City reference.
 */
using UnityEngine;
namespace PrivoNix
{
    public class ArmyObjUi
    {
        public GameObject Entity;

        public City city;
    }
}
