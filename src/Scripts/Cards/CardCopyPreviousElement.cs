/*
 * Card that takes the current element of the chain card before it; at index 0 it keeps its own
 * element.
 */
using UnityEngine;

public class CardCopyPreviousElement : Card
{
    protected override string GetDefaultEffectText() => "Same element as card before";

    public override EffectResult Effect(EffectInfo effectInfo)
    {
        if (effectInfo.currentChainIndex != 0)
        {
            SetCurrentElement(effectInfo.chainCards[effectInfo.currentChainIndex - 1].CurrentElement);
        }

        return null;
    }
}
