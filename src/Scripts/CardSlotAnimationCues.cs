/*
 * Turns the slot's 2D collider on and off, which decides whether the drag code's slot overlap test
 * can find the slot.
 */
using UnityEngine;

public class CardSlotAnimationCues : MonoBehaviour
{
    [SerializeField] private new Collider2D collider;

    public void ActivateCollider()
    {
        collider.enabled = true;
    }

    public void DeactivateCollider()
    {
        collider.enabled = false;
    }
}
