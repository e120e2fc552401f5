/*
 * Card that takes the current damage of the chain card before it; at index 0 it keeps its own
 * damage.
 */
using UnityEngine;

public class CardCopyPreviousDamage : Card
{
    protected override string GetDefaultEffectText() => "Same damage as card before";

    public override EffectResult Effect(EffectInfo effectInfo)
    {
        if (effectInfo.currentChainIndex != 0)
        {
            SetCurrentDamage(effectInfo.chainCards[effectInfo.currentChainIndex - 1].CurrentDamage);
        }

        return null;
    }
}
