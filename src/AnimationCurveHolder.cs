/*
 * Stores one AnimationCurve, set in the editor, as an asset so other code can read it through
 * Curve.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Curve Holder", menuName = "Animation Curve Holder", order = 1)]
public class AnimationCurveHolder : ScriptableObject
{
    [SerializeField] private AnimationCurve curve = null;


    // getters

    public AnimationCurve Curve { get { return curve; } }
}
