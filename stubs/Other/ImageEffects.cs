// Stand-in for Standard Assets' image effects (UnityStandardAssets.ImageEffects): plain Behaviours that draw nothing; only `enabled` matters.
namespace UnityStandardAssets.ImageEffects;

public class BloomOptimized : UnityEngine.MonoBehaviour { }

public class ColorCorrectionCurves : UnityEngine.MonoBehaviour { }
