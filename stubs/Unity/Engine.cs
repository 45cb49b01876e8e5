// Stand-in for the Unity engine's player loop: scenes, frames, coroutines, Invoke timers and
// deferred destruction. The host and the tests drive it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Example")]
[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pendingScene;

        public static string SceneName { get; private set; }

        public static int FrameCount { get; private set; }

        public static bool QuitRequested { get; internal set; }

        /// <summary>Every log line goes here; the host prints them, the tests read them.</summary>
        public static event Action<string> Logged;

        public static event Action<string> SceneLoaded;

        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        internal static void RequestScene(string name)
        {
            if (!builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = name;
        }

        /// <summary>Unloads the scene, keeping DontDestroyOnLoad objects, and builds the named one at once.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (GameObject go in roots.Where(go => !go.keptOnLoad).ToList())
            {
                Object.DestroyImmediate(go);
            }
            coroutines.RemoveAll(c => !c.owner);
            invokes.RemoveAll(i => !i.owner);
            SceneName = name;
            builders[name]();
            SceneLoaded?.Invoke(name);
        }

        public static IEnumerable<GameObject> Objects()
        {
            return roots.ToList().SelectMany(go => go.SelfAndDescendants());
        }

        internal static IEnumerable<Component> ActiveComponents()
        {
            return Objects().Where(go => go.activeInHierarchy).SelectMany(go => go.components).ToList();
        }

        /// <summary>Runs one frame that lasts deltaTime seconds.</summary>
        public static void Frame(float deltaTime)
        {
            if (pendingScene != null)
            {
                LoadScene(pendingScene);
            }
            FrameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            List<MonoBehaviour> fresh;
            while ((fresh = ActiveComponents().OfType<MonoBehaviour>().Where(m => !m.awoken).ToList()).Count > 0)
            {
                foreach (MonoBehaviour m in fresh)
                {
                    m.awoken = true;
                    Call(m, "Awake");
                }
            }
            foreach (MonoBehaviour m in ActiveComponents().OfType<MonoBehaviour>().Where(m => m.awoken && !m.started))
            {
                m.started = true;
                Call(m, "Start");
            }
            foreach (MonoBehaviour m in ActiveComponents().OfType<MonoBehaviour>().Where(m => m.started))
            {
                if (m)
                {
                    Call(m, "Update");
                }
            }

            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner && !c.done && c.frame != FrameCount && c.Ready())
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done || !c.owner);

            foreach (var due in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(due);
                if (due.owner)
                {
                    Call(due.owner, due.method);
                }
            }

            foreach (Object obj in destroyQueue.ToList())
            {
                Object.DestroyImmediate(obj);
            }
            destroyQueue.Clear();
        }

        static void Call(MonoBehaviour target, string method)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (info != null)
            {
                Guard(() => info.Invoke(target, null));
            }
        }

        /// <summary>Runs an action as the engine runs script code: an exception is logged and the loop goes on.</summary>
        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Debug.LogError(e.GetType().Name + ": " + e.Message);
            }
        }

        internal static void Write(string line)
        {
            Logged?.Invoke(line);
        }
    }

    public class YieldInstruction
    {
        internal virtual bool Done => true;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        internal int frame;
        object waitingOn;
        float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal override bool Done => done;

        internal bool Ready()
        {
            return waitingOn switch
            {
                WaitForSeconds _ => Time.time >= resumeAt,
                YieldInstruction wait => wait.Done,
                _ => true,
            };
        }

        internal void Step()
        {
            frame = Engine.FrameCount;
            bool more = false;
            Engine.Guard(() => more = routine.MoveNext());
            if (!more)
            {
                done = true;
                return;
            }
            waitingOn = routine.Current;
            if (waitingOn is WaitForSeconds wait)
            {
                resumeAt = Time.time + wait.seconds;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        internal static float time;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Write(message?.ToString());
        }

        public static void LogWarning(object message)
        {
            Engine.Write("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Engine.Write("Error: " + message);
        }
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>PERSISTENT_DATA_PATH from the environment, else a folder under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(dataPath))
                    {
                        dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                    }
                    System.IO.Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }

        public static void Quit()
        {
            Engine.Write("Application.Quit");
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Engine.Write("Application.OpenURL " + url);
        }
    }

    public static class Screen
    {
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Engine.Write($"Screen.SetResolution {width}x{height} fullscreen={fullscreen}");
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }
    }
}
