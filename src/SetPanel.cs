/*
 * Runs a settings panel that shows three stored on/off preferences (vibration, music and sound
 * effects) as sliders snapped to 0 or 1, with each handle's sprite switched between a gray and a
 * yellow image. OnOpen reads the three flags from the setting store and starts loading both
 * sprites asynchronously. OnUpdate waits for the yellow sprite before painting the sliders once.
 * After that, on each mouse release it compares every slider with its cached flag and toggles any
 * that differ. Each Set method flips its field, writes it back to settings and repaints. The music
 * and effect toggles also stop or restart sounds in the "Scene" and "UI" sound groups.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using GameFramework.Sound;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;


namespace PrivoNix
{
    public class SetPanel : UGuiForm
    {
   
        [SerializeField] public GameObject Content;
        [SerializeField] public GameObject ShockHandle;
        [SerializeField] public GameObject MucsicHandle;
        [SerializeField] public GameObject SoundEffectHandle;

        [SerializeField] public Slider Shock;
        [SerializeField] public Slider Mucsic;
        [SerializeField] public Slider SoundEffect;

        [SerializeField] public Button btnYs;

        /// <summary>
        /// Shared by both LoadAsset calls in OnOpen; OnLoadSuccess tells the two results apart by
        /// asset name.
        /// </summary>
        private LoadAssetCallbacks _loadAssetCallbacks;
   
    
        public float ScaleCount;
        public float ScaleTime;
        /// <summary>
        /// Cached copies of the three settings; the Set methods write each change back to the
        /// setting store so the two stay equal.
        /// </summary>
        private bool shock;
        private bool music;
        private bool effect;
        /// <summary>
        /// Stays true from OnOpen until the first repaint after the yellow sprite arrives; while it
        /// is true, mouse releases are ignored so slider positions from before the repaint are not
        /// read as user changes.
        /// </summary>
        private bool IsFirst;
        private Sprite TempSprite;
        private Sprite GraySprite;
        private Sprite YellowSprite;


        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            DoFadeAction(1.0f);
            GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            shock = GameEntry.Setting.GetBool("Player.Shock");
            music = GameEntry.Setting.GetBool("Player.Music");
            effect = GameEntry.Setting.GetBool("Player.SoundEffect");
            Debug.Log("shock+"+shock);
            Debug.Log("shock+"+music);
            Debug.Log("shock+"+effect);
            // Reset on every open so the sliders are repainted from the freshly read flags each
            // time the panel is shown.
            IsFirst = true;
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess,OnLoadFailed);
            GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas("SePanel/point"),_loadAssetCallbacks);
            GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas("SePanel/pointye"),_loadAssetCallbacks);
        }
        

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            StopAllCoroutines();
        }
        
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // Only the yellow sprite gates the one-time repaint; once it has run, IsFirst turns
            // false and the block is skipped on later frames.
            if (IsFirst && YellowSprite!=null)
            {
                ReShock();
                ReMucsic();
                ReSoundEffect();
                IsFirst = false;
            }
            // Slider values are only ever written as 0 or 1. For example, if shock is true and a
            // drag leaves Shock.value at 0.6, then 0.6 != 1, so SetShock flips shock to false and
            // ReShock snaps the slider to 0.
            if (Input.GetMouseButtonUp(0)&&!IsFirst)
            {
                if (shock==true)
                {
                    if (Shock.value!=1)
                    {
                        SetShock();
                    }
                }
                else
                {
                    if (Shock.value!=0)
                    {
                        SetShock();
                    }
                }

                if (music==true)
                {
                    if (Mucsic.value!=1)
                    {
                        SetMusic();
                    }
                }
                else
                {
                    if (Mucsic.value!=0)
                    {
                        SetMusic();
                    }
                }
                
                if (effect==true)
                {
                    if (SoundEffect.value!=1)
                    {
                        SetEffect();
                    }
                }
                else
                {
                    if (SoundEffect.value!=0)
                    {
                        SetEffect();
                    }
                }
            }
        }
        
        /// <summary>
        /// In editor resource mode the asset arrives as a Texture2D, so a sprite covering the whole
        /// texture with a centered pivot is built from it; otherwise the asset is cast directly to
        /// Sprite.
        /// </summary>
        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
         
            if (GameEntry.Base.EditorResourceMode)
            {
                Texture2D texture2D = (Texture2D) asset;
                TempSprite = Sprite.Create(texture2D,new Rect(0f,0f,texture2D.width,texture2D.height),new Vector2(.5f,.5f));
            }
            else
            {
                TempSprite = (Sprite) asset;
            }

            // Any asset whose name is not the gray point image is stored as the yellow sprite.
            if (assetName== "Assets/GameAssets/UI/Atlas/SePanel/point.png")
            {
                GraySprite = TempSprite;
                
            }
            else
            {
                YellowSprite = TempSprite;
            }
        }
        
        private void OnLoadFailed(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            Debug.Log("加载失败+"+assetName);
        }


        /// <summary>
        /// 隐私协议
        /// </summary>
        public void Privacy()
        {
            // The click sound, row 1 of the TBAudio table, plays only while sound effects are
            // enabled in settings.
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio Data = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                PlayUISound(Data.AudioName);
            }
            Application.OpenURL("http://www.game-studio.example/privacy.html");
        }

        /// <summary>
        /// Only makes the form visible again and does not call the base OnResume.
        /// </summary>
        protected override void OnResume()
        {
            Visible = true;
        }
        

        /// <summary>
        /// Closes this panel and opens GameUIPanel in the default UI group, then plays the click
        /// sound.
        /// </summary>
        public void Leave()
        {
            Close(true, false);
                GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("GameUIPanel"), Constant.UIGroupNames.DefaultGroup, true);
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio Data = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                PlayUISound(Data.AudioName);
            }
        }

        public void SetShock()
        {
            shock = !shock;
            GameEntry.Setting.SetBool("Player.Shock", shock);
            ReShock();
        }
        /// <summary>
        /// After the flip, turning music off stops every loaded sound in the "Scene" group. Turning
        /// it on starts TBAudio row 5 looping in that group; the setting read in that branch was
        /// just written as true.
        /// </summary>
        public void SetMusic()
        {
            music = !music;
            
            GameEntry.Setting.SetBool("Player.Music", music);
            ReMucsic();

            if (music==false)
            {
                GameEntry.Sound.GetSoundGroup("Scene").StopAllLoadedSounds();
            }
            else
            {
                if (GameEntry.Setting.GetBool("Player.Music"))
                {
                    PlaySoundParams Params = PlaySoundParams.Create();
                    Params.Loop = true;
                    TBAudio Data = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(5);
                    string Sound = AssetUtility.GetUISoundAsset(Data.AudioName);
                    GameEntry.Sound.PlaySound(Sound,"Scene",Params);
                }
            }
        }
        
        /// <summary>
        /// Turning effects off stops all loaded sounds in the "UI" group, including any click that
        /// is still playing.
        /// </summary>
        public void SetEffect()
        {
            effect = !effect;
            GameEntry.Setting.SetBool("Player.SoundEffect", effect);
            ReSoundEffect();
            if (effect==false)
            {
                GameEntry.Sound.GetSoundGroup("UI").StopAllLoadedSounds();
            }
        }

        /// <summary>
        /// Writing the slider value here keeps it equal to the flag, so the next mouse-up check in
        /// OnUpdate does not toggle the setting a second time.
        /// </summary>
        public void ReShock()
        {
            if (shock)
            {
                Shock.value = 1;
                ShockHandle.GetComponent<Image>().sprite = YellowSprite;
            }
            else
            {
                Shock.value = 0;
                ShockHandle.GetComponent<Image>().sprite = GraySprite;
                
            }
        }
        
        public void ReMucsic()
        {
            if (music)
            {
                Mucsic.value = 1;
                MucsicHandle.GetComponent<Image>().sprite = YellowSprite;
            }
            else
            {
                Mucsic.value = 0;
                MucsicHandle.GetComponent<Image>().sprite = GraySprite;
                
            }
        }
        
        public void ReSoundEffect()
        {
            if (effect)
            {
                SoundEffect.value = 1;
                SoundEffectHandle.GetComponent<Image>().sprite = YellowSprite;
            }
            else
            {
                SoundEffect.value = 0;
                SoundEffectHandle.GetComponent<Image>().sprite = GraySprite;
                
            }
        }
        
       
       
        /// <summary>
        /// Toggles vibration, then plays the click sound if effects are on. Haptics follow the new
        /// flag only on devices that support them; on other devices they are always set inactive.
        /// </summary>
        public void OutShockClick()
        {
            Debug.Log("执行点击");
            SetShock();
            Debug.Log("shock"+shock);
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio Data = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                PlayUISound(Data.AudioName);
            }
            if (MMVibrationManager.HapticsSupported())
            {
                MMVibrationManager.SetHapticsActive(shock);
            }
            else
            {
                MMVibrationManager.SetHapticsActive(false);
            }
        }
        
        /// <summary>
        /// Toggles music; the click sound is checked against the effects setting, not the music
        /// setting.
        /// </summary>
        public void OutMusicClick()
        {
            Debug.Log("执行点击");

            SetMusic();
            Debug.Log("shock"+music);
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio Data = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                PlayUISound(Data.AudioName);
            }
        }
        
        /// <summary>
        /// The effects setting is read after the toggle, so switching effects on plays the click
        /// and switching them off does not.
        /// </summary>
        public void OutEffectClick()
        {
            Debug.Log("执行点击");

            SetEffect();
            Debug.Log("shock"+effect);
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio Data = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                PlayUISound(Data.AudioName);
            }
        }
    }
}
