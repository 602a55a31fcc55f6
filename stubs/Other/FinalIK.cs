// Stand-in for Final IK's AimIK and LookAtIK (RootMotion.FinalIK): plain, the solver only keeps its target position.
using UnityEngine;

namespace RootMotion.FinalIK;

public class IKSolver {
    public Vector3 IKPosition;
    public void SetIKPosition(Vector3 position) => IKPosition = position;
    // Nothing is animated here.
    public void Update() { }
}

public abstract class IK : MonoBehaviour {
    public IKSolver solver = new IKSolver();
    public void Disable() => enabled = false;
}

public class AimIK : IK { }

public class LookAtIK : IK { }
