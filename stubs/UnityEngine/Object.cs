// A plain stand-in for the Unity engine: objects, components, the lifecycle messages and coroutines,
// as much as the game's own scripts call. It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string _name;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => id;

        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Host.Clone(source, map, null);
            foreach (Component c in map.Values.OfType<Component>().ToList())
                Host.Remap(c, map);
            Host.Sync(copy);
            return (T)map[original];
        }

        /// <summary>
        /// Takes effect at once here, while Unity's Destroy waits until after the current frame's
        /// Update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (IsNull(o)) return;
            if (o is GameObject g)
            {
                g.SetActive(false);
                Host.Forget(g);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.enabledCalled) { mb.enabledCalled = false; Host.Send(mb, "OnDisable"); }
                    mb.StopAllCoroutines();
                }
                c.gameObject.components.Remove(c);
                Host.Unregister(c);
                c.destroyed = true;
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Host.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Host.Sync(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Host.Attach(this, c);
            Host.Sync(this);
            return c;
        }

        public void SendMessage(string method, object value)
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
                Host.Send(mb, method, value);
        }

        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws for a tag that is
        /// not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual void Cloned() { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { _enabled = value; if (gameObject != null) Host.Sync(gameObject); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledCalled, started;

        internal override void Cloned() { awoken = enabledCalled = started = false; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(c);
            Host.Step(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.coroutines.Where(c => c.owner == (object)this)) c.done = true;
            Host.coroutines.RemoveAll(c => c.done);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int yieldFrame, yieldTick;
        internal float resumeAt;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        /// <summary>
        /// Position is a plain field, so children do not follow their parent's moves, unlike Unity,
        /// where a child's world position follows its parent.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }

        public Vector3 eulerAngles { get => rotation.euler; set => rotation.euler = value; }
        /// <summary>
        /// Same value as eulerAngles, ignoring any parent, while in Unity local angles are relative
        /// to the parent.
        /// </summary>
        public Vector3 localEulerAngles { get => rotation.euler; set => rotation.euler = value; }
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);

        /// <summary>The game only calls it with null, which does nothing.</summary>
        public void LookAt(Transform target) { }
    }
}
