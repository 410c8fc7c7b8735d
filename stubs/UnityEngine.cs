// Stand-in for the Unity engine (UnityEngine): objects, components, the transform hierarchy and the
// frame loop, written from what these scripts call so that they run on .NET. Not Unity's code; no
// renderer. Engine is the host's side: the scene's objects, its start and its frames.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the Unity objects these scripts use: game objects hold components with the
    /// transform first, and Engine keeps the scene list that searches, Awake and frames walk. Each
    /// Engine.Frame runs Start, FixedUpdate, a physics step, Update, due coroutines and LateUpdate,
    /// in that order, and calls script methods by name through reflection.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute { }

    public class Object
    {
        public string name;

        // Copies the object with its children and components; the scripts' references into the
        // original point at the copies.
        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, copies);
            foreach (MonoBehaviour script in copies.Values.OfType<MonoBehaviour>())
                for (System.Type type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(script) is Object o && copies.TryGetValue(o, out Object c))
                            field.SetValue(script, c);
            copy.transform.SetParent(parent, false);
            Engine.Awake();
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = (GameObject)original.MemberwiseClone();
            copies[original] = copy;
            Engine.objects.Add(copy);
            copy.components = original.components.Select(c =>
            {
                var k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                return (Component)(copies[c] = k);
            }).ToList();
            copy.transform.parent = null;
            copy.transform.children = new List<Transform>();
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copies).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>
        /// Destroys at once, and only game objects, taking them and their children out of the scene
        /// list; Unity defers destruction to the end of the frame and also removes a component
        /// passed to it, which this stub ignores.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g && !g.destroyed)
            {
                g.destroyed = true;
                Engine.objects.Remove(g);
                g.transform.parent?.children.Remove(g.transform);
                foreach (Transform child in g.transform.children.ToList()) Destroy(child.gameObject);
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.active).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool destroyed;
        bool self = true;
        public string tag = "Untagged";

        public GameObject(string name, params System.Type[] components)
        {
            this.name = name;
            Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (System.Type type in components.Where(t => t != typeof(RectTransform)))
                Add((Component)System.Activator.CreateInstance(type));
            Engine.objects.Add(this);
        }

        Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => self;
        internal bool active => self && (transform.parent == null || transform.parent.gameObject.active);
        /// <summary>
        /// Only sets the flag; Unity also sends OnEnable or OnDisable to the object's scripts when
        /// its active state changes.
        /// </summary>
        public void SetActive(bool value) => self = value;
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Searches inactive children too; Unity's GetComponentInChildren without arguments skips
        /// components on inactive objects.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        /// <summary>
        /// Returns nothing, where Unity returns a Coroutine; routines here are dropped early only
        /// when their object is destroyed, whereas Unity also stops them when the object is
        /// deactivated.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);

        public static void print(object message) => Debug.Log(message);

        // A message of the engine: calls the script's method of that name, if it has one.
        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; internal set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? p : parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(localRotation) * ((parent == null ? point : parent.InverseTransformPoint(point)) - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position, Vector3.up);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogWarning(object message) => System.Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => System.Console.WriteLine("Error: " + message);
    }

    public static class Engine
    {
        // The scene's objects; a prefab is kept out of it.
        internal static List<GameObject> objects = new List<GameObject>();
        class Routine { public MonoBehaviour owner; public IEnumerator steps; public float until; public int frame; }
        static List<Routine> routines = new List<Routine>();

        // An empty scene.
        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            Physics.touching.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            SceneManagement.SceneManager.loaded = null;
        }

        public static void Prefab(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform) Prefab(child.gameObject);
        }

        static List<MonoBehaviour> Scripts() => objects.Where(g => g.active).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        // Starts the scene: Awake for each script of an active object that has not had it.
        public static void Awake()
        {
            foreach (MonoBehaviour s in Scripts().Where(s => !s.awake))
            {
                s.awake = true;
                s.Send("Awake");
            }
        }

        // One frame; none once another scene has been loaded.
        public static void Frame(float deltaTime = 1 / 60f)
        {
            if (SceneManagement.SceneManager.loaded != null) return;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (MonoBehaviour s in Scripts().Where(s => s.enabled && !s.started))
            {
                s.started = true;
                s.Send("Start");
            }
            Each("FixedUpdate");
            Physics.Step(deltaTime);
            Each("Update");
            foreach (Routine r in routines.ToList())
                if (r.owner.gameObject.destroyed) routines.Remove(r);
                else if (r.frame < Time.frameCount && Time.time + 1e-4f >= r.until && !Next(r)) routines.Remove(r);
            Each("LateUpdate");
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour s in Scripts())
                if (s.enabled && s.started && s.gameObject.active && !s.gameObject.destroyed) s.Send(message);
        }

        internal static void Run(MonoBehaviour owner, IEnumerator steps)
        {
            var r = new Routine { owner = owner, steps = steps };
            if (Next(r)) routines.Add(r);
        }

        // Runs a coroutine to its next yield: null waits a frame, WaitForSeconds that scene time.
        static bool Next(Routine r)
        {
            if (!r.steps.MoveNext()) return false;
            r.until = r.steps.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            r.frame = Time.frameCount;
            return true;
        }
    }
}
