namespace Rennoro
{
    /// <summary>
    /// Frames of the message box icon strip (msgbox_icon_?.png), in the order of
    /// MessageBoxForm.Icon.
    /// </summary>
    public enum MsgBoxIconID
    {
        WARNING_ICON,
        ERROR_ICON,
        INFO_ICON
    }
}
