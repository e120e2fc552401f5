/*
 * Card that gives the next chain card this card's current element and multiplies that card's
 * damage by multi; as the last card it does nothing.
 */
using UnityEngine;

public class CardShareElementAndMultiNext : Card
{
    [SerializeField] private int multi;

    protected override string GetDefaultEffectText() => $"Shares element with next card & x{multi} next card’s damage";

    public override EffectResult Effect(EffectInfo effectInfo)
    {
        if (effectInfo.currentChainIndex != effectInfo.chainCards.Count - 1)
        {
            Card nextCard = effectInfo.chainCards[effectInfo.currentChainIndex + 1];
            nextCard.SetCurrentElement(CurrentElement);
            nextCard.SetCurrentDamage(nextCard.CurrentDamage * multi);
        }

        return null;
    }
}
