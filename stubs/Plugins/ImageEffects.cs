// Stand-in for the image-effect scripts on the cameras (Generate2DReflection, GlowEffectThreshold_26,
// MotionBlurEdge, ColorCorrectionEffect): nothing is rendered; the game only turns them on and off
// (EffectController), which Behaviour.enabled keeps.
using UnityEngine;

public class Generate2DReflection : MonoBehaviour { }
public class GlowEffectThreshold_26 : MonoBehaviour { }
public class MotionBlurEdge : MonoBehaviour { }
public class ColorCorrectionEffect : MonoBehaviour { }
