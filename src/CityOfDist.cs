/*
 * Plain pair of a city id and a distance.
 */
namespace PrivoNix
{
    public class CityOfDist
    {
        public int CityId;
        public float Dist;
    }
}
