/*
 * Card that sets the next chain card's current element to newElement; as the last card it does
 * nothing.
 */
using UnityEngine;

public class CardSetNextCardElement : Card
{
    [SerializeField] private Element newElement;

    protected override string GetDefaultEffectText() => "Makes next card " + newElement.ToString();

    public override EffectResult Effect(EffectInfo effectInfo)
    {
        if (effectInfo.currentChainIndex != effectInfo.chainCards.Count - 1)
        {
            effectInfo.chainCards[effectInfo.currentChainIndex + 1].SetCurrentElement(newElement);
        }

        return null;
    }
}
