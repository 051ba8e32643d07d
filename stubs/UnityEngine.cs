// Stand-in for the Unity engine, which can't be had here: a plain scene of GameObjects and their components,
// with only the members that src/ and example/ call, and the frame loop that calls the scripts' Start and Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Unlike Unity, no Awake runs, and references between the copied components are not
        /// pointed at the copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                copy.Attach(component.Copy());
            }
            foreach (Transform child in original.transform)
            {
                Instantiate(child.gameObject).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// Unlike Unity, which destroys at the end of the current frame, this takes the object out
        /// of the scene at once.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.transform.SetParent(null, false);
            GameObject.roots.Remove(obj.transform);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            roots.Add(transform);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Only the flag changes here; Unity would also call OnEnable or OnDisable on the scripts.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        // Walks the scene's active objects by '/'-separated names; empty names, as a trailing '/', are skipped.
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> level = roots;
            Transform found = null;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                found = level.FirstOrDefault(t => t.gameObject.activeSelf && t.name == part);
                if (found == null)
                {
                    return null;
                }
                level = found.children;
            }
            return found?.gameObject;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parent;

        public Vector3 position { get; set; }

        private List<Transform> siblings
        {
            get { return parent != null ? parent.children : GameObject.roots; }
        }

        // Finds children by '/'-separated names, inactive ones too.
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found?.children.FirstOrDefault(t => t.name == part);
            }
            return found;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// worldPositionStays is ignored and positions are never relative to a parent, unlike
        /// Unity.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            siblings.Remove(this);
            parent = newParent;
            siblings.Add(this);
        }

        public int GetSiblingIndex()
        {
            return siblings.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            siblings.Remove(this);
            siblings.Insert(Math.Min(index, siblings.Count), this);
        }

        // A copy of the children, so that a loop may destroy them.
        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Runs the coroutine, and each IEnumerator that it yields, to its end.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator inner)
                {
                    StartCoroutine(inner);
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    // The engine's frame loop: Start once, then Update, on every script of the scene's active objects.
    public static class Engine
    {
        public static void Clear()
        {
            GameObject.roots.Clear();
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> scripts = Active(GameObject.roots).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour script in scripts.Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }
            foreach (MonoBehaviour script in scripts)
            {
                Call(script, "Update");
            }
        }

        private static IEnumerable<GameObject> Active(IEnumerable<Transform> level)
        {
            return level.Where(t => t.gameObject.activeSelf).SelectMany(t => Active(t.children).Prepend(t.gameObject));
        }

        private static void Call(MonoBehaviour script, string method)
        {
            try
            {
                script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        // A critically damped spring towards target, solved exactly over one frame's time.
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            float omega = 2f / smoothTime;
            float t = Time.deltaTime;
            float decay = (float)Math.Exp(-omega * t);
            Vector3 offset = current - target;
            Vector3 slope = currentVelocity + offset * omega;
            currentVelocity = (currentVelocity - slope * (omega * t)) * decay;
            return target + (offset + slope * t) * decay;
        }

        /// <summary>
        /// Whole numbers only, whereas Unity prints decimals.
        /// </summary>
        public override string ToString()
        {
            return "(" + x.ToString("F0") + ", " + y.ToString("F0") + ", " + z.ToString("F0") + ")";
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}
