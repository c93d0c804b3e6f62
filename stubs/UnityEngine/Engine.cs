// Stand-in for the Unity engine's host side, the stand-in's own: the scene's objects, the editor's
// wiring of private fields, prefabs kept out of the frame loop, and one frame of Start, Update,
// Invokes, coroutines, physics (drag, movement, trigger overlaps), destruction and the touch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();
        static int frame;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
            public int notBeforeFrame;
        }

        /// <summary>Empties the scene, opens the saved-data file and seeds Random.</summary>
        public static void Reset(string prefsFile, int seed)
        {
            objects.Clear(); destroyQueue.Clear(); invokes.Clear(); routines.Clear(); started.Clear(); overlapping.Clear();
            frame = 0;
            Time.time = 0; Time.deltaTime = 0;
            Input.touched = false; Input.mousePosition = new Vector3(Screen.width / 2, 0, 0);
            Social.Active = new Social.NoPlatform();
            PlayerPrefs.Open(prefsFile);
            Random.InitState(seed);
        }

        /// <summary>Sets a field by name, private ones too, as the editor does.</summary>
        public static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }
        public static object Get(object target, string field) => Field(target, field).GetValue(target);

        static FieldInfo Field(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, Members | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
            throw new MissingFieldException(target.GetType().Name, field);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.GetMethod(name, Members | BindingFlags.DeclaredOnly) is MethodInfo m) return m;
            return null;
        }

        /// <summary>Keeps a prefab and its hierarchy out of the frame loop until Instantiate copies it.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
            return go;
        }

        public static void Pointer(float x) { Input.mousePosition = new Vector3(x, Input.mousePosition.y, 0); }

        /// <summary>The next frame sees a touch.</summary>
        public static void Touch() { Input.touched = true; }

        /// <summary>Every active behaviour in the scene, in creation order.</summary>
        public static List<T> FindAll<T>()
        {
            var found = new List<T>();
            foreach (GameObject o in objects)
                if (o.activeInHierarchy)
                    foreach (Component c in o.components)
                        if (c is T t) found.Add(t);
            return found;
        }

        static void Send(MonoBehaviour target, string message, params object[] args)
        {
            Method(target.GetType(), message)?.Invoke(target, args);
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            if (Step(r)) routines.Add(r);
        }

        static bool Step(Routine r)
        {
            if (!r.body.MoveNext()) return false;
            r.notBeforeFrame = frame + 1;
            r.resumeAt = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }

        public static void Frame(float dt)
        {
            frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            const float early = 1e-4f;

            List<MonoBehaviour> behaviours = FindAll<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours)
                if (started.Add(b)) Send(b, "Start");
            foreach (MonoBehaviour b in behaviours)
                if (b.gameObject.activeInHierarchy) Send(b, "Update");

            foreach (var call in invokes.ToArray())
                if (call.due <= Time.time + early)
                {
                    invokes.Remove(call);
                    Send(call.owner, call.method);
                }

            foreach (Routine r in routines.ToArray())
                if (r.owner.gameObject.activeInHierarchy && frame >= r.notBeforeFrame && r.resumeAt <= Time.time + early && !Step(r))
                    routines.Remove(r);

            // Physics and trigger messages run after Update, Invokes and coroutines here; Unity
            // runs its physics step and trigger messages before Update within a frame.
            Physics(dt);

            foreach (GameObject go in destroyQueue) Remove(go);
            destroyQueue.Clear();
            Input.touched = false;
        }

        static void Physics(float dt)
        {
            foreach (Rigidbody rb in FindAll<Rigidbody>())
            {
                rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
            }

            List<BoxCollider> colliders = FindAll<BoxCollider>();
            var now = new HashSet<(Collider, Collider)>();
            foreach (BoxCollider a in colliders)
            {
                if (a.GetComponent<Rigidbody>() == null) continue;
                foreach (BoxCollider b in colliders)
                {
                    if (a == b || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (overlapping.Contains((a, b)) || overlapping.Contains((b, a))) continue;
                    // OnTriggerEnter is sent for any new overlap where one side has a Rigidbody,
                    // with none of Unity's requirement that one collider be a trigger.
                    foreach (MonoBehaviour m in a.gameObject.components.FindAll(c => c is MonoBehaviour)) Send(m, "OnTriggerEnter", b);
                    foreach (MonoBehaviour m in b.gameObject.components.FindAll(c => c is MonoBehaviour)) Send(m, "OnTriggerEnter", a);
                }
            }
            overlapping = now;
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 d = a.transform.position - b.transform.position;
            return Math.Abs(d.x) * 2 < a.size.x + b.size.x && Math.Abs(d.y) * 2 < a.size.y + b.size.y && Math.Abs(d.z) * 2 < a.size.z + b.size.z;
        }

        static void Remove(GameObject go)
        {
            go.transform.Attach(null, false);
            MakePrefab(go);
        }
    }
}
