/*
 * Scores a full chain against the current level's monster. Evaluate resets the health and index,
 * and ProgressChain steps card by card by setting each card's "Evaluate Card" animator trigger.
 * The card's CardAnimationCues forwards its cues back here, so each card's effect and damage are
 * applied and the next card starts only when that card's ProgressChain cue fires. After the last
 * card, the level advances on a win, or the cards return to the hand on a loss.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class EvaluateChain : MonoBehaviour
{
    [SerializeField] private Board board;
    [SerializeField] private Levels levels;
    [Space(10)]
    [SerializeField] private GameObject damageCounter;

    public bool IsEvaluatingChain { get; private set; }

    private int monsterHealth;
    private Element element;
    private int chainIndex;

    private void Awake()
    {
        board.OnCompleteChain += Evaluate;
        // Each new card's CardAnimationCues is pointed at this object so that its cues reach it.
        board.OnCreateCard += (x) => { x.gameObject.GetComponent<CardAnimationCues>().evaluateChain = this; };
    }

    public void Evaluate()
    {
        monsterHealth = levels.CurrentLevel.DamageTarget;
        // Starting at -1 lets the first ProgressChain step onto card 0.
        chainIndex = -1;
        IsEvaluatingChain = true;

        ProgressChain();
    }

    public void ProgressChain()
    {
        chainIndex++;
        if (chainIndex >= board.ChainCards.Count)
        {
            IsEvaluatingChain = false;
            // The chain wins if the total damage brought health to zero or below.
            if (monsterHealth <= 0)
            {
                levels.ProgressLevel();
                AkSoundEngine.PostEvent("Game_win", gameObject);
            }
            else
            {
                damageCounter.GetComponentInChildren<TextMeshPro>().text = levels.CurrentLevel.DamageTarget.ToString();
                // After a failed chain, the counter goes back to the target and every card returns
                // to the hand.
                board.ResetCards();
                AkSoundEngine.PostEvent("Game_lose", gameObject);
            }        
        }
        else
        {
            board.ChainCards[chainIndex].GetComponent<Animator>().SetTrigger("Evaluate Card");
        }
    }

    public void ApplyCardEffect()
    {
        // Effects receive the monster's remaining health as currentDamage; results written into
        // info don't flow back into monsterHealth.
        EffectInfo info = new ()
        {
            chainCards = board.ChainCards,
            currentChainIndex = chainIndex,
            currentDamage = monsterHealth,
            damageTarget = levels.CurrentLevel.DamageTarget,
            targetElements = levels.CurrentLevel.DamageElements,
        };
        board.ChainCards[chainIndex].ExecuteEffects(info);
    }

    public void ApplyCardDamage()
    {
        Card currentCard = board.ChainCards[chainIndex];
        // Only cards whose current element is listed for the level deal damage: health 10 and
        // damage 4 leave 6.
        if (!levels.CurrentLevel.DamageElements.Contains(currentCard.CurrentElement)) return;

        monsterHealth -= currentCard.CurrentDamage;
        damageCounter.GetComponentInChildren<TextMeshPro>().text = monsterHealth.ToString();
    }

    public void CancelEvaluation()
    {
        IsEvaluatingChain = false;

        // Only the card at chainIndex gets the Cancel trigger; the cards stay in the chain with
        // their base values restored.
        board.ChainCards[chainIndex].GetComponent<Animator>().SetTrigger("Cancel");

        damageCounter.GetComponentInChildren<TextMeshPro>().text = levels.CurrentLevel.DamageTarget.ToString();
        for (int i = 0; i < board.ChainCards.Count; i++)
        {
            board.ChainCards[i].ResetCard();
        }
    }
}
