using System;
using System.IO;
using PrivoNix.Example;
using UnityGameFramework.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivoNix.Tests
{
    /// <summary>
    /// Boots the game as the example does, on a save file of its own, and records what it prints.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string SaveFile = Path.Combine(Path.GetTempPath(), "privonix-" + Guid.NewGuid().ToString("N"), "settings.json");
        private readonly StringWriter m_Output = new StringWriter();
        private readonly TextWriter m_Console = Console.Out;

        protected GameTest()
        {
            Console.SetOut(m_Output);
        }

        /// <summary>
        /// Starts the game and waits for the main menu.
        /// </summary>
        protected void Boot()
        {
            Launcher.Boot(SaveFile);
            Launcher.Wait(3);
        }

        protected static void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                Launcher.Run(command);
            }
        }

        protected static Game Game => Launcher.Game;

        protected static T Form<T>(string assetName) where T : UIFormLogic
        {
            return (T)Launcher.Form(assetName);
        }

        protected static int Gold => GameEntry.Setting.GetInt("Player.Gold");

        /// <summary>
        /// What was printed since the last call.
        /// </summary>
        protected string Output()
        {
            string text = m_Output.ToString();
            m_Output.GetStringBuilder().Clear();
            return text;
        }

        public void Dispose()
        {
            Console.SetOut(m_Console);
            Directory.Delete(Path.GetDirectoryName(SaveFile), true);
        }
    }
}
