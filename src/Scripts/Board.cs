/*
 * Keeps two rows of evenly spaced slot objects, a hand row and a chain row, each with a matching
 * list of cards where null marks an empty slot. SetHand builds both rows from a set of card
 * prefabs. MoveCard hands each drag-and-drop move to one of four routines, which open or close
 * gaps with ShiftCards and reparent cards with MoveCardObject. chainSize counts the filled chain
 * slots, kept packed at indices 0 to chainSize - 1, and only the next empty chain slot is shown. A
 * full chain raises OnCompleteChain, and the chain's length is sent to the sound engine as a 0 to
 * 1 intensity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Board : MonoBehaviour
{
    /// <summary>
    /// Horizontal distance between neighbouring slots; both slot placement in SetHand and the
    /// reverse lookup in GetCardSlotIndex depend on it.
    /// </summary>
    [field: SerializeField] public float CardSpacing { get; private set; }
    /// <summary>
    /// World y of each row; IsCardSlotInChain tells the rows apart by the midpoint between these
    /// two heights.
    /// </summary>
    [SerializeField] private float chainRowHeight;
    [SerializeField] private float handRowHeight;
    [Space(10)]
    [SerializeField] private GameObject cardSlot;

    public List<Card> HandCards { get; private set; } = new List<Card>();
    public List<GameObject> HandCardSlots { get; private set; } = new List<GameObject>();
    public List<Card> ChainCards { get; private set; } = new List<Card>();
    public List<GameObject> ChainCardSlots { get; private set; } = new List<GameObject>();

    /// <summary>
    /// Number of slots in each row, taken from the hand size in SetHand; the hand and chain rows
    /// always have the same count.
    /// </summary>
    private int cardSlotCount;
    private int chainSize;

    public Action OnCompleteChain;
    public Action<Card> OnCreateCard;

    /// <summary>
    /// Rebuilds both rows for a new set of card prefabs; an empty array leaves both rows with no
    /// slots.
    /// </summary>
    public void SetHand(GameObject[] cards)
    {
        // The old slots are destroyed, along with the cards parented under them, before the lists
        // are replaced.
        for (int i = 0; i < HandCardSlots.Count; i++)
        {
            Destroy(HandCardSlots[i]);
        }
        for (int i = 0; i < ChainCardSlots.Count; i++)
        {
            Destroy(ChainCardSlots[i]);
        }

        cardSlotCount = cards.Length;
        chainSize = 0;

        HandCards = new List<Card>(cardSlotCount);
        ChainCards = new List<Card>(cardSlotCount);
        HandCardSlots = new List<GameObject>(cardSlotCount);
        ChainCardSlots = new List<GameObject>(cardSlotCount);

        for (int i = 0; i < cardSlotCount; i++)
        {
            // Centres the row on x = 0: with spacing 2 and 3 slots, i = 0, 1, 2 gives x = -2, 0,
            // 2.
            float position = (CardSpacing * i) - ((CardSpacing * cardSlotCount) / 2f) + (CardSpacing / 2);
            var newCardSlot = Instantiate(cardSlot, new Vector3(position, chainRowHeight), Quaternion.identity);
            ChainCardSlots.Add(newCardSlot);
            // Only the first chain slot starts visible, as the drop target for the first card.
            if (i > 0) newCardSlot.SetActive(false);
            // Filling the chain with null entries lets later code write by index without adding.
            ChainCards.Add(null);
        }

        for (int i = 0; i < cardSlotCount; i++)
        {
            float position = (CardSpacing * i) - ((CardSpacing * cardSlotCount) / 2f) + (CardSpacing / 2);
            var newCardSlot = Instantiate(cardSlot, new Vector3(position, handRowHeight), Quaternion.identity);
            HandCardSlots.Add(newCardSlot);

            // Each card is spawned as a child of its hand slot, and OnCreateCard lets listeners
            // hook into it.
            var newCard = Instantiate(cards[i], newCardSlot.transform).GetComponent<Card>();
            HandCards.Add(newCard);
            OnCreateCard(newCard);
        }

        AkSoundEngine.SetRTPCValue("chain_intensity", 0);
    }

    /// <summary>
    /// Returns every chained card to the hand, then restores every card's base values.
    /// </summary>
    public void ResetCards()
    {
        while (chainSize > 0)
        {
            // Hides the first child of the last filled chain slot before a card is taken out of
            // the chain.
            ChainCardSlots[chainSize - 1].transform.GetChild(0).gameObject.SetActive(false);

            // Always takes the front chain card and aims it at the last hand slot;
            // MoveFromChainToHand closes the chain gap, lowers chainSize and finds a free hand
            // slot if the aim is taken, so the loop ends with an empty chain.
            MoveFromChainToHand(0, cardSlotCount - 1);
        }

        // After the loop every card is back in the hand, so no entry here is null.
        for (int i = 0; i < cardSlotCount; i++)
        {
            HandCards[i].ResetCard();
        }
    }

    /// <summary>
    /// Inserts a hand card at chainCardIndex and pushes the later chain cards one slot right; this
    /// expects chainCardIndex to be no greater than chainSize.
    /// </summary>
    public void MoveFromHandToChain(int handCardIndex, int chainCardIndex)
    {
        Card movedCard = HandCards[handCardIndex];
        HandCards[handCardIndex] = null;
        AkSoundEngine.SetState("element", movedCard.CurrentElement.ToString().ToLower());

        // Example: chain [A, B, null] with chainSize 2 and index 0; ShiftCards from 2 to 0 gives
        // [null, A, B], and the moved card then fills index 0.
        ShiftCards(ChainCards, ChainCardSlots, chainSize, chainCardIndex);
        MoveCardObject(ChainCards, ChainCardSlots, movedCard, chainCardIndex);

        // chainSize still holds the old count here, so this is the slot that was just filled; the
        // first card in the chain gets no Link.
        if (chainSize != 0) ChainCardSlots[chainSize].GetComponent<Animator>().SetTrigger("Link");
        chainSize++;
        // The float cast keeps the ratio fractional: 2 of 4 slots gives 0.5, not 0.
        AkSoundEngine.SetRTPCValue("chain_intensity", (float)chainSize / cardSlotCount);
        AkSoundEngine.PostEvent("card_place", gameObject);
        // A full chain starts evaluation; otherwise the next empty slot is shown as the new drop
        // target.
        if (chainSize == cardSlotCount) OnCompleteChain.Invoke();
        else if (chainSize <= cardSlotCount - 1) ChainCardSlots[chainSize].SetActive(true);
    }

    public void MoveFromChainToHand(int chainCardIndex, int handCardIndex)
    {
        Card movedCard = ChainCards[chainCardIndex];
        ChainCards[chainCardIndex] = null;

        // Pulls the later chain cards one slot left: removing index 1 from [A, B, C] gives [A, C,
        // null].
        ShiftCards(ChainCards, ChainCardSlots, chainCardIndex, chainSize - 1);

        // If the hand slot is taken, find the nearest empty slot (up first, then down)
        if (HandCards[handCardIndex] != null)
        {
            // The hand and chain share cardSlotCount cards, so a card coming back from the chain
            // leaves at least one null hand slot for one of the two searches to find.
            int newHandCardIndex = -1;
            for (int i = handCardIndex + 1; i < HandCards.Count; i++)
            {
                if (HandCards[i] == null)
                {
                    newHandCardIndex = i;
                    break;
                }
            }
            if (newHandCardIndex != -1)
            {
                // Moves the cards between the free slot and the target one step toward the free
                // slot, which empties the target.
                ShiftCards(HandCards, HandCardSlots, newHandCardIndex, handCardIndex);
            }
            else
            {
                for (int i = handCardIndex - 1; i >= 0; i--)
                {
                    if (HandCards[i] == null)
                    {
                        newHandCardIndex = i;
                        break;
                    }
                }
                ShiftCards(HandCards, HandCardSlots, newHandCardIndex, handCardIndex);
            }
        }

        MoveCardObject(HandCards, HandCardSlots, movedCard, handCardIndex);

        // Unlink plays on the last filled slot, read before chainSize is lowered.
        if (chainSize != 0) ChainCardSlots[chainSize - 1].GetComponent<Animator>().SetTrigger("Unlink");
        chainSize--;
        AkSoundEngine.SetRTPCValue("chain_intensity", (float)chainSize / cardSlotCount);
        // Hides the slot two past the new end so only one empty chain slot stays visible: with 4
        // slots, going from 3 to 2 hides slot 3.
        if (chainSize <= cardSlotCount - 2) ChainCardSlots[chainSize + 1].SetActive(false);
    }

    /// <summary>
    /// Reorders within the hand: a free target simply takes the card, and a taken target shifts the
    /// cards in between toward the emptied origin.
    /// </summary>
    public void MoveFromHandToHand(int oldCardIndex, int newCardIndex)
    {
        Card movedCard = HandCards[oldCardIndex];
        HandCards[oldCardIndex] = null;

        // Shift cards if the target slot is taken
        if (HandCards[newCardIndex] != null) ShiftCards(HandCards, HandCardSlots, oldCardIndex, newCardIndex);

        MoveCardObject(HandCards, HandCardSlots, movedCard, newCardIndex);
    }

    public void MoveFromChainToChain(int oldCardIndex, int newCardIndex)
    {
        Card movedCard = ChainCards[oldCardIndex];
        ChainCards[oldCardIndex] = null;
        // Clamps the target into the filled part, so a drop on the visible empty slot past the
        // chain lands at the last card's index.
        newCardIndex = Mathf.Min(newCardIndex, chainSize - 1);

        AkSoundEngine.SetState("element", movedCard.CurrentElement.ToString().ToLower());
        AkSoundEngine.PostEvent("card_place", gameObject);

        // Shift cards if the target slot is taken
        if (ChainCards[newCardIndex] != null) ShiftCards(ChainCards, ChainCardSlots, oldCardIndex, newCardIndex);

        MoveCardObject(ChainCards, ChainCardSlots, movedCard, newCardIndex);

        // Reordering a full chain raises OnCompleteChain again, so the chain is evaluated anew.
        if (chainSize == cardSlotCount) OnCompleteChain.Invoke();
    }

    /// <summary>
    /// Moves each card between fromIndex and toIndex one step toward fromIndex, which should be the
    /// empty slot, then clears toIndex for the caller to fill; each entry is read before it is
    /// overwritten.
    /// </summary>
    private void ShiftCards(List<Card> cards, List<GameObject> cardSlots, int fromIndex, int toIndex)
    {
        if (toIndex > fromIndex)
        {
            for (int i = fromIndex; i < toIndex; i++)
            {
                MoveCardObject(cards, cardSlots, cards[i + 1], i);
            }
        }
        else
        {
            for (int i = fromIndex; i > toIndex; i--)
            {
                MoveCardObject(cards, cardSlots, cards[i - 1], i);
            }
        }
        cards[toIndex] = null;
    }

    /// <summary>
    /// Writes the list entry even when it is null; a real card is reparented to the slot and
    /// snapped to the slot's centre.
    /// </summary>
    private void MoveCardObject(List<Card> cards, List<GameObject> cardSlots, Card movedCard, int newCardIndex)
    {
        cards[newCardIndex] = movedCard;
        if (movedCard != null)
        {
            cards[newCardIndex].transform.parent = cardSlots[newCardIndex].transform;
            cards[newCardIndex].transform.localPosition = Vector3.zero;
        }
    }

    public void MoveCard(bool fromHand, int fromSlotIndex, bool toHand, int toSlotIndex)
    {
        if (fromHand)
        {
            if (toHand) MoveFromHandToHand(fromSlotIndex, toSlotIndex);
            else MoveFromHandToChain(fromSlotIndex, toSlotIndex);
        }
        else
        {
            if (toHand) MoveFromChainToHand(fromSlotIndex, toSlotIndex);
            else MoveFromChainToChain(fromSlotIndex, toSlotIndex);
        }
    }

    /// <summary>
    /// A slot counts as chain when it sits above the midpoint of the two row heights, which matches
    /// the chain row when chainRowHeight is the larger.
    /// </summary>
    public bool IsCardSlotInChain(GameObject cardSlot)
    {
        return cardSlot.transform.position.y > ((chainRowHeight + handRowHeight) / 2);
    }

    /// <summary>
    /// Reverses the placement formula: with spacing 2 and 3 slots, x = 2 gives (2 + 3 - 1) / 2 = 2;
    /// rounding absorbs float error.
    /// </summary>
    public int GetCardSlotIndex(GameObject cardSlot)
    {
        return Mathf.RoundToInt((cardSlot.transform.position.x + (CardSpacing * cardSlotCount / 2) - CardSpacing / 2) / CardSpacing);
    }
}
