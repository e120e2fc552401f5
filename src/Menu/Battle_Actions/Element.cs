using UnityEngine;

//this enum is used to set the monsters or player elements
public enum Element
{
    /// <summary>
    /// Implicit values run 0 to 3; reordering changes each member's number.
    /// </summary>
    Fire,
    Water,
    Earth,
    Air
}
