using UnityEngine;

namespace PrivoNix
{
    /// <summary>
    /// This behaviour defines empty Start and Update methods.
    /// </summary>
    public class GameWorld : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
