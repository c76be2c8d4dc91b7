using UnityEngine;

/// <summary>
/// An electric wall; the minimap shows it while it is on and follows it when it moves.
/// </summary>
public class ElectricFence : MonoBehaviour
{
    public bool IsMoving;
    public bool IsOn = true;
}
