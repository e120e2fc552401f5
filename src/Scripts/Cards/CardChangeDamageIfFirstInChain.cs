/*
 * Card that sets its own current damage to newDamage when it is evaluated at chain index 0;
 * anywhere else it keeps its damage.
 */
using UnityEngine;

public class CardChangeDamageIfFirstInChain : Card
{
    [SerializeField] private int newDamage;

    protected override string GetDefaultEffectText() => $"If this card is first in the chain change damage to {newDamage}";

    public override EffectResult Effect(EffectInfo effectInfo)
    {
        if (effectInfo.currentChainIndex == 0)
        {
            SetCurrentDamage(newDamage);
        }

        return null;
    }
}
