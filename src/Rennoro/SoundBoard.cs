/*
 * Drives the sound board over a command link: property setters store a value and send it at once,
 * while a worker thread started by Init polls the board's status every 30 or 50 ms. Callers on
 * other threads ask the worker for board resources through the shared operation field: they set a
 * request, spin until the worker performs it and writes NONE, then read the result field the
 * worker filled. Each poll decodes boardStatusFlags into playback, pedal and MIDI-in flags, decays
 * the per-instrument note meters, tracks jump acknowledgements and detects when playback stops.
 * Two reusable MP3 players feed blocks to the board, and the flashing routines stream sound banks
 * and firmware images, pacing each block on the polled status.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Rennoro {
    /// <summary>
    /// Owns one worker thread and two MP3 players. Every handshake call needs Init to have started
    /// the worker, because only the worker ever writes NONE back into the operation field.
    /// </summary>
    public class SoundBoard {

		#region dll import

		[DllImport("ComDLL.dll")]
		static extern int reset_sound_board();	
		#endregion

		/// <summary>
		/// Passes straight to the comm manager; the reset, cueing and preset helpers all go through
		/// here.
		/// </summary>
		public void SendCmd(Commands cmd) {
			comManager.SendCmd(cmd);
		}

		public void SoftReset() {
			SendCmd(Commands.RESET_BOARD);
		}		

		public void ResetFastCommPort() {
			SendCmd(Commands.RESET_SPI);
		}

		/// <summary>
		/// Brings the board back to the panel's settings after a reset. Status polling is paused
		/// for one second and then turned back on before any setter runs, and short sleeps space
		/// the commands. Returns true only when Setup.OnRemoteSetupChanged() is true and the board
		/// grants setup sync; then both presets and the default preset are resent. Because
		/// &amp;&amp; short-circuits, the board is asked about sync only when the first check is
		/// true.
		/// </summary>
		public bool RestoreBoard() {
			DebugPrint.WriteLine("!!!!!!!! RESTORING SOUNDBOARD ");
			enableUpdate = false;
			Thread.Sleep(1000);
			enableUpdate = true;
			// Setup stores the mono modes as integers, and any non-zero value means mono.
			AuxMonoMode = (Setup.monoAux == 0) ? false : true;
			Thread.Sleep(100);
			MasterMonoMode = (Setup.monoMain == 0) ? false : true;
			Thread.Sleep(50);
			EnableOutputs = true;
			Thread.Sleep(50);
			SetInitialVolume();
			Thread.Sleep(50);
			// IsSetupSyncd blocks until the worker answers, so the worker must be running at this
			// point.
			if(Setup.OnRemoteSetupChanged() && IsSetupSyncd()) {
				Thread.Sleep(30);
				SendCmd(Commands.CMD_SEND_MIC_PRESET);
				Thread.Sleep(30);
				SendCmd(Commands.CMD_SEND_MUSIC_PRESET);
				Program.SendDefPreset();
				return true;
			}
			else {
				DebugPrint.WriteLine("!!!!!!!! RESTORING SOUNDBOARD FAIL");
				return false;
			}
		}
		
		/// <summary>
		/// The debug log is committed first so the reset message is written before the board goes
		/// down. The 50 ms pause gives the soft reset time before the restore sequence starts, and
		/// the restore result is not returned.
		/// </summary>
		public void ResetBoard() {
			DebugPrint.WriteLine("!!!!!!!! RESET SOUNDBOARD ");
			DebugPrint.Commit();
			SoftReset();
			Thread.Sleep(50);
			RestoreBoard();
		}


		public delegate void BarBeatEventHandler(int bar, int  beat );
		/// <summary>
		/// Raised on the worker thread after each successful status read while isPlaying is set,
		/// with the bar and beat just read.
		/// </summary>
		public event BarBeatEventHandler OnBarBeatChanged;

		/// <summary>
		/// Shared by the setters, the worker's polls and comInterface, which is built on top of it.
		/// </summary>
		SoundBoardComManager comManager = new SoundBoardComManager();
		/// <summary>
		/// One play, mute or solo state per mix slider, indexed like Sliders; the constructor sets
		/// all six to PLAY.
		/// </summary>
		public MidiEditor.PlayStatus[] SliderStatus = new MidiEditor.PlayStatus[6];
		/// <summary>
		/// Raw slider values as last set through the VolMix properties; mute and solo are applied
		/// only when they are sent.
		/// </summary>
		byte[] Sliders = new byte[6];


        /// <summary>
        /// Used twice: as the worker's sleep in ms while updates are enabled, and as the value a
        /// note meter is reloaded to, so a meter fades over about 30 polls.
        /// </summary>
        public const int RELOAD_PEAK     = 30;

		SoundBoardCmdInterface comInterface;
		Thread threadFujitsu;
		
		public bool Busy = false;
		bool mixEnable = true;

		/// <summary>
		/// When false the worker still serves handshake requests but skips status polling, and
		/// WaitNewStatus returns false at once.
		/// </summary>
		public bool enableUpdate = false;
		public static int loops = 0;

		public bool newData;
		/// <summary>
		/// isPlaying is set by the worker when the board reports playing, and it is cleared
		/// together with isStarted after two polls in a row without the playing flag.
		/// </summary>
		public bool isPlaying = false;
		public bool isStarted = false;
		

		/// <summary>
		/// Last status word read by the worker; the masks below and the properties near the end of
		/// the class decode it. Bits 3 and 4 together form ReqMp3Block, one bit per MP3 channel.
		/// </summary>
		ushort	boardStatusFlags;
		const ushort	SF_PLAYING			= 0x0001;
		const ushort	SF_PAUSE			= 0x0002;
		const ushort	SF_IS_MP3			= 0x0004;
		const ushort	SF_MP3_0_ACTIVE	    = 0x0008;
		const ushort	SF_MP3_1_ACTIVE	    = 0x0010;
		const ushort	SF_MIDI_IN_START    = 0x0020;
		const ushort	SF_FROM_RESET	    = 0x0040;
		const ushort	SF_NEXT_LOADED      = 0x0100;
		const ushort	SF_MP3_STARTED      = 0x0200;
		const ushort	SF_PROGR_SOUND	    = 0x0400;
		const ushort	SF_PROGR_DREAM	    = 0x0800;
		const ushort	SF_PEDAL			= 0x1000;
		const ushort	SF_MIDI_IN_CONTINUE = 0x2000;
		const ushort	SF_STREAM_ACTIVE	= 0x4000;
		const ushort	SF_MIDI_IN_STOP	    = 0x8000;

		/// <summary>
		/// -1 means no target bar; SelectedBar then stores the value without sending it.
		/// </summary>
		private int selectedBar = -1;	
		public int elapsed;
		public int period;
		/// <summary>
		/// Per-instrument note meters, one for each bit of statusNoteOn, each counting down from
		/// RELOAD_PEAK.
		/// </summary>
		public int[] instrMeter = new int[32];
		public bool Wizard;
		public bool Alive = false;
		public bool Short = false;
	
		/// <summary>
		/// Request codes for the cross-thread handshake: a caller writes one into operation, and
		/// the worker performs it and writes NONE when done.
		/// </summary>
		private enum Operations : int {
			NONE,
			REQ_RESOURCE,
			GET_FREE_BUFFER,
			GET_MEMORY_BLOCK,
			GET_MP3_CHANNEL,
			GET_SYNC_SETUP,
			GET_RELEASE
		}

		/// <summary>
		/// Result fields written by the worker for the handshake requests; -1 means no answer yet
		/// or nothing available.
		/// </summary>
		bool isAvailable = false;
		bool inloop = false;
		int  freeBuffer = -1;
		int  mp3Channel = -1;
		int  freeBlock = -1;
		bool grantSetup = false;
		
		Operations  operation = Operations.NONE;
		/// <summary>
		/// While true, and the board is started and not playing MP3, the worker asks for a jump
		/// acknowledgement on every pass; CloseAllMp3 clears it.
		/// </summary>
		public bool ReqJumpAck = false;
	
		/// <summary>
		/// Set by the worker after each successful status read; WaitNewStatus clears it and then
		/// waits for it.
		/// </summary>
		bool newStatus = false;

		Microphone microphone;

		/// <summary>
		/// Each points at mp3_1, mp3_2 or null; the open methods choose between the two players by
		/// their InUse flag.
		/// </summary>
		public Mp3Song currentMp3;
		public Mp3Song nextMp3;
		Mp3Song mp3_1;
		Mp3Song mp3_2;
		MidiEq sound;

		public delegate void stoppedEventHandler(object sender);
		public bool reqStop;

		public bool pedalPressed;
		public bool Programmed;
		public bool midiIn_start;
		public bool midiIn_continue;
		public bool midiIn_stop;

		/// <summary>
		/// The master-keyboard patch in use; Engine loads, saves and sends it. This board sends no
		/// MIDI-in channel data, so nothing raises the two MIDI-in events.
		/// </summary>
		public Patches actualPatch = new Patches();
		public event ChangedMidiInStdHandler ChangedMidiInStd;
		public event ChangedMidiInExtHandler ChangedMidiInExt;

		/// <summary>
		/// Empties the MIDI-in channel data kept in Program.masterKeyboards, in place.
		/// </summary>
		public void ClearMidiInInfo() {
			// Each track object is replaced and the reverb and chorus settings are zeroed; nothing
			// is sent to the board here.
			MasterKeyboards mk = Program.masterKeyboards;
			for (int i = 0; i < mk.midiInTrack.Length; i++)
				mk.midiInTrack[i] = new MidiEditor.Track();
			mk.midiInEffect.reverbType = mk.midiInEffect.reverbVolume = mk.midiInEffect.chorusType = mk.midiInEffect.chorusVolume = 0;
		}

		/// <summary>
		/// Cuts the notes of the active master-keyboard parts: each part's channel is muted and
		/// then set back to the part's own status.
		/// </summary>
		public void AllSoundOff() {
			foreach (Parts p in actualPatch.part) {
				if (!p.IsActive) continue;
				SendMidiParameter(p.DestChannel, MidiTrackSettingsParameters.Status, (int)MidiEditor.PlayStatus.MUTE);
				SendMidiParameter(p.DestChannel, MidiTrackSettingsParameters.Status, (int)p.Mute);
			}
		}

		public event ChangeSongOnGotoHandler ChangeSongOnGoto;

		/// <summary>
		/// Builds fresh empty args per call. It is invoked from the worker thread, so handlers run
		/// there.
		/// </summary>
		protected virtual void OnChangeSongOnGoto()
		{
			emptyEventArgs e = new emptyEventArgs();
			
			if (ChangeSongOnGoto != null)
			{
				ChangeSongOnGoto(this, e); 
			}
		}

		/// <summary>
		/// Release number as an integer, filled by the worker on GET_RELEASE and formatted by
		/// Release.
		/// </summary>
		public int NumRelease = 0;
		public bool isBridgeActive = false;
		bool loopMode;
		int endBar;

		public enum HamonizerMode {
			HARMONIZER = 0,
			MELODY_TRACKER = 1
		}

		public enum DreamDSP : int {
			SAM1 = 1,
			SAM2 = 2
		}
		
		// GOTO 
		public JumpResult	 jumpAcknoledge = JumpResult.GOTO_OK;
		/// <summary>
		/// Overwritten from the board's status byte on each received acknowledgement and reset to
		/// IDLE when playback stops. lastJumpStatus keeps the previous value so the WAIT2JUMP to
		/// JUMP step can be detected.
		/// </summary>
		public JumpStatus	 jumpStatus = JumpStatus.IDLE;
		JumpStatus lastJumpStatus = JumpStatus.IDLE;
		
		/// <summary>
		/// Values match the ack byte the board returns, which is cast directly. 0 means no ack yet,
		/// and values from 0x40 up are named as errors.
		/// </summary>
		public enum JumpResult {
			NOT_RECEIVED    = 0x00,
			PROCESSING		= 0x30,
			GOTO_OK			= 0x31,
			ERR_NOT_POSSIBLE1= 0x40,
			ERR_NOT_POSSIBLE2= 0x41,
			ERR_NOT_POSSIBLE3= 0x42,
			ERR_NOT_POSSIBLE4= 0x43,
			ERR_NOT_POSSIBLE5= 0x44,
			ERR_NOT_POSSIBLE6= 0x45,
			ERR_IN_STOP		= 0x46,
			ERR_BUSY4JUMP1	= 0x47
		}

		/// <summary>
		/// Cast directly from the board's status byte; a byte outside these names still casts
		/// without error and is simply kept as is.
		/// </summary>
		public enum JumpStatus {
			IDLE			= 0x00,
			PRELOAD			= 0x01,
			LOADED			= 0x02,
			WAIT_BAR_TARGET = 0x03,
			EV_BUILDED		= 0x04,
			WAIT2JUMP		= 0x05,
			JUMP			= 0x06,
			FADING			= 0x07,
			ONLYDRUM		= 0x08,
			WAIT2START		= 0x09,
			COLD_JUMP		= 0x0A,
			REQ_GOTO		= 0x14
		}

		/// <summary>
		/// Elapsed milliseconds reported for MP3 channel 0 and channel 1; mSecElapsed returns the
		/// one for the current song's channel.
		/// </summary>
		int msecElapsed;
		int msecElapsed1;


		int bar;
		int beat;
		int real_bpm;

		/// <summary>
		/// Bit i set means instrument i had a note on at the last poll.
		/// </summary>
		public uint statusNoteOn;
		int absTick;
		public readonly byte VuLeft = 0;
		public readonly byte VuRight = 0;

		/// <summary>
		/// Backing fields for the setters below. Each holds the value as given, while many of the
		/// setters send half of it.
		/// </summary>
		byte volClick;
		int crossFadeTime;
		byte volMP3;
		byte volMaster;
		bool auxMonoMode;
		bool masterMonoMode;
		byte volEfx;
		byte volMidi;
		byte volMic1;
		byte volMic2;
		byte volReverb1;
		byte volReverb2;
		byte volDelay1;
		byte volDelay2;
		byte eqGainLowMic1;
		byte eqGainMidMic1;
		byte eqGainHighMic1;
		byte eqGainLowMic2;
		byte eqGainMidMic2;
		byte eqGainHighMic2;
		byte lineIn1Vol;
		byte lineIn2Vol;
		bool harmonizer;
		byte volHarm;
		byte percHarm;
		byte noiseGate;
		byte dryWetHarm;
		int  octaveHarm;
		HamonizerMode modeHarm;
		bool _smooth;
		public bool IsProgrammingSounds;
		byte volAux;
		bool recMidi;
		bool line1Rec;
		bool line2Rec;
		bool recMic1;
		bool recMic2;
		byte recVolLineIn1;
		byte recVolLineIn2;

		/// <summary>
		/// Index into lcdBritnessValues from 0 to 10; the byte at that index is what goes to the
		/// board.
		/// </summary>
		int lcdBrightness;
		byte[] lcdBritnessValues = new byte[] { 50, 55, 60, 80, 100,  135, 160,  190, 210, 230, 255 };

		/// <summary>
		/// Creates the two reusable MP3 players and the worker thread, without starting it. It
		/// hooks the microphone and music EQ events so each change is forwarded to the board, and
		/// sets all slider states to PLAY. Init must run before any handshake call.
		/// </summary>
		public SoundBoard(Microphone mic, MidiEq sn) {
			mixEnable = true;
			mp3_2 = new Mp3Song(65536);
            mp3_1 = new Mp3Song(65536);			
			comInterface = new SoundBoardCmdInterface(comManager);

			threadFujitsu = new Thread(new ThreadStart(soundBoardLoop));
			threadFujitsu.Name = "Sound Board";
    	    RennoroDebugNoQueue.WriteLine(string.Format("{0:x} {1} thread", threadFujitsu.ManagedThreadId, threadFujitsu.Name));

			microphone = mic;
			microphone.Del2Send  += new DelChangedHandler(microphone_Del2Send);
			microphone.Rev2Send  += new RevChangedHandler(microphone_Rev2Send);
			microphone.Compr2Send+= new ComprChangedHandler(microphone_Compr2Send);
			microphone.VoiceFx2Send+= new VoiceFxChangedHandler(microphone_VoiceFx2Send);

			sound = sn;
			sound.Eq2Send += new EqChangedHandler(sound_Eq2Send);
		
			for(int i = 0; i < SliderStatus.Length; i++) {
				SliderStatus[i] = MidiEditor.PlayStatus.PLAY;
			}

		}


		/// <summary>
		/// These handlers run on whichever thread raises the event, and they send the current
		/// settings read back from the source object.
		/// </summary>
		private void sound_Eq2Send (object sender, emptyEventArgs e)
		{
			comManager.SendMusicEq(sound.Eq);
		}

		private void microphone_VoiceFx2Send(object sender, emptyEventArgs e) {
			comManager.SendMicVoiceFx((byte)microphone.actualVoiceEfx);			
		}

		private void microphone_Compr2Send(object sender, emptyEventArgs e) {
			// Both mic compressors are resent on any change, index 0 for mic 1 and 1 for mic 2.
			comManager.SendMicCompressor(0, microphone.comprInUseMic1);
			comManager.SendMicCompressor(1, microphone.comprInUseMic2);
		}

		private void microphone_Rev2Send(object sender, emptyEventArgs e) {
			comManager.SendMicReverbPreset(microphone.revInUse);
		}

		private void microphone_Del2Send(object sender, emptyEventArgs e) {
			comManager.SendMicDelayPreset(microphone.delInUse);
		}

		/// <summary>
		/// Resets the board and gives it 100 ms, then aborts the worker. The abort lands in
		/// soundBoardLoop's catch block, and Join waits until the thread has finished.
		/// </summary>
		public void Close() {
			SoftReset();
			Thread.Sleep(100);
			threadFujitsu.Abort();
			threadFujitsu.Join();
		}

		/// <summary>
		/// Soft-resets the board before starting the worker at highest priority. The worker waits 5
		/// s before its first pass, so handshake calls made right after Init block for at least
		/// that long.
		/// </summary>
		public void Init() {
			SoftReset();
			threadFujitsu.Priority = ThreadPriority.Highest;
			threadFujitsu.Start();
		}

		/// <summary>
		/// Waits in 40 ms steps while the worker is inside a status pass, then turns polling off so
		/// no later pass starts one.
		/// </summary>
		public void DisableUpdate() {
			while(inloop) {
				DebugPrint.WriteLine("Update disabled wait");
				Thread.Sleep(40);
			}
			enableUpdate = false;
			DebugPrint.WriteLine("Update disabled");
		}

		/// <summary>
		/// Blocks, checking every millisecond, until the worker has asked the board for a buffer,
		/// then returns the worker's answer.
		/// </summary>
		public bool IsAvailable() {
			operation = Operations.REQ_RESOURCE;
			while(operation == Operations.REQ_RESOURCE) {
				Thread.Sleep(1);
			}
			return isAvailable;
		}

		public bool IsSetupSyncd() {
			operation = Operations.GET_SYNC_SETUP;
			while(operation == Operations.GET_SYNC_SETUP) {
				Thread.Sleep(1);
			}
			return grantSetup;
		}

		/// <summary>
		/// Example: NumRelease 312 gives "3.12", and 305 gives "3.05" because of the two-digit
		/// format.
		/// </summary>
		public string Release {
			get {
				operation = Operations.GET_RELEASE;
				while(operation == Operations.GET_RELEASE) {
					Thread.Sleep(1);
				}
				int iMain = NumRelease / 100;
				int iSub =  NumRelease % 100;
				return  (string.Format("{0}.{1:00}", iMain, iSub));            
			}
		}

		/// <summary>
		/// Returns -1 when the board answers 0xFF. If the request itself fails, the worker repeats
		/// it on each pass, so this call waits until a reply arrives.
		/// </summary>
		public int FreeBlock {
			get {
				freeBlock = -1;
				operation = Operations.GET_MEMORY_BLOCK;
				while(operation == Operations.GET_MEMORY_BLOCK) {
					Thread.Sleep(1);
				}
				return freeBlock;
			}
		}

		/// <summary>
		/// Keeps re-sending the request until the worker stores a non-negative channel, then
		/// returns it one-based, so board channel 0 comes back as 1. setCurrentMp3Channel and
		/// setNextMp3Channel subtract the one again.
		/// </summary>
		public int Mp3Channel {
			get {
				mp3Channel = -1;
				while(mp3Channel == -1) {
					operation = Operations.GET_MP3_CHANNEL;
					while(operation == Operations.GET_MP3_CHANNEL) {
						Thread.Sleep(1);
					}
				}
				DebugPrint.WriteLine(">>>>>>>>>>>> MP3 Channel {0}", mp3Channel+1);
				return mp3Channel + 1;
			}
		}

		/// <summary>
		/// Same pattern as FreeBlock: -1 on a 0xFF reply, and the call waits until a request
		/// succeeds.
		/// </summary>
		public int FreeBuffer {
			get {
				freeBuffer = -1;
				operation = Operations.GET_FREE_BUFFER;
				while(operation == Operations.GET_FREE_BUFFER) {
					Thread.Sleep(1);
				}
				return freeBuffer;
			}
		}

		/// <summary>
		/// Requires a next song to be set; that song is closed and the reference is dropped.
		/// </summary>
		public void CloseNextMp3() {
			nextMp3.Close();
			nextMp3 = null;
		}
		
		public void CloseCurrentMp3() {
			if(currentMp3 != null) {
				currentMp3.Close();
				currentMp3 = null;
			}
		}


		/// <summary>
		/// Does nothing for a null song or one at its end. Otherwise it reads the song's next
		/// block, then hands the song's Mp3Control to the transfer for the song's board channel.
		/// </summary>
		private void SendNextBuffer(DataTransfer dtTransfer, Mp3Song mp3) {
			if(mp3 == null) return;
			if(!mp3.EndOfSong) {
				byte[] buf = new byte[mp3.MP3_BLOCK_LEN];
				mp3.ReadNextBuffer(ref buf);
				dtTransfer.SendMp3Block(0, ref mp3.Mp3Control, mp3.channel);
			}
		}

		public void SendNextBuffer4Current(DataTransfer dtTransfer) {
			SendNextBuffer(dtTransfer, currentMp3);
		}

		public void SendNextBuffer4Next(DataTransfer dtTransfer) {
			SendNextBuffer(dtTransfer, nextMp3);
		}

		/// <summary>
		/// chan is the one-based value from Mp3Channel. The song stores it zero-based, and the
		/// song's skip-blank setting is sent for that channel.
		/// </summary>
		public void setCurrentMp3Channel(int chan) {
			currentMp3.channel = chan - 1;
			comInterface.SendMp3SkipBlank(currentMp3.channel, currentMp3.SkipBlank);
		}

		public void setNextMp3Channel(int chan) {
			nextMp3.channel = chan - 1;
			comInterface.SendMp3SkipBlank(nextMp3.channel, nextMp3.SkipBlank);
		}

		/// <summary>
		/// Takes the first of the two players that is not in use; when both are busy it returns
		/// PLAYER_NOT_READY and leaves currentMp3 unchanged. The skip-blank setting is stored
		/// before the file is opened and seeked.
		/// </summary>
		public MP3_ERROR OpenCurrentMp3(string path, bool skipBlk) {
			if(!mp3_1.InUse) {
				currentMp3 = mp3_1;
            }
            else if(!mp3_2.InUse) {
                currentMp3 = mp3_2;
            }
            else {
                return MP3_ERROR.PLAYER_NOT_READY;
            }
			currentMp3.SkipBlank = skipBlk;
			return currentMp3.OpenAndSeekMusic(path);
		}
		
		/// <summary>
		/// Same player selection as OpenCurrentMp3, but the result goes to nextMp3.
		/// </summary>
		public MP3_ERROR OpenNextMp3(string path, bool skipBlk) {

			if(!mp3_1.InUse) {
				nextMp3 = mp3_1;
            }
            else if(!mp3_2.InUse) {
                nextMp3 = mp3_2;
            }
            else {
                return MP3_ERROR.PLAYER_NOT_READY;
            }
			nextMp3.SkipBlank = skipBlk;
			MP3_ERROR res = nextMp3.OpenAndSeekMusic(path);
			return res;
		}

		/// <summary>
		/// The board takes the start position in tenths of a second, so 12,345 ms is sent as 123.
		/// </summary>
		public void SetMp3TimeCounter(int channel, int milliSec) {
			comManager.SendStartTimePosMp3(channel, milliSec / 100);
		}

		/// <summary>
		/// flag has one bit per MP3 channel, as in ReqMp3Block. With the current song on channel 1
		/// the mask is 2, so a flag of 2 or 3 returns true and a flag of 1 returns false.
		/// </summary>
		public bool isCurrentToSend(int flag) {
			if(currentMp3 == null) return false;
			if(!currentMp3.InUse) return false;
			int c = 1 << currentMp3.channel;
			return ((flag & c) == 0) ? false : true;
		}

		public bool isNextToSend(int flag) {
			if(nextMp3 == null) return false;
			if(!nextMp3.InUse) return false;
			int c = 1 << nextMp3.channel;
			return ((flag & c) == 0) ? false : true;
		}

		/// <summary>
		/// Drops both references before closing the players. It also resets the jump
		/// acknowledgement state to GOTO_OK with no ack pending.
		/// </summary>
		public void CloseAllMp3() {
			currentMp3 = null;
			nextMp3 = null;
			mp3_1.Close();
			mp3_2.Close();
			ReqJumpAck = false;
			jumpAcknoledge = JumpResult.GOTO_OK;
		}

		/// <summary>
		/// Body of the worker thread. Each pass first serves at most one handshake request. Then,
		/// if enableUpdate is set, it reads status from the board and updates playback state. It
		/// then sleeps 30 ms when polling or 50 ms otherwise, and the loop ends only through an
		/// exception.
		/// </summary>
		public void soundBoardLoop() {
			int alivecounter = 0;
			int watch;
			Alive = false;
			// Alive stays false during this initial 5 s wait.
			Thread.Sleep(5000);
			loops = 0;
			int stopped = 0;
			int time = 50;
			Alive = true;
			try {
				while(true) {
					time = 50;
					watch = Environment.TickCount;
					switch(operation) {
                        case Operations.REQ_RESOURCE:
                            isAvailable = comManager.RequestBuffer();
                            operation = Operations.NONE;
                            break;
                        case Operations.GET_FREE_BUFFER:
                            int buf = 0;
                            // When the request fails, operation stays GET_FREE_BUFFER and the
                            // request repeats on the next pass. A reply of 0xFF leaves freeBuffer
                            // at the caller's -1.
                            if(comManager.GetFreeBuffer(ref buf)) {
                                if(buf != 0xFF)
                                    freeBuffer = buf;
                                operation = Operations.NONE ;
                            }
                            break;
                        case Operations.GET_MEMORY_BLOCK:
                            int nBlk = 0;
                            if(comManager.RequestMemoryBlock(ref nBlk)) {
                                if(nBlk != 0xFF) {
                                    freeBlock = nBlk;
                                }
                                operation = Operations.NONE;
                            }
                            break;
                        case Operations.GET_MP3_CHANNEL:
                            int chanMp3 = comManager.RequestMp3Channel();
                            // A negative reply stores -1 and still clears the request, which makes
                            // Mp3Channel ask again.
                            if(chanMp3 < 0) {
                                mp3Channel = -1;
                                if(chanMp3 < 0) {
                                    RennoroDebugNoQueue.WriteLine("Error getting Mp3 Channel {0}", chanMp3);
                                }
                            }
                            else {
                                mp3Channel = chanMp3;
                            }
                            operation = Operations.NONE;
                            break;
                        case Operations.GET_SYNC_SETUP: 
                            grantSetup = comManager.RequestGrantSetup();
                            operation = Operations.NONE;
                            break;
                        case Operations.GET_RELEASE:
                            NumRelease = comManager.RequestFujitsuRelease();
                            operation = Operations.NONE;
                            break;
                    }
					if(enableUpdate) {
						// inloop marks a status pass in progress for DisableUpdate.
						inloop = true;
						time = RELOAD_PEAK;
						// On failure only the error rate is pushed to the debug output. No status
						// flag changes, so newStatus stays unset for this pass.
						if(comManager.RequestInfos(
								ref boardStatusFlags, 
								ref bar, 
								ref beat, 
								ref absTick, 
								ref statusNoteOn, 
								ref real_bpm, 
								ref msecElapsed,
								ref msecElapsed1) == false) {
							DebugPrint.Push("E {0:0.00}%", ComInterface.errors * 100);
						}
						else {
							// Raised after every successful read while playing, not only when the
							// bar or beat changes.
							if((OnBarBeatChanged != null)&& isPlaying) {
								OnBarBeatChanged(bar, beat);
							}
							// These flags are latched: the worker only ever sets them to true, so
							// whoever reads them has to clear them.
							if((boardStatusFlags & SF_PEDAL) != 0) {
								pedalPressed = true;
							}
							if((boardStatusFlags & SF_MIDI_IN_START ) != 0) {
								midiIn_start = true;
							}
							if((boardStatusFlags & SF_MIDI_IN_CONTINUE ) != 0) {
								midiIn_continue = true;
							}
							if((boardStatusFlags & SF_MIDI_IN_STOP ) != 0) {
								midiIn_stop = true;
							}
							// The meters change only on a successful read, so a failed read
							// neither reloads nor decays them.
							SetInstrMeterValues();
							newStatus = true;
						}
						if(isStarted == true) {
							// Jump acks are polled only while the board is not playing MP3 and a
							// jump ack has been requested.
							if(Mp3IsPlaynOnBoard == false && ReqJumpAck == true) {
								int ack = 0;
								int status = 0;
								comManager.RequestJumpAck(ref ack, ref status);
								// An ack of 0 leaves jumpAcknoledge and jumpStatus unchanged.
								if(ack != 0) {
									jumpAcknoledge = (JumpResult)ack;
									jumpStatus = (JumpStatus)status;
									DebugPrint.WriteLine(string.Format("Jump Ack {0}, status {1}", ack, status));
									
									// lastJumpStatus follows every received status, so the event
									// fires once for each WAIT2JUMP to JUMP step, even if JUMP is
									// reported again later.
									if(lastJumpStatus == JumpStatus.WAIT2JUMP &&
										jumpStatus == JumpStatus.JUMP) {
										OnChangeSongOnGoto();
									}
									lastJumpStatus = jumpStatus;
								}
								else {
									DebugPrint.Push("Jump Ack NOT received", ack);
								}
							}
							// Playing is decoded from the last successful read, which may come
							// from an earlier pass if this read failed.
							if(Playing) {
								isPlaying = true;
								stopped = 0;
							}
							else {
								// Stop is declared only after two passes in a row without the
								// playing flag. With a 30 ms sleep plus the read time, that takes
								// at least about 60 ms, so a single missing flag does not end
								// playback. On stop the meters are cleared, the jump state returns
								// to IDLE and reqStop is raised for the caller.
								if(Playing == false && isPlaying) {
									stopped++;
									if(stopped == 2) {
										isPlaying = false;
										isStarted = false;
										reqStop = true;
										stopped = 0;
										for(int i = 0; i < instrMeter.Length; i++)
											instrMeter[i] = 0;
										jumpStatus = JumpStatus.IDLE;
									}
								}
								else {
									stopped = 0;
								}
							}
						}
                        inloop = false;
					}
					Program.LogAlive("SB", 50, ref alivecounter);
					Thread.Sleep(time);
					loops++;
				}

			}
			catch(Exception ex) {
				// Any exception, including the abort from Close, ends the worker; the details are
				// logged only when Program.development is set.
				if(Program.development) {
					RennoroDebugNoQueue.WriteLine("EXCEPTION SOUNDBOARD LOOP");
					RennoroDebugNoQueue.WriteLine(ex.GetType().FullName);
					RennoroDebugNoQueue.WriteLine(ex.Message);
					RennoroDebugNoQueue.WriteLine(ex.StackTrace);
				}
			}

		}

		/// <summary>
		/// Returns false at once if polling is off. Otherwise it clears newStatus and sleeps 1 ms
		/// at a time until the worker sets it again. Every 200 sleeps it logs a line, and after the
		/// 21st such round, roughly 4.2 s or more, it calls Program.ErrorAndQuit.
		/// </summary>
		public bool WaitNewStatus() {
			int stop = 0;
			int errors = 0;
			if(enableUpdate == false)
				return false;
			newStatus = false;
			while(newStatus == false) {
				stop++;
				if(stop > 200) {
					stop = 0;
					RennoroDebugNoQueue.WriteLine("Wait Status {0}", Environment.TickCount);				
					errors++;
					if(errors > 20) {
						Program.ErrorAndQuit("COM2 not answer");
                    }
				}
				Thread.Sleep(1);
			}
			return true;
		}

		/// <summary>
		/// Applies mute and solo to the raw values before sending; the caller's array is left
		/// unchanged.
		/// </summary>
		public void SendSliderValues(byte[] sliders) {
			byte[] newSliders = GetSliderValueUsingMute(sliders);
			comInterface.SendSlidersValues(newSliders);
		}

		/// <summary>
		/// Flips one slider between SOLO and PLAY and resends the mix at once, whether or not
		/// VolTrackEnabled is set; n must be 0 to 5.
		/// </summary>
		public MidiEditor.PlayStatus ToggleSolo(int n) {
			SliderStatus[n] = (SliderStatus[n] == MidiEditor.PlayStatus.SOLO) ? MidiEditor.PlayStatus.PLAY : MidiEditor.PlayStatus.SOLO;
			SendSliderValues(Sliders);
			return SliderStatus[n];
		}

		public MidiEditor.PlayStatus ToggleMute(int n) {
			SliderStatus[n] = (SliderStatus[n] == MidiEditor.PlayStatus.MUTE) ? MidiEditor.PlayStatus.PLAY : MidiEditor.PlayStatus.MUTE;
			SendSliderValues(Sliders);
			return SliderStatus[n];
		}

		/// <summary>
		/// If any slider is SOLO, only the solo sliders keep their values and mute is ignored;
		/// otherwise only the muted sliders are zeroed. Example: states SOLO, MUTE, PLAY and values
		/// 100, 80, 60 give 100, 0, 0. sliders must hold at least six entries.
		/// </summary>
		public byte[] GetSliderValueUsingMute(byte[] sliders) {
			bool solo = false;
			byte[] retSliders = new byte[6];
			for(int i = 0; i < SliderStatus.Length; i++) {
				if(SliderStatus[i] == MidiEditor.PlayStatus.SOLO) {
					solo = true;
					break;
				}
			}
			if(solo) {
				for(int i = 0; i < SliderStatus.Length; i++) {
					if(SliderStatus[i] == MidiEditor.PlayStatus.SOLO) {
						retSliders[i] = sliders[i];
					}
					else {
						retSliders[i] = 0;
					}
				}
			}
			else {
				for(int i = 0; i < SliderStatus.Length; i++) {
					if(SliderStatus[i] == MidiEditor.PlayStatus.MUTE) {
						retSliders[i] = 0;
					}
					else {
						retSliders[i] = sliders[i];
					}
				}
			}
			return retSliders;
		}
	
		/// <summary>
		/// Turning the mix on resends the stored slider values with mute and solo applied. Turning
		/// it off sends the maximum slider value instead.
		/// </summary>
		public bool VolTrackEnabled {
			get {
				return mixEnable;
			}
			set {
				mixEnable = value;
				if(mixEnable == true) {
					SendSliderValues(Sliders);
				}
				else {
					comInterface.SendSliderMaxValue();
				}
			}
		}

        /// <summary>
        /// Builds a 6-byte packet through MakeVal from the 'E' marker, the parameter code, the
        /// value and 'Z', then sends it directly. The value is cast to a byte, so only its low byte
        /// is kept.
        /// </summary>
        public void SendMidiParameter(MidiSettingsParameters  type, int val) {
            byte[] cmd = new byte[6];
            comInterface.MakeVal(ref cmd, 'E', (int)type, (byte)val, 'Z');
            ComInterface.SendPacket(cmd);
        }

        /// <summary>
        /// Same packet, but the channel takes the place of 'Z' so the parameter applies to one MIDI
        /// channel.
        /// </summary>
        public void SendMidiParameter(int channel, MidiTrackSettingsParameters  type, int val) {
            byte[] cmd = new byte[6];
            comInterface.MakeVal(ref cmd, 'E', (int)type, (byte)val, channel);
            ComInterface.SendPacket(cmd);
        }

        /// <summary>
        /// Uses a 9-byte packet carrying the program and bank for one channel, each cut to a byte.
        /// </summary>
        public void SendMidiProgramAndBank(int channel, MidiTrackSettingsParameters type, int bank, int program) {
            byte[] cmd = new byte[9];
            comInterface.MakeVal(ref cmd, 'E', (int)type, (byte)program, (byte)bank, channel);
            ComInterface.SendPacket(cmd);
        }


        public void LoadFactoryPreset() {
			comManager.SendCmd(Commands.CMD_LOAD_DEFAULT);
		}
		
        /// <summary>
        /// The value is cached and sent on every set, even when it is unchanged.
        /// </summary>
        public bool LoopMode {
            get {
                return loopMode;
            }
            set {
                loopMode = value;
                comManager.SendLoopMode(value);
            }
		}

		/// <summary>
		/// A negative value is stored but not sent.
		/// </summary>
		public int EndBar {
			get {
				return endBar;
			}
			set {
				endBar = value;
				if(value >= 0) {
					comManager.SendEndBar(value);
				}
			}
		}

		/// <summary>
		/// -1 clears the stored target without sending anything.
		/// </summary>
		public int SelectedBar {
			get {	
				return selectedBar;
			}
			set {			
				selectedBar = value;
				if(value != -1) {
					comManager.SendTargetBar(value);
				}
			} 
		}

        /// <summary>
        /// Returns 0 when no song is current. Otherwise it returns the counter for the song's board
        /// channel: channel 0 uses msecElapsed, any other channel uses msecElapsed1.
        /// </summary>
        public int mSecElapsed {
            get {
				if(currentMp3 == null) {
					return 0;
				}
				if(currentMp3.channel == 0) {
					return msecElapsed;
				}
				else {
					return msecElapsed1;
				}
            }
        }

		public int Bar {
			get {	
				return bar;
			} 
		}
		public int Beat {
			get {	
				return beat;
			} 
		}
		public int RealBpm {
			get {	
				return real_bpm;
			} 
		}

		/// <summary>
		/// Clears the meter while not playing, so a stopped board shows no activity; i must be 0 to
		/// 31.
		/// </summary>
		public bool StatusNoteOn(int i) {
			if(isPlaying == false) {
				instrMeter[i] = 0;
			}
			return (instrMeter[i] > 0);
		}

		/// <summary>
		/// Walks the 32 bits of statusNoteOn from bit 0 up. A set bit reloads that meter to 30, and
		/// a clear bit lowers a non-zero meter by one. Example: a note seen once and then gone
		/// leaves the meter at 29 after the next poll and at 0 after 30 polls.
		/// </summary>
		private void SetInstrMeterValues() {
			int m = 1;
			for(int i = 0; i < 32; i++) {
				if((statusNoteOn & m) != 0) {
					instrMeter[i] = RELOAD_PEAK;
				}
				else if(instrMeter[i] > 0) {
					instrMeter[i]--;
				}
				m = m << 1;
			}

		}
		public int AbsTick {	
			get {	
				return absTick;
			} 
		}

		/// <summary>
		/// The int is cast to a byte, so values above 255 keep only their low byte.
		/// </summary>
		public int VolClick {
			get {	
				return volClick;
			} 
			set {
				volClick = (byte)(value);
				comInterface.SendClickVolume(volClick);
			} 
		}

		public int ImmediateMp3FadeTime {
			get {	
				return crossFadeTime;
			} 
			set {
				crossFadeTime = (int)(value);
				comManager.SendFastFadeTimeMp3(crossFadeTime);
			} 
		}

		/// <summary>
		/// Stores the 0 to 255 value but sends half of it, so 255 goes out as 127. VolMaster,
		/// VolEfx, VolAux, the mic EQ gains and the line-in levels halve their values the same way.
		/// </summary>
		public byte VolMP3 {
			get {	
				return volMP3;
			} 
			set {
				volMP3 = (byte)(value);
				comInterface.SendMp3VolValue((byte)(volMP3/2));
			} 
		}

		public byte VolMaster {
			get {	
				return volMaster;
			} 
			set {
				volMaster = (byte)(value);
				comInterface.SendMasterLevel((byte)(volMaster/2));
				DebugPrint.WriteLine(string.Format("§§§§§ Pot Master {0}", volMaster/2));
			} 
		}
		
		public bool AuxMonoMode {
			get {	
				return auxMonoMode;
			} 
			set {
				auxMonoMode = (bool)(value);
				comInterface.SendAuxMonoMode(auxMonoMode);
			} 
		}

		public bool MasterMonoMode {
			get {	
				return masterMonoMode;
			} 
			set {
				masterMonoMode = (bool)(value);
				comInterface.SendMasterMonoMode(masterMonoMode);
			} 
		}
		
		public byte VolEfx {
			get {	
				return volEfx;
			} 
			set {
				volEfx = (byte)(value);
				comInterface.SendMainOutHostLevel((byte)(volEfx/2));
			} 
		}
		
		/// <summary>
		/// The MIDI, mic, reverb, delay, harmonizer and dry/wet levels are sent unchanged.
		/// </summary>
		public byte VolMidi {
			get {	
				return volMidi;
			} 
			set {
				volMidi = (byte)(value);
				comInterface.SendMidiVolValue((byte)(value));
			} 
		}		

		public byte VolMic1 {
			get {	
				return volMic1;
			} 
			set {
				volMic1 = (byte)(value);
				comInterface.SendMicVolValue(1, value);
			} 
		}
		
		public byte VolMic2 {
			get {	
				return volMic2;
			} 
			set {
				volMic2 = (byte)(value);
				comInterface.SendMicVolValue(2, value);
			} 
		}

		public byte VolReverb1 {
			get {	
				return volReverb1;
			} 
			set {
				volReverb1 = (byte)(value);
				comInterface.SendReverbValue(1, value);
			} 
		}
		
		public byte VolReverb2 {
			get {	
				return volReverb2;
			} 
			set {
				volReverb2 = (byte)(value);
				comInterface.SendReverbValue(2, value);
			} 
		}

		public byte VolDelay1 {
			get {	
				return volDelay1;
			} 
			set {
				volDelay1 = (byte)(value);
				comInterface.SendDelayValue(1, value);
			} 
		}
		
		public byte VolDelay2 {
			get {	
				return volDelay2;
			} 
			set {
				volDelay2 = (byte)(value);
				comInterface.SendDelayValue(2, value);
			} 
		}

		public byte EqGainLowMic1 {
			get {	
				return eqGainLowMic1;
			} 
			set {
				eqGainLowMic1 = (byte)(value);
				comInterface.SendMicEqLow(1, (byte)(value/2));
			} 
		}
		
		public byte EqGainMidMic1 {
			get {	
				return eqGainMidMic1;
			} 
			set {
				eqGainMidMic1 = (byte)(value);
				comInterface.SendMicEqMid(1, (byte)(value/2));
			} 
		}

		public byte EqGainHighMic1 {
			get {	
				return eqGainHighMic1;
			} 
			set {
				eqGainHighMic1 = (byte)(value);
				comInterface.SendMicEqHigh(1, (byte)(value/2));
			} 
		}
		
		public byte EqGainLowMic2 {
			get {	
				return eqGainLowMic2;
			} 
			set {
				eqGainLowMic2 = (byte)(value);
				comInterface.SendMicEqLow(2, (byte)(value/2));
			} 
		}
		
		public byte EqGainMidMic2 {
			get {	
				return eqGainMidMic2;
			} 
			set {
				eqGainMidMic2 = (byte)(value);
				comInterface.SendMicEqMid(2, (byte)(value/2));
			} 
		}

		public byte EqGainHighMic2 {
			get {	
				return eqGainHighMic2;
			} 
			set {
				eqGainHighMic2 = (byte)(value);
				comInterface.SendMicEqHigh(2, (byte)(value/2));
			} 
		}

		public byte LineIn1Vol {
			get {	
				return lineIn1Vol;
			} 
			set {
				lineIn1Vol = (byte)(value);
				comInterface.SendMainOutLineInLevel(1, (byte)(value/2));
			} 
		}
		
		public byte LineIn2Vol {
			get {	
				return lineIn2Vol;
			} 
			set {
				lineIn2Vol = (byte)(value);
				comInterface.SendMainOutLineInLevel(2, (byte)(value/2));
			} 
		}

		public bool Harmonizer {
			get {	
				return harmonizer;
			} 
			set {
				harmonizer = (bool)(value);
				if(harmonizer == true) {
					SendCmd(Commands.CMD_HARM_ON);
				}
				else {
					SendCmd(Commands.CMD_HARM_OFF);
				}
			} 
		}
		
		public byte VolHarm {
			get {	
				return volHarm;
			} 
			set {
				volHarm = (byte)(value);
				comInterface.SendHarmVolValue((byte)(value));
			} 
		}

		public byte PercHarm {
			get {	
				return percHarm;
			} 
			set {
				percHarm = (byte)(value);
				comInterface.SendPercHarmValue((byte)(value));
			} 
		}

		public byte MicNoiseGate {
			get {	
				return noiseGate;
			} 
			set {
				noiseGate = (byte)(value);
				comInterface.SendMicNoiseGate(noiseGate);
			} 
		}

		public byte DryWetHarm {
			get {	
				return dryWetHarm;
			} 
			set {
				dryWetHarm = (byte)(value);
				comInterface.SendDryWetValue((byte)(value));
			} 
		}


		/// <summary>
		/// Values outside -2 to 2 are ignored without error. Mode and octave are always sent
		/// together.
		/// </summary>
		public int OctaveHarm {
			get {	
				return octaveHarm;
			} 
			set {
				if(value >= -2 && value <= 2) {
					octaveHarm = (int)(value);
					comManager.SendHarmonizerParam((int)modeHarm, octaveHarm);
				}
			} 
		}
		
		/// <summary>
		/// Resends the current octave together with the new mode.
		/// </summary>
		public HamonizerMode ModeHarm {
			get {	
				return modeHarm;
			} 
			set {
				modeHarm = (HamonizerMode)(value);
				comManager.SendHarmonizerParam((int)modeHarm, octaveHarm);
			} 
		}

		public bool Smooth {
			get {	
				return _smooth;
			} 
			set {
				_smooth = (bool)(value);
				if(_smooth == true) {
					SendCmd(Commands.CMD_SMOOTH_ON);
				}
				else {
					SendCmd(Commands.CMD_SMOOTH_OFF);
				}
			} 
		}

		/// <summary>
		/// These flags are decoded from the last status word the worker read, so they lag the board
		/// by up to one poll.
		/// </summary>
		bool Playing {
			get {
				return (boardStatusFlags & SF_PLAYING) != 0;
			}
		}
		

		public bool IsReset {
			get {
				return (boardStatusFlags & SF_FROM_RESET) != 0;
			}
		}
		bool isProgramming {
			get {
				return (boardStatusFlags & SF_PROGR_SOUND) != 0;
			}
		}

		public bool Pause {
			get {
				return (boardStatusFlags & SF_PAUSE) != 0;
			}
		}
		
		/// <summary>
		/// True when either SF_IS_MP3 or SF_MP3_STARTED is set.
		/// </summary>
		public bool Mp3IsPlaynOnBoard {
			get {
				return ((boardStatusFlags & (SF_IS_MP3|SF_MP3_STARTED)) != 0) ? true : false;
			}
		}

		/// <summary>
		/// Shifts bits 3 and 4 down: SF_MP3_0_ACTIVE alone gives 1, SF_MP3_1_ACTIVE alone gives 2
		/// and both give 3, matching the 1 &lt;&lt; channel masks in isCurrentToSend.
		/// </summary>
		public int ReqMp3Block {
			get {
				return ((boardStatusFlags >> 3) & 3);
			}
		}

		public bool isNextLoaded {
			get {
				return (boardStatusFlags & SF_NEXT_LOADED) != 0;
			}
		}

		/// <summary>
		/// Returns 1 when SF_STREAM_ACTIVE is clear and 0 when it is set.
		/// </summary>
		public int StreamActive {
			get {
				return (boardStatusFlags & SF_STREAM_ACTIVE) == 0 ? 1 : 0;
			}
		}

		/// <summary>
		/// Any mode other than CROSS_FADE selects immediate cueing.
		/// </summary>
		public void SendCueing(CueingMode cue) {
			if(cue == CueingMode.CROSS_FADE) {
				SendCmd(Commands.CMD_SET_CROSSFADE);
				DebugPrint.WriteLine("****************************************************>> CROSSFADE Mode");
			}
			else { 
				SendCmd(Commands.CMD_SET_IMMEDIATE);
				DebugPrint.WriteLine("****************************************************>> IMMEDIATE Mode");
			}
		}
	
		public void SendFastXFade() {
			SendCmd(Commands.CMD_SET_FAST_CROSSFADE);
			DebugPrint.WriteLine("****************************************************>> Fast CROSSFADE Mode");
		}
		

		/// <summary>
		/// Each slider setter stores the raw value and sends the whole mix only while
		/// VolTrackEnabled is set. Otherwise the value is held until the mix is turned back on.
		/// </summary>
		public byte VolMixDrum {	
			get {return Sliders[(int)SliderType.DRUMS];}
			set { 
				Sliders[(int)SliderType.DRUMS] = value; 
				if(mixEnable == true) {
					SendSliderValues(Sliders);
				}
			}
				
		}
		
		public byte VolMixBass {	get {return Sliders[(int)SliderType.BASS];}
			set {
				Sliders[(int)SliderType.BASS]  = value; 
				if(mixEnable == true) {
					SendSliderValues(Sliders);
				}
				}}
			
		public byte VolMixGuitar {	get {return Sliders[(int)SliderType.GUITAR];}
			set {Sliders[(int)SliderType.GUITAR] = value; 
				if(mixEnable == true) {
					SendSliderValues(Sliders);
				}
				}}
			
		public byte VolMixKeyboard {	get {return Sliders[(int)SliderType.KEYBOARD];}
			set {Sliders[(int)SliderType.KEYBOARD] = value; 
				if(mixEnable == true) {
					SendSliderValues(Sliders);
				}
				}}
			
		public byte VolMixWind {	get {return Sliders[(int)SliderType.WIND];}
			set {Sliders[(int)SliderType.WIND] = value; 
				if(mixEnable == true) {
					SendSliderValues(Sliders);
				}
				}}
			
		public byte VolMixOrchestra {	get {return Sliders[(int)SliderType.ORCHESTRA];}
			set {Sliders[(int)SliderType.ORCHESTRA] = value; 
				if(mixEnable == true) {
					SendSliderValues(Sliders);
				}
				}}

		/// <summary>
		/// These four properties read and write comInterface state directly.
		/// </summary>
		public bool MidiOutClock  {	get {return comInterface.MidiClockOut;}
			set {comInterface.MidiClockOut = (bool)value;}}

		public bool EnableOutputs {	get {return comInterface.ReleAudio;}
			set {comInterface.ReleAudio = (bool)value;}}

		public bool PhantomMic1 {	get {return comInterface.RelePhantom1;}
			set {comInterface.RelePhantom1 = (bool)value;}}

		public bool PhantomMic2 {	get {return comInterface.RelePhantom2;}
			set {comInterface.RelePhantom2 = (bool)value;}}
		
		/// <summary>
		/// Pushes every panel pot value to the board through the setters, so each one is sent. The
		/// harmonizer pot is halved here and then sent as given, and the audio pot feeds both the
		/// MP3 and the effect level. The record line volumes are only stored.
		/// </summary>
		public void SetInitialVolume() {
			RecVolLineIn1 = 255;
			RecVolLineIn2 = 255;

			EnableRecMic1 = true;
			EnableRecMic2 = true;
			EnableRecMidi = true;
			recMidi = true;
			VolMidi = Program.panel.potMusic;
			VolMP3 = Program.panel.potAudio;
			VolEfx = Program.panel.potAudio;
			VolMic1 = Program.panel.potMic1;
			VolMic2 = Program.panel.potMic2;
			VolReverb1 = Program.panel.potReverb1;
			VolReverb2 = Program.panel.potReverb2;
			VolDelay1 = Program.panel.potDelay1;
			VolDelay2 = Program.panel.potDelay2;
			VolMaster = Program.panel.potMaster;
			LineIn1Vol = Program.panel.potAudioIn1;
			LineIn2Vol = Program.panel.potAudioIn2;
			VolHarm = (byte)(Program.panel.potHarm/2);
			VolAux = Program.panel.potSpia;
			EqGainLowMic1 = Program.panel.potBass1;
			EqGainHighMic1 = Program.panel.potHigh1;
			EqGainLowMic2 = Program.panel.potBass2;
			EqGainHighMic2 = Program.panel.potHigh2;
			EqGainMidMic1 = Program.panel.potMed1;
			EqGainMidMic2 = Program.panel.potMed2;

		}

		public byte VolAux {
			get {	
				return volAux;
			} 
			set {
				volAux = (byte)(value);
				comInterface.SendAuxOutLevel((byte)(volAux/2));
				DebugPrint.WriteLine(string.Format("§§§§§ Pot Aux {0}", volAux/2));
			} 
		}

		public bool EnableRecMidi {
			get {	
				return recMidi;
			} 
			set {
				recMidi = (bool)(value);
				if(recMidi == true) {
					comInterface.EnableMidiRec();
				}
				else {
					comInterface.DisableMidiRec();
				}
			} 
		}
		public bool EnableLine1Rec {
			get {	
				return line1Rec;
			} 
			set {
				line1Rec = (bool)(value);
				if(line1Rec == true) {
					comInterface.EnableLineRec(1);
				}
				else {
					comInterface.DisableLineRec(1);
				}
			} 
		}
		public bool EnableLine2Rec {
			get {	
				return line2Rec;
			} 
			set {
				line2Rec = (bool)(value);
				if(line2Rec == true) {
					comInterface.EnableLineRec(2);
				}
				else {
					comInterface.DisableLineRec(2);
				}
			} 
		}
		public bool EnableRecMic1 {
			get {	
				return recMic1;
			} 
			set {
				recMic1 = (bool)(value);
				if(recMic1 == true) {
					comInterface.EnableMicRec(1);
				}
				else {
					comInterface.DisableMicRec(1);
				}
			} 
		}
		public bool EnableRecMic2 {
			get {	
				return recMic2;
			} 
			set {
				recMic2 = (bool)(value);
				if(recMic2 == true) {
					comInterface.EnableMicRec(2);
				}
				else {
					comInterface.DisableMicRec(2);
				}
			} 
		}
		/// <summary>
		/// Only stored; no command goes to the board.
		/// </summary>
		public byte RecVolLineIn1 {
			get {	
				return recVolLineIn1;
			} 
			set {
				recVolLineIn1 = (byte)(value);
			} 
		}
		public byte RecVolLineIn2 {
			get {	
				return recVolLineIn2;
			} 
			set {
				recVolLineIn2 = (byte)(value);
			} 
		}

		public void LcdLamp(bool on) {
			comInterface.LcdLamp(on);
		}

		/// <summary>
		/// Clamps to the table's range before sending: -3 becomes index 0 and sends 50, and 20
		/// becomes index 10 and sends 255.
		/// </summary>
		public int LcdBrightness {
			get {	
				return lcdBrightness;
			} 
			set {
				if(value < 0) {
					lcdBrightness = 0;
				}
				else if(value >= lcdBritnessValues.Length) {
					lcdBrightness = (byte)lcdBritnessValues.Length - 1;
				}
				else {
					lcdBrightness = (int)value;
				}

				comInterface.LcdBrightness = lcdBritnessValues[lcdBrightness];
			}
		}
 
		public int ChanMp3Transpose {
			get {	
				return comInterface.ChanMp3Transpose;
			} 
			set {
				comInterface.ChanMp3Transpose = (int)(value);
			}
		}

		/// <summary>
		/// Progress counters for flashing: bytes confirmed so far and, for BlockProgram, the file's
		/// total size.
		/// </summary>
		public int ByteProgrammed;
		public int Byte2program = 0;
		
		public int TestSendingBlockIterations = 0;

		private string programmingSignature = "0123456789ABCDEF";
		/// <summary>
		/// 0x3FF0000 bytes (67,043,328): the point where SingleBlockProgram splits a sound bank
		/// file into its low and high halves.
		/// </summary>
		int halfSize =  0x3FF0000;

		private bool SingleBlockProgram(bool isHigh, DataTransfer dataTransfer, string path) {
			return SingleBlockProgram(isHigh, dataTransfer, path, int.MaxValue);
		}
		
		/// <summary>
		/// For the high half it seeks to halfSize when the file is longer than that and uses the
		/// second-bank start command. Each 64 KiB block is copied to board memory and started or
		/// continued by command. The loop then waits 250 ms and keeps reading status until the
		/// programming flag clears, with no time limit here. It stops at the end of the file or
		/// once more than halfSize bytes are done, and it always returns true.
		/// </summary>
		private bool SingleBlockProgram(bool isHigh, DataTransfer dataTransfer, string path, int limit) {
			IsProgrammingSounds = true;
			ByteProgrammed = 0;
			byte[] data = new byte[65536];
			int nRead;
			bool first = true;
			int watch = Environment.TickCount;
			FileInfo fi = new FileInfo(path);
			
			if(isHigh) {
				limit = halfSize;
            }
			MyFileStream file = new MyFileStream(path, FileMode.Open, FileAccess.Read);
			if(isHigh && (fi.Length > limit)) {
				file.Seek(halfSize, SeekOrigin.Begin);
			}
			for(;;) {
				watch = Environment.TickCount;
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: Block Start, {0}", 
					Environment.TickCount - watch));
				nRead = file.Read(data, 0, data.Length);
				if(nRead == 0 || ByteProgrammed > halfSize) {
					break;
				}
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: Data read from SD, {0}", 
					Environment.TickCount - watch));
                dataTransfer.SendMemoryBlock(data, DataTransfer.BlockType.MAIN_SMF_BUFFER, nRead);
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: Data transfered to Fujitsu, {0}", 
					Environment.TickCount - watch));
				if(first) {
					if(isHigh) {
						comManager.StartSoundPrgBank2();
					}
					else {
						comManager.StartSoundPrg();
					}
					first = false;
				}
				else {
					comManager.NextBlockSoundPrg();
				}
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank {1}: cmd sent to Fujitsu, {0}", 
					Environment.TickCount - watch, isHigh ? 'H' : 'L'));
				Thread.Sleep(250);
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: Wait , {0}", 
					Environment.TickCount - watch));
				do {
					WaitNewStatus();
				}while(isProgramming == true);
				ByteProgrammed += nRead;
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: End, {0}", 
					Environment.TickCount - watch));
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@@@ Sound Bank: byte programmed= {0}", ByteProgrammed));
				RennoroDebugNoQueue.WriteLine("");
			}
			comManager.EndBlockSoundPrg();
			file.Close();
			file = null;
			IsProgrammingSounds = false;
			RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank fully programmed, {0}", Environment.TickCount));
			return true;
		}

		/// <summary>
		/// Unlocks programming, then streams the whole file in 64 KiB blocks. Example: a
		/// 200,000-byte file goes as three blocks of 65,536 bytes and one of 3,392, and the next
		/// read of 0 ends the loop with a true result. If the board still reports programming 30 s
		/// after a block, the loop stops with false. In either case the end command is sent and the
		/// file is closed.
		/// </summary>
		private bool BlockProgram(DataTransfer dataTransfer, string path) {
			IsProgrammingSounds = true;
			ByteProgrammed = 0;
			byte[] data = new byte[65536];
			int nRead;
			bool first = true;
			bool all = false;
			int watch = Environment.TickCount;
			FileInfo fi = new FileInfo(path);
			comManager.UnlockSoundPrg();
			MyFileStream file = new MyFileStream(path, FileMode.Open, FileAccess.Read);
			Byte2program = (int)fi.Length;
			for(;;) {
				watch = Environment.TickCount;
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: Block Start, {0}", 
					Environment.TickCount - watch));
				nRead = file.Read(data, 0, data.Length);
				if(nRead == 0) {
					all = true;
					break;
				}
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: Data read from SD, {0}", 
					Environment.TickCount - watch));
                dataTransfer.SendMemoryBlock(data, DataTransfer.BlockType.MAIN_SMF_BUFFER, nRead);
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: Data transfered to Fujitsu, {0}", 
					Environment.TickCount - watch));
				if(first) {
					comManager.StartSoundPrg();
					first = false;
				}
				else {
					comManager.NextBlockSoundPrg();
				}
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: cmd sent to Fujitsu, {0}", 
					Environment.TickCount - watch));
				Thread.Sleep(250);
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: Wait , {0}", 
					Environment.TickCount - watch));
				int time = Environment.TickCount;
				do {
					WaitNewStatus();
				}while(isProgramming == true && ((Environment.TickCount - time) < 30000));
				if(isProgramming) {
					RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ ERROR in Programming", 
					Environment.TickCount - watch));
					break;
				}
				
				ByteProgrammed += nRead;
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank: End, {0}", 
					Environment.TickCount - watch));
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@@@ Sound Bank: byte programmed= {0} ({1:#0.0}Mb)", ByteProgrammed, ByteProgrammed/1048576.0));
				RennoroDebugNoQueue.WriteLine("");
			}
			comManager.EndBlockSoundPrg();
			file.Close();
			file = null;
			IsProgrammingSounds = false;
			if(all) {
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Sound Bank fully programmed, {0}", Environment.TickCount));
			}
			return all;
		}

        public bool FlashNewSounds(DataTransfer dataTransfer, string path) {
            return BlockProgram(dataTransfer, path);
        }

        public bool IsFujitsuProgrammed(DataTransfer dataTransfer) {
			return dataTransfer.IsFujitsuProgrammed();
		}
		

		public bool TestSendingBlock(DataTransfer dataTransfer) {
			return TestSendingBlock(dataTransfer, 0); 
		}

		/// <summary>
		/// Sends 64 KiB test buffers, each filled with the low byte of the loop counter, pausing
		/// 150 ms between sends. A failed send returns false. With iterations 0 the loop has no
		/// end, so the method then returns only when a send fails.
		/// </summary>
		public bool TestSendingBlock(DataTransfer dataTransfer, int iterations) {
			int i;

			TestSendingBlockIterations = 0;
			byte[] temp = new byte[65536];
			for(i = 0; i < iterations || iterations == 0; i++) {
				for(int j = 0; j < temp.Length; j++) {
					temp[j] = (byte)i;
                }
				if(!dataTransfer.SendSongBuffer(temp, temp.Length, 0)) {
					return false;
				}
                DebugPrint.WriteLine("Block Sent {0}", i++);
				TestSendingBlockIterations = i;
				Thread.Sleep(150);
			}
			TestSendingBlockIterations = i;
			if(iterations == 0) {
				for(;;) {
					Thread.Sleep(1000);
                }
            }
			return true;
		}

		/// <summary>
		/// Puts 16 bytes, written by ExtractInterface.String2Byte from programmingSignature, in
		/// front of the file and sends both as one song buffer. It returns true without checking
		/// the send result or waiting for the board.
		/// </summary>
		public bool FlashNewFujitsu(DataTransfer dataTransfer, string path) {
			MyFileStream file = new MyFileStream(path, FileMode.Open, FileAccess.Read);
			FileInfo fi = new FileInfo(path);
			byte[] data = new byte[fi.Length+16];
			ExtractInterface.String2Byte(programmingSignature, data);
			DebugPrint.WriteLine("Program Fujitsu: Start Sending data...");
			int nRead = file.Read(data, 16, (int)fi.Length);
			file.Close();
			dataTransfer.SendSongBuffer(data, nRead + 16, 0);
			Thread.Sleep(100);
			DebugPrint.WriteLine("Program Fujitsu: Data sent");
			return true;
		}


		/// <summary>
		/// Turns the audio outputs off, sends the whole image as a song buffer, then soft-resets
		/// the board. It then reads status for up to 90 s, first waiting for the programming flag
		/// to appear and then for it to clear. It fails if the flag never appeared or is still set
		/// at the end, and on success it deletes the image file. Polling must be enabled, or every
		/// WaitNewStatus returns at once without fresh status.
		/// </summary>
		public bool FlashNewDream(DataTransfer dataTransfer, string path, DreamDSP sam) {
			EnableOutputs = false;
			int watch = Environment.TickCount;
			bool Programming = false;
			MyFileStream	file = new MyFileStream(path, FileMode.Open, FileAccess.Read);
			FileInfo fi = new FileInfo(path);
			byte[] data = new byte[fi.Length];
			int nRead = file.Read(data, 0, (int)fi.Length);
			file.Close();
			dataTransfer.SendSongBuffer(data, nRead, 0);
			Thread.Sleep(100);
			SoftReset();
			RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Dream program {0}", Environment.TickCount - watch));
			Thread.Sleep(200);
			int time = Environment.TickCount;

			do {
				WaitNewStatus();
				// Programming records that the flag has been seen, so a clear flag before the
				// board has started does not count as done.
				if(isProgramming == true) {
					Programming = true;
				}
				if(isProgramming == false) {
					if(Programming == true) {
						break;
					}
				}
			}while((Environment.TickCount - time) < 90000);
			
			if((isProgramming == true) || (Programming == false)) {
				RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ ERROR in Programming SAM{0}", 
					Environment.TickCount - watch, (int)sam));
				return false;
			}
			
			file = null;
			IsProgrammingSounds = false;
			RennoroDebugNoQueue.WriteLine(string.Format(" @@@@@ Dream{1} fully programmed, {0}", Environment.TickCount, (sam == DreamDSP.SAM1) ? 1 : 2));
			File.Delete(path);
			return true;
		}
	}
}
