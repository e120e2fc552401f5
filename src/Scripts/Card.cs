/*
 * Base for all cards: it holds a base element and damage set in the inspector, plus current values
 * that chained cards' effects may overwrite and that are shown on the card's text and sprites.
 * Effects are a list of delegates that ExecuteEffects runs in order. ResetCard restores the base
 * values and leaves only the card's own Effect. EffectInfo carries the chain and a running damage
 * into each effect, and a non-null EffectResult replaces that damage.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

public abstract class Card : MonoBehaviour
{
    [field: SerializeField] public Element Element { get; protected set; }
    [field: SerializeField] public int Damage { get; protected set; }
    [Space(10)]
    [SerializeField] private Elements elements;
    [Space(10)]
    [SerializeField] private TextMeshPro titleTextField;
    [SerializeField] private TextMeshPro effectTextField;
    [SerializeField] private TextMeshPro damageTextField;
    [SerializeField] private SpriteRenderer cardArtSprite;
    [SerializeField] private SpriteRenderer elementSprite;
    [SerializeField] private SpriteRenderer cardSprite;

    public Element CurrentElement { get; protected set; }
    public int CurrentDamage { get; protected set; }
    protected string effectText = "Effect Text";
    /// <summary>
    /// Other cards may clear this list or fill it, so a card can end up running another card's
    /// effect.
    /// </summary>
    public List<Func<EffectInfo, EffectResult>> currentEffects;


    protected void Awake()
    {
        ResetCard();
    }

    public void ResetCard()
    {
        SetEffectText(GetDefaultEffectText());
        SetCurrentElement(Element);
        SetCurrentDamage(Damage);
        // Replacing the list drops any effect copied in by another card.
        currentEffects = new() { Effect };
    }

    protected abstract string GetDefaultEffectText();

    public virtual EffectResult Effect(EffectInfo effectInfo)
    {
        // The base effect returns null, so it changes nothing.
        return null;
    }

    public void SetCurrentElement(Element element)
    {
        CurrentElement = element;
        titleTextField.text = element.ToString();
        // Sprites and the material are looked up by element in the Elements asset.
        cardArtSprite.sprite = elements.GetCardArtSprite(element);
        elementSprite.sprite = elements.GetElementSprite(element);
        cardSprite.material = elements.GetElementMaterial(element);
    }

    public void SetEffectText(string text)
    {
        effectText = text;
        effectTextField.text = effectText;
    }

    public void SetCurrentDamage(int damage)
    {
        CurrentDamage = damage;
        damageTextField.text = damage.ToString();
    }

    public void ExecuteEffects(EffectInfo effectInfo)
    {
        for (int i = 0; i < currentEffects.Count; i++)
        {
            var effectResult = currentEffects[i].Invoke(effectInfo);
            if (effectResult != null)
            {
                // Later effects in the list see the damage written by earlier ones.
                effectInfo.ApplyEffect(effectResult);
            }
        }
    }
}

public class EffectInfo
{
    public List<Card> chainCards;
    public int currentChainIndex;
    public int currentDamage;
    public int damageTarget;
    public Element[] targetElements;

    public void ApplyEffect(EffectResult effectResult)
    {
        currentDamage = effectResult.newDamage;
    }
}

public class EffectResult
{
    public int newDamage;

    public EffectResult() { }
    /// <summary>
    /// Starts from the current damage, so an effect that leaves it alone passes it through
    /// unchanged.
    /// </summary>
    public EffectResult(EffectInfo effectInfo)
    {
        newDamage = effectInfo.currentDamage;
    }
}
