// Stand-in for the Unity engine's player loop and scene loading: what the host program calls to register
// and load scenes, mark prefabs, step frames and feed input, and what the engine does by itself in a frame
// (messages by name, fixed steps, coroutines, Invoke, deferred Destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<HingeJoint> joints = new List<HingeJoint>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building, dirty;
        internal static int? pendingScene;
        internal static Scene activeScene;
        static int frame;
        static double fixedTime;

        /// <summary>The button last selected, as Unity's event system would hold it.</summary>
        public static GameObject selected;

        /// <summary>Names of the clips played once (not looping) since the host last cleared the list.</summary>
        public static readonly List<string> oneShots = new List<string>();

        public static IEnumerable<GameObject> Objects => objects.ToArray();

        public static void AddScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        internal static int SceneIndex(string name) => scenes.First(s => s.Value.name == name).Key;

        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void Press(string name) => Input.down.Add(name);

        /// <summary>Takes an object and its children out of the scene, as a prefab asset.</summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (Transform node in Tree(root.transform))
            {
                node.gameObject.inScene = false;
                objects.Remove(node.gameObject);
            }
            dirty = true;
            return root;
        }

        /// <summary>Destroys the current scene's objects and builds the scene registered at buildIndex.</summary>
        public static void LoadScene(int buildIndex)
        {
            foreach (GameObject root in objects.Where(o => o.transform.parent is null).ToArray()) Kill(root);
            routines.Clear();
            invokes.Clear();
            doomed.Clear();
            selected = null;
            pendingScene = null;
            fixedTime = 0;
            activeScene = new Scene { name = scenes[buildIndex].name, buildIndex = buildIndex };
            building = true;
            try { scenes[buildIndex].build(); }
            finally { building = false; }
            foreach (GameObject root in objects.Where(o => o.transform.parent is null).ToArray()) ActiveChanged(root);
        }

        /// <summary>One frame of 1/60 s: a scene load asked for in the last frame, fixed steps, Update, Invoke, coroutines, LateUpdate, end of frame.</summary>
        public static void Frame()
        {
            if (pendingScene.HasValue) LoadScene(pendingScene.Value);
            frame++;
            Time.realtime += Time.unscaledDeltaTime;
            Time.now += Time.unscaledDeltaTime * Time.timeScale;
            RunStarts();
            fixedTime += Time.unscaledDeltaTime * Time.timeScale;
            // At most 10 fixed steps run in one frame here, and any leftover time carries over in
            // fixedTime to later frames; Unity instead bounds fixed-step catch-up through
            // Time.maximumDeltaTime.
            for (int steps = 0; Time.fixedDeltaTime > 0 && fixedTime >= Time.fixedDeltaTime && steps < 10; steps++)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Index();
                    Physics.Step(Time.fixedDeltaTime, bodies, joints);
                }
                finally { Time.inFixedStep = false; }
            }
            RunStarts();
            Broadcast("Update");
            foreach (var invoke in invokes.Where(i => i.due <= Time.now).ToArray())
            {
                invokes.Remove(invoke);
                if (invoke.owner != null) Call(invoke.owner, invoke.method);
            }
            Resume(false);
            Broadcast("LateUpdate");
            Resume(true);
            Input.down.Clear();
            foreach (Object obj in doomed.ToArray()) Kill(obj);
            doomed.Clear();
        }

        internal static void Created(GameObject obj)
        {
            obj.inScene = true;
            objects.Add(obj);
            dirty = true;
        }

        internal static GameObject Find(Func<GameObject, bool> match) => objects.FirstOrDefault(o => o.activeInHierarchy && match(o));

        static IEnumerable<Transform> Tree(Transform root) => new[] { root }.Concat(root.children.ToArray().SelectMany(Tree));

        static void Index()
        {
            if (!dirty) return;
            dirty = false;
            behaviours.Clear(); colliders.Clear(); bodies.Clear(); joints.Clear();
            foreach (Component component in objects.SelectMany(o => o.components))
            {
                if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
                else if (component is Collider collider) colliders.Add(collider);
                else if (component is Rigidbody body) bodies.Add(body);
                else if (component is HingeJoint joint) joints.Add(joint);
            }
        }

        internal static List<Collider> SceneColliders()
        {
            Index();
            return colliders;
        }

        static List<MonoBehaviour> Live()
        {
            Index();
            return behaviours.Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();
        }

        static void RunStarts()
        {
            for (var fresh = Live().Where(b => !b.started).ToList(); fresh.Count > 0; fresh = Live().Where(b => !b.started).ToList())
                foreach (MonoBehaviour behaviour in fresh)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Live())
                if (behaviour.started && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy) Call(behaviour, message);
        }

        /// <summary>Sends a message to every script on the object, as SendMessage does.</summary>
        internal static void Send(GameObject target, string message, object argument)
        {
            // A message that no script on the object defines is dropped silently here, because
            // Call returns on a null method, whereas Unity's SendMessage by default logs an error
            // when nothing receives it.
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToArray()) Call(behaviour, message, argument);
        }

        static void Call(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                methods[(type, message)] = method;
            }
            if (method == null || behaviour.destroyed) return;
            try { method.Invoke(behaviour, arguments); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled) Call(behaviour, "OnEnable");
        }

        internal static void ActiveChanged(GameObject obj)
        {
            if (!obj.inScene || building) return;
            foreach (MonoBehaviour behaviour in Tree(obj.transform).SelectMany(t => t.gameObject.components).OfType<MonoBehaviour>().ToArray())
            {
                // Deactivation here only stops the script's coroutines and never sends OnDisable,
                // which Unity sends to each enabled script whose object stops being active in the
                // hierarchy.
                if (!behaviour.gameObject.activeInHierarchy) StopCoroutines(behaviour);
                else Wake(behaviour);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in routines)
                if (coroutine.owner == (object)owner) coroutine.done = true;
        }

        static void Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                coroutine.done = true;
                return;
            }
            coroutine.frame = frame;
            coroutine.wait = coroutine.routine.Current;
            coroutine.until = coroutine.wait switch
            {
                WaitForSeconds w => Time.now + w.seconds,
                WaitForSecondsRealtime w => Time.realtime + w.seconds,
                _ => 0
            };
        }

        static void Resume(bool endOfFrame)
        {
            routines.RemoveAll(c => c.done || c.owner.destroyed);
            foreach (Coroutine coroutine in routines.ToArray())
            {
                if (coroutine.done || coroutine.owner.destroyed || (coroutine.wait is WaitForEndOfFrame) != endOfFrame) continue;
                // Any other yielded value, such as null, a nested IEnumerator or a Coroutine,
                // resumes after one frame here; Unity waits for a yielded coroutine or enumerator
                // to finish before resuming.
                bool ready = coroutine.wait switch
                {
                    WaitForEndOfFrame => true,
                    WaitForSeconds => coroutine.frame < frame && Time.now >= coroutine.until,
                    WaitForSecondsRealtime => coroutine.frame < frame && Time.realtime >= coroutine.until,
                    _ => coroutine.frame < frame
                };
                if (ready) Step(coroutine);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.now + delay));

        internal static void Destroy(Object obj)
        {
            if (obj is not null && !obj.destroyed && !doomed.Contains(obj)) doomed.Add(obj);
        }

        /// <summary>Destroys at once: children first, calling OnDestroy on scripts that woke.</summary>
        internal static void Kill(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToArray()) Kill(child.gameObject);
                foreach (Component component in gameObject.components.ToArray()) Kill(component);
                gameObject.transform.parentTransform?.children.Remove(gameObject.transform);
                gameObject.transform.parentTransform = null;
                objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                // Only OnDestroy is sent here; Unity sends OnDisable first to enabled scripts on
                // active objects before OnDestroy.
                if (component is MonoBehaviour behaviour && behaviour.awoken) Call(behaviour, "OnDestroy");
                if (component is not Transform) component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
            dirty = true;
        }

        /// <summary>Instantiate: a deep copy of the hierarchy; references into the original point at the copy.</summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            // Only public instance fields are copied; Unity's Instantiate also copies private
            // fields marked SerializeField, which in this copy keep the values their constructor
            // gave them.
            foreach (var pair in map)
                if (pair.Key is Component)
                    for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                            if (!field.IsNotSerialized && !field.IsInitOnly) field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), map));
            copy.name = source.name + "(Clone)";
            if (parent is not null) copy.transform.SetParent(parent, false);
            ActiveChanged(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = source.tag, layer = source.layer, active = source.active
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            foreach (Transform child in source.transform.children)
            {
                Transform childCopy = CopyTree(child.gameObject, map).transform;
                childCopy.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy);
            }
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object obj: return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case string or Delegate: return value;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(CopyValue(item, map));
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsValueType || !type.IsSerializable) return value;
            object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                field.SetValue(copy, CopyValue(field.GetValue(value), map));
            return copy;
        }
    }
}
