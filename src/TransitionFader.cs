/*
 * Declares no members; everything it does comes from VisualEffect.
 */
using UnityEngine;

public class TransitionFader : VisualEffect
{

}
