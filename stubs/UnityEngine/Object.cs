// Engine stand-in: a plain replacement for the game engine's objects and hierarchy, not the
// engine. It holds only the members that the game's scripts and the console host call.
using System.Collections;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>Takes effect at the end of the frame, with the object's children.</summary>
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);

        /// <summary>Keeps a root object when the next scene loads.</summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        /// <summary>Copies the object with its components' values and its children; the copy wakes at once.</summary>
        public static GameObject Instantiate(GameObject original) => Engine.Instantiate(original);

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public Component AddComponent(Type componentType) => Add((Component)Activator.CreateInstance(componentType));

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.awaiting.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>This object's components first, then its children's, depth first.</summary>
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>Calls the named method, public or not, on every component that has it.</summary>
        public void SendMessage(string methodName)
        {
            foreach (var component in components.ToList())
            {
                Engine.Call(component, methodName);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        /// <summary>What the screen shows of this component (null: nothing), and what it last printed.</summary>
        internal virtual string Shown => null;
        internal string printed = "";

        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(gameObject, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>A direct child by name.</summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}
