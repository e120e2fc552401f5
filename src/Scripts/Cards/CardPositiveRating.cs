/*
 * Card with only its own default text; it keeps the base Effect, which changes nothing.
 */
using UnityEngine;

public class CardPositiveRating : Card
{
    protected override string GetDefaultEffectText() => "Give a positive rating";
}
