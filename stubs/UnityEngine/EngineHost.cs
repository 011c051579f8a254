// Stand-in for the Unity engine: the frame loop, scenes, time, the console and quitting.
// EngineHost is the host side that the start and the tests drive.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame = -1;
        static string pendingScene;

        public static bool quitRequested { get; internal set; }

        public static IReadOnlyList<GameObject> Objects
        {
            get { return objects; }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        // One frame: Start once before the first Update, Update, coroutines, then a requested scene.
        public static void Step()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = lastFrame < 0 ? 0f : (float)Math.Min(now - lastFrame, 1.0 / 3.0);
            Time.time += Time.deltaTime;
            lastFrame = now;

            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component component in go.components)
                {
                    if (component is MonoBehaviour behaviour)
                        behaviours.Add(behaviour);
                }
            }

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Runs(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Runs(behaviour) && behaviour.started)
                    Call(behaviour, "Update");
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                // Only a destroyed owner ends a coroutine here; Unity also stops the coroutines of
                // a GameObject that is deactivated.
                if (coroutine.owner.destroyed)
                    coroutine.done = true;
                if (!coroutine.done && coroutine.Ready())
                    coroutine.MoveNext();
            }
            coroutines.RemoveAll(c => c.done);

            if (pendingScene != null)
                LoadPendingScene();
        }

        // Runs frames in real time for the given seconds, or until Application.Quit.
        public static void RunFor(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        // Runs frames until the condition holds, Application.Quit, or the timeout; returns the condition.
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            double end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!condition() && !quitRequested && clock.Elapsed.TotalSeconds < end)
            {
                Step();
                Thread.Sleep(5);
            }
            return condition();
        }

        // A click reaches a button only while it is active and interactable; a toggle flips.
        public static bool Click(string name)
        {
            GameObject go = GameObject.Find(name);
            UI.Selectable selectable = go != null ? go.GetComponent<UI.Selectable>() : null;
            if (selectable == null || !selectable.interactable)
            {
                Debug.LogWarning("Nothing to click: " + name);
                return false;
            }

            UI.Button button = selectable as UI.Button;
            if (button != null)
                button.onClick.Invoke();

            UI.Toggle toggle = selectable as UI.Toggle;
            if (toggle != null)
                toggle.isOn = !toggle.isOn;

            return true;
        }

        public static bool Type(string name, string text)
        {
            GameObject go = GameObject.Find(name);
            UI.InputField field = go != null ? go.GetComponent<UI.InputField>() : null;
            if (field == null || !field.interactable)
            {
                Debug.LogWarning("Nothing to type in: " + name);
                return false;
            }

            field.text = text;
            return true;
        }

        // Clears the scene, the registered scenes and the quit request, for the next test.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                go.DestroyAll();

            coroutines.Clear();
            scenes.Clear();
            pendingScene = null;
            quitRequested = false;
            lastFrame = -1;
        }

        internal static void Call(object target, string method)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
                info.Invoke(target, null);
        }

        static bool Runs(MonoBehaviour behaviour)
        {
            // Start and Update here depend only on destruction and on the GameObject being active;
            // Unity also skips a behaviour whose enabled is false.
            return !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;

            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
                return;
            }

            foreach (GameObject go in objects.ToArray())
                go.DestroyAll();

            build();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            if (quitting != null)
                quitting();

            PlayerPrefs.Save();
            // Quit only sets a flag that RunUntil checks, and frames can still be stepped
            // afterwards; a Unity player closes instead, and the editor ignores Quit.
            EngineHost.quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is changed at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            EngineHost.RequestScene(sceneName);
        }
    }
}
