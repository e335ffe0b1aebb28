/*
 * Drives the game from a console. Main boots the launch object, steps frames until the
 * LoadingPanel form is gone or Time.time reaches 10, then reads one command per input line and
 * passes it to Run. Run splits the line on spaces and dispatches on the first word: wait steps
 * frames; click, tap and type act on an open form found by its object name; drag replays a finger
 * path between two cities through the fight form's drag handlers; ad and adclose answer the ad
 * manager; pause, resume and quit send application messages; and show prints forms, cities, armies
 * and the settings file. Several commands end with one more frame step, so the game has reacted
 * before the next line is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using MelneTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace PrivoNix.Example
{
    /// <summary>
    /// Plays Unity's part on a phone: builds the launch scene's object, steps frames and turns
    /// typed commands into touches, drags, ad answers and application messages.
    /// </summary>
    public static class Launcher
    {
        /// <summary>
        /// Each step taken here advances the host by one frame of a 30 fps clock, so Wait(1) takes
        /// about 30 steps.
        /// </summary>
        public const float FrameStep = 1f / 30f;

        public static void Main(string[] args)
        {
            // Settings go to save/settings.json beside the program, and show prints this file
            // back.
            Boot(Path.Combine(AppContext.BaseDirectory, "save", "settings.json"));
            // The phone shows the loading bar until the game is ready for a touch.
            while (Form("LoadingPanel") != null && Time.time < 10)
            {
                // The cap on Time.time keeps a LoadingPanel that never closes from blocking the
                // command loop.
                EngineHost.Step(FrameStep);
            }
            string line;
            // Reads until end of input, so a piped command file runs to its end and the program
            // then exits.
            while ((line = Console.ReadLine()) != null)
            {
                // Like Unity, an exception from a pressed button's handler is logged and the game goes on.
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    // A method invoked by reflection (click) wraps its exception in a
                    // TargetInvocationException, so the inner exception is printed when there is
                    // one.
                    Console.WriteLine(e.InnerException ?? e);
                }
            }
        }

        /// <summary>
        /// The launch scene: one object with the framework components, GameEntry and AdManager.
        /// </summary>
        public static void Boot(string saveFile)
        {
            // Resets the host first, which also empties the tween list and the reference pool that
            // listen on its Resetting event, before the new launch object is built.
            EngineHost.Reset();
            SettingComponent.SaveFile = saveFile;
            GameObject launch = new GameObject("GameFramework");
            launch.AddComponent<BaseComponent>();
            launch.AddComponent<EventComponent>();
            launch.AddComponent<FsmComponent>();
            ProcedureComponent procedure = launch.AddComponent<ProcedureComponent>();
            // Only these two procedures can run; preload is entered first and switches itself to
            // ProcedureMain.
            procedure.AvailableProcedureTypeNames = new[] { typeof(ProcedurePreload).FullName, typeof(ProcedureMain).FullName };
            procedure.EntranceProcedureTypeName = typeof(ProcedurePreload).FullName;
            launch.AddComponent<DataTableComponent>();
            launch.AddComponent<SettingComponent>();
            launch.AddComponent<SoundComponent>();
            launch.AddComponent<UIComponent>();
            launch.AddComponent<EntityComponent>();
            launch.AddComponent<SceneComponent>();
            launch.AddComponent<ResourceComponent>();
            launch.AddComponent<ObjectPoolComponent>();
            // GameEntry is added after the components its Awake looks up with GetComponent on this
            // same object; if it were added earlier, those lookups would find nothing.
            launch.AddComponent<GameEntry>();
            launch.AddComponent<AdManager>();
            EngineHost.Step(FrameStep);
        }

        public static void Wait(float seconds)
        {
            for (float t = 0; t < seconds; t += FrameStep)
            {
                EngineHost.Step(FrameStep);
            }
        }

        /// <summary>
        /// The open form whose asset name is given (GameUIPanel, UIFight, ...), or null.
        /// </summary>
        public static UIFormLogic Form(string assetName)
        {
            // Matches the form's GameObject name, which show prints on each form line; if two
            // forms share a name, the first one found wins.
            return UnityEngine.Object.FindObjectsOfType<UIFormLogic>().FirstOrDefault(f => f.gameObject.name == assetName);
        }

        public static Game Game
        {
            // Null until ProcedureMain is current, for example while ProcedurePreload is still
            // loading.
            get { return (GameEntry.Procedure.CurrentProcedure as ProcedureMain)?.GetGame(); }
        }

        public static void Run(string line)
        {
            // RemoveEmptyEntries lets words be separated by several spaces, but no single word can
            // contain a space.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            // Only click, tap and type look up a form, using their second word; for every other
            // command, form stays null.
            UIFormLogic form = words.Length > 1 && (words[0] == "click" || words[0] == "tap" || words[0] == "type") ? Form(words[1]) : null;
            switch (words[0])
            {
                case "wait":
                    // Parsing with the invariant culture makes 0.5 mean half a second whatever the
                    // locale; a missing or bad number throws, and Main prints it.
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return;
                case "click" when form != null && words.Length > 2:
                    // "click F M" calls F's public parameterless instance method M; an unknown M
                    // makes GetMethod return null, so Invoke throws and Main prints the error.
                    form.GetType().GetMethod(words[2], BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes).Invoke(form, null);
                    EngineHost.Step(FrameStep);
                    return;
                case "tap" when form != null && words.Length > 2:
                    // The optional fourth word picks among active buttons of the same name,
                    // counting from 0 in hierarchy order, so "tap F B 1" presses the second B.
                    int n = words.Length > 3 ? int.Parse(words[3]) : 0;
                    form.GetComponentsInChildren<Button>().Where(b => b.gameObject.name == words[2]).ElementAt(n).onClick.Invoke();
                    EngineHost.Step(FrameStep);
                    return;
                case "type" when form != null && words.Length > 3:
                    // The third word is a child name, optionally followed by '/' and a path below
                    // it; a split count of 2 keeps any further slashes in the path for
                    // Transform.Find.
                    string[] path = words[2].Split('/', 2);
                    // Unlike tap, this search includes inactive children.
                    Transform field = form.GetComponentsInChildren<Transform>(true).First(t => t.name == path[0]);
                    (path.Length > 1 ? field.Find(path[1]) : field).GetComponent<InputField>().text = words[3];
                    // No frame step is taken after typing.
                    return;
                // Reached when the form was not found or when too few words were given, since each
                // guarded case above needs both.
                case "click":
                case "tap":
                case "type":
                    Console.WriteLine("no open form " + (words.Length > 1 ? words[1] : ""));
                    return;
                case "drag" when words.Length > 2:
                    // int.Parse throws on a non-number, and Main prints the error.
                    Drag(int.Parse(words[1]), int.Parse(words[2]));
                    return;
                case "ad" when words.Length > 1:
                    // The second word is handed to the ad manager as the reward answer string.
                    AdManager.Instance.HandleShowReawrdResult(words[1]);
                    EngineHost.Step(FrameStep);
                    return;
                case "adclose":
                    AdManager.Instance.HandleFullScreenFinish("");
                    EngineHost.Step(FrameStep);
                    return;
                case "pause":
                    EngineHost.SendApplicationPause(true);
                    return;
                case "resume":
                    EngineHost.SendApplicationPause(false);
                    return;
                case "quit":
                    // Quit pauses first, as a phone does before quitting, so GameEntry stamps
                    // Player.Outline before the quit message is sent.
                    EngineHost.SendApplicationPause(true);
                    EngineHost.SendApplicationQuit();
                    return;
                case "show":
                    Show();
                    return;
            }
            // Also reached by drag or ad lines with too few words.
            Console.WriteLine("unknown command: " + line);
        }

        /// <summary>
        /// A finger on city FROM's screen point, moved to city TO's and lifted, as the fight
        /// form's drag handlers and Input see it.
        /// </summary>
        public static void Drag(int fromCityId, int toCityId)
        {
            UIFormLogic fight = Form("UIFight");
            // Every check runs before the mouse is touched, so a bad city id leaves no finger held
            // down.
            if (fight == null || Game == null || !Game.cities.ContainsKey(fromCityId) || !Game.cities.ContainsKey(toCityId))
            {
                Console.WriteLine("no fight form or no such city");
                return;
            }
            Vector2 from = ScreenPoint(fromCityId);
            Vector2 to = ScreenPoint(toCityId);
            EngineHost.SetMouse(true, from);
            // Only the fight form object's own components receive these calls, not its children,
            // and each event is built with a null EventSystem.
            Send<IInitializePotentialDragHandler>(fight, h => h.OnInitializePotentialDrag(new PointerEventData(null) { position = from }));
            Send<IBeginDragHandler>(fight, h => h.OnBeginDrag(new PointerEventData(null) { position = from }));
            EngineHost.Step(FrameStep);
            // Five moves of one fifth each, one frame apart: a drag from (0,0) to (100,50) passes
            // (20,10), (40,20), (60,30) and (80,40) and ends on (100,50).
            for (int i = 1; i <= 5; i++)
            {
                Vector2 at = Vector2.Lerp(from, to, i / 5f);
                EngineHost.SetMouse(true, at);
                Send<IDragHandler>(fight, h => h.OnDrag(new PointerEventData(null) { position = at }));
                EngineHost.Step(FrameStep);
            }
            // End drag is sent before the mouse is released, and a last frame lets the game act on
            // the release.
            Send<IEndDragHandler>(fight, h => h.OnEndDrag(new PointerEventData(null) { position = to }));
            EngineHost.SetMouse(false, to);
            EngineHost.Step(FrameStep);
        }

        /// <summary>
        /// Where the stage camera shows a city, 20 pixels up as the fight form marks it.
        /// </summary>
        public static Vector2 ScreenPoint(int cityId)
        {
            // The camera is found by the name in the current stage's TBLevel row; if no object has
            // that name, GetComponent on null throws here.
            Camera camera = GameObject.Find(GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(Game.CurrentStageId).Camera).GetComponent<Camera>();
            Vector2 point = RectTransformUtility.WorldToScreenPoint(camera, Game.cities[cityId].transform.position);
            // 20 is added to y, so a city shown at (300,400) is touched at (300,420).
            return new Vector2(point.x, point.y + 20f);
        }

        private static void Send<T>(UIFormLogic form, Action<T> send)
        {
            // Any component on the form object that implements T gets the call, in component
            // order.
            foreach (T handler in form.GetComponents<MonoBehaviour>().OfType<T>())
            {
                send(handler);
            }
        }

        public static void Show()
        {
            foreach (UIFormLogic form in UnityEngine.Object.FindObjectsOfType<UIFormLogic>())
            {
                Console.WriteLine("form " + form.gameObject.name + " (" + form.GetType().Name + ")");
                // Empty texts are skipped, and each entry reads object name = text.
                IEnumerable<string> texts = form.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.gameObject.name + "=" + t.text);
                Console.WriteLine("  texts: " + string.Join(", ", texts));
                // Lists only buttons with at least one click listener; the names printed here are
                // the ones tap takes.
                IEnumerable<string> buttons = form.GetComponentsInChildren<Button>().Where(b => EngineHost.ListenerCount(b.onClick) > 0).Select(b => b.gameObject.name);
                Console.WriteLine("  buttons: " + string.Join(", ", buttons));
            }
            if (Game != null)
            {
                foreach (KeyValuePair<int, City> city in Game.cities)
                {
                    CityData data = city.Value.GetCityData();
                    Console.WriteLine("city " + city.Key + " camp " + data.CampId + " troops " + data.ArmyNum);
                }
                foreach (Army army in Game.ArmiesList)
                {
                    Console.WriteLine("army " + army.fromCityId + " -> " + army.toCityId + " camp " + army.Camp);
                }
            }
            // File.ReadAllText throws if the file does not exist yet, and Main prints the error.
            Console.WriteLine("settings: " + File.ReadAllText(SettingComponent.SaveFile));
        }
    }
}
