/*
 * Card that sets its own damage to newDamage when the next chain card's current element equals
 * nextElement.
 */
using UnityEngine;

public class CardNextElementConditionalDamageChange : Card
{
    [SerializeField] private Element nextElement;
    [SerializeField] private int newDamage;

    protected override string GetDefaultEffectText() => $"If next card is {nextElement.ToString()} change this cards damage to {newDamage}";

    public override EffectResult Effect(EffectInfo effectInfo)
    {
        // The index test runs first, so the last card never reads past the end of the chain.
        if (effectInfo.currentChainIndex != effectInfo.chainCards.Count - 1
            && effectInfo.chainCards[effectInfo.currentChainIndex + 1].CurrentElement == nextElement)
        {
            SetCurrentDamage(newDamage);
        }

        return null;
    }
}
