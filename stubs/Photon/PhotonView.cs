// Stand-in for Photon PUN's PhotonView: names a networked object (viewID, owner) and runs its RPCs at once on this client, the only real one.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour {
    // 0 until Awake (or PhotonNetwork.Instantiate) gives it one; a host may also set one.
    public int viewID;
    // Actor number of the owner; 0 for objects of the room (scene objects, InstantiateSceneObject).
    public int ownerId;
    public object[] instantiationData;
    public bool isRuntimeInstantiated;
    internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

    public bool isMine => ownerId != 0 ? ownerId == PhotonNetwork.player.ID : PhotonNetwork.isMasterClient;

    void Awake() {
        if (viewID == 0 || (views.TryGetValue(viewID, out PhotonView other) && other != null && other != this)) viewID = NewViewID();
        views[viewID] = this;
    }

    void OnDestroy() {
        if (views.TryGetValue(viewID, out PhotonView registered) && ReferenceEquals(registered, this)) views.Remove(viewID);
    }

    public static PhotonView Find(int viewID) => views.TryGetValue(viewID, out PhotonView view) && view != null ? view : null;

    internal static int lastViewID;

    internal static int NewViewID() {
        while (views.ContainsKey(++lastViewID)) { }
        return lastViewID;
    }

    // Targets that include this client call the [PunRPC] method of that name on every behaviour of this GameObject; the others reach nobody.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
        if (!PhotonNetwork.inRoom || (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient)) return;
        object[] args = parameters ?? new object[0];
        bool found = false;
        foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>()) {
            foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                object[] callArgs = method.Name == methodName && method.IsDefined(typeof(PunRPC), true) ? FitArguments(method, args) : null;
                if (callArgs == null) continue;
                found = true;
                try {
                    method.Invoke(behaviour, callArgs);
                } catch (TargetInvocationException e) {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                break;
            }
        }
        if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute that takes " + args.Length + " argument(s).");
    }

    // The arguments as the method takes them (numbers and enums converted), or null if they don't fit.
    static object[] FitArguments(MethodInfo method, object[] args) {
        ParameterInfo[] parameters = method.GetParameters();
        if (parameters.Length != args.Length) return null;
        object[] callArgs = new object[args.Length];
        for (int i = 0; i < args.Length; i++) {
            Type type = parameters[i].ParameterType;
            object arg = args[i];
            if (arg == null ? !type.IsValueType : type.IsInstanceOfType(arg)) callArgs[i] = arg;
            else if (arg is IConvertible && (type.IsPrimitive || type.IsEnum)) callArgs[i] = type.IsEnum ? Enum.ToObject(type, arg) : Convert.ChangeType(arg, type);
            else return null;
        }
        return callArgs;
    }
}
