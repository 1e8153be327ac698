/// <summary>
/// Passed as CommonDialogCreator's param, which those dialogs do not read; HomeScene passes 0 for
/// the same dialogs.
/// </summary>
public enum SortLayer
{
    MIDDLE_FRONT = 0
}
