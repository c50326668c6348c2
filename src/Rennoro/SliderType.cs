namespace Rennoro
{
    /// <summary>
    /// Mixer groups in the order of the six sound board sliders and of the MixerForm sliders.
    /// </summary>
    public enum SliderType
    {
        DRUMS,
        BASS,
        GUITAR,
        KEYBOARD,
        ORCHESTRA,
        WIND
    }
}
