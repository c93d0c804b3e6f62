// Stand-in for the Unity engine's scene objects: Object, GameObject, Component, Transform and
// MonoBehaviour, written from what the game's scripts call. No renderer.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Object, this class does not overload == or !=, so a destroyed object does not
    /// compare equal to null here.
    /// </summary>
    public class Object
    {
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>Copies the whole hierarchy with every component into the scene, no parent.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, copies);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // References inside the copied hierarchy point at the copies, as the engine does.
            foreach (Object c in copies.Values)
                for (Type t = c.GetType(); c is Component && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && copies.TryGetValue(o, out Object mapped))
                            f.SetValue(c, mapped);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                var cc = (Component)c.MemberwiseClone();
                cc.gameObject = copy;
                copy.components.Add(cc);
                copies[c] = cc;
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copies).transform.Attach(copy.transform, false);
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Only GameObjects are queued; a component or other Object passed here is ignored,
            // unlike Unity, which destroys it too.
            if (obj is GameObject go) Engine.destroyQueue.Add(go);
        }

        public override string ToString() => name;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This only sets the flag and runs no OnEnable or OnDisable callbacks, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default;
        }

        /// <summary>
        /// A tag that matches nothing gives null in this stub, unlike Unity, which throws for a tag
        /// that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.Find(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // The parent's scale is ignored here, unlike Unity, where a scaled parent also scales
            // the world position of its children.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>Keeps the world position, as the engine does by default.</summary>
        public void SetParent(Transform newParent) { Attach(newParent, true); }

        internal void Attach(Transform newParent, bool keepWorld)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            if (keepWorld) { position = p; rotation = r; }
        }

        public void SetAsFirstSibling()
        {
            // A transform with no parent throws a NullReferenceException here, unlike Unity, which
            // reorders it among the scene's root objects.
            parent.children.Remove(this);
            parent.children.Insert(0, this);
        }

        /// <summary>Moves along the object's own axes.</summary>
        public void Translate(Vector3 translation) { position += rotation * translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Runs the named IEnumerator method, private too, up to its first yield.</summary>
        public void StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Engine.Method(GetType(), methodName);
            var routine = (System.Collections.IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            Engine.StartRoutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}
