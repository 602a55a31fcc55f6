// Stand-in only (Unity has no API for this): the engine loop, object registry, scenes, assets, messages and host input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine;

public static class EngineStandIn {
    public const string DataFolderVariable = "GAME_DATA_FOLDER";

    public static event Action Resetting;
    // Raised each frame before FixedUpdate: where the network stand-in delivers its callbacks.
    internal static event Action Dispatching;

    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Object> pendingDestroys = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static int assetDepth, deferDepth;
    internal static double time;
    internal static string pendingScene;
    internal static AsyncOperation pendingOperation;
    static readonly List<GameObject> s_Deferred = new();
    static readonly Dictionary<string, Action> s_Scenes = new();
    internal static readonly Dictionary<string, Object> assets = new();
    static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new();

    public static string DataFolder {
        get {
            string folder = Environment.GetEnvironmentVariable(DataFolderVariable);
            return string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : folder;
        }
    }

    public static void Reset() {
        foreach (GameObject go in objects) {
            go.destroyed = true;
            foreach (Component component in go.components) component.destroyed = true;
        }
        objects.Clear();
        pendingDestroys.Clear();
        coroutines.Clear();
        s_Deferred.Clear();
        s_Scenes.Clear();
        assets.Clear();
        assetDepth = deferDepth = 0;
        pendingScene = null;
        pendingOperation = null;
        time = 0;
        Time.frameCount = 0;
        Time.deltaTime = 0f;
        Application.targetFrameRate = -1;
        Physics.gravity = new Vector3(0f, -9.81f, 0f);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        Input.Clear();
        PlayerPrefs.Load();
        Resetting?.Invoke();
    }

    public static void RegisterScene(string name, Action builder) => s_Scenes[name] = builder;

