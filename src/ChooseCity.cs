/*
 * Holds a chosen City together with a 2D position.
 */
using UnityEngine;

namespace PrivoNix
{
    public class ChooseCity
    {
        public City choosecity;
        public Vector2 pos;
    }
}
