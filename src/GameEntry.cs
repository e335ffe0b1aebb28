using UnityEngine;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// Static access to the framework components that sit on the launch object beside this one.
    /// </summary>
    public class GameEntry : MonoBehaviour
    {
        public static BaseComponent Base { get; private set; }
        public static EventComponent Event { get; private set; }
        public static FsmComponent Fsm { get; private set; }
        public static ProcedureComponent Procedure { get; private set; }
        public static DataTableComponent DataTable { get; private set; }
        public static SettingComponent Setting { get; private set; }
        public static SoundComponent Sound { get; private set; }
        public static UIComponent UI { get; private set; }
        public static EntityComponent Entity { get; private set; }
        public static SceneComponent Scene { get; private set; }
        public static ResourceComponent Resource { get; private set; }
        public static ObjectPoolComponent ObjectPool { get; private set; }

        private void Awake()
        {
            Base = GetComponent<BaseComponent>();
            Event = GetComponent<EventComponent>();
            Fsm = GetComponent<FsmComponent>();
            Procedure = GetComponent<ProcedureComponent>();
            DataTable = GetComponent<DataTableComponent>();
            Setting = GetComponent<SettingComponent>();
            Sound = GetComponent<SoundComponent>();
            UI = GetComponent<UIComponent>();
            Entity = GetComponent<EntityComponent>();
            Scene = GetComponent<SceneComponent>();
            Resource = GetComponent<ResourceComponent>();
            ObjectPool = GetComponent<ObjectPoolComponent>();
        }

        /// <summary>
        /// Going to the background (which a phone also does before quitting) stamps the time as
        /// "MMddHHmm", the layout that GameUiPanelForm and OutlinePanel read back as "Player.Outline".
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Setting.SetString("Player.Outline", System.DateTime.Now.ToString("MMddHHmm"));
            }
        }
    }
}
