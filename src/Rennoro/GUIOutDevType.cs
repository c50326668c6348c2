namespace Rennoro
{
    /// <summary>
    /// The display byte of a sprite: 0 the panel LCD, 1 the TV output.
    /// </summary>
    public enum GUIOutDevType
    {
        LCD,
        TV
    }
}
