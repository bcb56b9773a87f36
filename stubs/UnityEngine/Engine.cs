// Stand-in for the game engine, not the engine itself: its object model and the frame loop that
// runs the scripts of src/, with only the members that src/ and the host example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable 660, 661 // == compares liveness; Equals stays reference equality

namespace UnityEngine
{
    /// <summary>
    /// The frame loop. Each frame: Start on components new since the last frame, FixedUpdate,
    /// Update, the coroutines whose wait is over, then the destroys and the scene load asked for.
    /// </summary>
    public static class Engine
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string SceneName;
        public static bool Quit;
        public static float Now;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<GameObject> ToDestroy = new List<GameObject>();
        internal static string NextScene;
        private static readonly List<Routine> routines = new List<Routine>();
        private static int frame;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wake;
            public int frame;
        }

        /// <summary>
        /// Destroys everything, kept objects included, and loads the scene as the first one.
        /// </summary>
        public static void Start(string scene)
        {
            foreach(GameObject o in Objects.ToArray())
            {
                Kill(o);
            }
            routines.Clear();
            ToDestroy.Clear();
            Quit = false;
            Now = 0;
            // No button is held before the first frame.
            Input.Held = false;
            Input.NextFrame();
            Input.NextFrame();
            NextScene = scene;
            Load();
        }

        /// <summary>
        /// Takes a built object out of the scene: a prefab is never updated, found or hit.
        /// </summary>
        public static void MakePrefab(GameObject root)
        {
            Objects.Remove(root);
            foreach(Transform child in root.transform.children)
            {
                MakePrefab(child.gameObject);
            }
        }

        public static void Frame()
        {
            frame++;
            Now += Time.deltaTime;
            Input.NextFrame();
            MonoBehaviour[] live = Object.FindObjectsOfType<MonoBehaviour>();
            foreach(MonoBehaviour b in live)
            {
                if(!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach(MonoBehaviour b in live)
            {
                // FixedUpdate runs exactly once per frame in this stub, unlike Unity, where it
                // follows its own fixed step and may run zero or several times a frame.
                Call(b, "FixedUpdate");
            }
            foreach(MonoBehaviour b in live)
            {
                // Update is called on every live MonoBehaviour here, enabled or not, unlike Unity,
                // which skips disabled behaviours.
                Call(b, "Update");
            }
            foreach(Routine r in routines.ToArray())
            {
                if(r.owner && r.frame < frame && Now + 0.001f >= r.wake)
                {
                    Step(r);
                }
            }
            foreach(GameObject o in ToDestroy.ToArray())
            {
                Kill(o);
            }
            ToDestroy.Clear();
            routines.RemoveAll(r => !r.owner);
            if(NextScene != null)
            {
                Load();
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
        }

        private static void Step(Routine r)
        {
            if(r.body.MoveNext())
            {
                r.frame = frame;
                r.wake = Now + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0);
            } else {
                routines.Remove(r);
            }
        }

        /// <summary>
        /// Destroys what was not kept, builds the scene with the host's builder, then wakes it.
        /// </summary>
        private static void Load()
        {
            foreach(GameObject o in Objects.ToArray())
            {
                if(!o.Root().kept)
                {
                    Kill(o);
                }
            }
            SceneName = NextScene;
            NextScene = null;
            int first = Objects.Count;
            Scenes[SceneName]();
            Awake(Objects.GetRange(first, Objects.Count - first));
        }

        internal static void Awake(IEnumerable<GameObject> made)
        {
            foreach(GameObject o in made)
            {
                foreach(Component c in o.components.ToArray())
                {
                    Call(c, "Awake");
                }
            }
        }

        private static void Kill(GameObject o)
        {
            foreach(Transform child in o.transform.children.ToArray())
            {
                Kill(child.gameObject);
            }
            if(o.transform.parent)
            {
                o.transform.parent.children.Remove(o.transform);
            }
            o.destroyed = true;
            o.components.ForEach(part => part.destroyed = true);
            Objects.Remove(o);
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        private static void Call(Component c, string name)
        {
            if(!methods.TryGetValue((c.GetType(), name), out MethodInfo m))
            {
                m = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                methods[(c.GetType(), name)] = m;
            }
            m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        private static bool Dead(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !Dead(o);
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Destroys a GameObject, with its children, at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed in this stub: passing a component throws
            // InvalidCastException, unlike Unity, which removes just that component.
            Engine.ToDestroy.Add((GameObject) obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject ?? ((Component) target).gameObject).kept = true;
        }

        /// <summary>
        /// The live components of that type in the scene, in creation order.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Objects.SelectMany(o => o.components).OfType<T>().ToArray();
        }

        /// <summary>
        /// Copies the object with its children, components and their public field values; a field
        /// that points into the original points at the copy's part. Awake runs on the copy at once.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(original, null, copies);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach(Component part in copies.Values.OfType<Component>())
            {
                foreach(FieldInfo f in part.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if(f.GetValue(part) is Object value && copies.TryGetValue(value, out Object mapped))
                    {
                        f.SetValue(part, mapped);
                    }
                }
            }
            Engine.Awake(copies.Values.OfType<GameObject>().ToArray());
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name) { layer = original.layer };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.eulerAngles = original.transform.eulerAngles;
            foreach(Component part in original.components.Where(part => !(part is Transform)))
            {
                Component made = copy.Add((Component) Activator.CreateInstance(part.GetType()));
                copies[part] = made;
                // Only public fields are copied in this stub, unlike Unity, which also copies
                // private fields marked SerializeField.
                foreach(FieldInfo f in part.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    f.SetValue(made, f.GetValue(part));
                }
            }
            foreach(Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return Add(new T());
        }

        internal T Add<T>(T part) where T : Component
        {
            part.gameObject = this;
            components.Add(part);
            return part;
        }

        internal GameObject Root()
        {
            return transform.parent ? transform.parent.gameObject.Root() : this;
        }

        /// <summary>
        /// Matches the exact name only, unlike Unity, which also treats a name containing '/' as a
        /// path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.Objects.Find(o => o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Positions add up along the parents; rotations are kept as angles and move nothing.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 eulerAngles;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 position
        {
            get => parentTransform ? parentTransform.position + localPosition : localPosition;
            set => localPosition = parentTransform ? value - parentTransform.position : value;
        }

        public Quaternion rotation
        {
            get => new Quaternion { eulerAngles = eulerAngles };
            set => eulerAngles = value.eulerAngles;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
                position = world;
            }
        }
    }
}
