using UnityEngine;

/// <summary>
/// The lock over a chapter marker, shown while the stars spent fall short of the chapter's
/// requirement.
/// </summary>
public class LockedChapter : MonoBehaviour
{
    public GameObject Lock;

    public bool IsLocked
    {
        get { return SaveState.Current.UsedStars < GetComponentInParent<Chapter>().RequiredStars; }
    }

    private void Start()
    {
        Lock.SetActive(IsLocked);
    }

    public void UnlockIfConditionsMet()
    {
        if (!IsLocked)
            Lock.SetActive(false);
    }
}
