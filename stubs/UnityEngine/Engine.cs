// Stand-in for the Unity player loop. Not a Unity API: stubs/Host and the tests drive the game through it. It keeps the
// live objects, delivers Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy, resumes coroutines, runs Invoke,
// deferred Destroy and scene loads, and steps frames with a fixed delta time of 1/60 s.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static int frameCount;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Action> frameHooks = new List<Action>();
        static int deferDepth;
        static readonly List<Component> deferred = new List<Component>();

        /// <summary>Scene stand-ins, by scene name: each builds the objects its scene holds.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>Prefab stand-ins under Resources/, by path: each builds its template (see Prefab) once.</summary>
        public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, GameObject> builtPrefabs = new Dictionary<string, GameObject>();
        internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad");
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData activeScene, buildingScene;

        /// <summary>Set when the game quits (Application.Quit); the host stops then.</summary>
        public static bool QuitRequested { get; internal set; }

        class InvokeEntry { public MonoBehaviour target; public string method; public float at, repeat; }

        /// <summary>Forgets every object and scene and restarts time, with PlayerPrefs kept in dataPath.</summary>
        public static void Reset(string dataPath)
        {
            // The objects of an earlier run close as when the app quits (OnDisable, OnDestroy), so they leave the static
            // events they joined, and compare equal to null from now on.
            foreach (GameObject g in objects.Where(g => g.transform._parent == null).ToList()) DestroyNow(g);
            objects.Clear(); builtPrefabs.Clear(); pendingDestroy.Clear(); invokes.Clear(); deferred.Clear(); frameHooks.Clear();
            loadedScenes.Clear(); deferDepth = 0; frameCount = 0; QuitRequested = false;
            Time.Reset(); Physics.Reset(); AudioSource.ResetAll(); SceneManagement.SceneManager.Reset();
            Application.persistentDataPathValue = dataPath;
            PlayerPrefs.Load();
            activeScene = new SceneData("Untitled"); loadedScenes.Add(activeScene);
        }

        internal static SceneData SceneForNewObject() => buildingScene ?? activeScene ?? (activeScene = new SceneData("Untitled"));
        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed && !g.isAsset).ToList();
        internal static IEnumerable<GameObject> Roots() => AllObjects().Where(g => g.transform.parent == null);
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject g in AllObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) yield return c;
            }
        }

        /// <summary>Builds objects without waking them; Awake and OnEnable run when the outermost block ends, as after a
        /// scene load or a prefab's copy in Unity.</summary>
        public static void Deferred(Action build)
        {
            deferDepth++;
            try { build(); }
            finally
            {
                if (--deferDepth == 0)
                {
                    var list = deferred.ToList(); deferred.Clear();
                    foreach (Component c in list) if (c is MonoBehaviour mb && mb.gameObject.activeInHierarchy && !mb.destroyed) Awake(mb);
                    foreach (Component c in list) if (c is MonoBehaviour mb && mb.isActiveAndEnabled && !mb.destroyed) Messages.Send(mb, "OnEnable", null);
                }
            }
        }

        /// <summary>Makes a template object (a prefab asset): never woken, never found, only copied.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.isAsset = true;
            return go;
        }

        internal static void ComponentAdded(Component c)
        {
            if (deferDepth > 0 || c.gameObject.isAsset) { deferred.Add(c); return; }
            if (c is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
            {
                Awake(mb);
                if (mb.isActiveAndEnabled && !mb.destroyed) Messages.Send(mb, "OnEnable", null);
            }
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Messages.Send(mb, "Awake", null);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (deferDepth > 0) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                if (active)
                {
                    Awake(mb);
                    if (mb.enabled && !mb.destroyed) Messages.Send(mb, "OnEnable", null);
                }
                else
                {
                    mb.StopAllCoroutines();
                    if (mb.enabled && mb.awoken) Messages.Send(mb, "OnDisable", null);
                }
            }
            // The change reaches only the children that are active themselves.
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb) || deferDepth > 0) return;
            // Enabling a behaviour sends Awake and OnEnable even when its game object is inactive
            // in this stub. Unity calls them only once the object is active in the hierarchy.
            if (enabled) { Awake(mb); Messages.Send(mb, "OnEnable", null); }
            else if (mb.awoken) Messages.Send(mb, "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool wasActive = go.activeInHierarchy;
                foreach (Component comp in go.components.ToArray()) DestroyComponent(comp, wasActive);
                go.transform._parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform destroys its whole game object in this stub, unlike
                // Unity, which refuses to destroy a Transform and logs an error.
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component comp, bool wasActive)
        {
            if (comp is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                CancelInvoke(mb, null);
                if (wasActive && mb.enabled && mb.awoken) Messages.Send(mb, "OnDisable", null);
                if (mb.awoken) Messages.Send(mb, "OnDestroy", null);
            }
            comp.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
            => invokes.Add(new InvokeEntry { target = mb, method = method, at = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method)
            => invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));

        static IEnumerable<MonoBehaviour> Behaviours()
            => AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            // No FixedUpdate is sent in this frame, unlike Unity's loop, which calls FixedUpdate
            // on active, enabled behaviours at fixed time steps before Update.
            frameCount++;
            Time.Advance(FrameTime);
            foreach (Action hook in frameHooks.ToArray()) hook();
            Physics.DetectTriggers();

            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    object r = Messages.Call(mb, "Start", null);
                    if (r is System.Collections.IEnumerator e) mb.StartCoroutine(e);
                }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Messages.Send(mb, "Update", null);

            ResumeCoroutines(0);
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                if (i.repeat >= 0) i.at += Math.Max(i.repeat, FrameTime); else invokes.Remove(i);
                if (i.target != null && i.target.isActiveAndEnabled) Messages.Call(i.target, i.method, null);
            }
            AudioSource.AdvanceAll(FrameTime);

            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Messages.Send(mb, "LateUpdate", null);
            ResumeCoroutines(1);

            foreach (var d in pendingDestroy.ToArray())
                if (d.at <= Time.time) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
            SceneManagement.SceneManager.ProcessLoads();
            Input.EndFrame();
        }

        internal static void ResumeCoroutines(int phase)
        {
            foreach (GameObject g in AllObjects().ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                    foreach (Coroutine co in mb.coroutines.ToArray())
                        if (co.Ready(phase)) co.Step();
        }

        /// <summary>Runs frames for the given seconds of game time (unscaled).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }
    }
}
