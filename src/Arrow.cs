/*
 * Holds an arrow GameObject, its City and an IsDelete flag.
 */
using UnityEngine;
namespace PrivoNix
{
    public class Arrow
    {
        public GameObject arrow;
        public bool IsDelete;
        public City city;
    }
}
