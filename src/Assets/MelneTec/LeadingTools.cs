/*
 * Forwards named events with one string argument to the current Android activity's callJava method
 * through Unity's UnityPlayer class; iphoneVibrate sends its duration as text, e.g. 200 becomes
 * "200".
 */
using UnityEngine;


namespace Assets.MelneTec
{
    public class LeadingTools : MonoBehaviour
    {


        public static AndroidJavaClass _androidBridge;


        void Start()
        {

        }

        void Update()
        {

        }



        public static void iphoneVibrate(long milliseconds)
        {

            Debug.Log("iphoneVibrate");

            callAndroidEvent("iphoneVibrate", milliseconds.ToString());

        }




        public static void callAndroidEvent(string eventString, string eventArg)
        {
            // The bridge class is created on the first call and cached in the static field for all
            // later calls.
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            _androidBridge.GetStatic<AndroidJavaObject>("currentActivity").Call("callJava", eventString, eventArg);
        }

    }


}
