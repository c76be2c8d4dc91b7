using UnityEngine;

/// <summary>
/// Opens and closes the pause menu over a course, and restarts it.
/// </summary>
public class InGameMenu : MonoBehaviour
{
    public bool IsOpen { get; private set; }

    public void ShowMenu()
    {
        IsOpen = true;
        StartCoroutine(new MenuAnimationHelper().ShowModalDialog());
        EventManager.GlobalEvents.BroadcastModalDialogOpenedEvent(ModalDialogType.PauseMenu);
    }

    public void HideMenu()
    {
        IsOpen = false;
        StartCoroutine(new MenuAnimationHelper().HideModalDialog());
        EventManager.GlobalEvents.BroadcastModalDialogOpenedEvent(ModalDialogType.None);
    }

    public void Restart()
    {
        StartCoroutine(new SceneLoadingHelper().RestartScene());
    }
}
