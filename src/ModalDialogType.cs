/// <summary>
/// Which modal dialog is open; InGameMenu broadcasts PauseMenu on open, None on close.
/// </summary>
public enum ModalDialogType
{
    None,
    PauseMenu,
    CourseClear
}
