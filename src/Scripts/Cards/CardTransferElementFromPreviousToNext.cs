/*
 * Card that sets the next card's element to the previous card's current element; it acts only
 * between two cards, never at the first or last index.
 */
using UnityEngine;

public class CardTransferElementFromPreviousToNext : Card
{
    protected override string GetDefaultEffectText() => "Transfer previous cards element to next card";

    public override EffectResult Effect(EffectInfo effectInfo)
    {
        if (effectInfo.currentChainIndex != 0 && effectInfo.currentChainIndex != effectInfo.chainCards.Count - 1)
        {
            effectInfo.chainCards[effectInfo.currentChainIndex + 1].SetCurrentElement(effectInfo.chainCards[effectInfo.currentChainIndex - 1].CurrentElement);
        }

        return null;
    }
}