    internal static void CheckScene(string name) {
        if (!s_Scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded: it was not registered with EngineStandIn.RegisterScene.");
    }

    // Asset mode: what build creates gets no messages, isn't found, survives scene loads.
    public static GameObject BuildPrefab(string name, Action<GameObject> build) {
        assetDepth++;
        try {
            GameObject root = new(name);
            build(root);
            return (GameObject)(assets[name] = root);
        } finally {
            assetDepth--;
        }
    }

    public static T RegisterAsset<T>(string name, T asset) where T : Object {
        asset.name = string.IsNullOrEmpty(asset.name) ? name : asset.name;
        assets[name] = asset;
        return asset;
    }

    public static bool IsAsset(Object o) {
        GameObject go = Cloner.GameObjectOf(o);
        return go is null ? assets.ContainsValue(o) : go.isAsset;
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake) =>
        (GameObject)Cloner.Clone(original, position, rotation, beforeAwake);

    public static List<GameObject> Roots() => objects.FindAll(go => !go.isAsset && go.transform.parent is null);

    // Message order as in Unity.
    public static void Frame() {
        float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
        time += dt;
        Time.deltaTime = dt;
        Time.frameCount++;
        Input.NextFrame();
        StartPending();
        Dispatching?.Invoke();
        // FixedUpdate and the physics step run exactly once per frame with that frame's deltaTime,
        // while Unity runs them on a fixed timestep (0.02 s by default), zero or more times per
        // frame.
        SendToStarted("FixedUpdate");
        Physics.Step(dt);
        SendToStarted("Update");
        foreach (Coroutine coroutine in coroutines.ToArray()) {
            if (Object.IsNull(coroutine.owner) || !coroutine.owner.gameObject.activeInHierarchy) coroutine.done = true;
            else if (coroutine.Ready()) coroutine.Step();
        }
        coroutines.RemoveAll(c => c.done);
        SendToStarted("LateUpdate");
        while (pendingDestroys.Count > 0) {
            Object[] batch = pendingDestroys.ToArray();
            pendingDestroys.Clear();
            foreach (Object o in batch) DestroyNow(o, false);
        }
        if (pendingScene != null) {
            string scene = pendingScene;
            AsyncOperation operation = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            LoadSceneNow(scene);
            // The loaded scene is on screen, its Starts run, before the next input.
            StartPending();
            if (operation != null) {
                operation.isDone = true;
                operation.progress = 1f;
            }
        }
    }

    static void StartPending() {
        foreach (Behaviour behaviour in LiveBehaviours()) {
            if (!behaviour.started && behaviour.awoken && IsRunning(behaviour)) {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
        }
    }

    public static void RunSeconds(float seconds) {
        double end = time + seconds;
        while (time < end - 1e-6) Frame();
    }

    static bool IsRunning(Behaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

    static void SendToStarted(string message) {
        foreach (Behaviour behaviour in LiveBehaviours()) {
            if (behaviour.started && IsRunning(behaviour)) Send(behaviour, message);
        }
    }

    static List<Behaviour> LiveBehaviours() {
        List<Behaviour> list = new();
        foreach (GameObject go in LiveObjects(true)) {
            foreach (Component component in go.components) {
                if (component is Behaviour behaviour) list.Add(behaviour);
            }
        }
        return list;
    }

    // Awake runs after the builder returns, so all the scene's objects exist first.
    static void LoadSceneNow(string name) {
        foreach (GameObject root in Roots()) {
            if (!root.dontDestroyOnLoad) DestroyNow(root, false);
        }
        deferDepth++;
        try {
            s_Scenes[name]();
        } finally {
            EndDefer();
        }
    }

    internal static void Register(GameObject go) {
        objects.Add(go);
        if (deferDepth > 0 && !go.isAsset) s_Deferred.Add(go);
    }

    internal static List<GameObject> LiveObjects(bool activeOnly) => objects.FindAll(go => !go.isAsset && (!activeOnly || go.activeInHierarchy));

    internal static void EndDefer() {
        if (--deferDepth > 0) return;
        GameObject[] deferred = s_Deferred.ToArray();
        s_Deferred.Clear();
        foreach (GameObject go in deferred) RefreshObject(go);
    }

    // Awake on first activation, then OnEnable/OnDisable as the state changes.
    internal static void Refresh(Component component) {
        GameObject go = component.gameObject;
        if (!(component is Behaviour behaviour) || go.isAsset || component.destroyed) return;
        if (deferDepth > 0) {
            if (!s_Deferred.Contains(go)) s_Deferred.Add(go);
            return;
        }
        bool active = go.activeInHierarchy;
        if (active && !behaviour.awoken) {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }
        bool wanted = active && behaviour.enabled && !behaviour.destroyed;
        if (wanted && !behaviour.onEnabled) {
            behaviour.onEnabled = true;
            Send(behaviour, "OnEnable");
        } else if (!wanted && behaviour.onEnabled) {
            behaviour.onEnabled = false;
            Send(behaviour, "OnDisable");
        }
        if (!active && behaviour is MonoBehaviour mono) mono.StopAllCoroutines();
    }

    internal static void RefreshObject(GameObject go) {
        foreach (Component component in go.components.ToArray()) Refresh(component);
    }

    internal static void RefreshTree(GameObject go) {
        RefreshObject(go);
        foreach (Transform child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
    }

    internal static void DestroyNow(Object o, bool silent) {
        if (Object.IsNull(o)) return;
        if (o is Component component && !(o is Transform)) {
            Retire(component, silent);
            component.gameObject.components.Remove(component);
            return;
        }
        GameObject go = Cloner.GameObjectOf(o);
        if (go is null) {
            o.destroyed = true;
            return;
        }
        List<GameObject> tree = new();
        CollectTree(go, tree);
        go.transform.DetachFromParent();
        foreach (GameObject g in tree) {
            foreach (Component c in g.components.ToArray()) Retire(c, silent);
            g.destroyed = true;
            objects.Remove(g);
        }
    }

    static void Retire(Component component, bool silent) {
        if (!silent && component is Behaviour behaviour) {
            if (behaviour.onEnabled) {
                behaviour.onEnabled = false;
                Send(behaviour, "OnDisable");
            }
            if (behaviour.awoken) Send(behaviour, "OnDestroy");
        }
        component.destroyed = true;
    }

    static void CollectTree(GameObject go, List<GameObject> tree) {
        tree.Add(go);
        foreach (Transform child in go.transform.children) CollectTree(child.gameObject, tree);
    }

    // By name whatever the access, inherited too.
    static MethodInfo FindMethod(Type type, string name, int argCount) {
        if (!s_Methods.TryGetValue((type, name, argCount), out MethodInfo found)) {
            for (Type t = type; found == null && t != null && t != typeof(Component); t = t.BaseType) {
                found = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                    method => method.Name == name && method.GetParameters().Length == argCount);
            }
            s_Methods[(type, name, argCount)] = found;
        }
        return found;
    }

    // A message declared without parameters also takes calls with arguments.
    internal static void Send(Component target, string name, params object[] args) {
        MethodInfo method = FindMethod(target.GetType(), name, args.Length);
        if (method == null && args.Length > 0) {
            method = FindMethod(target.GetType(), name, 0);
            args = new object[0];
        }
        Invoke(target, method, args);
    }

    static void Invoke(Component target, MethodInfo method, object[] args) {
        try {
            method?.Invoke(target, args);
        } catch (TargetInvocationException e) {
            LogException(e.InnerException);
        }
    }

    // Unity logs a script's exception and goes on.
    internal static void LogException(Exception e) => Debug.LogException(e);

    public static void Broadcast(string message, params object[] args) {
        foreach (GameObject go in LiveObjects(true)) {
            foreach (Component component in go.components.ToArray()) {
                if (component is Behaviour && !component.destroyed) Invoke(component, FindMethod(component.GetType(), message, args.Length), args);
            }
        }
    }

    internal static void SendToObject(GameObject go, string message, params object[] args) {
        foreach (Component component in go.components.ToArray()) {
            if (component is Behaviour && !component.destroyed) Send(component, message, args);
        }
    }

    public static void SetFocus(bool focus) => Broadcast("OnApplicationFocus", focus);
    public static void SetPause(bool paused) => Broadcast("OnApplicationPause", paused);

    public static void Quit() {
        Broadcast("OnApplicationQuit");
        PlayerPrefs.Save();
    }

    public static void SetKey(KeyCode key, bool held) => Input.SetHeld(key, held);
    public static void Tap(KeyCode key) => Input.Tap(key);
    public static void MoveMouse(float dx, float dy) => Input.Move(dx, dy);
    public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;
}
