using UnityEngine;

/// <summary>
/// Reports the satellite lost once its Fragile breaks.
/// </summary>
public class Satellite : MonoBehaviour
{
    private Fragile fragile;
    private InGameStateManager state;

    private void Start()
    {
        fragile = GetComponentInChildren<Fragile>();
        state = FindObjectOfType<InGameStateManager>();
    }

    private void Update()
    {
        if (fragile.IsBroken)
            state.SatelliteDestroyed = true;
    }
}
