/*
 * Numbers the interface messages with explicit integers 0 to 24, one each. Codes 0 to 13 cover
 * loading, goto, playback, bridge, beat and recording states, and 14 to 24 are all prefixed
 * Error_. Because every value is set, a new member needs its own unused number, such as 25.
 */
namespace Rennoro
{
    public enum InterfaceMessageCode
    {
        StartLoadingCurrent = 0,
        StartLoadingNext = 1,
        StartGoto = 2,
        IsPlayingMP3 = 3,
        IsPlayingMIDI = 4,
        IsPaused = 5,
        ExecuteGoto = 6,
        EndLoadingNext = 7,
        EndDecodingNext = 8,
        EndGoto = 9,
        BridgeOn = 10,
        BridgeOff = 11,
        ChangedBeatBar = 12,
        StartRecording = 13,
        Error_Transfer_Current = 14,
        Error_Transfer_Next = 15,
        Error_IntraBoard_Comm = 16,
        Error_Sync_Setup = 17,
        Error_Marker_Not_Selected = 18,
        Error_File_Not_Found = 19,
        Error_Generator_Not_Available = 20,
        Error_Decoding_Next = 21,
        Error_Decoding = 22,
        Error_Not_Supported_MP3 = 23,
        Error_Goto = 24
    }
}
