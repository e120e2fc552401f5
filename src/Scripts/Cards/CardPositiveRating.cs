using UnityEngine;

public class CardPositiveRating : Card
{
    protected override string SetDefaultEffectText() => "Give a positive rating";
}
