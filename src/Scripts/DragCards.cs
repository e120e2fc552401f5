/*
 * Drives the on-screen hand each frame: the hand follows the mouse, picks up a clicked card and
 * drops the held card on a clicked slot through Board.MoveCard. heldCardIsFromChain and
 * heldCardIndex record where the held card came from until it is dropped. handState picks which
 * hand sprite is shown. Clicking a card while a chain is being evaluated cancels that evaluation
 * first.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class DragCards : MonoBehaviour
{
    /// <summary>
    /// Empty and Full say whether the hand looks closed, either holding a card or pressed over
    /// nothing; the Hovering variants mean something under the pointer can be picked up or dropped
    /// on.
    /// </summary>
    private enum HandState
    {
        Empty,
        EmptyHovering,
        Full,
        FullHovering
    }

    [SerializeField] private GameObject hand;
    [SerializeField] private Board board;
    [SerializeField] private EvaluateChain evaluateChain;
    [Space(10)]
    [SerializeField] private LayerMask cardMask;
    [SerializeField] private LayerMask cardSlotMask;
    [Space(10)]
    [SerializeField] private GameObject emptyHandSprite;
    [SerializeField] private GameObject emptyHoveringHandSprite;
    [SerializeField] private GameObject fullHandSprite;
    [SerializeField] private GameObject fullHoveringHandSprite;

    private GameObject heldCard;
    private bool heldCardIsFromChain;
    private int heldCardIndex;
    private HandState handState;
    private GameObject handPincer;

    private void Awake()
    {
        // The system cursor is hidden because the hand object takes its place.
        Cursor.visible = false;
    }

    private void Start()
    {
        ChangeHandState(HandState.Empty);
    }

    private void Update()
    {
        Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // A fixed z keeps the hand and any held card at one depth, whatever z the screen-to-world
        // conversion returns.
        position.z = -0.5f;
        hand.transform.position = position;
        // Keeps the hand from leaving the top of the view by clamping its y to the top edge of the
        // viewport.
        if (Camera.main.WorldToViewportPoint(hand.transform.position).y > 1) hand.transform.position = new(hand.transform.position.x, Camera.main.ViewportToWorldPoint(Vector3.one).y);

        // If not holding card
        if (heldCard == null)
        {
            // If not hovering over card
            Collider2D collider = Physics2D.OverlapPoint(hand.transform.position, cardMask);
            if (collider == null)
            {
                // With nothing under the pointer, holding the button shows the closed hand even
                // though no card is held.
                if (Input.GetMouseButton(0)) ChangeHandState(HandState.Full);
                else if (handState != HandState.Empty) ChangeHandState(HandState.Empty);
                return;
            }
            else
            {
                if (handState != HandState.EmptyHovering) ChangeHandState(HandState.EmptyHovering);

                // If clicked on card
                if (Input.GetMouseButtonDown(0))
                {
                    if(evaluateChain.IsEvaluatingChain) evaluateChain.CancelEvaluation();

                    // The card's parent is its slot, whose position gives both the row and the
                    // index.
                    GameObject cardSlot = collider.transform.parent.gameObject;

                    heldCardIsFromChain = board.IsCardSlotInChain(cardSlot);
                    heldCardIndex = board.GetCardSlotIndex(cardSlot);
                    heldCard = collider.gameObject;
                    // Reparenting lifts the card out of its slot so it follows the hand, while the
                    // board lists still hold it at its origin until it is dropped.
                    heldCard.transform.parent = hand.transform;
                    heldCard.transform.localPosition = Vector3.zero;
                    // Sorting order 24 draws the held card above the others; 12 is restored when
                    // it is dropped.
                    heldCard.GetComponent<SortingGroup>().sortingOrder = 24;
                }
            }
        }
        // If holding card
        else
        {
            // If not hovering over card slot
            Collider2D collider = Physics2D.OverlapPoint(hand.transform.position, cardSlotMask);
            if (collider == null)
            {
                if (handState != HandState.Full) ChangeHandState(HandState.Full);
                return;
            }
            else
            {
                if (handState != HandState.FullHovering) ChangeHandState(HandState.FullHovering);

                // If clicked on card slot
                if (Input.GetMouseButtonDown(0))
                {
                    GameObject cardSlot = collider.gameObject;

                    // MoveCard takes "from hand" and "to hand" flags, hence the negations; Board
                    // then reparents the card into its new slot.
                    board.MoveCard(!heldCardIsFromChain, heldCardIndex, !board.IsCardSlotInChain(cardSlot), board.GetCardSlotIndex(cardSlot));

                    heldCard.GetComponent<SortingGroup>().sortingOrder = 12;
                    heldCard = null;
                }
            }
        }
    }

    /// <summary>
    /// Swaps the hand sprite by destroying the current object and creating the prefab for the new
    /// state as a child of the hand.
    /// </summary>
    private void ChangeHandState(HandState newHandState)
    {
        handState = newHandState;
        Destroy(handPincer);
        switch (newHandState)
        {
            case HandState.Empty:
                handPincer = Instantiate(emptyHandSprite, hand.transform);
                break;
            case HandState.EmptyHovering:
                handPincer = Instantiate(emptyHoveringHandSprite, hand.transform);
                break;
            case HandState.Full:
                handPincer = Instantiate(fullHandSprite, hand.transform);
                break;
            case HandState.FullHovering:
                handPincer = Instantiate(fullHoveringHandSprite, hand.transform);
                break;
            default: break;
        }
    }
}
