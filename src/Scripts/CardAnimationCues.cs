/*
 * Forwards a card's animation cues to the EvaluateChain assigned when the card was created, for
 * the effect step, the damage step and the move to the next card.
 */
using UnityEngine;

public class CardAnimationCues : MonoBehaviour
{
    [HideInInspector] public EvaluateChain evaluateChain;

    public void ApplyEffects()
    {
        evaluateChain.ApplyCardEffect();
    }

    public void ApplyDamage()
    {
        evaluateChain.ApplyCardDamage();
    }

    public void ProgressChain()
    {
        evaluateChain.ProgressChain();
    }
}
