/*
 * Card that sets the next chain card's current damage to newDamage; as the last card it does
 * nothing.
 */
using UnityEngine;

public class CardSetNextCardDamage : Card
{
    [SerializeField] private int newDamage;

    protected override string GetDefaultEffectText() => "Makes next card damage " + newDamage;

    public override EffectResult Effect(EffectInfo effectInfo)
    {
        if (effectInfo.currentChainIndex != effectInfo.chainCards.Count - 1)
        {
            effectInfo.chainCards[effectInfo.currentChainIndex + 1].SetCurrentDamage(newDamage);
        }

        return null;
    }
}
