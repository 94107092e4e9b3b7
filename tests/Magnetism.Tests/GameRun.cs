using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DalneLio.Magnetism;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Magnetism.Tests
{
    /// <summary>
    /// A start of the game in the test's process, as the start does it: the main scene loaded and
    /// run by frames, on a data folder of its own. The game's singletons are cleared first, as a
    /// new process would have them.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public string DataDir { get; }

        public GameRun(string lang = "en_US", string dataDir = null, bool start = true)
        {
            Host.Reset();
            ClearStatics();
            DataDir = dataDir ?? Directory.CreateTempSubdirectory("magnetism").FullName;
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            Environment.SetEnvironmentVariable("LANG", lang);
            if (start) Host.LoadScene("Main");
        }

        static void ClearStatics()
        {
            foreach (var type in typeof(GameTotalManager).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters) continue;
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    var t = f.FieldType;
                    if (t == type || t.IsPrimitive || t.IsEnum || Nullable.GetUnderlyingType(t) != null)
                        f.SetValue(null, t.IsValueType ? Activator.CreateInstance(t) : null);
                }
            }
            I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
        }

        public void Run(float seconds) { Host.Run(seconds); }

        public string Show() { return Host.Show(); }

        public void Click(string path)
        {
            Assert.Null(Host.Click(path));
            Host.Frame();
        }

        public GameObject Find(string path) { return Host.Find(path); }

        /// <summary>The message of the open notice window.</summary>
        public string Notice(string window = "OKWindow(Clone)")
        {
            return Find(window + "/Panel/WindowBG/Content").GetComponent<UnityEngine.UI.Text>().text;
        }

        /// <summary>Starts at the login panel: the logo, then the loading view with its data loaded.</summary>
        public GameRun ToLogin()
        {
            Run(9f);
            return this;
        }

        /// <summary>From the login panel through the visitor login (and a first run's story) to the menu.</summary>
        public GameRun ToMenu()
        {
            ToLogin();
            if (GameSceneManager.Instance.CurrentScene == GameScene.Loading) Click("VisitorButton");
            Run(3f);
            if (GameSceneManager.Instance.CurrentScene == GameScene.Story) Click("Story0(Clone)");
            Run(3f);
            Assert.Equal(GameScene.Menu, GameSceneManager.Instance.CurrentScene);
            return this;
        }

        public void Dispose()
        {
            Host.Reset();
        }
    }
}

namespace Magnetism.Tests
{
    /// <summary>The server stand-in on a free loopback port, with the game's requests sent to it.</summary>
    public sealed class ServerRun : System.IDisposable
    {
        public Servers.StandInServer Server { get; }

        public ServerRun()
        {
            Server = new Servers.StandInServer(Servers.StandInServer.FreePort(), System.IO.Directory.CreateTempSubdirectory("servers").FullName);
            System.Environment.SetEnvironmentVariable("WWW_REDIRECT", "http://127.0.0.1:" + Server.Port);
        }

        public void Dispose()
        {
            System.Environment.SetEnvironmentVariable("WWW_REDIRECT", null);
            Server.Dispose();
        }
    }
}
