/*
 * Pairs a City with a boolean IsStop flag.
 */
namespace PrivoNix
{
    public class StopData
    {
        public City Citys;

        public bool IsStop;
    }
}
