// Engine stand-in: the frame loop that the host drives in the engine's place (wake, start, update,
// coroutines, deferred destruction, scene loads, the screen), not the engine.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal GameObject owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> awaiting = new List<MonoBehaviour>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();

        /// <summary>Plays one frame that lasted the given real seconds.</summary>
        public static void Step(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            // A scene loaded last frame starts before this frame's updates and clicks, as in the engine.
            if (SceneManagement.SceneManager.pending is string scene)
            {
                SceneManagement.SceneManager.pending = null;
                foreach (var root in objects.Where(o => o.transform.parent == null && !o.kept).ToList())
                {
                    Remove(root);
                }
                SceneManagement.SceneManager.scenes[scene]();
            }

            Awake();

            var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours)
            {
                Call(behaviour, "Update");
            }

            foreach (var routine in routines.ToList())
            {
                if (routine.owner.destroyed)
                {
                    routines.Remove(routine);
                }
                else if (routines.Contains(routine) && (routine.wait is WaitForSeconds ? Time.time >= routine.resumeAt : !(routine.wait is WWW www) || www.isDone))
                {
                    Advance(routine);
                }
            }

            foreach (var gameObject in doomed.ToList())
            {
                Remove(gameObject);
            }
            doomed.Clear();

            Render();
        }

        /// <summary>Forgets every object, coroutine and pending load, as a new run of the engine starts.</summary>
        public static void Reset()
        {
            objects.Clear();
            awaiting.Clear();
            doomed.Clear();
            routines.Clear();
            SceneManagement.SceneManager.pending = null;
            Time.timeScale = 1f;
            Time.time = 0f;
        }

        /// <summary>Runs the routine to its first yield at once, the rest in later frames.</summary>
        internal static Coroutine StartCoroutine(GameObject owner, IEnumerator routine)
        {
            var started = new Coroutine { owner = owner };
            started.stack.Push(routine);
            routines.Add(started);
            Advance(started);
            return started;
        }

        /// <summary>A stopped routine runs on to its next yield at most, and is not resumed.</summary>
        internal static void StopCoroutine(Coroutine routine) => routines.Remove(routine);

        static void Advance(Coroutine routine)
        {
            try
            {
                while (routine.stack.Count > 0)
                {
                    var top = routine.stack.Peek();
                    if (!top.MoveNext())
                    {
                        routine.stack.Pop();
                        continue;
                    }

                    routine.wait = top.Current;
                    if (routine.wait is IEnumerator nested)
                    {
                        routine.stack.Push(nested);
                        continue;
                    }
                    if (routine.wait is WaitForSeconds wait)
                    {
                        routine.resumeAt = Time.time + wait.seconds;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            routines.Remove(routine);
        }

        internal static GameObject Instantiate(GameObject original)
        {
            var copy = Clone(original, original.name + "(Clone)");
            Awake();
            return copy;
        }

        static GameObject Clone(GameObject original, string name)
        {
            var copy = new GameObject(name);
            copy.SetActive(original.activeSelf);
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                copy.Add(component.Copy());
            }
            foreach (Transform child in original.transform)
            {
                Clone(child.gameObject, child.gameObject.name).transform.SetParent(copy.transform);
            }
            return copy;
        }

        static void Awake()
        {
            while (awaiting.Count > 0)
            {
                var behaviour = awaiting[0];
                awaiting.RemoveAt(0);
                Call(behaviour, "Awake");
            }
        }

        static void Remove(GameObject gameObject)
        {
            gameObject.destroyed = true;
            objects.Remove(gameObject);
            gameObject.transform.SetParent(null);
            foreach (Transform child in gameObject.transform)
            {
                Remove(child.gameObject);
            }
        }

        /// <summary>The screen: prints each visible value that changed since it was last printed.</summary>
        static void Render()
        {
            foreach (var component in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components))
            {
                var shown = component.Shown;
                if (shown != null && shown != component.printed)
                {
                    Console.WriteLine($"{component.gameObject.name}: {shown}");
                    component.printed = shown;
                }
            }
        }

        /// <summary>Calls a script's message, public or not, if it has one; what it throws is logged.</summary>
        internal static void Call(Component target, string method)
        {
            try
            {
                target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        internal static float time;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        /// <summary>Waits in scaled time.</summary>
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending;

        /// <summary>The host tells how each scene is made, in place of the engine's scene files.</summary>
        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;

        /// <summary>At the end of the frame, every object not kept goes and the named scene is made.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;
    }
}
