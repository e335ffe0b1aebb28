/*
 * Bridges the game to Android ad and analytics code. Show requests go to the current activity's
 * callJava with a command name and a scene id, and report events go to its SendAdEvent as one JSON
 * string. The instance registered in Awake survives scene loads and holds the pending
 * rewarded-video and full-screen callbacks until the native side calls HandleShowReawrdResult or
 * HandleFullScreenFinish. Each Send*Event method clears the shared _params dictionary and fills
 * its own keys; SendAdEvent then adds eventId and player stats read from settings before
 * serializing.
 */
using LitJson;
using System;
using UnityEngine;

namespace MelneTec
{
    /// <summary>
    /// Plain data holder; SendShowRewardAdEvent turns each int field into a string under the same
    /// key name, and eventId is not copied.
    /// </summary>
    public class RewardAdParam
    {
        public int adPoint;
        public int sceneId;
        public int videoId;
        public int isFetchOk;
        public int isPlayOk;
        public string eventId;

    }

    public class FullScreenAdParam
    {
        public int adPoint;
        public int videoId;
        public int isFetchOk;
        public int isPlayOk;
        public string eventId;
    }
    public class AdManager : MonoBehaviour
    {
        public static AdManager Instance;
        private AndroidJavaClass _androidBridge;
        private ADType _adType;
        private Action<string> _rewardCallback;
        private Action _fullScreenCloseCallback;
        private float interTime = 15.0f;
        private float checkBanner = 20.0f;
        float curInterTime;
        bool isInterTimeReady = false;
        float checkBannerTime;
        /// <summary>
        /// Reused buffer for event payloads; every Send*Event wrapper clears it before filling it,
        /// which SendAdEvent relies on because it uses Add.
        /// </summary>
        System.Collections.Generic.Dictionary<string, string> _params;


        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Created here, so a Send*Event call made before Awake would find it null.
            _params = new System.Collections.Generic.Dictionary<string, string>();
        }

        void ShowBanner()
        {
            ShowBannerAd("0");
        }

        public void ShowBannerAd(string sceneId)
        {

            Debug.Log("AdManager.ShowBannerAd");
            callAndroidPlayAd("showBanner",sceneId);

        }

        public void HideBannerAd()
        {

            // The bridge always takes two arguments, so hiding passes a scene id of "0".
            callAndroidPlayAd("HideBanner", "0");


        }

        public void ShowInsertAd(string sceneId)
        {
            // Acts as a one-shot gate: while the flag is false nothing is shown or logged, and
            // each pass clears it, so another insert needs the flag set again.
            if (!isInterTimeReady)
            {
                return;
            }
            isInterTimeReady = false;
            Debug.Log("AdManager.ShowInsertAd");

            callAndroidPlayAd("ShowInsert", sceneId);

        }

        public void ShowFullScreenAd(string sceneId, Action closeAction)
        {
            // Replaces any earlier pending close callback; only the latest one runs when
            // HandleFullScreenFinish arrives.
            _fullScreenCloseCallback = closeAction;
            callAndroidPlayAd("ShowFullScreen", sceneId);
        }

        /// <summary>
        /// 激励视频是否已经准备好
        /// </summary>
        public bool IsRewardADReady()
        {
            // Always reports ready; nothing asks the native side here.
            return true;
        }

        /// <summary>
        /// 观看激励视频
        /// </summary>
        public void ShowRewardedAd(string sceneId, ADType adType, Action<string> rewardAction)
        {
            _adType = adType;
            // Overwrites any pending reward callback, so if two requests overlap only the second
            // caller receives the result.
            _rewardCallback = rewardAction;

            callAndroidPlayAd("ShowRewardVideoAd",sceneId);
            Debug.Log(string.Format("AdManager.ShowRewardedAd adType = {0}", adType));
        }


        /// <summary>
        /// 这个回调是Native回调过来的，处理激励视频结果
        /// </summary>
        public void HandleShowReawrdResult(string result)
        {
            // A result that arrives with no pending callback is ignored, and clearing after the
            // call drops a duplicate result for the same request.
            if (_rewardCallback != null)
            {
                _rewardCallback(result);
                _rewardCallback = null;
                Debug.Log(string.Format("AdManager.HandleShowReawrdResult result = {0}", result));
            }
        }


        public void HandleFullScreenFinish(string message)
        {

            // Same one-shot pattern as the reward result; the message text itself is not read.
            if (_fullScreenCloseCallback != null)
            {
                _fullScreenCloseCallback();
                _fullScreenCloseCallback = null;

            }

        }

