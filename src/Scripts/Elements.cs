/*
 * Asset that maps each element to its icon, card art and card material by the element's integer
 * value, so each array must follow the enum's order and have an entry for every value used.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Elements", menuName = "ScriptableObjects/Elements")]
public class Elements : ScriptableObject
{
    [SerializeField] private Sprite[] elementSprites;
    [SerializeField] private Sprite[] cardArtSprites;
    [SerializeField] private Material[] cardMaterials;

    public Sprite GetElementSprite(Element element)
    {
        return elementSprites[(int)element];
    }

    public Material GetElementMaterial(Element element)
    {
        return cardMaterials[(int)element];
    }

    public Sprite GetCardArtSprite(Element element)
    {
        return cardArtSprites[(int)element];
    }
}
