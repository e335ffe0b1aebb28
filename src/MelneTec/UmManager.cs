using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace MelneTec
{
    /// <summary>
    /// Sends analytics JSON to the activity's "sendEvent" method. The bridge class is created on
    /// first use.
    /// </summary>
    public class UmManager
    {

        public static AndroidJavaClass _androidBridge;

        /// <summary>
        /// 上报日志事件，没有参数
        /// </summary>
        public static void ReportUMEvent(string jsoncontent)
        {

            callAndroidEvent(jsoncontent);
        }


        /// <summary>
        /// 上报日志事件，有参数
        /// </summary>
        public static void sendUmEvent(string eventId, Dictionary<string, string> eventDict)
        {
            // The event id goes into a copy, so the caller's dictionary is left as it was.
            eventDict = new Dictionary<string, string>(eventDict);
            eventDict["eventId"] = eventId;
            callAndroidEvent(JsonMapper.ToJson(eventDict));


        }


        private static void callAndroidEvent(string eventJson)
        {
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            // Both public methods end here, so the payload is always a single JSON string.
            _androidBridge.GetStatic<AndroidJavaObject>("currentActivity").Call("sendEvent", eventJson);
        }
    }
}