        public void GetCommonParameter()
        {

            // Reads stored player stats and adds them under report names that differ from the
            // settings keys, e.g. Player.ArmyCounts is reported as UnitLevel; Add throws
            // ArgumentException if _params already holds any of these names.
            int count = PrivoNix.GameEntry.Setting.GetInt("Player.GameCount");

            _params.Add("GameCount", count.ToString());

            count = PrivoNix.GameEntry.Setting.GetInt("Player.ArmyCounts");

            _params.Add("UnitLevel", count.ToString());

            count = PrivoNix.GameEntry.Setting.GetInt("Player.ArmyAddSpeed");

            _params.Add("SpawnSpeedLevel", count.ToString());

            count = PrivoNix.GameEntry.Setting.GetInt("Player.OutlineGold");

            _params.Add("OfflineincomeLevel", count.ToString());

            string str = PrivoNix.GameEntry.Setting.GetString("Player.Buliding");

            _params.Add("CurrentBuilding", str);

            str = PrivoNix.GameEntry.Setting.GetString("Player.Army");

            _params.Add("CurrentSolider", str);


            str = PrivoNix.GameEntry.Setting.GetString("Player.ArmyColor");

            _params.Add("CurrentColor", str);


        }


        public void SendAdEvent(string eventName)
        {
            // Uses Add, so the dictionary must not already contain eventId; every wrapper clears
            // it first, and a second direct call without Clear would throw ArgumentException.
            _params.Add("eventId", eventName);
            GetCommonParameter();
            // The JSON carries both the event keys and the common player fields, e.g. EnterBattle
            // with stageId 3 yields stageId "3", eventId "EnterBattle", GameCount and the other
            // stats.
            var json = JsonMapper.ToJson(_params);
            callReportEvent(json);
        }

        public void SendEnterGameEvent()
        {
            _params.Clear();
            SendAdEvent("EnterGame");
        }


        public void SendEnterBattleEvent(int stageId)
        {
            _params.Clear();  //进入战斗事件
            _params["stageId"] = stageId.ToString();
            SendAdEvent("EnterBattle");
        }

        public void SendStageSettlementEvent(int result, string rewards, int duration)
        {

            _params.Clear();  //关卡结果事件
            _params["rt"] = result.ToString();
            // Null and empty both become "", so the reward key is always present as a string.
            _params["reward"] = (rewards == null || rewards == string.Empty) ? "" : rewards;
            _params["duration"] = duration.ToString();
            SendAdEvent("StageSettlement");
        }
        public void SendLevelUpEvent(int type, int result, int oldLevel, int newLevel, int way)
        {

            _params.Clear();  //属性升级事件
            _params["type"] = type.ToString();
            _params["rt"] = result.ToString();
            _params["oldLevel"] = oldLevel.ToString();
            _params["newLevel"] = newLevel.ToString();
            _params["way"] = way.ToString();
            SendAdEvent("AttributeLevelUp");
        }

        public void SendGetSkinEvent(int type, int id)
        {
            _params.Clear();  //皮肤获得事件
            _params["skin_type"] = type.ToString();
            _params["skin_id"] = id.ToString();
            SendAdEvent("GetSkin2");
        }

        public void SendGetGiftPackageEvent(string gifts)
        {
            _params.Clear();  //礼包领取
            _params["gifts"] = gifts;
            SendAdEvent("GetGiftPackage");
        }

        public void SendGetOfflineRewardsEvent(string rewards, int isx2)
        {
            _params.Clear();  // 领取离线收益
            _params["rewards"] = rewards;
            _params["x2"] = isx2.ToString();
            SendAdEvent("GetOfflineRewards");
        }

        public void SendShowRewardAdEvent(RewardAdParam dataparam)
        {
            _params.Clear();
            _params["adPoint"] = dataparam.adPoint.ToString();
            _params["videoId"] = dataparam.videoId.ToString();
            _params["isFetchOk"] = dataparam.isFetchOk.ToString();
            _params["isPlayOk"] = dataparam.isPlayOk.ToString();
            _params["sceneId"] = dataparam.sceneId.ToString();
            SendAdEvent("ShowRewardAd");
        }

        public void SendShowFullScreenAdEvent(FullScreenAdPoint dataparam)
        {
            _params.Clear();
            // The enum is reported by its numeric value, and fetch and play are always reported as
            // successful with videoId "1".
            _params["adPoint"] = ((int)dataparam).ToString();
            _params["videoId"] = "1";
            _params["isFetchOk"] = "1";
            _params["isPlayOk"] = "1";
            SendAdEvent("ShowFullScreenAd");
        }



        private void callAndroidPlayAd(string message, string sceneId)
        {
            Debug.Log("callAndroidPlayAd:" + message + "," + sceneId);
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            // Looks up the current activity on every call and invokes its callJava with the
            // command and scene id, e.g. ("ShowInsert", "40001").
            _androidBridge.GetStatic<AndroidJavaObject>("currentActivity").Call("callJava", message, sceneId);

        }

        private void callReportEvent(string json)
        {
            Debug.Log("callReportEvent:" + json);
            if (_androidBridge == null)
            {
                _androidBridge = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            }
            // Report events use a separate activity method, SendAdEvent, which takes the whole
            // JSON payload as one string.
            _androidBridge.GetStatic<AndroidJavaObject>("currentActivity").Call("SendAdEvent", json);

        }




    }
}
