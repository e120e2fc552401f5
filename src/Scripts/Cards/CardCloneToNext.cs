/*
 * Card that copies its effect text, element, damage and effect onto the next chain card; as the
 * last card it does nothing.
 */
using UnityEngine;

public class CardCloneToNext : Card
{
    protected override string GetDefaultEffectText() => "Clone this card onto the next card";

    public override EffectResult Effect(EffectInfo effectInfo)
    {
        if (effectInfo.currentChainIndex != effectInfo.chainCards.Count - 1)
        {
            Card nextCard = effectInfo.chainCards[effectInfo.currentChainIndex + 1];
            nextCard.SetEffectText(effectText);
            nextCard.SetCurrentElement(CurrentElement);
            nextCard.SetCurrentDamage(CurrentDamage);
            nextCard.currentEffects.Clear();
            // The delegate stays bound to this card, so when the next card runs it, this card's
            // values are cloned onto the card after that, spreading down the chain.
            nextCard.currentEffects.Add(Effect);
        }

        return null;
    }
}
