/*
 * Steps through the levels set in the inspector: each ProgressLevel moves to the next level, lays
 * its cards on the board, swaps the monster and shows the damage target and element sprite. After
 * the last level the index returns to -1, the title screen comes back and the board is emptied, so
 * the next call starts again at the first level.
 */
using TMPro;
using UnityEngine;

public class Levels : MonoBehaviour
{
    public Level CurrentLevel { get; private set; }
    public GameObject CurrentMonster { get; private set; }
    [SerializeField] private Board board;
    [SerializeField] private TextMeshPro damageCounter;
    [SerializeField] private SpriteRenderer elementDisplay;
    [SerializeField] private GameObject titleScreen;
    [Space(10)]
    [SerializeField] private Level[] levels;

    /// <summary>
    /// -1 means no level is running; the first ProgressLevel makes it 0.
    /// </summary>
    private int currentLevelIndex = -1;

    private void Start()
    {
        AkSoundEngine.SetState("menu", "yes");
    }

    public void ProgressLevel()
    {
        currentLevelIndex++;
        if (currentLevelIndex > levels.Length - 1)
        {
            currentLevelIndex = -1;
            titleScreen.SetActive(true);
            AkSoundEngine.SetState("menu", "yes");
            // An empty array destroys both rows and leaves no slots.
            board.SetHand(new GameObject[] { });
        }
        else
        {
            AkSoundEngine.SetState("menu", "no");
            CurrentLevel = levels[currentLevelIndex];
            board.SetHand(levels[currentLevelIndex].Cards);

            Destroy(CurrentMonster);
            CurrentMonster = Instantiate(CurrentLevel.Monster);
            damageCounter.text = CurrentLevel.DamageTarget.ToString();
            elementDisplay.sprite = CurrentLevel.elementsSprite;
        }
    }
}

/// <summary>
/// Inspector data for one level: the monster prefab, the health to beat, the elements that deal
/// damage, their display sprite and the card prefabs for the hand.
/// </summary>
[System.Serializable]
public class Level
{
    [field: SerializeField] public GameObject Monster { get; private set; }
    [field: SpaceAttribute]
    [field: SerializeField] public int DamageTarget { get; private set; }
    [field: SpaceAttribute]
    [field: SerializeField] public Element[] DamageElements { get; private set; }
    [field: SerializeField] public Sprite elementsSprite { get; private set; }
    [field: SpaceAttribute]
    [field: SerializeField] public GameObject[] Cards { get; private set; }
}
