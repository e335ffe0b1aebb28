/*
 * Shows a reward panel for the shop item that unlocks at the player's current level, and lets the
 * player take it for free or through a rewarded ad. OnOpen loads the saved building, army and
 * color lists from settings and finds the matching shop row. It starts an asynchronous load of the
 * item's image and builds a row of progress bars with ReBar. OnUpdate then applies the loaded
 * sprite once and animates the last bar until it is full, which reveals the video button and, five
 * seconds later, the close button. Video and Leave mark the last entry of the matching saved list
 * as obtained, save it, close the panel and bring back the main UI.
 */
using GameFramework.Resource;
using GameFramework.UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using LitJson;








namespace PrivoNix
{
     public class BoxGetPanel:UGuiForm
    {
         /// <summary>
         /// Label that shows the player's current gold, set once in OnOpen.
         /// </summary>
         public Text m_Gold;
         /// <summary>
         /// Three alternative bar groups; ReBar activates exactly one of them, chosen by how many
         /// levels separate this item from the previous one.
         /// </summary>
         public GameObject BarObj1;
         public GameObject BarObj2;
         public GameObject BarObj3;
         /// <summary>
         /// Image that receives the loaded item sprite in OnUpdate.
         /// </summary>
         public GameObject ToolImage;
         /// <summary>
         /// Bars taken from the active group, in order; every bar but the last starts full, and
         /// OnUpdate fills only the last one.
         /// </summary>
         public List<Image> AddRewark;
         public Button VideoBtn;
         public Button CloseBtn;


         private int PlayerLevel;            //玩家当前的等级
         /// <summary>
         /// Fill rate of the last bar, in fill units per second; 1 means about one second from
         /// empty to full.
         /// </summary>
         private float Speed;
         /// <summary>
         /// Written by the asset load callback and read by OnUpdate, so the image is only updated
         /// on the frame after loading finishes.
         /// </summary>
         Sprite tempSprite;
         private List<PlayerBuildings> PBS;
         private List<PlayerArmys> PAS;
         private List<PlayerArmyColors> PACS;
         LoadAssetCallbacks _loadAssetCallbacks;
         bool IsOk;
         string ToolName;  //获取道具的名称
         int TypeId;        //表示什么类型  1，建筑  2，军队，3，颜色
         bool IsLeave;
         /// <summary>
         /// Becomes true once the last bar is full, and starts the close-button timer.
         /// </summary>
         bool openClose;
         float time;
         float closetime;
         /// <summary>
         /// Only passes initialization to the base form.
         /// </summary>
         protected override void OnInit(object userData)
         {
             base.OnInit(userData);
         }
        



         /// <summary>
         /// Resets all per-opening state before the asynchronous sprite load starts, so a reused
         /// panel does not keep the previous item, bars or timers.
         /// </summary>
         protected override void OnOpen(object userData)
         {
             base.OnOpen(userData);
             DoFadeAction(0f);
             GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
             // Both buttons are re-enabled here because Video1 disables the video button after a
             // completed ad; both stay hidden until OnUpdate reveals them.
             VideoBtn.enabled = true;
             CloseBtn.enabled = true;
             VideoBtn.gameObject.SetActive(false);
             CloseBtn.gameObject.SetActive(false);
             // Each list is stored in settings as a JSON array, and the reward methods write it
             // back under the same key.
             string _Bulidings = GameEntry.Setting.GetString("Player.Bulidings");
             PBS = JsonConvert.DeserializeObject<List<PlayerBuildings>>(_Bulidings);

             string _Armys = GameEntry.Setting.GetString("Player.Armys");
             PAS = JsonConvert.DeserializeObject<List<PlayerArmys>>(_Armys);

             string _ArmyColors = GameEntry.Setting.GetString("Player.ArmyColors");
             PACS = JsonConvert.DeserializeObject<List<PlayerArmyColors>>(_ArmyColors);

             // Resets the Player.Pieces setting to 0 every time the panel opens.
             GameEntry.Setting.SetInt("Player.Pieces", 0);

             openClose = false;
             closetime=0;

             IsLeave = false;
             BarObj1.SetActive(false);
             BarObj2.SetActive(false);
             BarObj3.SetActive(false);
             Speed = 1f;
             IsOk = true;
             tempSprite = null;
             int gold = GameEntry.Setting.GetInt("Player.Gold");     //当前金币
             PlayerLevel = GameEntry.Setting.GetInt("Player.Level");             //玩家当前等级
             m_Gold.text = gold.ToString();

             time = 0;
             int UnLockLevel =0;       //道具需要的解锁等级
             int ToolLevelBef =0;       //道具需要的前一级等级
             int DisNeedLevel=0;       //需要升级几次能升到解锁等级
             TBShop[] dataRowBase = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();

             AddRewark = new List<Image>();
             ToolName =null;
             // Starts at 1 so that row i-1 always exists when the previous unlock level is read;
             // row 0 can never be the match.
             for (int i = 1; i < dataRowBase.Length; i++)
             {
                 if (dataRowBase[i].LevelUnlock == PlayerLevel)                //按等级找到道具
                 {
                     UnLockLevel = dataRowBase[i].LevelUnlock;
                     ToolName = dataRowBase[i].Prefab;
                     TypeId = dataRowBase[i].ItemType;
                     ToolLevelBef = dataRowBase[i-1].LevelUnlock;
                     break;

                 }
             }           

             // Example: a match at unlock level 10 whose previous row unlocks at 7 gives 3 bars.
             // With no match, both values stay 0, no bars are built, and OnUpdate shows the video
             // button on the first frame.
             DisNeedLevel = UnLockLevel - ToolLevelBef;


             // The callback object is stored in a field and passed to the resource manager;
             // success sets tempSprite and failure only logs.
             _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess, OnLoadFailed);
             GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas("ShopPanel/" + ToolName), _loadAssetCallbacks);


