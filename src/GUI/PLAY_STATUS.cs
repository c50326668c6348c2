/*
 * Enumerates four play states: running, paused, stopped and initial.
 */
namespace GUI
{
    internal enum PLAY_STATUS { RUNNING, PAUSE, STOP, INIT }
}
