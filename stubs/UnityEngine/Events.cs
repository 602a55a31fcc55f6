// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T0>.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);

// A clone keeps the listeners that call a method of an Object (persistent ones), not lambdas (see Cloner).
[Serializable]
public abstract class UnityEventBase {
    List<Delegate> m_Listeners;

    protected List<Delegate> Listeners => m_Listeners ??= new List<Delegate>();

    protected void Add(Delegate listener) {
        if (listener != null) Listeners.Add(listener);
    }
}

[Serializable]
public class UnityEvent : UnityEventBase {
    public void AddListener(UnityAction call) => Add(call);

    public void Invoke() {
        foreach (Delegate listener in Listeners.ToArray()) ((UnityAction)listener)();
    }
}

[Serializable]
public class UnityEvent<T0> : UnityEventBase {
    public void AddListener(UnityAction<T0> call) => Add(call);

    public void Invoke(T0 arg0) {
        foreach (Delegate listener in Listeners.ToArray()) ((UnityAction<T0>)listener)(arg0);
    }
}