             ReBar(DisNeedLevel);         //获取道具


         }
         /// <summary>
         /// In editor resource mode the asset comes back as a Texture2D, so a centered-pivot sprite
         /// covering the whole texture is built from it; otherwise the asset is already a Sprite.
         /// Either way the sprite is renamed to the item name, because OnUpdate reads the name
         /// prefix.
         /// </summary>
         private void OnLoadSuccess(string assetName, object asset, float duration, System.Object userData)
         {
             if (GameEntry.Base.EditorResourceMode)
             {
                 Texture2D myTexture = (Texture2D)asset;
                 tempSprite = UnityEngine.Sprite.Create(myTexture, new Rect(0, 0, myTexture.width, myTexture.height), new Vector2(0.5f, 0.5f));

                 tempSprite.name =ToolName;



             }
             else
             {
                 tempSprite = (Sprite)asset;
                 tempSprite.name = ToolName;

             }
         }
         private void OnLoadFailed(string assetName, LoadResourceStatus status, string errorMessage, System.Object userData)
         {
             Debug.Log("加载失败+" + assetName);
         }
         /// <summary>
         /// Each frame this applies a newly loaded sprite, runs the close-button timer, and fills
         /// the last bar.
         /// </summary>
         protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
         {
             base.OnUpdate(elapseSeconds, realElapseSeconds);



             // IsOk and the sprite are reset on every open, so this opening's sprite is applied to
             // the image once, when it has loaded, rather than every frame.
             if (tempSprite != null && IsOk == true)
             {
                 // SetNativeSize resizes the image to the sprite's pixel size before the scale
                 // below is applied.
                 ToolImage.GetComponent<Image>().sprite = null;
                 ToolImage.GetComponent<Image>().sprite = tempSprite;
                 ToolImage.GetComponent<Image>().SetNativeSize();
                 string PlayerColor = GameEntry.Setting.GetString("Player.ArmyColor");                   //获取玩家颜色
                 // The player's color setting is stored as a string and parsed as the TBPropColor
                 // row id; a non-numeric value makes int.Parse throw.
                 TBPropColor dataRow = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(int.Parse(PlayerColor));


                 string prefix = "";

                 // The length check protects Substring, which would throw on names shorter than
                 // four characters.
                 if (tempSprite.name.Length > 4)
                 {
                     prefix = tempSprite.name.Substring(0, 4);
                     Debug.Log(name);
                 }

                 // Sprites whose name starts with "City" are shown at 0.4 scale; all others are
                 // reset to full scale, because the image is reused across openings.
                 if (prefix == "City")
                 {
                     ToolImage.GetComponent<RectTransform>().localScale = new Vector3(0.4f, 0.4f, 1f);
                 }
                 else
                 {
                     ToolImage.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                 }
                 // Any name longer than four characters is tinted with the CityColor hex string
                 // from the color row; shorter names are shown untinted in white.
                 if (tempSprite.name.Length > 4)
                 {
                     Color cityColor;
                     ColorUtility.TryParseHtmlString("#" + dataRow.CityColor, out cityColor);
                     ToolImage.GetComponent<Image>().color = cityColor;


                 }
                 else
                 {
                     ToolImage.GetComponent<Image>().color = Color.white;


                 }
                 IsOk = false;
             }

             if(openClose==true)
             {
                 // Uses Time.deltaTime directly; the close button appears once more than 5 seconds
                 // have passed after the last bar filled.
                 closetime += Time.deltaTime;
                 if(closetime>5f)
                 {
                     CloseBtn.gameObject.SetActive(true);
                 }
             }
             // Unity clamps Image.fillAmount to the 0..1 range, so repeated adding ends at exactly
             // 1 and this branch is then taken on every later frame.
             if (AddRewark.Count == 0 || AddRewark == null || AddRewark[AddRewark.Count - 1].fillAmount == 1)
             {

              

                 VideoBtn.gameObject.SetActive(true);
                 openClose = true;

             }
             else
             {
                 AddRewark[AddRewark.Count - 1].fillAmount += Time.deltaTime * Speed;
             }


         }
         protected override void OnClose(bool isShutdown, object userData)
         {
             base.OnClose(isShutdown, userData);

             StopAllCoroutines();
             AddRewark.Clear();
             
        }

         /// <summary>
         /// Resuming only makes the form visible again; none of the state set in OnOpen is
         /// reloaded.
         /// </summary>
         protected override void OnResume()
         {
             base.Visible = true;
         }
        

        

        
        /// <summary>
        /// 看视频
        /// </summary>
         public void Video()
         {


             // Plays the click sound from audio row 11 only when sound effects are enabled in
             // settings.
             if (GameEntry.Setting.GetBool("Player.SoundEffect") == true)
             {
                
                 TBAudio dataRow = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(11);         //播放奖励面板声音
                 PlayUISound(dataRow.AudioName);
             }

             // The callback receives the ad result as a string, which Video1 parses as an integer.
             MelneTec.AdManager.Instance.ShowRewardedAd("10006", MelneTec.ADType.Get_Gift_Package,(s) =>

           {

               Video1(s);

           });


         }




        

        /// <summary>
        /// 看完广告
        /// </summary>
         public void Video1(string result)
         {

             // A result that does not parse as an integer makes int.Parse throw before any reward
             // or report is sent.
             int resultNum = int.Parse(result);
             if(resultNum == (int)MelneTec.PlayAdReslut.IsComplete)
             {
                 // Disabling the Button component stops it from responding to further clicks for
                 // the rest of this opening.
                 VideoBtn.enabled = false;
                 if (TypeId == 1)
                 {
                     // The item is treated as the last entry of the saved list; it is marked
                     // unlocked and obtained, and also becomes the selected building.
                     PBS[PBS.Count - 1].IsUnlock = true;
                     PBS[PBS.Count - 1].IsGet = true;

                   
                     GameEntry.Setting.SetString("Player.Buliding", PBS[PBS.Count - 1].Name);


                     TBShop[] dataRowBase = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();

                    
                     // The shop row whose Prefab matches the item name supplies the Id for the
                     // gift-package event; if no row matches, no event is sent.
                     for (int i = 0; i < dataRowBase.Length; i++)
                     {
                         if (PBS[PBS.Count - 1].Name == dataRowBase[i].Prefab)
                         {
                             int j = dataRowBase[i].Id;
                             MelneTec.AdManager.Instance.SendGetGiftPackageEvent(j.ToString());

                             break;

                         }
                     }




                     // Saving under the same key OnOpen read makes the unlock persist.
                     string playerBulidings = JsonConvert.SerializeObject(PBS);
                     GameEntry.Setting.SetString("Player.Bulidings", playerBulidings);

                 }
                 else if (TypeId == 2)
                 {


                     // Same steps as the building branch, applied to the saved army list and the
                     // selected-army setting.
                     PAS[PAS.Count - 1].IsUnlock = true;
                     PAS[PAS.Count - 1].IsGet = true;
                    
                     GameEntry.Setting.SetString("Player.Army", PAS[PAS.Count - 1].Name);

                     TBShop[] dataRowBase = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();
                   
                     for (int i = 0; i < dataRowBase.Length; i++)
                     {
                         if (PAS[PAS.Count - 1].Name == dataRowBase[i].Prefab)
                         {
                             int j = dataRowBase[i].Id;
                             MelneTec.AdManager.Instance.SendGetGiftPackageEvent(j.ToString());

                             break;

                         }
                     }
                     string playerArmys = JsonConvert.SerializeObject(PAS);

                     GameEntry.Setting.SetString("Player.Armys", playerArmys);

                    


                 }
                 else if (TypeId == 3)
                 {
                     // Same steps again for the color list; the selected color set here is the row
                     // id OnUpdate later parses for the tint.
                     PACS[PACS.Count - 1].IsUnlock = true;
                     PACS[PACS.Count - 1].IsGet = true;

                    
                     GameEntry.Setting.SetString("Player.ArmyColor", PACS[PACS.Count - 1].Name);

                     TBShop[] dataRowBase = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();
                     
                     for (int i = 0; i < dataRowBase.Length; i++)
                     {
                         if (PACS[PACS.Count - 1].Name == dataRowBase[i].Prefab)
                         {
                             int j = dataRowBase[i].Id;
                             MelneTec.AdManager.Instance.SendGetGiftPackageEvent(j.ToString());

                             break;

                         }
                     }

                     string playerArmyColors = JsonConvert.SerializeObject(PACS);

                     GameEntry.Setting.SetString("Player.ArmyColors", playerArmyColors);

                    

                 }

                 IsLeave = true;

                 // The panel is closed before the main UI is reopened, and this assumes the
                 // current procedure is ProcedureMain.
                 Close(true, false);

                 Game _Game=((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();

                 _Game.OpenMainUI(true,true);

                 _Game.ResetCamera();
             }

             // This report is sent for every ad result, not only completed ones: a positive result
             // counts as fetched, and only the completion value counts as played.
             MelneTec.RewardAdParam rewardAdParam = new MelneTec.RewardAdParam();
             rewardAdParam.adPoint = 20004;
             rewardAdParam.sceneId = 10006;
             rewardAdParam.videoId = 1;
             rewardAdParam.isFetchOk = resultNum > 0 ? 1 : 0;
             rewardAdParam.isPlayOk = resultNum == (int)MelneTec.PlayAdReslut.IsComplete ? 1 : 0;
             MelneTec.AdManager.Instance.SendShowRewardAdEvent(rewardAdParam);


         }
        /// <summary>
        /// 免费
        /// </summary>
         public void Leave()
         {

             // Plays the sound from audio row 1 when sound effects are enabled.
             if (GameEntry.Setting.GetBool("Player.SoundEffect") == true)
             {
               
                 TBAudio dataRow = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                 PlayUISound(dataRow.AudioName);
             }

            if (TypeId == 1)
            {

                // The free path only marks the item as obtained; unlike Video1 it does not set
                // IsUnlock or change the player's selected building, army or color.
                PBS[PBS.Count - 1].IsGet = true;
                string playerBulidings = JsonConvert.SerializeObject(PBS);
                GameEntry.Setting.SetString("Player.Bulidings", playerBulidings);

            }
            else if (TypeId == 2)
            {
                PAS[PAS.Count - 1].IsGet = true;
                string playerArmys = JsonConvert.SerializeObject(PAS);

                GameEntry.Setting.SetString("Player.Armys", playerArmys);

            }
            else if (TypeId == 3)
            {
                PACS[PACS.Count - 1].IsGet = true;

                string playerArmyColors = JsonConvert.SerializeObject(PACS);

                GameEntry.Setting.SetString("Player.ArmyColors", playerArmyColors);

            }

            Close(true, false);

            Game _Game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();

            _Game.OpenMainUI(true, true);

            _Game.ResetCamera();

            // A full-screen ad is shown when the saved game count is a multiple of 5, which
            // includes a count of 0.
            if (GameEntry.Setting.GetInt("Player.GameCount") % 5 == 0)
            {

                MelneTec.AdManager.Instance.ShowFullScreenAd("10006", null);
                MelneTec.AdManager.Instance.SendShowFullScreenAdEvent(MelneTec.FullScreenAdPoint.Gift);
            }
            
        }
         /// <summary>
         /// A count of 3 uses BarObj1, 4 uses BarObj2, and any other value, including 0, uses
         /// BarObj3.
         /// </summary>
         public void ReBar(int DisNeedLevel)
         {
             GameObject barGroup=null;
            

             if (DisNeedLevel == 3)              //根据相关需要的次数加载（显示的条数不同）
             {
                 BarObj1.SetActive(true);
                 BarObj2.SetActive(false);
                 BarObj3.SetActive(false);
                 barGroup = BarObj1;

                 

             }
             else if (DisNeedLevel == 4)
             {
                 BarObj1.SetActive(false);
                 BarObj2.SetActive(true);
                 BarObj3.SetActive(false);
                 barGroup = BarObj2;
             }
             else
             {
                 BarObj1.SetActive(false);
                 BarObj2.SetActive(false);
                 BarObj3.SetActive(true);
                 barGroup = BarObj3;
             }


             // The group must have children named Bar1 up to BarN; if one is missing, Find returns
             // null and GetComponent throws. Example: N = 3 gives Bar1 and Bar2 full and Bar3
             // empty.
             for (int i=0;i<DisNeedLevel;i++)            //生成显示条
             {
                 string barName = "Bar";
                 barName = barName+(i+1).ToString();
                 Image _Image = barGroup.transform.Find(barName).GetComponent<Image>();
                 _Image.gameObject.SetActive(true);

                 _Image.fillAmount = 1;
                 if (i == DisNeedLevel - 1)
                 {
                     _Image.fillAmount = 0f;
                 }
                 AddRewark.Add(_Image);
             }
         }
         public void LeaveIn()
         {

         }

        
    }
}
