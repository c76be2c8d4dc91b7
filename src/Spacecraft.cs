/*
 * Collecting an astronaut marks the craft busy, drops and hides the astronaut, removes it from
 * every Slingshot's carried list, bumps and broadcasts the collectible count, then clears busy
 * after a second.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Takes aboard the astronauts brought within its range, one at a time.
/// </summary>
public class Spacecraft : MonoBehaviour
{
    public float Range = 3f;

    public bool IsBusy { get; private set; }

    public void PickUpAstronaut(Transform astronaut)
    {
        IsBusy = true;
        astronaut.GetComponent<ICanBeCarried>().Drop();
        astronaut.gameObject.SetActive(false);
        foreach (var carrier in FindObjectsOfType<Slingshot>())
            carrier.CarriedProjectiles.Remove(astronaut.gameObject);

        var state = FindObjectOfType<InGameStateManager>();
        state.Collectibles++;
        EventManager.GlobalEvents.BroadcastPhotonCollectedEvent(state.Collectibles);

        StartCoroutine(WaitUntilReady());
    }

    private IEnumerator WaitUntilReady()
    {
        // Scaled time, so the craft stays busy while timeScale is 0.
        yield return new WaitForSeconds(1f);
        IsBusy = false;
    }
}
