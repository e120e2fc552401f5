/*
 * Card that gives the next chain card this card's current element; as the last card it does
 * nothing.
 */
using UnityEngine;

public class CardShareNextCardElement : Card
{
    protected override string GetDefaultEffectText() => "Shares element with next card";

    public override EffectResult Effect(EffectInfo effectInfo)
    {
        if (effectInfo.currentChainIndex != effectInfo.chainCards.Count - 1)
        {
            effectInfo.chainCards[effectInfo.currentChainIndex + 1].SetCurrentElement(CurrentElement);
        }

        return null;
    }
}
