/*
 * Drives song playback on an external sound board. It decodes MIDI or MP3 files, transfers them to
 * the board, and handles play, stop, pause, jumps within a song or to the next song, loops,
 * effects, bridges, lyrics, chords and master-keyboard patches. Many public Do* methods only raise
 * a flag: the PeriodicTasks thread polls those flags about every 10 ms and does the work, and some
 * callers then block in Wait4 until a flag or state clears. Three more threads start in the
 * constructor. MainLoop sends a decoded MIDI buffer and reports beat changes, Mp3StreamsLoop feeds
 * MP3 blocks when the board asks for them, and WatchingStatusLoop follows the board to update
 * lyrics and chords, notice stops and finish jumps. Songs have a current and a next copy of their
 * lists and parameters: PreloadSong and prepareNextSong fill the next copy, Goto and SendGotoCmd
 * start the jump, and when WatchingStatusLoop sees the jump end, TransferMetaDataFromNext moves
 * next into current.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Microsoft.Samples.DirectX.AudioRecord;

namespace Rennoro
{
    /// <summary>
    /// classe per l'esecuzione della riproduzione brano
    /// </summary>
    class Engine
    {
        /// <summary>
        /// Its members are positions in NoiseGateValues: MicNoiseGate maps Off, Soft, Medium and
        /// Hard to the bytes at index 0 to 3 and back.
        /// </summary>
        public enum NoiseGateMode { Off, Soft, Medium, Hard };

        /// <summary>
        /// Sent as the int of the InStop event. periodicTasks picks PlayOverExistingSong when a new
        /// song stopped the old one (isFastPlay), EndOfSong when ReloadAtStop keeps the song, else
        /// StopPressed or Normal depending on RqstToStop.
        /// </summary>
        public enum StopMode { Normal = 0, StopPressed = 1, EndOfSong = 2, PlayOverExistingSong = 3 };

        /// <summary>
        /// A condition polled by Wait4: the wait goes on for as long as it returns true.
        /// </summary>
        private delegate bool WaitDelegate();

        //oggetti thread per loop di aggiornamento
        Thread SendMidiBuffer;
        /// <summary>
        /// Thread for Mp3StreamsLoop, started above normal priority. PeriodicTasks runs the command
        /// flags and WatchingStatus follows the board; SendMidiBuffer runs MainLoop. All four are
        /// started in the constructor.
        /// </summary>
        Thread SendMp3Streams;
        Thread PeriodicTasks;
        Thread WatchingStatus;

        //riferimenti agli oggetti incapsulati
        public SoundBoard soundBoard;
        /// <summary>
        /// Track dB parameters of the current MIDI song, built in TrasferMidiInfos and replaced by
        /// midiNextParameters after a jump into a MIDI song. Its key and bpm seed transpose and
        /// deltaBpm.
        /// </summary>
        public MidiEditor midiParameters;
        /// <summary>
        /// Parameters of the decoded next MIDI song, set by loadNextSongDb. It is null when no MIDI
        /// next song is decoded, which TransferNextSong uses to choose the transfer without stored
        /// key and bpm.
        /// </summary>
        MidiEditor midiNextParameters;
        DataTransfer dataTransfer;
        Lyrics lyrics;
        Markers markers;
        Chords chords;
        Wizard wizard;
        /// <summary>
        /// One player serves sound effects, bridges and the last recording; bridgeActive and
        /// PlayLastRecActive tell which of them it is playing, and periodicTasks watches IsPlaying
        /// to raise the stop events.
        /// </summary>
        HostPlayAudio efxPlayer;
        AudioRecording recorder;

        // Tick of a lyric line not yet synced in the text editor
        public readonly uint INF_FILTER = uint.MaxValue;

        //liste degli eventi midi
        public ArrayList TextLines;
        /// <summary>
        /// Each current list has a Next_ twin that is filled while the next song is decoded;
        /// TransferMetaDataFromNext copies the twins into the current lists after a jump and clears
        /// the lyric twins.
        /// </summary>
        public ArrayList Next_TextLines;
        public ArrayList SylEvents;
        public ArrayList Next_SylEvents;
        public ArrayList ChordsEvents;
        public ArrayList Next_ChordsEvents;
        public ArrayList Markers;
        public ArrayList Next_Markers;

        //formato e stato della canzone
        public SongFormat SongFormat;
        public SongFormat NextSongFormat;
        /// <summary>
        /// Keeps NextSongFormat across an internal MP3 jump, which loads through the next-song slot
        /// and so overwrites the format; resetNext puts it back when that jump fails.
        /// </summary>
        public SongFormat tmpNextSongFormat;
        public MIDI_INFO currentMidiInfo;
        public MIDI_INFO nextMidiInfo;
        public ExtractInterface extract = new ExtractInterface();

        /// <summary>
        /// Landing bar of a manual goto. DoRestart sets it to 0 for MIDI and EnableLoopMode sets it
        /// to the loop start before a fast move.
        /// </summary>
        public int manualSelectedBar = 1;
        /// <summary>
        /// True when a goto moves within the current song, false when it lands in the next song. It
        /// decides which format isTargetSongMp3 reports and whether the next song must be loaded
        /// first.
        /// </summary>
        public bool internalJump = true;


        //info sui canali delle tracce
        public byte[][] NoteInTrack;

        //transpose e deltabpm
        public int transpose;
        /// <summary>
        /// Current key offset in semitones, kept within -12..12 by DoModifyKey, and bpm offset,
        /// kept within -30..30 by DoModifyBpm.
        /// </summary>
        public int deltaBpm;

        //stringa contenente il path della canzone caricata
        public string actualPath;
        /// <summary>
        /// actualPath is the requested file that play, load, preload and sound-bank flashing read;
        /// playPath is the file last put on the board, and it takes NextSongPath when an external
        /// jump ends.
        /// </summary>
        public string playPath;
        public string NextSongPath;

        //gestione effetti
        public string[] pathEfx;
        /// <summary>
        /// Effect and bridge files chosen by 1-based numbers in SoundEfx and Bridge. The
        /// constructor sizes them to 6 and 2 before the media browser fills them through ref.
        /// </summary>
        public string[] pathBridge;

        //gestione bridges
        public bool bridgeActive = false;
        /// <summary>
        /// Set while a sound effect started by Effects plays; periodicTasks clears it and raises
        /// EfxStop once the player goes quiet.
        /// </summary>
        public bool efxActive = false;

        //gestione file ultimo rec
        public bool PlayLastRecActive = false;

        //tempo di partenza se si recupera una partitura
        public int seekMp3Position = 0;

        /// <summary>
        /// True once the next song's lists and parameters are decoded in memory.
        /// TransferMetaDataFromNext and ClearNext clear it, so the following next song is decoded
        /// again.
        /// </summary>
        public bool nextDecoded = false;

        //gestione mutazione parte iniziale
        public int mmute = 0;
        public bool mmuteMp3 = false;

        //indica se la path del next corriponde ad uno
        //dei marker del brano corrente.
        //utillizzato per effetuare il goto tra marker
        //se si sta utilizzando la funzione.
        public bool barFromNextMarkers = false;

        //variabile per il tempo assoluto di inizio play
        public long startPlayTime;

        //varibile di stato della canzone caricata
        private bool isNextSongLoaded = false;
        /// <summary>
        /// Set when a song starts or loads; cleared in the stop notification unless ReloadAtStop
        /// keeps the song.
        /// </summary>
        private bool currentSongLoaded = false;
        /// <summary>
        /// When true, a stop keeps the lyrics, chords, MP3 players and loaded state, and is
        /// reported as EndOfSong.
        /// </summary>
        public bool ReloadAtStop = false;

        /// <summary>
        /// Set by MoveFast for a quick jump inside the song. It skips the wizard period handling
        /// and the metadata copy of the jump, and WatchingStatusLoop, a failed goto or the stop
        /// notification clear it. EnableLoopMode waits on it.
        /// </summary>
        public bool fastMove = false;
        /// <summary>
        /// A loop made of repeated gotos, armed by enableGotoLoop and re-armed in SendEndOfJump
        /// after each internal jump until disableGotoLoop clears it.
        /// </summary>
        bool gotoLoop = false;
        /// <summary>
        /// Cleared by DoLoad and DoReloadAndWait and set by Load and Reload on the periodic thread;
        /// the callers wait on it through ChkIsNotLoaded.
        /// </summary>
        bool loaded;

        public bool Programmed = false;
 
        /// <summary>
        /// Engine-side pause flag. It starts true and loads set it again, so Mp3StreamsLoop drops
        /// streaming time and WatchingStatusLoop does not move the lyrics until play or continue.
        /// </summary>
        private bool isPaused = true;
        /// <summary>
        /// Marks a MIDI song that was loaded but not yet started, so DoContinue sends the effect
        /// values on the first resume.
        /// </summary>
        private bool isPausedAtBeginning = true;
        /// <summary>
        /// Set by DoStop while playing. It holds back a pending doPlay and makes the stop report
        /// StopPressed; the stop notification clears it.
        /// </summary>
        bool RqstToStop = false;
        /// <summary>
        /// Cleared while a MIDI song is transferred to the board, so the periodic thread runs no
        /// command meanwhile; the loading methods set it again on their exits.
        /// </summary>
        public bool periodiTaskEnabled = false;
        /// <summary>
        /// Last beat MainLoop reported; -1 after a stop, so the first beat of the next song is
        /// reported as a change.
        /// </summary>
        private int lastBeat = -1;
        /// <summary>
        /// Gates MP3 block sending in Mp3StreamsLoop; the MP3 to MIDI jump clears and sets it
        /// around closing the current player.
        /// </summary>
        private bool streamMp3Enable = true;
        private object thisLock = new object();
        /// <summary>
        /// Smallest countdown getWizardCountdown has returned; reset to int.MaxValue at the end of
        /// each jump so a new countdown can start high.
        /// </summary>
        private int lastWizCountdown = int.MaxValue;

        /// <summary>
        /// Tick count of the last block request; the time since it gives soundBoard.period and
        /// soundBoard.elapsed.
        /// </summary>
        int StartPeriod;
        /// <summary>
        /// Counted up by IsMp3ThreadAlive and zeroed on each pass of Mp3StreamsLoop.
        /// </summary>
        private int watchDogMP3;
        /// <summary>
        /// Board stream seen at the end of the last periodicTasks pass; WatchingStatusLoop compares
        /// it with StreamActive to see a crossfade switch to the other stream.
        /// </summary>
        private int curActive;

        /// <summary>
        /// Zeroed on each periodic pass.
        /// </summary>
        public int watchDogTimer;
        private int countBlk;
        public bool TestSendingBlockResult;

        //flag dei comandi eseguiti dal thread periodico
        private bool doPlay;
        private bool doGoto;
        private bool doStop;
        private bool doNotifyStop;
        private bool doLoad;
        private bool doReLoad;
        private bool doPlayLastRec;
        private bool doStopLastRec;
        private bool doFlashNewSoundBank;
        private int doFlashNewDream;
        private int doBridge;
        private int doSoundEfx;
        /// <summary>
        /// When set, periodicTasks decodes actualPath as the next song once nothing is loading,
        /// then clears it.
        /// </summary>
        private bool rqLoadSong2Memory;
        /// <summary>
        /// A goto waiting for a bar: periodicTasks sends it once soundBoard.Bar reaches EndBar - 1.
        /// </summary>
        private bool doExecuteGoto;
        private bool doStopEfx;

        /// <summary>
        /// Set by DoFadeAndStop so ShortAndWizardJumpTask does not send the fade again on later
        /// passes; cleared in the stop notification.
        /// </summary>
        private bool inFading;
        /// <summary>
        /// Blocks sent for the current and the next MP3. Block 0 of each restarts that channel's
        /// time counter, and after a MIDI to MP3 jump the next count becomes the current one.
        /// </summary>
        private int mp3CurrBlk;
        private int mp3NextBlk;
        /// <summary>
        /// Set when StopSongInPlay stops the old song for a new one, so the resulting stop is
        /// reported as PlayOverExistingSong instead of a user or normal stop.
        /// </summary>
        private bool isFastPlay;
        /// <summary>
        /// Normalized buffer of the current MIDI song that MainLoop sends to block 0 when
        /// SendMidiBufferNow is set; widthNormalizedBuffer holds its length.
        /// </summary>
        private byte[] nomalSong;
        /// <summary>
        /// Raised after the MIDI play or load transfer; it keeps Busy4Loading true until MainLoop
        /// has sent nomalSong and cleared it.
        /// </summary>
        private bool SendMidiBufferNow;
        /// <summary>
        /// Set when an automatic wizard jump starts near the end of the song; Goto then lands on
        /// bar 1 without computing a period end, and SendGotoCmd clears it.
        /// </summary>
        private bool endOfSongWizardMode;
        /// <summary>
        /// Engine jump state: REQ_GOTO from DoGoto, PRELOAD while Goto loads, WAIT_BAR_TARGET while
        /// waiting for a bar, JUMP after the command, back to IDLE at the end of the jump, on
        /// failure or on stop.
        /// </summary>
        private SoundBoard.JumpStatus isJumping;
        /// <summary>
        /// True while Mp3StreamsLoop or ShortAndWizardJumpTask works with the song;
        /// soundBoard_Stopped waits until it drops.
        /// </summary>
        private bool SoundLoopActive;
        /// <summary>
        /// Bar and beat of song positions in tick order, read after each MIDI transfer or jump into
        /// MIDI; getBarBeat and getTickFromBar search it.
        /// </summary>
        private BarPositions[] bufferBarBeat;
        /// <summary>
        /// Set during play_a_song, load_a_song and PreloadSong; busy4play and busy4nextSong feed
        /// Busy4Loading, busy4load guards DoLoad and DoReloadAndWait.
        /// </summary>
        private bool busy4play;
        private bool busy4load;
        private bool busy4nextSong;

        //gestione fading del bridge
        private double fadingBridgeLevel;
        /// <summary>
        /// Manual bridge fade: the level starts at VolMP3 and drops by deltaFading on each periodic
        /// pass for count4BridgeFade passes.
        /// </summary>
        private double deltaFading;
        public bool isFadingBridge;
        private int count4BridgeFade;
        /// <summary>
        /// Bridge fade length as a count of periodic passes, set through BridgeTimeFactor in
        /// seconds at 40 ms a unit.
        /// </summary>
        private int bridgeTimeFactor;

        private byte[] normalizedSong;
        private int widthNormalizedBuffer;
        private byte[] NormalizedNextSong;

        //parametri effetti midi
        private byte midiEfxRevTypeNext;
        /// <summary>
        /// Reverb and chorus settings in use, with Next values read along with the next MIDI song;
        /// copyAndSendCurrentEfxValue moves the Next values to current after a jump.
        /// </summary>
        private byte midiEfxRevType;
        private byte midiEfxChoTypeNext;
        private byte midiEfxChoType;
        private byte midiEfxMasterVolNext;
        private byte midiEfxMasterVol;
        private byte midiEfxChoMasterVolNext;
        private byte midiEfxChoMasterVol;

        /// <summary>
        /// Key and bpm offsets for a next MP3 song, read from its stored edit data; a MIDI next
        /// song keeps them in midiNextParameters instead.
        /// </summary>
        private int nextTransposeMp3;
        private int nextDeltaBpmMp3;

        /// <summary>
        /// Returns minus the bars left until the wizard jump bar, or 0. With EndBar 20 and
        /// soundBoard.Bar 16, Bar is 15 and sec 5, so it returns -5; with wizard off WizardEndBar
        /// is -1, sec is negative and it returns 0.
        /// </summary>
        public int getWizardCountdown()
        {
            int sec = this.WizardEndBar - this.Bar;
            // A value equal to the last one still passes, so the same countdown can be returned on
            // several calls; a larger one is ignored until SendEndOfJump resets lastWizCountdown.
            if (lastWizCountdown >= sec && sec > 0)
            {
                lastWizCountdown = sec;
                return -sec;
            }
            return 0;
        }

        public bool Busy4Loading
        {
            // True while a song is started, a next song is decoded, or a MIDI buffer waits for
            // MainLoop; busy4load is not part of it.
            get { return busy4play || busy4nextSong || SendMidiBufferNow; }
        }

        public bool IsWizardJumping
        {
            get { return isJumping != SoundBoard.JumpStatus.IDLE && WizardActive; }
        }

        public bool IsJumping
        {
            get { return isJumping != SoundBoard.JumpStatus.IDLE; }
        }

        public bool IsBusy4Jump
        {
            // WAIT_BAR_TARGET and IDLE count as not busy.
            get
            {
                return isJumping == SoundBoard.JumpStatus.JUMP
                    || isJumping == SoundBoard.JumpStatus.PRELOAD
                    || isJumping == SoundBoard.JumpStatus.REQ_GOTO;
            }
            // Assigning any value, true or false, sets the state to IDLE.
            set
            {
                isJumping = SoundBoard.JumpStatus.IDLE;
            }
        }

        public bool IsInJumpPhase
        {
            get { return isJumping == SoundBoard.JumpStatus.JUMP; }
        }

        public bool SongIsLoaded
        {
            get { return currentSongLoaded; }
        }

        public bool isTargetSongMp3
        {
            // && binds tighter than ||: an internal jump stays in the current song, so the current
            // format counts; an external jump lands in the next song, so the next format counts.
            get { return internalJump && isMp3 || isNextMp3 && !internalJump; }
        }

        public bool isMp3
        {
            get { return this.SongFormat == SongFormat.isMP3; }
        }

        public bool isNextMp3
        {
            get { return NextSongFormat == SongFormat.isMP3; }
        }

        public int PeriodicTaskId
        {
            get { return PeriodicTasks.ManagedThreadId; }
        }

        public bool isEndOfSong
        {
            get
            {
                // MIDI counts as near the end with under 7 seconds left by the tick count; MP3
                // with under 5000 ms left by the board's elapsed time. For MP3, currentMp3 must be
                // set.
                return !isMp3 && GetMidiTotalSecs() - GetMidiElapsedSecs() < 7
                    || isMp3 && soundBoard.currentMp3.Mp3Control.mSecDuration - soundBoard.mSecElapsed < 5000;
            }
        }

        /// <summary>
        /// Cueing is the mode last confirmed by the board. oldCueing records that Goto switched to
        /// crossfade from another mode so SendEndOfJump switches back, and preJumpCue keeps the
        /// mode for the karaoke fade in.
        /// </summary>
        CueingMode Cueing;
        CueingMode oldCueing;
        CueingMode preJumpCue = CueingMode.UNDEFINED;

        /// <summary>
        /// File of the last recording, played by periodicTasks after DoPlayLastRec.
        /// </summary>
        string lastRecPath;

        /// <summary>
        /// Board noise gate bytes indexed by NoiseGateMode: Off 0, Soft 48, Medium 80, Hard 112.
        /// </summary>
        private readonly byte[] NoiseGateValues = new byte[] { 0, 48, 80, 112};

        public event PlayHandler PedalDoublePressed;
        /// <summary>
        /// Implementation
        /// </summary>
        virtual public void OnPedalDoublePressed()
        {
            emptyEventArgs e = new emptyEventArgs();
            if (PedalDoublePressed != null)
                PedalDoublePressed(this, e);
        }


        public event MidiInEventHandler MidiInCmd;
        /// <summary>
        /// Implementation
        /// </summary>
        virtual public void OnMidiInCmd(int cmd)
        {
            intEventArgs e = new intEventArgs(cmd);
            if (MidiInCmd != null)
                MidiInCmd(this, e);
        }

        //
        //evento di pressione pedale
        //
        public event PlayHandler PedalPressed;
        /// <summary>
        /// Implementation
        /// </summary>
        virtual public void OnPedalPressed()
        {
            emptyEventArgs e = new emptyEventArgs();
            if (PedalPressed != null)
                PedalPressed(this, e);
        }



        //
        //evento di fine bridge
        //
        public event EndBridgeHandler EndBridge;
        /// <summary>
        /// Implementation
        /// </summary>
        protected virtual void OnEndBridge()
        {
            emptyEventArgs e = new emptyEventArgs();
            if (EndBridge != null)
                EndBridge(this, e);
        }

        public event PlayHandler InPlay;
        protected virtual void OnPlay(emptyEventArgs e)
        {
            if (InPlay != null)
                InPlay(this, e);
        }

        public event InStopHandler InStop;
        protected virtual void OnStop(intEventArgs e)
        {
            if (InStop != null)
                InStop(this, e);
        }

        public event BridgeStopHandler BridgeStop;
        protected virtual void OnBridgeStop()
        {
            if (BridgeStop != null) BridgeStop(this, new emptyEventArgs());
        }

        public event EfxStopHandler EfxStop;
        protected virtual void OnEfxStop()
        {
            if (EfxStop != null) EfxStop(this, new emptyEventArgs());
        }

        public event InterfaceMessageHandler UpdateInterface;
        protected virtual void OnUpdateInterface(interfaceMessageEventArgs e)
        {
            if (UpdateInterface != null) UpdateInterface(this, e);
        }
        private void updateInterface(InterfaceMessageCode code)
        {
            interfaceMessageEventArgs e = new interfaceMessageEventArgs(code);
            OnUpdateInterface(e);
        }

        public event HarmControlHandler OpenHarmonizer;

        protected virtual void OnOpenHarmonizer(emptyEventArgs e)
        {
            if (OpenHarmonizer != null) OpenHarmonizer(this, e);
        }

        /// <summary>
        /// False until Init opens the engine; while false, Suspend reads true and the periodic and
        /// watching loops skip their work.
        /// </summary>
        bool Opened = false;

        /// <summary>
        /// Suspend is the inverse of Opened. Setting it also turns board updates off or on, which
        /// WatchingStatusLoop uses to hold the loops while a jump swaps the songs.
        /// </summary>
        public bool Suspend
        {
            get
            {
                return !Opened;
            }
            set
            {
                Opened = !value;
                soundBoard.enableUpdate = Opened;
            }
        }

        /// <summary>
        /// When true, periodicTasks clears bridgeActive instead of running the bridge checks and
        /// fade.
        /// </summary>
        bool reqDisableBridge = false;

        /// <summary>
        /// Conditions for Wait4: each returns true while the caller must keep waiting.
        /// </summary>
        bool chk_StopFlag()
        {
            return this.doStop;
        }
        bool chk_Mp3IsPlaynOnBoard()
        {
            return soundBoard.Mp3IsPlaynOnBoard;
        }
        bool chk_IsNotLoaded()
        {
            return !loaded;
        }
        bool chk_RqLoadSong2Memory()
        {
            // Logs the loading flags on each poll of this condition.
            DebugPrint.WriteLine("busy4play {0}, busy4nextSong {1}, rqLoadSong2Memory {2};XXX",
                busy4play, busy4nextSong, rqLoadSong2Memory, Environment.TickCount);
            return rqLoadSong2Memory;
        }
        bool chk_SoundLoopActive()
        {
            return SoundLoopActive;
        }
        bool chk_FastMove()
        {
            return fastMove;
        }
        bool chk_isJumping()
        {
            return isJumping != SoundBoard.JumpStatus.IDLE;
        }
        bool chk_Busy4Loading()
        {
            return Busy4Loading;
        }


        /// <summary>
        /// Delegates made once in the constructor, so Wait4 calls need no new allocation.
        /// </summary>
        WaitDelegate ChkBusy4Loading;
        WaitDelegate ChkSoundLoopActive;
        WaitDelegate ChkRqLoadSong2Memory;
        WaitDelegate ChkFastMove;
        WaitDelegate ChkIsJumping;
        WaitDelegate ChkIsNotLoaded;
        WaitDelegate ChkMp3IsPlaynOnBoard;
        WaitDelegate ChkStopFlag;

        /// <summary>
        /// Polls condition every 10 ms until it returns false, with no time limit, logging
        /// LogMessage about every 21 polls. A caller on the thread that should clear the condition
        /// would wait forever, so waits on flags cleared by periodicTasks must not run on the
        /// periodic thread.
        /// </summary>
        void Wait4(WaitDelegate condition, string LogMessage)
        {
            int secw = 0;
            while (condition())
            {
                if (secw > 20)
                {
                    secw = 0;
                    DebugPrint.WriteLine("WAIT:"+LogMessage);
                }
                System.Threading.Thread.Sleep(10);
                secw++;
            }
            return;
        }

        private bool lastWizard;
        private bool lastShort;
        /// <summary>
        /// Saves wizard and short mode and turns both off; RecallWizard restores them.
        /// DoToggleShort and DoToggleWizard update the saved copies too, so a toggle made in
        /// between survives the recall.
        /// </summary>
        public void SaveWizardMode()
        {
            lastWizard = soundBoard.Wizard;
            lastShort = soundBoard.Short;
            soundBoard.Wizard = false;
            soundBoard.Short = false;
        }

        public void RecallWizard()
        {
            soundBoard.Wizard = lastWizard;
            soundBoard.Short = lastShort;
        }


        public void setRecorder(AudioRecording rec)
        {
            this.recorder = rec;
        }

        /// <summary>
        /// Applies a stored key and bpm offset to an MP3 channel one unit at a time: a reset, then
        /// one increase or decrease command per unit, 10 ms apart. The counter is the local
        /// tmp_transp, so the clamps count from 0; transp 3 gives a reset and three
        /// CMD_KEY_INC_MP3. The ref arguments are only read.
        /// </summary>
        private void sendMp3PitchAndTempo(ref int transp, ref int _bpm, int Mp3Chan)
        {
            int tmp_transp = 0;
            lyrics.resetDeltaBpmMp3();
            // Mp3Chan counts from 1 (callers check Mp3Channel > 0); ChanMp3Transpose takes it
            // minus one.
            soundBoard.ChanMp3Transpose = Mp3Chan - 1;
            this.DoModifyKey(0, true, ref tmp_transp);

            if (transp > 0)
            {
                for (int i = 0; i < transp; i++)
                {
                    DoModifyKey(1, true, ref tmp_transp);
                    Thread.Sleep(10);
                }
            }
            else if (transp < 0)
            {
                for (int i = transp; i < 0; i++)
                {
                    DoModifyKey(-1, true, ref tmp_transp);
                    Thread.Sleep(10);
                }
            }
            // DoModifyBpm with 0 zeroes tmp_transp again, so the bpm steps also count from 0
            // within -30..30.
            this.DoModifyBpm(0, true, ref tmp_transp);
            if (_bpm > 0)
            {
                for (int i = 0; i < _bpm; i++)
                {
                    DoModifyBpm(1, true, ref tmp_transp);
                    Thread.Sleep(10);
                }
            }
            else if (_bpm < 0)
            {
                for (int i = _bpm; i < 0; i++)
                {
                    DoModifyBpm(-1, true, ref tmp_transp);
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Moves the lyrics to new views: notes the current row, reloads the text and syllable
        /// lists with the song's Tpqn and redraws at that row, or from the start when the row is 0.
        /// Karaoke updates are suspended while this runs.
        /// </summary>
        public void changeKaraoke(GUI.GUIKaraoke kar1, GUI.GUIKaraoke kar2)
        {
            suspendKaraoke(true);
            int tmpYstartText1 = getCurrentKaraokeRow();
            lyrics.isMp3 = this.isMp3;
            lyrics.SetViewLists(kar1, kar2);
            lyrics.Clear();
            lyrics.LoadRows(TextLines, currentMidiInfo.Tpqn);
            lyrics.LoadSyl(SylEvents, currentMidiInfo.Tpqn);
            if (tmpYstartText1 == 0)
                lyrics.Draw();
            else
                lyrics.Draw(tmpYstartText1);
            suspendKaraoke(false);
        }
        /// <summary>
        /// Same for the edit view, without suspending; a row of 0 or below draws from the start.
        /// </summary>
        public void changeKaraokeEdit(GUI.GUIKaraokeEdit kar1)
        {
            int tmpYstartText1 = getCurrentKaraokeRow();
            lyrics.isMp3 = this.isMp3;
            lyrics.SetViewListsEdit(kar1);
            lyrics.Clear();
            lyrics.LoadRows(TextLines, currentMidiInfo.Tpqn);
            lyrics.LoadSyl(SylEvents, currentMidiInfo.Tpqn);
            if (tmpYstartText1 <= 0)
                lyrics.Draw();
            else
                lyrics.Draw(tmpYstartText1);
        }

        /// <summary>
        /// Engine events
        /// </summary>
        public Engine(SoundBoard sb, Microphone mic, Lyrics lyr, Markers mar, Chords chd, MediaBrowser mediaBrowser)
        {
            //inizializzazioni riferimenti libreria C#
            Opened = false;
            soundBoard = sb;
            dataTransfer = new DataTransfer();

            pathEfx = new string[6];
            pathBridge = new string[2];

            // Each of the six mixer groups starts at 255.
            soundBoard.VolMixDrum = 255;
            soundBoard.VolMixBass = 255;
            soundBoard.VolMixGuitar = 255;
            soundBoard.VolMixKeyboard = 255;
            soundBoard.VolMixWind = 255;
            soundBoard.VolMixOrchestra = 255;

            TextLines = new ArrayList();
            SylEvents = new ArrayList();

            ChordsEvents = new ArrayList();
            Markers = new ArrayList();

            Next_TextLines = new ArrayList();
            Next_SylEvents = new ArrayList();

            Next_ChordsEvents = new ArrayList();
            Next_Markers = new ArrayList();

            wizard = new Wizard();

            mmute = 0;

            //thread main loop
            SendMidiBuffer = new Thread(new ThreadStart(MainLoop));
            SendMidiBuffer.Priority = ThreadPriority.Normal;
            SendMidiBuffer.Name = "Send Midi Buffers";
            RennoroDebugNoQueue.WriteLine(string.Format("{0:x} {1} thread", SendMidiBuffer.ManagedThreadId, SendMidiBuffer.Name));

            //thread mp3 loop
            SendMp3Streams = new Thread(new ThreadStart(Mp3StreamsLoop));
            SendMp3Streams.Priority = ThreadPriority.AboveNormal;
            SendMp3Streams.Name = "Send MP3 Buffers";
            RennoroDebugNoQueue.WriteLine(string.Format("{0:x} {1} thread", SendMp3Streams.ManagedThreadId, SendMp3Streams.Name));

            //thread watch dog loop
            PeriodicTasks = new Thread(new ThreadStart(PeriodicTasksLoop));
            PeriodicTasks.Priority = ThreadPriority.Normal;
            PeriodicTasks.Name = "Periodic Task 4 Flag";
            RennoroDebugNoQueue.WriteLine(string.Format("{0:x} {1} thread", PeriodicTasks.ManagedThreadId, PeriodicTasks.Name));


            WatchingStatus = new Thread(new ThreadStart(WatchingStatusLoop));
            WatchingStatus.Priority = ThreadPriority.AboveNormal;
            WatchingStatus.Name = "Watching SoundBoard";
            RennoroDebugNoQueue.WriteLine(string.Format("{0:x} {1} thread", WatchingStatus.ManagedThreadId, WatchingStatus.Name));
            // The four loops start here, before lyrics, markers, chords and the MIDI info objects
            // below are assigned. The periodic and watching loops do nothing until Init sets
            // Opened, and MainLoop and Mp3StreamsLoop act on the song only while
            // soundBoard.isPlaying.
            SendMidiBuffer.Start();
            SendMp3Streams.Start();
            PeriodicTasks.Start();
            WatchingStatus.Start();

            //inizializzazione riferimenti altri oggetti
            lyrics = lyr;
            // bufferBarBeat is still null here; TrasferMidiInfos and TransferMetaDataFromNext
            // later hand lyrics the filled table.
            lyrics.setBufferBarBeat(bufferBarBeat);
            markers = mar;
            chords = chd;

            currentMidiInfo = new MIDI_INFO();
            nextMidiInfo = new MIDI_INFO();

            efxPlayer = new HostPlayAudio();

            // The media browser receives the arrays by ref and can replace them, so SoundEfx and
            // Bridge check indexes against the current lengths.
            mediaBrowser.ReadDefaultEfx(ref pathEfx);
            mediaBrowser.ReadDefaultBridge(ref pathBridge);

            //gestione evento Goto
            soundBoard.ChangeSongOnGoto += new ChangeSongOnGotoHandler(soundBoard_ChangeSongOnGoto);

            ChkBusy4Loading = new WaitDelegate(chk_Busy4Loading);
            ChkSoundLoopActive = new WaitDelegate(chk_SoundLoopActive);
            ChkRqLoadSong2Memory = new WaitDelegate(chk_RqLoadSong2Memory);
            ChkFastMove = new WaitDelegate(chk_FastMove);
            ChkIsJumping = new WaitDelegate(chk_isJumping);
            ChkIsNotLoaded = new WaitDelegate(chk_IsNotLoaded);
            ChkMp3IsPlaynOnBoard = new WaitDelegate(chk_Mp3IsPlaynOnBoard);
            ChkStopFlag = new WaitDelegate(chk_StopFlag);
            dataTransfer.ErrorTransfer += new ErrorTransferHandler(dataTransfer_ErrorTransfer);
            // End check mode is turned on for board release 120 and above.
            dataTransfer.EndCheckMode = this.soundBoard.NumRelease >= 120;
        }

        /// <summary>
        /// A failed transfer resets the board's fast communication port.
        /// </summary>
        void dataTransfer_ErrorTransfer(object sender, emptyEventArgs e)
        {
            this.soundBoard.ResetFastCommPort();
        }

        void soundBoard_ChangeSongOnGoto(object sender, emptyEventArgs e)
        {
            updateInterface(InterfaceMessageCode.ExecuteGoto);
        }

        public void suspendKaraoke(bool susp)
        {
            lyrics.Suspend = susp;
        }

        /// <summary>
        /// Aborts the MainLoop and Mp3StreamsLoop threads and waits for each to end.
        /// </summary>
        public void Close()
        {
            SendMidiBuffer.Abort();
            SendMidiBuffer.Join();
            SendMp3Streams.Abort();
            SendMp3Streams.Join();
        }


        //position form time
        public BarPositions getBarBeat(uint tick)
        {
            // Finds the last entry whose Tick is not above tick, with ticks in ascending order.
            // With ticks 0, 1920, 3840 and tick 2000 the loop stops at index 2 and returns index
            // 1; a tick before the first entry gives index 0, one past the last entry gives the
            // last.
            int pos = bufferBarBeat.Length - 1;
            for (int i = 0; i < bufferBarBeat.Length; i++)
            {
                if (bufferBarBeat[i].Tick > tick)
                {
                    pos = i - 1;
                    if (pos < 0)
                    {
                        pos = 0;
                    }
                    break;
                }
            }
            return bufferBarBeat[pos];
        }

        //position form time
        public BarPositions getTickFromBar(int bar)
        {
            // Returns the first entry of bar; a bar not in the table returns entry 0.
            int pos = 0;
            for (int i = 0; i < bufferBarBeat.Length; i++)
            {
                if (bufferBarBeat[i].Bar == bar)
                {
                    pos = i;
                    break;
                }
            }
            return bufferBarBeat[pos];
        }

        /// <summary>
        /// caled when a FW commad in receved stop
        /// set the soundboard need mute flag
        /// </summary>
        private void soundBoard_Stopped()
        {
            // Runs on the watching thread when the board sets reqStop. It clears the bar targets,
            // the goto loop and the jump state, keeps lyrics and chords when ReloadAtStop, then
            // restores a reset board or waits for the MP3 loop to end its pass. periodicTasks
            // reports the stop through doNotifyStop.
            DebugPrint.WriteLine("*************** STOP SONG ************** ");
            soundBoard.SelectedBar = -1;
            soundBoard.EndBar = 0;
            disableGotoLoop();
            isJumping = SoundBoard.JumpStatus.IDLE;
            if (!ReloadAtStop)
            {
                this.lyrics.Clear();
                this.chords.Clear();
            }
            if (soundBoard.IsReset)
            {
                soundBoard.RestoreBoard();
            }
            else
            {
                // Mp3StreamsLoop clears SoundLoopActive at the end of each pass, so this waits
                // until the block being sent, if any, is done.
                Wait4(ChkSoundLoopActive, "SoundLoopActive");
            }
            this.doNotifyStop = true;

        }


        #region COMMANDS

        /// <summary>
        /// Asks for a stop the way the board does: WatchingStatusLoop sees reqStop and runs
        /// soundBoard_Stopped.
        /// </summary>
        public void noifyStop()
        {
            soundBoard.reqStop = true;
        }

        /// <summary>
        /// Command abilitation / disabilitation volume variation
        /// </summary>
        public bool DoMixer()
        {
            // Flips track volume control and returns the new state.
            soundBoard.VolTrackEnabled = !soundBoard.VolTrackEnabled;
            return soundBoard.VolTrackEnabled;
        }


        /// <summary>
        /// Command pressed, if paused any effect
        /// </summary>
        public void DoContinue()
        {
            // Resumes only when the board reports pause; a waiting recorder is started first, with
            // no file name.
            DebugPrint.WriteLine("DoContinue ");
            if (recorder.IsWaiting)
                recorder.StartRecording(null);

            if (soundBoard.Pause)
            {
                DebugPrint.WriteLine("Unpause ");
                if (!isMp3)
                {
                    soundBoard.SendCmd(Commands.CMD_PLAY_ACTUAL_SONG);
                    //when play after a load will send efx
                    //realy play
                    if (isPausedAtBeginning)
                    {
                        // After a fresh load the effect values go out 100 ms after the first play
                        // command, once per load.
                        Thread.Sleep(100);
                        sendCurrentEfxValue();
                        isPausedAtBeginning = false;
                    }
                }
                else
                {
                    soundBoard.SendCmd(Commands.CMD_PLAY_ACTUAL_MP3);
                }
                Program.stopBridge();
                isPaused = false;
            }
        }

        public void ResetLyrics()
        {
            //timer
            lyrics.ResetTime();
            //text
            lyrics.toBegin();
        }

        /// <summary>
        /// Start pressed, if paused do a fast pause to the start instant
        /// </summary>
        public void DoRestart()
        {
            if (recorder.IsWaiting)
                recorder.StartRecording(null);

            // While playing, it restarts through a fast internal goto: MP3 seeks to 0 ms, MIDI to
            // bar 0. Otherwise it only sends the play command for the loaded song. In both cases
            // the lyrics go back to the top.
            if (isPlaying)
            {
                if (isMp3)
                    seekMp3Position = 0;
                else
                    manualSelectedBar = 0;

                MoveFast();
                Thread.Sleep(100);
            }
            else
            {
                if (!isMp3)
                {
                    soundBoard.SendCmd(Commands.CMD_PLAY_ACTUAL_SONG);
                    updateInterface(InterfaceMessageCode.IsPlayingMIDI);
                }
                else
                {
                    soundBoard.SendCmd(Commands.CMD_PLAY_ACTUAL_MP3);
                    updateInterface(InterfaceMessageCode.IsPlayingMP3);
                }
            }
            //timer
            ResetLyrics();
        }

        public void DoPlayLastRec(string path)
        {
            lastRecPath = path;
            doPlayLastRec = true;
        }

        public void DoStopLastRec()
        {
            doStopLastRec = true;
        }

        /// <summary>
        /// Play pressed start to read song in play
        /// </summary>
        public void DoPlay()
        {
            // A waiting recorder starts writing rec_<song name>.MP3 in the recordings folder. The
            // song starts later on the periodic thread, which runs play() only when no stop is
            // pending.
            if (recorder.IsWaiting)
            {
                recorder.StartRecording(Program.mediaBrowser.RecordedSongPath + "\\rec_"
                    + Path.GetFileNameWithoutExtension(this.actualPath) + ".MP3");
                this.updateInterface(InterfaceMessageCode.StartRecording);
            }
            DebugPrint.WriteLine("[PlayDelay] Engine Play Detected "); 
            doPlay = true;
            isPaused = false;
        }

        /// <summary>
        /// Goto pressed, jump to possition
        /// </summary>
        public void DoGoto()
        {
            // REQ_GOTO is set at once, so IsBusy4Jump is true before the periodic thread runs
            // Goto; the lyrics time is put one tick past now.
            lyrics.lastLocalTime = this.AbsTick + 1;
            isJumping = SoundBoard.JumpStatus.REQ_GOTO;
            doGoto = true;
        }

        /// <summary>
        /// start a bridge track
        /// </summary>
        /// <param name="n"></param>
        public void DoBridge(int n)
        {
            // Bridge numbers are 1-based; 0 means none.
            doBridge = n;
        }

        /// <summary>
        /// Pause, freeze the seqence
        /// </summary>
        public void DoPause()
        {
            // Sends pause only if the board is not already paused, but marks the engine paused in
            // any case.
            if (!soundBoard.Pause)
            {
                DebugPrint.WriteLine("Pause");
                soundBoard.SendCmd(Commands.CMD_PAUSE_ACTUAL_SONG);
                updateInterface(InterfaceMessageCode.IsPaused);
            }
            isPaused = true;
        }

        /// <summary>
        /// Fade out, start perversely to stop the line
        /// </summary>
        public void DoFadeAndStop()
        {
            // Only a playing board gets the fade command; inFading stops the short-mode check from
            // sending it again.
            if (soundBoard.isPlaying)
            {
                DebugPrint.WriteLine("Fade OUT before stop");
                soundBoard.SendCmd(Commands.CMD_FADE_AND_STOP_ACTUAL_SONG);
                inFading = true;
            }
        }

        /// <summary>
        /// Command for stop execution
        /// </summary>
        public void DoStop()
        {
            // Blocks until loading ends, then until periodicTasks has run Stop and cleared doStop.
            // RqstToStop marks a stop while playing, so the notification says StopPressed and a
            // pending play is held back.
            Wait4(ChkBusy4Loading, "Waiting 4 play, STOP rqst");

            if (isPlaying)
            {
                RqstToStop = true;
            }
            doStop = true;
            Wait4(ChkStopFlag, "Wait 4 stop execution");
        }

        /// <summary>
        /// Stop function executed thread in air
        /// </summary>
        private void Stop()
        {
            // Runs on the periodic thread. The MP3 player is closed only after the board no longer
            // reports an MP3 playing.
            soundBoard.SendCmd(Commands.CMD_STOP_ACTUAL_SONG);
            Wait4(ChkMp3IsPlaynOnBoard, "DoStop, soundBoard.Mp3IsPlaynOnBoard");
            if (isMp3)
                soundBoard.CloseCurrentMp3();
            isPaused = true;
        }

        public enum mmute_type { PLAY_MELODY = 0, MUTE_MELODY = 1, SEMIMUTE_MELODY = 2 };

        /// <summary>
        /// Command to change the state of the command muting
		/// melody
		/// </summary>
		public mmute_type DoMelodyMute()
        {
            // Cycles 0 play, 1 mute, 2 half mute, back to 0, sending the matching command; the
            // returned enum has the same numbers.
            mmute++;
            if (mmute > 2) mmute = 0;

            if (mmute == 1)
            {
                soundBoard.SendCmd(Commands.CMD_MMUTE_ON);
            }
            else if (mmute == 2)
            {
                soundBoard.SendCmd(Commands.CMD_MMUTE_HALF);
            }
            else if (mmute == 0)
            {
                soundBoard.SendCmd(Commands.CMD_MMUTE_OFF);
            }

            return (mmute_type)mmute;
        }


        /// <summary>
        /// Command to change semiton, pitch bend
        /// 
        /// </summary>
        public void DoModifyKey(int val)
        {
            DoModifyKey(val, isMp3, ref transpose);
        }
        /// <summary>
        /// Steps transp by one semitone within -12..12, or resets it, and sends the MP3 or MIDI
        /// command. At 12 a further +1 is dropped with no command sent; values other than -1, 0 and
        /// 1 do nothing.
        /// </summary>
        public void DoModifyKey(int val, bool isMp3, ref int transp)
        {
            if (val == 1)
            {
                Commands cmd = isMp3 ? Commands.CMD_KEY_INC_MP3 : Commands.CMD_KEY_INC_MIDI;
                if (transp + val <= 12)
                {
                    transp = transp + val;
                    soundBoard.SendCmd(cmd);
                }
            }
            else if (val == -1)
            {
                Commands cmd =  isMp3 ? Commands.CMD_KEY_DEC_MP3 : Commands.CMD_KEY_DEC_MIDI;
                if (transp + val >= -12)
                {
                    transp = transp + val;
                    soundBoard.SendCmd(cmd);
                }
            }
            else if (val == 0)
            {
                Commands cmd = isMp3 ? Commands.CMD_KEY_RES_MP3 : Commands.CMD_KEY_RES_MIDI;
                transp = 0;
                soundBoard.SendCmd(cmd);
            }
        }

        public void DoModifyBpm(int val)
        {
            DoModifyBpm(val, isMp3, ref deltaBpm);
        }
        /// <summary>
        /// Command to change bpm
        /// </summary>
        public void DoModifyBpm(int val, bool isMp3,ref int Dbpm )
        {
            // Same scheme for tempo, within -30..30; for MP3 the lyric timing follows each step.
            if (val == 1)
            {
                Commands cmd = isMp3 ? Commands.CMD_BPM_INC_MP3 : Commands.CMD_BPM_INC_MIDI;
                if (Dbpm + val <= 30)
                {
                    Dbpm = Dbpm + val;
                    soundBoard.SendCmd(cmd);
                    if (isMp3) lyrics.changeBpmMp3(val);
                }
            }
            else if (val == -1)
            {
                Commands cmd = isMp3 ? Commands.CMD_BPM_DEC_MP3 : Commands.CMD_BPM_DEC_MIDI;
                if (Dbpm + val >= -30)
                {
                    Dbpm = Dbpm + val;
                    soundBoard.SendCmd(cmd);
                    if (isMp3) lyrics.changeBpmMp3(val);
                }
            }
            else if (val == 0)
            {
                Commands cmd = isMp3 ? Commands.CMD_BPM_RES_MP3 : Commands.CMD_BPM_RES_MIDI;
                Dbpm = 0;
                soundBoard.SendCmd(cmd);
                if (isMp3)
                {
                    // After an MP3 reset the lyric bpm offset is cleared 200 ms later.
                    Thread.Sleep(200);
                    lyrics.resetDeltaBpmMp3();
                }
            }
        }

        /// <summary>
        /// Command to change width of super jump
        /// </summary>
        public bool DoToggleShort()
        {
            soundBoard.Short = !soundBoard.Short;
            lastShort = soundBoard.Short;
            return soundBoard.Short;
        }

        /// <summary>
        /// Command to change stat of wizard jump
        /// </summary>
        public bool DoToggleWizard()
        {
            soundBoard.Wizard = !soundBoard.Wizard;
            lastWizard = soundBoard.Wizard;
            return soundBoard.Wizard;
        }

        /// <summary>
        /// Command to change state of smooth fade
        /// </summary>
        public bool DoToggleSmooth()
        {
            soundBoard.Smooth = !soundBoard.Smooth;
            return soundBoard.Smooth;
        }


        /// <summary>
        /// Command to change state of harmonizer module
        /// </summary>
        public bool DoToggleHarmonizer()
        {
            soundBoard.Harmonizer = !soundBoard.Harmonizer;
            return soundBoard.Harmonizer;
        }


        //
        //______________________________________________________________
        //
        //ALTRI COMAND GESTIONI DIRETTE (NO EVENTI)
        //
        //--->loading attuale
        /// <summary>
        /// Load Song queued for play
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool loadNextSong(string path)
        {
            // Runs on the caller's thread: polls every 50 ms while something loads, then decodes
            // path as the next song in memory, without sending it to the board.
            while (Busy4Loading)
            {
                Thread.Sleep(50);
                DebugPrint.WriteLine("Request to load next NOT ready");
            }
            return PreloadSong(path);
        }

        //
        //___________________________________________________________________
        //
        //GESTIONE PLAY / STOP
        //
        int secBeginElapsed;

        //comando di Play di un nuovo brano
        void play()
        {
            // Runs on the periodic thread from doPlay. Lyrics stay suspended while the song loads;
            // InPlay fires only when play_a_song succeeds.
            if (actualPath != "" && actualPath != null && !Busy4Loading)
            {
                lyrics.Suspend = true;
                if (play_a_song(actualPath))
                {
                    Program.stopBridge();
                    OnPlay(new emptyEventArgs());
                }
                lyrics.Suspend = false;
            }
        }

        //comincia a segnare il tempo di fine bridge
        void stopBridge(int time)
        {
            // Starts the manual bridge fade unless one runs: the level starts at the MP3 volume
            // and is split evenly over time passes. With VolMP3 200 and time 2, deltaFading is
            // 100: the first pass sets VolEfx to 100, the second ends the bridge.
            if (!isFadingBridge)
            {
                DebugPrint.WriteLine(string.Format("Fading bridge start at {0}", Environment.TickCount));
                fadingBridgeLevel = (double)soundBoard.VolMP3;
                isFadingBridge = true;
                count4BridgeFade = time;
                deltaFading = fadingBridgeLevel / count4BridgeFade;
            }
        }


        public float BridgeTimeFactor
        {
            // Converts seconds to units of 40 ms and back, truncating: 2.0 s gives 50 and reads
            // back as 2.0; 1.99 s gives 49 and reads back as 1.96.
            get
            {
                return bridgeTimeFactor * 40F / 1000F;
            }
            set
            {
                bridgeTimeFactor = (int)(value * 1000F / 40F);
            }
        }


        /// <summary>
        /// Ferma il conteo periodico del ritardo usato alla fine
        /// del fading del brano corpo durante un bridge
        /// </summary>
        public void DoBlockBridge()
        {
            // Ends the bridge quickly, with a two-pass fade.
            stopBridge(2);
        }

        /// <summary>
        /// Ferma il conteo periodico del ritardo usato alla fine
        /// del fading del brano corpo durante un bridge
        /// </summary>
        public void DoStopBridge()
        {
            // Fades the bridge over the configured bridgeTimeFactor passes.
            stopBridge(bridgeTimeFactor);
        }
        /// <summary>
        /// Lancia l'effetto desiderato in maniera sincrona
        /// </summary>
        bool Effects(string path)
        {
            // Plays an effect file and records in efxActive whether it started; a missing file is
            // reported and gives false.
            if (System.IO.File.Exists(path))
            {
                efxActive = playFreescaleMp3(path);
                return efxActive;
            }
            updateInterface(InterfaceMessageCode.Error_File_Not_Found);
            return false;
        }

        /// <summary>
        /// Avvia la programmazione asincrona tramite la linea SPI
        /// della SoundBoard
        /// </summary>
        /// <param name="path">path del file di dati</param>
        public bool ReloadNewSoundBank(string path)
        {
            // Only queues the flash: periodicTasks reads actualPath when it runs it, so actualPath
            // now names the bank file and must not change until then.
            if (!System.IO.File.Exists(path)) return false;
            actualPath = path;
            doFlashNewSoundBank = true;
            return true;
        }

        public bool SoundBoardIsProgrammed()
        {
            Programmed = this.soundBoard.IsFujitsuProgrammed(this.dataTransfer);
            return (Programmed);
        }

        public bool ReloadNewDreamSoftware(string path, SoundBoard.DreamDSP dsp)
        {
            if (!System.IO.File.Exists(path)) return false;
            return soundBoard.FlashNewDream(dataTransfer, path,dsp);

        }

        public bool ReloadNewFujitsuSoftware(string path)
        {
            return ReloadNewFujitsuSoftware(path, true);
        }
        /// <summary>
        /// Flashes the processor firmware, resets the board and the loader, and waits a second. A
        /// transfer line that is already ready is taken as programming not started; otherwise it
        /// polls every 100 ms, with no limit, until ready, then deletes the file if asked.
        /// </summary>
        public bool ReloadNewFujitsuSoftware(string path, bool delete)
        {

            if (!System.IO.File.Exists(path)) return false;
            DebugPrint.Push("Starting programming Fujitsu MHX",0);
            if (soundBoard.FlashNewFujitsu(dataTransfer, path))
            {
                soundBoard.SoftReset();
                dataTransfer.FujitsuLoaderReset();
                System.Threading.Thread.Sleep(1000);
                if (DataTransfer.Ready2send()) {
                    DebugPrint.Push("Error: Programming not started", 0);
                    return false;
                }

                while (!DataTransfer.Ready2send()) { System.Threading.Thread.Sleep(100); }
                DebugPrint.Push("Program: Program OK", 0);
                if (delete)
                    System.IO.File.Delete(path);

                System.Threading.Thread.Sleep(1000);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Loads path into the effect player and runs it 10 ms later; false if either step fails.
        /// </summary>
        private bool playFreescaleMp3(string path)
        {
            if(!efxPlayer.Play(path))return false;
            System.Threading.Thread.Sleep(10);
            return efxPlayer.Run();
        }

        /// <summary>
        /// Lancia il bridge selezionato
        /// </summary>
        bool Bridge(int nBridge)
        {
            // nBridge is 1-based: 1 plays pathBridge[0]. A number out of range or a missing file
            // gives false.
            nBridge--;
            if (nBridge >= 0 && nBridge < pathBridge.Length)
            {
                if (System.IO.File.Exists(pathBridge[nBridge]))
                {
                    return playFreescaleMp3(pathBridge[nBridge]);
                }
                return false;
            }
            return false;
        }

        void SoundEfx(int n)
        {
            // 1-based as well; n outside 1..pathEfx.Length is reported as file not found and
            // logged.
            n--;
            if (n < 0 || n >= pathEfx.Length)
            {
                updateInterface(InterfaceMessageCode.Error_File_Not_Found);
                DebugPrint.Push("Error Indexing SFX");
                return;
            }
            Effects(pathEfx[n]);
        }

        /// <summary>
        /// Setta efficacemente la lunghezza del brano del boyd
		/// virtuale
		/// </summary>
		void SetEndPeriod()
        {
            // Wizard end of the current period, MIDI only: the bar before the period end that the
            // wizard finds in the markers from the current bar. Skipped on a fast move.
            if (fastMove) return;

            if (!isMp3)
            {
                soundBoard.EndBar =
                    wizard.GetEndPeriodBar(Markers, soundBoard.Bar) - 1;

                DebugPrint.WriteLine("Inizio salto a {0}", soundBoard.EndBar);
            }
        }

        public int WizardEndBar
        {
            get
            {
                // -1 with wizard off, else the bar where a wizard goto fires.
                if (!soundBoard.Wizard) return -1;
                return soundBoard.EndBar;
            }
        }

        public string WizardTargetMarker
        {
            get
            {
                // Empty with wizard off; an MP3 target has no markers and shows "<no marker>".
                if (!soundBoard.Wizard) return "";
                if (this.internalJump)
                {
                    if (this.isMp3) return "<no marker>";
                }
                else if (this.isNextMp3)
                    return "<no marker>";
                return wizard.destMarkerName;
                    
            }
        }

        public string WizardStartMarker
        {
            get
            {
                if (!soundBoard.Wizard) return "";
                if (this.isMp3)
                    return "<no marker>";
                return wizard.startMarkerName;
            }
        }



        private int GetSelectedBar()
        {
            // Landing bar. MP3 and fast moves use manualSelectedBar as is. A wizard jump to a MIDI
            // next song with an end bar set takes the bar the wizard finds from both marker lists;
            // barFromNextMarkers keeps the manual bar but still lets the wizard look up the next
            // period start.
            if (isMp3) return manualSelectedBar;
            if (fastMove) return manualSelectedBar;
            if (barFromNextMarkers)
            {
                if (soundBoard.Wizard && !internalJump && !isNextMp3 && soundBoard.EndBar > 0)
                {
                    wizard.GetNextStartPeriodBar(Next_Markers, manualSelectedBar);
                }
                return manualSelectedBar;
            }
            if (soundBoard.Wizard && !internalJump && !isNextMp3 && soundBoard.EndBar > 0)
            {
                int barTarget = wizard.Bar4NextSong(this.soundBoard.Bar, this.Markers, Next_Markers);

                DebugPrint.WriteLine("Wizard mode, finding landing bar at {0}", barTarget);
                return barTarget;
                
            }
            else
                return manualSelectedBar;
        }

        public void LoadCurrentMetaStructures()
        {
            // Reads the lists of the sequence last normalized by ExtractInterface, so it must
            // follow NormalizeSequence of the current song.
            ExtractInterface.GetTextLinesStruct(ref this.TextLines);
            ExtractInterface.GetTextSylStruct(ref this.SylEvents);
            ExtractInterface.GetChordsStruct(ref this.ChordsEvents);
            ExtractInterface.GetMarkersStruct(ref this.Markers);
        }

        /// <summary>
        /// Effettua il salto alla posizione indicata se la canzone
		/// in play non è sospesa
		/// </summary>
		private void SendGotoCmd()
        {
            // Sends the jump and hands its end to WatchingStatusLoop by setting the
            // acknowledgement to PROCESSING and the state to JUMP. For an MP3 target it waits for
            // a board status to learn the new channel; on an external jump it reads that MP3's
            // text and applies its stored key and bpm.
            soundBoard.SendCmd(Commands.CMD_JUMP);
            DebugPrint.Push("GOTO Sent, wait FeedBack {0}", Environment.TickCount);

            if (this.isTargetSongMp3)
            {
                soundBoard.WaitNewStatus();
                if (soundBoard.Mp3Channel > 0)
                {
                    soundBoard.setNextMp3Channel(soundBoard.Mp3Channel);
                    soundBoard.isStarted = true;
                    soundBoard.enableUpdate = true;
                    if (!this.internalJump)
                    {
                        soundBoard.nextMp3.ExtractText(ref this.TextLines, ref this.SylEvents);
                        this.sendMp3PitchAndTempo(ref this.nextTransposeMp3, ref this.nextDeltaBpmMp3, soundBoard.Mp3Channel);
                    }
                }
                else
                {
                    DebugPrint.Push("Error getting MP3 channel");
                }
            }
            // Only a jump with MP3 on either side asks the interface to run ExecuteGoto here.
            if (isMp3 || isNextMp3)
                updateInterface(InterfaceMessageCode.ExecuteGoto);
            soundBoard.jumpAcknoledge = SoundBoard.JumpResult.PROCESSING;
            soundBoard.ReqJumpAck = true;
            endOfSongWizardMode = false;
            isJumping = SoundBoard.JumpStatus.JUMP;


        }

        /// <summary>
        /// Avvia la procedura di salto di posizione
        /// </summary>
        private void Goto()
        {
            // Runs on the periodic thread. It does nothing while loading, or while a goto loop is
            // mid-jump, since disableGotoLoop then keeps gotoLoop set. It picks the landing bar,
            // loads the next song when needed and chooses the cueing, then sends the jump now or,
            // with a wizard end bar set, leaves it to periodicTasks.
            if (Busy4Loading) return;
            if (fastMove) DebugPrint.Push("Mode: fast move");

            disableGotoLoop();
            if (this.gotoLoop) return;
            this.preJumpCue = this.Cueing;
            DebugPrint.Push("Goto accepted");
            soundBoard.EndBar = 0;
            if (soundBoard.Wizard && !fastMove)
            {
                DebugPrint.Push("Mode: Wizard");
                // A wizard jump to another song needs that song's markers, so an undecoded next
                // song is decoded first.
                if (!nextDecoded && !internalJump)
                {
                    this.PreloadSong();
                }
                if (!endOfSongWizardMode)
                    SetEndPeriod();
            }
            if (!endOfSongWizardMode)
            {
                soundBoard.SelectedBar = GetSelectedBar();
            }
            else
            {
                // At the end of a song the wizard lands on bar 1 of the next song; the return
                // values of the two period lookups are not used here.
                soundBoard.SelectedBar = 1;
                if (soundBoard.Wizard && !fastMove)
                {
                    this.wizard.GetEndPeriodBar(this.Markers, this.soundBoard.Bar);
                    this.wizard.GetNextStartPeriodBar(this.Next_Markers, 4);
                }
            }

            updateInterface(InterfaceMessageCode.StartGoto);
            isJumping = SoundBoard.JumpStatus.PRELOAD;
            //Se il brano NEXT non è precedentemente caricato
            //e siamo in jump verso il próssimo partono i lavori
            if (!internalJump)
            {
                // External jump: the next song must be on the board first; if sending it fails the
                // state drops back to IDLE and no jump is sent.
                if (!soundBoard.isNextLoaded)
                {
                    DebugPrint.Push("Next not loaded {0}", Environment.TickCount);
                    if (!LoadAndSendNextSong())
                    {
                        isJumping = SoundBoard.JumpStatus.IDLE;
                        return;
                    }
                    Thread.Sleep(100);
                }
            }
            else
            {
                // Inside an MP3 the jump goes through the next-song slot: LoadAndSendNextSong
                // loads a song there, on a fast move the current MP3's own file at
                // seekMp3Position. On failure the saved next format is restored.
                if (this.SongFormat == SongFormat.isMP3)
                {
                    tmpNextSongFormat = NextSongFormat;
                    if (!LoadAndSendNextSong())
                    {
                        isJumping = SoundBoard.JumpStatus.IDLE;
                        fastMove = false;
                        resetNext();
                        return;
                    }
                    Thread.Sleep(20);
                    soundBoard.EndBar = 0;
                    if (fastMove)
                        mp3NextBlk = mp3CurrBlk;
                }
                else
                {
                    // A MIDI internal jump needs a landing bar; -1 means none was chosen, so the
                    // goto stops here.
                    if (soundBoard.SelectedBar == -1)
                    {
                        updateInterface(InterfaceMessageCode.Error_Marker_Not_Selected);
                        return;
                    }
                }
            }

            oldCueing = CueingMode.UNDEFINED;
            // A jump from MP3 to MIDI, or an engine already in crossfade, uses crossfade.
            // oldCueing records a switch from another mode, so SendEndOfJump sets immediate mode
            // again.
            if (!this.isTargetSongMp3 && isMp3 || this.Cueing == CueingMode.CROSS_FADE)
            {
                if (this.Cueing != CueingMode.CROSS_FADE) oldCueing = CueingMode.IMMEDIATE;
                this.SetCrossFadeCueingMode();
            }
            else
                this.SetImmediateCueingMode();

            // EndBar 0 means there is no bar to wait for.
            if (soundBoard.EndBar == 0)
            {
                SendGotoCmd();
            }
            else
            {
                isJumping = SoundBoard.JumpStatus.WAIT_BAR_TARGET;
                doExecuteGoto = true;
            }
        }

        public void resetNext()
        {
            this.NextSongFormat = tmpNextSongFormat;
        }

        bool useNextBpmAndKey = false;
        /// <summary>
        /// One-shot: the next MIDI transfer or MP3 load uses the next song's stored key and bpm,
        /// then the flag clears.
        /// </summary>
        public void UseNextBpmAndKey()
        {
            this.useNextBpmAndKey = true;
        }

        /// <summary>
        /// Sends the normalized current song's info, stream and dB data to board slot 0 in order,
        /// each step only after the last one succeeds. On success it builds midiParameters,
        /// NoteInTrack, the initial effects and the bar/beat table and returns the buffer, whose
        /// length goes to wNormSong; any failure resets the board and returns null.
        /// </summary>
        byte[] TrasferMidiInfos(ref int wNormSong)
        {
            normalizedSong = null;
            // Board updates are off during the transfer and are turned back on at both exits.
            soundBoard.DisableUpdate();
            ExtractInterface.GetNormalizedBuffer(ref normalizedSong);

            wNormSong = ExtractInterface.getNormalizedSongLenBuffer();
            DebugPrint.WriteLine("[PlayDelay] Song Read from DLL ");
            DebugPrint.Commit();

            if (dataTransfer.TransferMfiInfos(0, ref currentMidiInfo))
            {
                DebugPrint.WriteLine("[PlayTransfer] MFI Transfered ");
                if (dataTransfer.TransferMidiInfos(0, ref currentMidiInfo))
                {
                    DebugPrint.WriteLine("[PlayTransfer] MidiInfos Transfered ");
                    bool Error;
                    // The next song's key and bpm go into the stream and dB data when
                    // UseNextBpmAndKey was called.
                    if(useNextBpmAndKey)
                    {
                        Error = dataTransfer.TransferMidiStream(0,this.NextDeltaBpm,this.NextTranspose);
                    }
                    else
                    {
                        Error = dataTransfer.TransferMidiStream(0);
                    }

                    if (Error)
                    {
                        DebugPrint.WriteLine("[PlayTransfer] MidiStream Transfered ");
                        DebugPrint.Commit();
                        byte[] dBytes;
                        if (useNextBpmAndKey)
                        {
                            Error = dataTransfer.TransferdBInfos(0, out dBytes,this.NextDeltaBpm,this.NextTranspose);
                        }
                        else
                        {
                            Error = dataTransfer.TransferdBInfos(0, out dBytes);
                        }

                        // The flag is cleared only after a successful stream transfer; an earlier
                        // failure leaves it set for the next load.
                        useNextBpmAndKey = false;

                        if (Error)
                        {
                            DebugPrint.WriteLine("[PlayMemoryAcq] dB Acquired and sent");
                            DebugPrint.Commit();
                            DebugPrint.WriteLine("[PlayTransfer] dB Transfered ");
                            if (dataTransfer.PreloadSongBuffer(normalizedSong, 0))
                            {
                                DebugPrint.WriteLine("[PlayTransfer] SongBuffer Transfered ");
                                if (dataTransfer.TransferMidiPositions())
                                {
                                    DebugPrint.WriteLine("[PlayTransfer] MidiPositions Transfered. End transfer ");
                                    DebugPrint.Commit();

                                    //effettuo il trasferimento delle informazioni del solista       
                                    //formattazione dati trackdb
                                    midiParameters = new MidiEditor(dBytes);

                                    byte[] midiRennoroVol, midiRennoroPan;
                                    ExtractInterface.GetMidiInitialValues(out midiRennoroVol, out midiRennoroPan);
                                    midiParameters.SetInitialValues(midiRennoroVol, midiRennoroPan);
                                    DebugPrint.WriteLine("[PlayMemoryAcq] Initial Values");
                                    DebugPrint.Commit();
                                    NoteInTrack = ExtractInterface.GetTrackNote(currentMidiInfo.TotalBars);
                                    DebugPrint.WriteLine("[PlayMemoryAcq] Note in Tracks ");
                                    DebugPrint.Commit();
                                    ExtractInterface.SeqReadInitialEfx(ref midiEfxMasterVol, 
                                        ref midiEfxRevType, ref midiEfxChoMasterVol, ref midiEfxChoType);
                                    DebugPrint.WriteLine("[PlayMemoryAcq] Inital EFX read ");
                                    DebugPrint.Commit();
                                    ExtractInterface.GetBarBeatPosition(out bufferBarBeat);
                                    DebugPrint.WriteLine("[PlayMemoryAcq] BarBeatPos read ");
                                    DebugPrint.Commit();
                                    lyrics.setBufferBarBeat(bufferBarBeat);
                                    soundBoard.enableUpdate = true;
                                    return normalizedSong;
                                }
                            }
                        }
                    }
                }
            }
            soundBoard.ResetBoard();
            soundBoard.enableUpdate = true;

            return null;
        }


        byte[] TransferNextSong()
        {
            // Sends the normalized next song to a free block. With no free buffer (-1) it returns
            // null at once. When midiNextParameters is set, the stored next bpm and key go into
            // the stream and dB data; otherwise only the playlist bpm is given. Returns the
            // buffer, or null.
            int freeBuffer = soundBoard.FreeBuffer;
            if (freeBuffer == -1)
            {
                DebugPrint.Push("Buffers not free");
                return null;
            }
            int freeBlock = soundBoard.FreeBlock;
            soundBoard.IsAvailable();
            NormalizedNextSong = null;
            ExtractInterface.GetNormalizedBuffer(ref NormalizedNextSong);
            if (NormalizedNextSong == null)
            {
                DebugPrint.WriteLine("[NextSong] Impossible to normalize");
            }
            else
            {
                widthNormalizedBuffer = ExtractInterface.getNormalizedSongLenBuffer();
                DebugPrint.WriteLine("{0} [NextSong] Song Normalized, {1} bytes", Environment.TickCount, widthNormalizedBuffer);
                DebugPrint.WriteLine("A");
                // These early returns leave the board as it is; only failures that reach the end
                // reset it.
                if (!dataTransfer.TransferMfiInfos(0, ref nextMidiInfo))
                    return null;
                DebugPrint.WriteLine("B");
                if (!dataTransfer.TransferMidiInfos(0, ref nextMidiInfo))
                    return null;
                DebugPrint.WriteLine("C");
                bool transferred;
                if (midiNextParameters == null)
                {
                    transferred = dataTransfer.TransferMidiStream(0, (int)Program.NextSongInfo.bpm);
                    if (transferred)
                    {
                        DebugPrint.WriteLine("D");
                        transferred = dataTransfer.TransferdBInfos(1);
                    }
                }
                else
                {
                    transferred = dataTransfer.TransferMidiStream(0, NextDeltaBpm, NextTranspose, (int)Program.NextSongInfo.bpm);
                    if (transferred)
                    {
                        DebugPrint.WriteLine("D");
                        byte[] dBytes;
                        transferred = dataTransfer.TransferdBInfos(1, out dBytes, NextDeltaBpm, NextTranspose);
                    }
                }
                if (transferred)
                {
                    DebugPrint.WriteLine("E");
                    if (dataTransfer.SendSongBuffer(NormalizedNextSong, widthNormalizedBuffer, freeBlock))
                    {
                        DebugPrint.WriteLine("F");
                        if (!dataTransfer.TransferMidiPositions())
                            return null;
                        // The next song's effects are kept apart until copyAndSendCurrentEfxValue
                        // runs after the jump.
                        ExtractInterface.SeqReadInitialEfx(ref midiEfxMasterVolNext, 
                            ref midiEfxRevTypeNext, ref midiEfxChoMasterVolNext, ref midiEfxChoTypeNext);

                        DebugPrint.Push("Next Transfer OK");
                        DebugPrint.Commit();
                        return NormalizedNextSong;
                    }
                }
            }
            soundBoard.ResetBoard();

            return null;
        }

        public bool LoopMode { get { return this.soundBoard.LoopMode; } }

        /// <summary>
        /// Sets a board loop from start to end; end must be at least start + 2, so 5 to 6 is
        /// refused. Asking for the loop already running returns true. While playing, it first
        /// fast-moves to start and waits until fastMove clears.
        /// </summary>
        public bool EnableLoopMode(int start, int end)
        {
            if (this.gotoLoop) disableGotoLoop();
            if (start + 1 >= end) return false;
            if (soundBoard.LoopMode && start == soundBoard.SelectedBar && end == soundBoard.EndBar) return true;
            if (this.isPlaying && !this.isPaused)
            {

                DebugPrint.WriteLine("Goto x loop");
                manualSelectedBar = start;
                    MoveFast();
                    Wait4(ChkFastMove, "Fastmove");
            }

            Thread.Sleep(100);
            soundBoard.SelectedBar = start;
            soundBoard.EndBar = end;
            soundBoard.LoopMode = true;
            DebugPrint.WriteLine("Disable loop Enabled");
            if (isPaused && isPlaying)
                isPaused = false;

            return true;
        }

        public void DisableLoopMode()
        {
            if (soundBoard.LoopMode)
            {
                DebugPrint.WriteLine("Disable loop mode");
                soundBoard.LoopMode = false;
            }
        }

        public bool isGotoLoop
        {
            get { return this.gotoLoop; }
        }

        /// <summary>
        /// Loop made of gotos: periodicTasks sends a goto to start once Bar reaches end - 1, and
        /// SendEndOfJump re-arms it after each internal jump until disableGotoLoop.
        /// </summary>
        public void enableGotoLoop(int start, int end)
        {
            if (LoopMode) DisableLoopMode();
            soundBoard.SelectedBar = start;
            soundBoard.EndBar = end;
            soundBoard.LoopMode = false;
            doExecuteGoto = true;
            gotoLoop = true;
        }

        public void disableGotoLoop()
        {
            // A loop jump already in its JUMP phase is left to finish, and the loop stays on.
            if (gotoLoop && IsInJumpPhase) return;
            this.gotoLoop = false;
            this.doExecuteGoto = false;
            Program.headerForm.loop(false);
        }

        //
        //FUNZIONI DI CONTAINER TEMPS
        //

        /// <summary>
        /// Ottiene il tempo in secondi del brano in play
        /// </summary>
        public int GetMidiTotalSecs()
        {
            // Ticks divided by ticks per second: TotalTick 96000 at RealBpm 120, deltaBpm 0 and
            // Tpqn 480 gives 96000 × 60 / 57600 = 100 s. Returns 0 when the board is not playing
            // or the song is not MIDI.
            if (!soundBoard.isPlaying) return 0;
            if (SongFormat != SongFormat.isMIDI) return 0;

            double secsAbs = currentMidiInfo.TotalTick;
            secsAbs *= 60 / ((double)(soundBoard.RealBpm + deltaBpm) * currentMidiInfo.Tpqn);
            return (int)secsAbs;
        }

        public int secToTick(int sec)
        {
            // Inverse of the seconds formula: 10 s at 120 bpm and Tpqn 480 is 10 × 57600 / 60 =
            // 9600 ticks.
            double tick = sec * ((double)(soundBoard.RealBpm + deltaBpm) * currentMidiInfo.Tpqn) / 60;
            return (int)tick;
        }

        /// <summary>
        /// Ottiene il tempo passato in secondi nel brano in play
        /// </summary>
        public int GetMidiElapsedSecs()
        {
            if (!soundBoard.isPlaying) return 0;
            if (this.SongFormat != SongFormat.isMIDI) return 0;

            // Same formula on the board's current tick.
            double secsAbs = soundBoard.AbsTick;
            secsAbs *= 60 / ((double)(soundBoard.RealBpm + deltaBpm) * currentMidiInfo.Tpqn);
            return (int)secsAbs;
        }

        public uint secToTick(double sec)
        {
            // For MP3 the unit is hundredths of a second, matching lyrics.Seek(mSecElapsed / 10).
            // So 0.34 s is 34 for MP3, and 326 ticks for MIDI at 120 bpm and Tpqn 480.
            if (this.SongFormat != SongFormat.isMIDI) return (uint)(sec * 100);
            return (uint)(sec * ((double)(soundBoard.RealBpm + deltaBpm) * currentMidiInfo.Tpqn) / 60);
        }

        private void LoadNextSongMidiLists()
        {
            // Reads from the sequence last normalized, so it must follow NormalizeSequence of the
            // next song.
            ExtractInterface.GetTextLinesStruct(ref this.Next_TextLines);
            ExtractInterface.GetTextSylStruct(ref this.Next_SylEvents);
            ExtractInterface.GetChordsStruct(ref this.Next_ChordsEvents);
            ExtractInterface.GetMarkersStruct(ref this.Next_Markers);
        }

        private void TransferMetaDataFromNext()
        {
            // Makes the next song current after a jump: the lyric lists are cloned, then the twins
            // cleared. An MP3 next song has no chords or markers and takes its key and bpm from
            // the MP3 fields; a MIDI one brings chords, markers, MIDI info and parameters, and the
            // bar/beat table is read again. SongFormat changes last.
            nextDecoded = false;
            this.SylEvents = (ArrayList)Next_SylEvents.Clone();
            this.TextLines = (ArrayList)Next_TextLines.Clone();
            Next_SylEvents.Clear();
            Next_TextLines.Clear();
            if (this.isNextMp3)
            {
                Next_ChordsEvents.Clear();
                Next_Markers.Clear();
                this.Markers.Clear();
                this.ChordsEvents.Clear();
                deltaBpm = this.nextDeltaBpmMp3;
                transpose = this.nextTransposeMp3;
            }
            else
            {
                this.ChordsEvents = (ArrayList)Next_ChordsEvents.Clone();
                this.markers.CopyNext2Current(ref this.Markers, ref this.Next_Markers);
                this.currentMidiInfo = nextMidiInfo;
                this.midiParameters = this.midiNextParameters;
                this.midiNextParameters = null;
                // midiNextParameters must be set for a MIDI next song, as its bpm and key are read
                // here.
                deltaBpm = this.midiParameters.bpm;
                transpose = this.midiParameters.key;

                ExtractInterface.GetBarBeatPosition(out bufferBarBeat);
                lyrics.setBufferBarBeat(bufferBarBeat);
            }
            this.SongFormat = NextSongFormat;
        }

        private void GetMidiTrackInfoAfterJump()
        {
            // Call after TransferMetaDataFromNext: it writes initial volumes and pans into the
            // midiParameters just taken from the next song and reads its track notes.
            int TotalBars = nextMidiInfo.TotalBars;
            byte[] midiRennoroVol, midiRennoroPan;

            ExtractInterface.GetMidiInitialValues(out midiRennoroVol, out midiRennoroPan);
            midiParameters.SetInitialValues(midiRennoroVol, midiRennoroPan);
            NoteInTrack = ExtractInterface.GetTrackNote(TotalBars);
        }

        public void ClearNext()
        {
            // Drops the decoded next song; midiNextParameters stays when the next format is MP3.
            nextDecoded = false;
            Next_ChordsEvents.Clear();
            Next_SylEvents.Clear();
            Next_TextLines.Clear();
            Next_Markers.Clear();
            if (!isNextMp3)
                midiNextParameters = null;
        }

        #endregion


        #region LOADING



        /// <summary>
        /// Ottiene l'info del TrackDb dall'engine
        /// </summary>
        /// 
        private void loadNextSongDb()
        {
            // The dB data of the sequence last normalized becomes midiNextParameters, the source
            // of NextDeltaBpm and NextTranspose for a MIDI next song.
            byte[] dBytes;

            //Carico e normalizzo l'info TrackDB
            ExtractInterface.GetDbStruct(out dBytes);
            midiNextParameters = new MidiEditor(dBytes);
            DebugPrint.WriteLine("Next dB Acquired ", Environment.TickCount);

        }

        /// <summary>
        /// Load area execution
        /// </summary>
        /// <returns></returns>
        bool LoadAndSendNextSong()
        {
            // Sends actualPath to the board's next slot; for an external jump it also becomes
            // NextSongPath.
            bool Ret = prepareNextSong(actualPath);
            if (!internalJump) NextSongPath = actualPath;

            return Ret;
        }

        /// <summary>
        /// Estrae le informazioni necessarie dal brano corrente
        /// </summary>
        /// <returns></returns>
        bool PreloadSong()
        {
            return PreloadSong(actualPath);
        }

        bool PreloadSong(string path)
        {
            // Decodes path as next song in memory only, with busy4nextSong holding Busy4Loading
            // meanwhile. An empty path leaves nextDecoded false; a missing file is reported. MP3
            // reads only its stored key and bpm; MIDI is normalized and its lists, markers and dB
            // data read. EndDecodingNext is raised on success.
            busy4nextSong = true;
            nextDecoded = false;
            if (path != "")
            {
                if (!System.IO.File.Exists(path))
                {
                    updateInterface(InterfaceMessageCode.Error_File_Not_Found);
                    busy4nextSong = false;
                    return false;
                }
                System.IO.FileInfo fi = new System.IO.FileInfo(path);
                if (fi.Extension.ToUpper() == ".MP3")
                {
                    NextSongFormat = SongFormat.isMP3;
                    NextSongPath = path;
                    Mp3EditParam db = getMp3DbStruct(path);
                    NextTranspose = db.deltaKey;
                    NextDeltaBpm = db.deltaBpm;
                    Next_ChordsEvents.Clear();
                    Next_Markers.Clear();
                    markers.LoadMarkersNext(Next_Markers);
                    nextDecoded = true;
                }
                else
                {
                    MyFileStream f1 = new MyFileStream(path, FileMode.Open, FileAccess.Read);
                    // The buffer has 512 spare bytes beyond the file, but only the file length is
                    // passed on.
                    byte[] midiStream = new byte[fi.Length + 512];
                    f1.Read(midiStream, 0, (int)fi.Length);
                    f1.Close();

                    NextSongFormat = SongFormat.isMIDI;
                    DebugPrint.WriteLine("Next Song Loaded from media");
                    if (ExtractInterface.NormalizeSequence(midiStream, (int)fi.Length))
                    {
                        LoadNextSongMidiLists();
                        markers.LoadMarkersNext(Next_Markers);
                        DebugPrint.WriteLine("Next Song Decoded");
                        loadNextSongDb();
                        nextDecoded = true;
                        NextSongPath = path;

                    }
                }
            }
            if (nextDecoded) updateInterface(InterfaceMessageCode.EndDecodingNext);
            busy4nextSong = false;
            return nextDecoded;
        }

        private bool prepareNextSong(string Path)
        {
            string path;
            bool ret = false;
            // Puts a song into the board's next slot. A fast move inside an MP3 reuses the current
            // file, so the jump can seek within it.
            if (fastMove && this.isMp3)
                path = soundBoard.currentMp3.PathFile;
            else
                path = Path;

            if (path != "")
            {
                FileInfo fi = new FileInfo(path);
                updateInterface(InterfaceMessageCode.StartLoadingNext);
                if (fi.Extension.ToUpper() == ".MP3")
                {
                    NextSongFormat = SongFormat.isMP3;
                    // When the song was decoded by PreloadSong its key and bpm are already set.
                    if (!nextDecoded)
                    {
                        Mp3EditParam db = getMp3DbStruct(path);
                        NextTranspose = db.deltaKey;
                        NextDeltaBpm = db.deltaBpm;
                    }

                    MP3_ERROR ero = soundBoard.OpenNextMp3(path, false);
                    if (ero == MP3_ERROR.NONE)
                    {
                        if (!soundBoard.IsAvailable())
                        {
                            updateInterface(InterfaceMessageCode.Error_Generator_Not_Available);
                        }
                        else
                        {
                            soundBoard.enableUpdate = true;

                            if (this.fastMove)
                            {
                                DebugPrint.Push("Seek time {0}", seekMp3Position);
                                soundBoard.nextMp3.Seek(seekMp3Position);
                                // The other channel's time counter starts at the seek point minus
                                // the blank lead-in, or at the lead-in when that is negative: seek
                                // 300 ms with 500 ms blank gives -200, so 500.
                                int blkpos = seekMp3Position - soundBoard.currentMp3.Mp3Control.blank_mSec;
                                if (blkpos < 0) blkpos = soundBoard.currentMp3.Mp3Control.blank_mSec;
                                int ch = (soundBoard.currentMp3.channel == 0 ? 1 : 0);
                                soundBoard.SetMp3TimeCounter(ch, blkpos);
                            }
                            else
                            {
                                // A normal next MP3 starts a counter at 0, on channel 1 when the
                                // next player's channel is 0 and on channel 0 otherwise, and its
                                // lyrics go into the Next_ lists.
                                soundBoard.SetMp3TimeCounter(
                                    (soundBoard.nextMp3.channel == 0 ? 1 : 0), 0);
                                soundBoard.nextMp3.ExtractText(ref this.Next_TextLines,
                                    ref this.Next_SylEvents);
                                DebugPrint.WriteLine("Inviata Buffer Next Song");
                                if (!fastMove)
                                    mp3NextBlk = 0;

                            }
                            soundBoard.SendCmd(Commands.CMD_NEXTSONG_MP3);
                            Thread.Sleep(20);

                            soundBoard.WaitNewStatus();
                            ret = true;
                            updateInterface(InterfaceMessageCode.EndLoadingNext);
                        }
                    }
                    else if (ero == MP3_ERROR.FILE_NOT_FOUND)
                        updateInterface(InterfaceMessageCode.Error_File_Not_Found);
                    else if (ero == MP3_ERROR.NOT_SUPPORTED)
                        updateInterface(InterfaceMessageCode.Error_Not_Supported_MP3);
                    else
                        updateInterface(InterfaceMessageCode.Error_Decoding);
                }
                else
                {
                    // MIDI: ret starts true and is cleared by a decode or file failure.
                    ret = true;
                    if (!nextDecoded)
                    {
                        FileInfo fin = new FileInfo(path);
                        try
                        {
                            MyFileStream f1 = new MyFileStream(path, FileMode.Open,FileAccess.Read);
                            byte[] midiStream = new byte[fin.Length + 512];
                            f1.Read(midiStream, 0, (int)fin.Length);
                            f1.Close();

                            NextSongFormat = SongFormat.isMIDI;
                            DebugPrint.WriteLine("Next Song Loaded");
                            if (ExtractInterface.NormalizeSequence(midiStream, (int)fin.Length))
                            {
                                DebugPrint.WriteLine("Next Song Normalized");
                            }
                            else
                            {
                                updateInterface(InterfaceMessageCode.Error_Decoding_Next);
                                ret = false;
                            }
                            midiStream = null;
                        }
                        catch (System.IO.FileNotFoundException)
                        {
                            // A missing file is signalled on the panel's goto LED.
                            Program.panel.LedGoto = Panel.LED_MODE.TWO_BIP;
                            ret = false;
                        }
                    }
                    if (ret)
                    {
                        // Periodic commands wait while the next song is sent. The lists are read
                        // after the transfer when PreloadSong had not decoded the song.
                        periodiTaskEnabled = false;
                        if (null == TransferNextSong())
                        {
                            updateInterface(InterfaceMessageCode.Error_Transfer_Next);
                            soundBoard.enableUpdate = true;
                        }
                        else
                        {
                            soundBoard.enableUpdate = true;
                            soundBoard.SendCmd(Commands.CMD_NEXTSONG_MIDI);
                            Thread.Sleep(20);
                            if (!nextDecoded)
                            {
                                LoadNextSongMidiLists();
                                markers.LoadMarkersNext(Next_Markers);
                                loadNextSongDb();
                                nextDecoded = true;
                            }
                            DebugPrint.WriteLine("Inviata Next Song");
                            updateInterface(InterfaceMessageCode.EndLoadingNext);
                            ret = true;
                        }
                        periodiTaskEnabled = true;
                    }
                }
            }
            return ret;
        }

        #endregion

        #region INIT AND TEST
        public bool TransferSetup()
        {
            // MIDI clock out follows Setup.ClockMidiOut, 0 being off.
            soundBoard.MidiOutClock = (Setup.ClockMidiOut == 0 ? false : true);
            return dataTransfer.TransferSetup();
        }

        public bool PerformNewSetup()
        {
            if (!soundBoard.IsSetupSyncd())
            {
                updateInterface(InterfaceMessageCode.Error_Sync_Setup);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public bool Init()
        {
            // Works only while not Opened. It enables board updates, selects crossfade, sends the
            // setup and checks its sync, then sends the mic and music presets. If the setup
            // transfer fails the error is reported and the engine still opens and returns true;
            // only an unsynced setup returns false and leaves it closed.
            if (!Opened)
            {
                soundBoard.VolTrackEnabled = false;
                soundBoard.enableUpdate = true;
                Thread.Sleep(20);
                this.SetCrossFadeCueingMode();
                Thread.Sleep(20);
                if (!TransferSetup())
                {
                    updateInterface(InterfaceMessageCode.Error_IntraBoard_Comm);
                }
                else
                {

                    Thread.Sleep(100);
                    if (!soundBoard.IsSetupSyncd())
                    {
                        updateInterface(InterfaceMessageCode.Error_Sync_Setup);
                        return false;
                    }
                    Thread.Sleep(30);
                    soundBoard.SendCmd(Commands.CMD_SEND_MIC_PRESET);
                    Thread.Sleep(30);
                    soundBoard.SendCmd(Commands.CMD_SEND_MUSIC_PRESET);
                }
                Opened = true;
                return Opened;

            }
            return true;
        }

        #endregion

        #region MOVE
        public void MoveFast()
        {
            // Fast jump inside the song: a fast crossfade, an internal goto run by the periodic
            // thread, then a wait while isJumping is not IDLE. Ignored while a fast move is
            // running.
            if (fastMove) return;
            soundBoard.SendFastXFade();
            internalJump = true;
            doGoto = true;
            fastMove = true;
            Wait4(ChkIsJumping, "isJumping != SoundBoard.JumpStatus.IDLE");
        }
        #endregion

        #region CURRENT LOADING

        /// <summary>
        /// Watit 4 soundboard playing
        /// </summary>
        private void WaitSinceSoundBoardIsPlaying()
        {
            // Same polling as Wait4, on soundBoard.isPlaying.
            int secw = 0;
            while (soundBoard.isPlaying)
            {
                if (secw > 20)
                {
                    secw = 0;
                    DebugPrint.WriteLine("WAIT: StopSongInPlay() --> soundBoard.Playing");
                }
                System.Threading.Thread.Sleep(10);
                secw++;
            }
            return;
        }

        /// <summary>
        /// Instert the stop epoch stop song function
        /// </summary>
        private void StopSongInPlay()
        {
            // Stops the song on the board before another starts; isFastPlay makes the resulting
            // stop report PlayOverExistingSong. The format is read before the stop, and 150 ms
            // after the board stops the MP3 player is closed.
            isFastPlay = true;

            bool isSourceMp3 = isMp3;
            soundBoard.SendCmd(Commands.CMD_STOP_ACTUAL_SONG);
            WaitSinceSoundBoardIsPlaying();

            System.Threading.Thread.Sleep(150);
            if (isSourceMp3) soundBoard.CloseCurrentMp3();
        }

        /// <summary>
        /// selected song load in sb
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        bool play_a_song(string path)
        {
            // Loads and starts path, with busy4play set until each return. MP3 opens on a board
            // channel, plays, reads lyrics and applies key and bpm. MIDI is normalized, sent
            // through TrasferMidiInfos, its lists read, play sent, and SendMidiBufferNow lets
            // MainLoop send the buffer. A WAV file returns false.
            bool Ret = false;
            busy4play = true;
            DebugPrint.WriteLine("[PlayDelay] play_a_song: {0} ", path);
            if (soundBoard.isPlaying)
            {
                StopSongInPlay();
            }
            if (this.PlayLastRecActive)
            {
                this.stopFreescaleMp3();
            }

            if (!soundBoard.IsAvailable())
            {
                updateInterface(InterfaceMessageCode.Error_Generator_Not_Available);
                busy4play = false;
                return false;
            }

            updateInterface(InterfaceMessageCode.StartLoadingCurrent);
            playPath = path;
            System.IO.FileInfo fi = new System.IO.FileInfo(path);
            if (fi.Extension.ToUpper() == ".WAV")
            {
                busy4play = false;
                return false;
            }
            else if (fi.Extension.ToUpper() == ".MP3")
            {
                bool hasMp3Cdg = true;
                SongFormat = SongFormat.isMP3;
                // The next song's MP3 key and bpm are used only when UseNextBpmAndKey was called
                // and a decoded MP3 next song exists; otherwise the file's own stored edit data.
                if (!useNextBpmAndKey || !this.isNextMp3 || !nextDecoded)
                {
                    //estraggo info da memoria volitile
                    Mp3EditParam db = getMp3DbStruct(path);
                    transpose = db.deltaKey;
                    deltaBpm = db.deltaBpm;
                }
                else
                {
                    transpose = this.nextTransposeMp3;
                    deltaBpm = this.nextDeltaBpmMp3;
                    useNextBpmAndKey = false;
                }

                // hasMp3Cdg is passed as the negation of CdgReader.existCdgFile.
                hasMp3Cdg = !CdgReader.existCdgFile(path);
                mmuteMp3 = false;
                MP3_ERROR ero = soundBoard.OpenCurrentMp3(path, hasMp3Cdg);
                if (ero == MP3_ERROR.NONE)
                {
                    int chan = soundBoard.Mp3Channel;
                    // A channel of 0 means the board gave no generator.
                    if (chan > 0)
                    {
                        mp3CurrBlk = 0;
                        // Both channel time counters restart at 0.
                        soundBoard.SetMp3TimeCounter(0, 0);
                        soundBoard.SetMp3TimeCounter(1, 0);
                        startPlayTime = Environment.TickCount;
                        soundBoard.SendCmd(Commands.CMD_PLAY_ACTUAL_MP3);
                        soundBoard.WaitNewStatus();
                        soundBoard.setCurrentMp3Channel(chan);
                        soundBoard.isStarted = true;
                        soundBoard.enableUpdate = true;



                        soundBoard.currentMp3.ExtractText(ref TextLines, ref SylEvents);
                        
                        soundBoard.WaitNewStatus();
                        this.sendMp3PitchAndTempo(ref this.transpose, ref this.deltaBpm, chan);
                        lyrics.Clear();
                        lyrics.isMp3 = true;
                        lyrics.LoadRows(TextLines, 0);
                        lyrics.LoadSyl(SylEvents, 0);

                        // Lyric pause of 0.34 s: 34 hundredths for MP3, else ticks from secToTick.
                        if (this.isMp3)
                            lyrics.setPause(34);
                        else
                            lyrics.setPause(secToTick(0.34));

                        lyrics.Draw();

                        Markers.Clear();

                        markers.LoadMarkers(Markers);

                        ChordsEvents.Clear();
                        chords.Clear();
                        chords.LoadChordsList(ChordsEvents);
                        chords.Draw();

                        Program.setupKaraokeViews();
                        updateInterface(InterfaceMessageCode.IsPlayingMP3);
                        currentSongLoaded = true;
                        Ret = true;
                    }
                    else
                    {
                        updateInterface(InterfaceMessageCode.Error_Generator_Not_Available);
                    }
                }
                else
                {
                    // A failed open still stops the board and closes the MP3 player before the
                    // error is reported.
                    StopSongInPlay();
                    if (ero == MP3_ERROR.FILE_NOT_FOUND)
                        updateInterface(InterfaceMessageCode.Error_File_Not_Found);
                    else if (ero == MP3_ERROR.NOT_SUPPORTED)
                        updateInterface(InterfaceMessageCode.Error_Not_Supported_MP3);
                    else
                        updateInterface(InterfaceMessageCode.Error_Decoding);
                }
            }
            else
            {
                byte[] midiStream = null;

                DebugPrint.WriteLine("{0} [PlayDelay] Start Normalizing Sequence " , Environment.TickCount);

                MyFileStream f1;
                try
                {
                    f1 = new MyFileStream(path, FileMode.Open,FileAccess.Read);
                    f1.ReadAllFile(ref midiStream);
                    f1.Close();
                }
                catch
                {
                    this.updateInterface(InterfaceMessageCode.Error_File_Not_Found);
                    busy4play = false;
                    return false;
                }
                this.SongFormat = SongFormat.isMIDI;
                DebugPrint.WriteLine("{0} [PlayDelay] End Reading File ", Environment.TickCount);

                if (ExtractInterface.NormalizeSequence(midiStream, (int)fi.Length))
                {
                    DebugPrint.WriteLine("{0} [PlayDelay] Song Decoded ", Environment.TickCount);
                    // Periodic commands wait while MIDI data goes to the board; each exit below
                    // turns them back on.
                    periodiTaskEnabled = false;
                    nomalSong = TrasferMidiInfos(ref widthNormalizedBuffer);
                    if (nomalSong == null)
                    {
                        updateInterface(InterfaceMessageCode.Error_Generator_Not_Available);
                        soundBoard.enableUpdate = true;
                        busy4play = false;
                        periodiTaskEnabled = true;
                        return false;
                    }
                    else
                    {
                        try
                        {
                            LoadCurrentMetaStructures();
                            DebugPrint.WriteLine("{0} [PlayDelay] Song Info Decoded ", Environment.TickCount);
                            // Key and bpm come from the song's dB data.
                            transpose = midiParameters.key;
                            deltaBpm = midiParameters.bpm;
                            DebugPrint.WriteLine("{0} [PlayDelay] Init Text ", Environment.TickCount);
                            lyrics.Clear();

                            lyrics.LoadRows(TextLines, currentMidiInfo.Tpqn);
                            lyrics.LoadSyl(SylEvents, currentMidiInfo.Tpqn);

                            chords.Clear();
                            chords.LoadChordsList(ChordsEvents);
                            chords.Draw();
                            markers.LoadMarkers(Markers);
                            
                        }
                        catch
                        {
                            DebugPrint.WriteLine("{0} [PlayDelay] ERROR: something wrong in MIDI decoding", Environment.TickCount);
                            updateInterface(InterfaceMessageCode.Error_Decoding);
                            soundBoard.enableUpdate = true;
                            busy4play = false;
                            periodiTaskEnabled = true;
                            return false;
                        }
                        soundBoard.SendCmd(Commands.CMD_PLAY_ACTUAL_SONG);
                        DebugPrint.WriteLine("{0} [PlayDelay] Play cmd sent ", Environment.TickCount);

                        startPlayTime = Environment.TickCount;
                        soundBoard.isStarted = true;
                        soundBoard.enableUpdate = true;
                        if (isMp3)
                            lyrics.setPause(34);
                        else
                            lyrics.setPause(secToTick(0.34));

                        lyrics.isMp3 = false;
                        Program.setupKaraokeViews();

                        lyrics.Draw();
                        DebugPrint.WriteLine("{0} [PlayDelay] End Text ", Environment.TickCount);

                        // MainLoop sends the buffer on its next pass; Busy4Loading stays true
                        // until then.
                        SendMidiBufferNow = true;

                        updateInterface(InterfaceMessageCode.IsPlayingMIDI);

                        //lancio la lettura dei song event e distribuisco alle varie liste
                        DebugPrint.WriteLine("{0} [PlayDelay] End Chord & Marker ", Environment.TickCount);
                        currentSongLoaded = true;
                        Ret = true;


                    }


                }
                else
                {
                    DebugPrint.WriteLine("{0} [PlayDelay] Normalizing Sequence FAILED!", Environment.TickCount);
                    updateInterface(InterfaceMessageCode.Error_Decoding);
                    Ret = false;
                }
                periodiTaskEnabled = true;
                // Effect values read in TrasferMidiInfos go out after the MIDI branch, whether it
                // succeeded or failed.
                this.sendCurrentEfxValue();
            }
            Program.updateMixer();

            // Start of play in seconds, used by short mode to measure the song length.
            secBeginElapsed = isMp3 ? soundBoard.mSecElapsed / 1000 : GetMidiElapsedSecs();
            busy4play = false;
            return Ret;
        }

        #endregion

        /// <summary>
        /// loading and reading file area
        /// </summary>
        /// <returns>operation result</returns>
        public void DoLoad()
        {
            // Queues Load on the periodic thread and waits until it sets loaded. With a load
            // already running it returns at once, without waiting.
            if (busy4load) return;
            doLoad = true;
            loaded = false;
            Wait4(ChkIsNotLoaded, "DoLoad --> loaded");
            
        }
        private void copyAndSendCurrentEfxValue()
        {
            // After a jump into a MIDI song its Next effect values become current and are sent.
            midiEfxMasterVol = midiEfxMasterVolNext;
            midiEfxRevType = midiEfxRevTypeNext;
            midiEfxChoMasterVol = midiEfxChoMasterVolNext;
            midiEfxChoType = midiEfxChoTypeNext;
            SendMidiParameter(MidiSettingsParameters.ReverbType, (int)(midiEfxRevType));
            SendMidiParameter(MidiSettingsParameters.ReverbMaster, (int)(midiEfxMasterVol));
            SendMidiParameter(MidiSettingsParameters.ChorusType, (int)(midiEfxChoType));
            SendMidiParameter(MidiSettingsParameters.ChorusMaster, (int)(midiEfxChoMasterVol));

        }
        private void sendCurrentEfxValue()
        {
            SendMidiParameter(MidiSettingsParameters.ReverbType, (int)(midiEfxRevType));
            SendMidiParameter(MidiSettingsParameters.ReverbMaster, (int)(midiEfxMasterVol));
            SendMidiParameter(MidiSettingsParameters.ChorusType, (int)(midiEfxChoType));
            SendMidiParameter(MidiSettingsParameters.ChorusMaster, (int)(midiEfxChoMasterVol));

        }

        public bool Load()
        {
            // Runs on the periodic thread; loaded is set even when the load fails, which ends the
            // caller's wait.
            bool Ret = load_a_song(actualPath, true);
            loaded = true;
            return Ret;
        }

        public void DoReloadAndWait()
        {
            if (busy4load) return;
            doReLoad = true;
            loaded = false;
            Wait4(ChkIsNotLoaded, "DoReload, loaded");
        }
        public bool Reload()
        {
            // Same as Load, but keeps the current lists and only rewinds the lyrics.
            bool Ret = load_a_song(actualPath, false);
            loaded = true;
            return Ret;
        }

        public CueingMode getCueMode()
        {
            return Cueing;
        }

        /// <summary>
        /// richiama la procedura di lettura della canzone ed invio
        /// allo scheduler
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        bool load_a_song(string path, bool reloadLocalStruct)
        {
            // Like play_a_song but with load commands, so the song waits paused. With
            // reloadLocalStruct false, MIDI keeps its lists and only rewinds the lyrics, and MP3
            // skips reading text, markers and chords. busy4load is set until each return.
            bool Ret = false;
            busy4load = true;
            DebugPrint.WriteLine("[PlayDelay] load_a_song: {0} ", path);
            if (soundBoard.isPlaying)
            {
                StopSongInPlay();
            }


            if (!soundBoard.IsAvailable())
            {
                updateInterface(InterfaceMessageCode.Error_Generator_Not_Available);
                busy4load = false;
                return false;
            }

            updateInterface(InterfaceMessageCode.StartLoadingCurrent);
            System.IO.FileInfo fi = new System.IO.FileInfo(path);
            playPath = path;
            if (fi.Extension.ToUpper() == ".MP3")
            {
                bool hasMp3Cdg = true;
                SongFormat = SongFormat.isMP3;
                if (!useNextBpmAndKey || !this.isNextMp3 || !nextDecoded)
                {
                    //estraggo info da memoria volitile
                    Mp3EditParam db = getMp3DbStruct(path);
                    transpose = db.deltaKey;
                    deltaBpm = db.deltaBpm;
                }
                else
                {
                    transpose = this.nextTransposeMp3;
                    deltaBpm = this.nextDeltaBpmMp3;
                    useNextBpmAndKey = false;
                }

                hasMp3Cdg = !CdgReader.existCdgFile(path);
                mmuteMp3 = false;
                MP3_ERROR ero = soundBoard.OpenCurrentMp3(path, hasMp3Cdg);
                if (ero == MP3_ERROR.NONE)
                {
                    int chan = soundBoard.Mp3Channel;
                    if (chan > 0)
                    {
                        mp3CurrBlk = 0;
                        soundBoard.SetMp3TimeCounter(0, 0);
                        soundBoard.SetMp3TimeCounter(1, 0);
                        startPlayTime = Environment.TickCount;
                        soundBoard.SendCmd(Commands.CMD_LOAD_ACTUAL_MP3);

                        soundBoard.WaitNewStatus();

                        soundBoard.setCurrentMp3Channel(chan);
                        soundBoard.isStarted = true;
                        soundBoard.enableUpdate = true;
                        if (reloadLocalStruct)
                        {
                            soundBoard.WaitNewStatus();

                            soundBoard.currentMp3.ExtractText(ref TextLines, ref SylEvents);
                            lyrics.Clear();
                            lyrics.isMp3 = true;
                            lyrics.LoadRows(TextLines, 0);
                            lyrics.LoadSyl(SylEvents, 0);

                            if (this.isMp3)
                                lyrics.setPause(34);
                            else
                                lyrics.setPause(secToTick(0.34));

                            lyrics.Draw();

                            //meglio carricare il marker dopo in modo da avere almeno il testo !
                            Markers.Clear();
                            markers.LoadMarkers(Markers);

                            ChordsEvents.Clear();
                            chords.Clear();
                            chords.LoadChordsList(ChordsEvents);
                            chords.Draw();

                            Program.setupKaraokeViews();
                        }
                        updateInterface(InterfaceMessageCode.IsPlayingMP3);
                        currentSongLoaded = true;
                        // The paused state keeps Mp3StreamsLoop from counting time until play or
                        // continue.
                        isPaused = true;//gestione volume
                        sendMp3PitchAndTempo(ref transpose, ref deltaBpm , chan);

                        Ret = true;
                    }
                    else
                    {
                        updateInterface(InterfaceMessageCode.Error_Generator_Not_Available);
                    }
                }
                else
                {
                    StopSongInPlay();
                    if (ero == MP3_ERROR.FILE_NOT_FOUND)
                        updateInterface(InterfaceMessageCode.Error_File_Not_Found);
                    else if (ero == MP3_ERROR.NOT_SUPPORTED)
                        updateInterface(InterfaceMessageCode.Error_Not_Supported_MP3);
                    else
                        updateInterface(InterfaceMessageCode.Error_Decoding);
                    busy4load = false;
                    return false;
                }
            }
            else
            {

                MyFileStream f1;
                try
                {
                    f1 = new MyFileStream(path, FileMode.Open, FileAccess.Read);
                }
                catch
                {
                    updateInterface(InterfaceMessageCode.Error_File_Not_Found);
                    busy4load = false;
                    return false;
                }
                // Unlike play_a_song, the file is read into a buffer 512 bytes longer than the
                // file.
                byte[] midiStream= new byte[fi.Length + 512];
                this.SongFormat = SongFormat.isMIDI;
                f1.Read(midiStream, 0, (int)fi.Length);
                f1.Close();
                DebugPrint.WriteLine("{0} [PlayDelay] Start Normalizing Sequence {1}",
                    Environment.TickCount,path);
                if (ExtractInterface.NormalizeSequence(midiStream, (int)fi.Length))
                {
                    periodiTaskEnabled = false;

                    nomalSong = TrasferMidiInfos(ref widthNormalizedBuffer);
                    if (nomalSong == null)
                    {
                        updateInterface(InterfaceMessageCode.Error_Generator_Not_Available);
                        soundBoard.enableUpdate = true;
                        periodiTaskEnabled = true;
                        busy4load = false;
                        return false;
                    }



                    // The load command goes out before the lists are read, so a failure reading
                    // them returns false after the board already got the song.
                    soundBoard.SendCmd(Commands.CMD_LOAD_ACTUAL_SONG);
                    DebugPrint.WriteLine("{0} [PlayDelay] Song Decoded ", Environment.TickCount);
                    startPlayTime = Environment.TickCount;
                    soundBoard.isStarted = true;
                    soundBoard.enableUpdate = true;
                    if ((reloadLocalStruct))
                    {
                        try
                        {
                            LoadCurrentMetaStructures();
                            DebugPrint.WriteLine("{0} [PlayDelay] Song Info Decoded ", Environment.TickCount);
                            transpose = midiParameters.key;
                            deltaBpm = midiParameters.bpm;

                            DebugPrint.WriteLine("{0} [PlayDelay] Init Text ", Environment.TickCount);
                            lyrics.Clear();
                            lyrics.isMp3 = false;
                            lyrics.LoadRows(TextLines, currentMidiInfo.Tpqn);
                            lyrics.LoadSyl(SylEvents, currentMidiInfo.Tpqn);

                            if (this.isMp3)
                                lyrics.setPause(34);
                            else
                                lyrics.setPause(secToTick(0.34));

                            lyrics.Draw();
                            DebugPrint.WriteLine("{0} [PlayDelay] End Text ", Environment.TickCount);
                            chords.Clear();
                            chords.LoadChordsList(ChordsEvents);
                            chords.Draw();

                            Program.setupKaraokeViews();
                            markers.LoadMarkers(Markers);

                        }
                        catch
                        {
                            DebugPrint.WriteLine("{0} [PlayDelay] ERROR: something wrong in MIDI decoding", Environment.TickCount);
                            updateInterface(InterfaceMessageCode.Error_Decoding);
                            busy4load = false;
                            periodiTaskEnabled = true;
                            return false;
                        }
                    }
                    else
                    {
                        ResetLyrics();
                        //linea ferma quindi setta a 0 posizione testo
                        lyrics.scrollToItem(0);

                    }
                    SendMidiBufferNow = true;
                    updateInterface(InterfaceMessageCode.IsPlayingMIDI);
                    currentSongLoaded = true;
                    isPaused = true;
                    // Marks the first resume, so DoContinue sends the effect values.
                    isPausedAtBeginning = true;
                    Ret = true;

                }
                else
                {
                    DebugPrint.WriteLine("{0} [PlayDelay] Normalizing Sequence FAILED!", Environment.TickCount);
                    updateInterface(InterfaceMessageCode.Error_Decoding);
                    Ret = false;
                }
                periodiTaskEnabled = true;
            }
            // Header time, transpose and mixer views are refreshed for every result of the MIDI
            // and successful MP3 paths.
            Program.setHeaderUpdateTime();
            Program.updateTransposeValue();
            Program.updateMixer();
            busy4load = false;
            return Ret;
        }

        /// <summary>
        /// Immediate fader
        /// </summary>
        /// <returns></returns>
        public bool SetImmediateCueingMode()
        {
            // Sends the mode only when it differs. Cueing changes only if the board answers with a
            // new status; otherwise it returns false and the old mode stays.
            if (Cueing != CueingMode.IMMEDIATE)
            {
                soundBoard.SendCueing(CueingMode.IMMEDIATE);
                Thread.Sleep(10);
                if (!soundBoard.WaitNewStatus())
                {
                    DebugPrint.WriteLine("Thread non attivo su scelta cueing");
                    return false;
                }

                Cueing = CueingMode.IMMEDIATE;
            }
            return true;
        }

        /// <summary>
        /// Crossfade fader
        /// </summary>
        /// <returns></returns>
        public bool SetCrossFadeCueingMode()
        {
            // Same as above for crossfade.
            if (Cueing != CueingMode.CROSS_FADE)
            {
                soundBoard.SendCueing(CueingMode.CROSS_FADE);
                Thread.Sleep(10);
                if (!soundBoard.WaitNewStatus())
                {
                    DebugPrint.WriteLine("Thread non attivo su scelta cueing");
                    return false;
                }
                Cueing = CueingMode.CROSS_FADE;
            }
            return true;
        }

        /// <summary>
        /// Funzione della routiner trattamento tempi virtuali
        /// </summary>
        private void ShortAndWizardJumpTask()
        {
            // Runs on each periodic pass while playing. In short mode, once the song has played
            // more than Setup.durataSong seconds past secBeginElapsed but less than 5 more, it
            // jumps to the next playlist song (wizard, auto playlist and a decoded next) or fades
            // out. With durataSong 60 that is elapsed 61 to 64.
            if (soundBoard.Short)
            {
                int sec;
                if (isMp3)
                {
                    sec = soundBoard.mSecElapsed / 1000;
                }
                else
                {
                    sec = GetMidiElapsedSecs();
                }
                SoundLoopActive = true;
                //controllo fine della partitura
                if ((sec - secBeginElapsed < Setup.durataSong + 5)
                    && (sec - secBeginElapsed > Setup.durataSong)
                    && !IsJumping)
                {
                    if (nextDecoded && soundBoard.Wizard && Setup.AutoPlaylist)
                    {
                        internalJump = false;
                        this.actualPath = Program.NextSongInfo.path;
                        Goto();
                    }
                    else
                    {
                        if (!inFading)
                        {
                            DoFadeAndStop();
                        }
                    }

                }

            }
            // Wizard auto playlist: with under 15 s left and no jump running, an end-of-song jump
            // to the next song starts. secRemain stays 100 when there is no MP3 player, so no jump
            // starts.
            if (nextDecoded && soundBoard.Wizard && Setup.AutoPlaylist)
            {
                SoundLoopActive = true;
                int secRemain = 100;
                if (isMp3)
                {
                    if (soundBoard.currentMp3 != null)
                        secRemain = (soundBoard.currentMp3.Mp3Control.mSecDuration
                            - soundBoard.mSecElapsed) / 1000;
                }
                else
                {
                    secRemain = GetMidiTotalSecs() - GetMidiElapsedSecs();
                }
                if ((secRemain < 15) && !(IsJumping))
                {
                    internalJump = false;
                    endOfSongWizardMode = true;
                    this.actualPath = Program.NextSongInfo.path;
                    Goto();
                }

            }
        }

        public bool IsMp3ThreadAlive()
        {
            // Returns false after 101 calls with no pass of Mp3StreamsLoop in between, then counts
            // again from 0.
            watchDogMP3++;
            if (watchDogMP3 > 100)
            {
                watchDogMP3 = 0;
                return false;
            }
            return true;

        }

        /// <summary>
        /// main loop MP3 stream
        /// </summary>
        private void Mp3StreamsLoop()
        {
            // About every 30 ms while the board plays: with MP3 on either side and streaming
            // enabled, it adds 30 to both players' time since last send and, when the board
            // requests a block, sends it for the current and/or next player. WatchingStatusLoop
            // reads that time to see the current MP3 stop asking. Exceptions are swallowed and the
            // loop goes on.
            int secw = 0;
            Thread.Sleep(400);
            while (true)
            {
                try
                {
                    Thread.Sleep(30);

                    Program.LogAlive("En_1",3,ref secw);
                    watchDogMP3 = 0;
                    if (soundBoard.isPlaying)
                    {
                        bool counted = false;
                        if (isMp3 || isNextMp3)
                        {
                            SoundLoopActive = true;
                            if (soundBoard.Mp3IsPlaynOnBoard && (streamMp3Enable))
                            {
                                if (soundBoard.nextMp3 != null)
                                    soundBoard.nextMp3.Mp3Control.tElapsedSinceLastSend += 30;
                                if (soundBoard.currentMp3 != null)
                                    soundBoard.currentMp3.Mp3Control.tElapsedSinceLastSend += 30;
                                counted = true;
                                //gestione rallentamento
                                int ReqBlk = soundBoard.ReqMp3Block;
                                // While paused, the players are told to skip this interval.
                                if (isPaused)
                                {
                                    if (soundBoard.currentMp3 != null)
                                        soundBoard.currentMp3.SkipThisTimeSinceLastSend();
                                    if (soundBoard.nextMp3 != null)
                                        soundBoard.nextMp3.SkipThisTimeSinceLastSend();
                                }
                                if (ReqBlk != 0)
                                {
                                    // period is the time between two requests; elapsed is the time
                                    // from the request until the send ends.
                                    int tmpValue = Environment.TickCount - StartPeriod;
                                    StartPeriod = Environment.TickCount;

                                    //invio prossimo blocco
                                    if (soundBoard.isCurrentToSend(ReqBlk))
                                    {
                                        int tmp = Environment.TickCount;
                                        DebugPrint.WriteLine("Send current start ");
                                        soundBoard.SendNextBuffer4Current(dataTransfer);
                                        recorder.canWrite();
                                        DebugPrint.WriteLine("Send current end dt ={0}", Environment.TickCount - tmp);

                                        // The first block of a song restarts its channel's time
                                        // counter.
                                        if (mp3CurrBlk == 0)
                                        {
                                            soundBoard.SetMp3TimeCounter(
                                                soundBoard.currentMp3.channel, 0);
                                        }
                                        mp3CurrBlk++;

                                        soundBoard.elapsed = Environment.TickCount - StartPeriod;
                                        soundBoard.period = tmpValue;
                                        if (soundBoard.currentMp3 != null)
                                        {
                                            soundBoard.currentMp3.Mp3Control.tElapsedSinceLastSend = 0;
                                            soundBoard.currentMp3.UpdateTimeSinceLastSend();

                                        }
                                    }

                                    if (soundBoard.isNextToSend(ReqBlk))
                                    {
                                        DebugPrint.WriteLine("Send NEXT start");
                                        int tmp = Environment.TickCount;
                                        soundBoard.SendNextBuffer4Next(dataTransfer);
                                        recorder.canWrite();
                                        DebugPrint.WriteLine("Send NEXT end dt ={0}", Environment.TickCount - tmp);
                                        soundBoard.elapsed = Environment.TickCount - StartPeriod;
                                        if (mp3NextBlk == 0)
                                        {
                                            soundBoard.SetMp3TimeCounter(
                                                soundBoard.nextMp3.channel, 0);
                                        }
                                        mp3NextBlk++;

                                        soundBoard.period = tmpValue;
                                        if (soundBoard.nextMp3 != null)
                                        {
                                            soundBoard.nextMp3.Mp3Control.tElapsedSinceLastSend = 0;
                                            soundBoard.nextMp3.UpdateTimeSinceLastSend();
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Without MP3 the recorder gets alwaysWrite instead of canWrite after
                            // a block.
                            recorder.alwaysWrite();
                        }
                        // Time is still counted while MP3 is not streamed, unless paused.
                        if (!counted && !isPaused)
                        {
                            if (soundBoard.nextMp3 != null)
                                soundBoard.nextMp3.Mp3Control.tElapsedSinceLastSend += 30;
                            if (soundBoard.currentMp3 != null)
                                soundBoard.currentMp3.Mp3Control.tElapsedSinceLastSend += 30;
                        }

                    }

                    // Cleared on each pass, which ends the wait in soundBoard_Stopped.
                    SoundLoopActive = false;

                }
                catch (System.Exception ex)
                {
                    if ((Program.development))
                    {
                        RennoroDebugNoQueue.WriteLine("EXCEPTION MP3 LOOP");
                        RennoroDebugNoQueue.WriteLine(ex.GetType().FullName);
                        RennoroDebugNoQueue.WriteLine(ex.Message);
                        RennoroDebugNoQueue.WriteLine(ex.StackTrace);
                    }
                }
            }



        }

        #region INTERFACE Karaoke and Chord realtime
        public int getCurrentKaraokeRow()
        {
            // Row at the current position: MIDI tick or MP3 milliseconds.
            return this.lyrics.getRow(this.getTick());
        }

        public void changeKaraokeRow(int row, SYL_EV karSyl, TEXT_EV karTxt, bool jump)
        {
            lyrics.changeRow(row, karSyl, karTxt, jump);
            lyrics.Draw();
        }


        public void changeKaraokeTextRow(int row, TEXT_EV karTxt)
        {
            lyrics.changeTextRow(row, karTxt);
            lyrics.Draw();
        }

        public void deleteKaraokeRow(int row)
        {
            lyrics.deleteRow(row);

            lyrics.Draw();
        }

        public void fadeKaraokeOut()
        {
            // Remembers the mode for fadeKaraokeIn; only modes other than immediate and undefined
            // fade.
            this.preJumpCue = this.Cueing;
            if (this.Cueing != CueingMode.IMMEDIATE && this.Cueing != CueingMode.UNDEFINED)
                this.lyrics.fadeKaraokeOut();
        }

        public void fadeKaraokeIn()
        {
            if (preJumpCue != CueingMode.IMMEDIATE && preJumpCue != CueingMode.UNDEFINED)
                this.lyrics.fadeKaraokeIn();
        }

        public void ReloadText4Display(bool clear, bool fadein)
        {
            // Rebuilds the lyrics from the current lists, with chords and markers only for MIDI,
            // seeks to the playing position unless clear, then fades in or just draws.
            lyrics.Clear();
            DebugPrint.WriteLine("Copying text from Next");
            lyrics.LoadRows(this.TextLines, currentMidiInfo.Tpqn);
            lyrics.LoadSyl(this.SylEvents, currentMidiInfo.Tpqn);
            chords.Clear();
            if(!this.isMp3)
            {
                chords.LoadChordsList(ChordsEvents);
                chords.Draw();
                markers.LoadMarkers(Markers);
            }
            Program.setupKaraokeViews();
            if (!clear)
            {
                if (this.isMp3)
                    lyrics.Seek(soundBoard.mSecElapsed / 10);
                else
                    lyrics.Seek(this.AbsTick);

            }

            DebugPrint.WriteLine("Send FadeIn Command");
            if (fadein)
                this.fadeKaraokeIn();
            else
                lyrics.Draw();
        }

        /// <summary>
        /// Main Loop execution
        /// </summary>
        private void MainLoop()
        {
            // About every 25 ms it sends a pending MIDI buffer to block 0, resetting the board on
            // failure, and raises ChangedBeatBar on each beat change. The try encloses the whole
            // loop, so an exception ends it.
            int secw = 0;
            try
            {

                while (true)
                {
                    Thread.Sleep(25);
                    Program.LogAlive("En_2",40,ref secw);
                    if (SendMidiBufferNow)
                    {
                        DebugPrint.WriteLine("Start sending song, {0} bytes", this.widthNormalizedBuffer);
                        if (!dataTransfer.SendSongBuffer(nomalSong, widthNormalizedBuffer, 0))
                        {
                            DebugPrint.WriteLine("Transfer song failed");
                            soundBoard.enableUpdate = true;
                            soundBoard.ResetBoard();
                        }
                        SendMidiBufferNow = false;
                    }

                    if (soundBoard.isPlaying)
                    {
                        if (lastBeat != soundBoard.Beat)
                        {
                            updateInterface(InterfaceMessageCode.ChangedBeatBar);
                            lastBeat = soundBoard.Beat;
                        }
                     }
                }
            }
            catch (System.Exception ex)
            {
                if ((Program.development))
                {
                    RennoroDebugNoQueue.WriteLine("EXCEPTION ENGINE MAIN LOOP");
                    RennoroDebugNoQueue.WriteLine(ex.GetType().FullName);
                    RennoroDebugNoQueue.WriteLine(ex.Message);
                    RennoroDebugNoQueue.WriteLine(ex.StackTrace);
                }
            }

        }


        /// <summary>
        /// Ritorna il valore di timing corrente
        /// </summary>
        public uint getTick()
        {
            // MP3 milliseconds or MIDI ticks, the units the lyrics use.
            if (isMp3) return (uint)soundBoard.mSecElapsed;
            return (uint)soundBoard.AbsTick;
        }
        #endregion

        #region Inter Song interface

        /// <summary>
        /// postElaborazioni di fine Jump
        /// </summary>
        void SendEndOfJump()
        {
            // Finishes any jump: playPath follows an external one, the short-mode clock restarts,
            // the board and Suspend are released, pause ends, the wizard countdown resets,
            // immediate cueing returns if Goto switched to crossfade, and a goto loop is re-armed.
            if (!internalJump) playPath = NextSongPath;
            secBeginElapsed = isMp3 ? soundBoard.mSecElapsed / 1000 : GetMidiElapsedSecs();
            soundBoard.Busy = false;
            soundBoard.ReqJumpAck = false;
            Suspend = false;
            isJumping = SoundBoard.JumpStatus.IDLE;
            DebugPrint.WriteLine("End Jump");
            isPaused = false;
            updateInterface(InterfaceMessageCode.EndGoto);
            lastWizCountdown = int.MaxValue;
			if (oldCueing != CueingMode.UNDEFINED)
			{
                SetImmediateCueingMode();
			}
            if (this.gotoLoop && internalJump)
            {
                doExecuteGoto = true;
            }
        }

        #endregion

        #region Efx and Bridges

        #region Variables

        public bool IsPlayingEfx
        {
            get { return efxPlayer.IsPlaying && !bridgeActive; }
        }

        public bool IsPlayingBridge
        {
            get { return efxPlayer.IsPlaying && bridgeActive; }
        }
        #endregion

        /// <summary>
        /// Funzione di stop di un effetto in corso
        /// </summary>
        public void DoStopSoundEfx()
        {
            doStopEfx = true;
        }

        /// <summary>
        /// Funzione di play effetto sonoro
        /// </summary>
        public void PlaySoundEfx(int index)
        {
            // 1-based effect number; 0 means none.
            doSoundEfx = index;
        }

        #endregion

        #region Thread di aggiornamento cyclico
        /// <summary>
        /// Thread di aggiornamento cyclico dei parametri
        /// </summary>
        private void PeriodicTasksLoop()
        {
            // About every 10 ms, once the engine is opened and while not suspended.
            while (true)
            {
                if (!Suspend)
                {
                    if (this.periodiTaskEnabled)
                        periodicTasks();
                    watchDogTimer = 0;
                }
                Thread.Sleep(10);
            }
        }


        /// <summary>
        /// Funzione di fine del bridge
        /// </summary>
        public void EndOfBridge()
        {
            // Silences the effect volume, stops the player, waits 50 ms, raises EndBridge, then
            // sets the effect volume back to the panel pot.
            count4BridgeFade = 0;
            DebugPrint.WriteLine(string.Format("Fading bridge Stopped at {0}", Environment.TickCount));
            soundBoard.VolEfx = 0;
            bridgeActive = false;
            isFadingBridge = false;
            efxPlayer.Stop();
            Thread.Sleep(50);

            OnEndBridge();
            soundBoard.VolEfx =Program.panel.potAudio;
        }

        private void stopFreescaleMp3()
        {
            // Stops the last-recording playback and raises EfxStop.
            if (this.PlayLastRecActive)
                efxPlayer.Stop();
            this.PlayLastRecActive = false;
            OnEfxStop();
        }
        /// <summary>
        /// Esecuzione dei thread di tempistica cyclica in secondo piano
        /// 
        /// </summary>
        public void periodicTasks()
        {

            // Runs the command flags in a fixed order: effects, loads, gotos, preload, bridge,
            // flashing, stop notification, play, recordings, stop; then the short and wizard
            // checks, the end of effects, and bridge playback with its fade. Play waits while a
            // stop notification or user stop is pending.
            watchDogTimer = 0;
            if (Opened)
            {
                //attuazione del comando di effetto sonoro
                if (doSoundEfx > 0)
                {
                    // The number is copied and cleared before the effect runs, so a request made
                    // during it is kept for the next pass.
                    int tmp_soundEfx = doSoundEfx;
                    doSoundEfx = 0;
                    SoundEfx(tmp_soundEfx);
                }

                if (doStopEfx)
                {
                    doStopEfx = false;
                    if (efxPlayer.IsPlaying)
                    {
                        efxPlayer.Stop();
                        efxActive = false;
                    }
                }

                //attuazione del comando di caricamento brano
                if (doLoad)
                {
                    doLoad = false;
                    Load();
                }

                if (doReLoad)
                {
                    doReLoad = false;
                    Reload();
                }

                //attuazione del comando di goto
                if (doGoto)
                {
                    doGoto = false;
                    Goto();
                }

                if (doExecuteGoto)
                {
                    // Fires on the bar before EndBar: with EndBar 12, at bar 11.
                    if (soundBoard.Bar >= soundBoard.EndBar - 1)
                    {
                        doExecuteGoto = false;
                        SendGotoCmd();
                    }
                }
                // Preloading waits until nothing loads.
                if (rqLoadSong2Memory && !Busy4Loading)
                {
                    PreloadSong();

                    rqLoadSong2Memory = false;
                }

                //attuazione del comando di bridge
                if (doBridge > 0)
                {
                    int tmp_doBridge = doBridge;
                    doBridge = 0;
                    bridgeActive = Bridge(tmp_doBridge);
                }

                if (doFlashNewSoundBank)
                {
                    doFlashNewSoundBank = false;
                    bool Ret = soundBoard.FlashNewSounds(dataTransfer, actualPath);
                    if (Ret)
                    {
                        Program.messageBox.ShowModal("SoundBank Program", "Program complete!",
                            MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                    }
                    else
                    {
                        Program.messageBox.ShowModal("SoundBank Program", "Error during programming!",
                            MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    }
                }
                // doFlashNewDream holds the DSP value, 0 for none.
                if (doFlashNewDream != 0)
                {
                    soundBoard.FlashNewDream(dataTransfer, actualPath, (SoundBoard.DreamDSP)doFlashNewDream);
                    this.doFlashNewDream = 0;
                }
                // Resets move, jump and fade state, closes the MP3 players unless the song is kept
                // or a new one follows, and raises InStop with the StopMode.
                if (doNotifyStop)
                {
                    doNotifyStop = false;
                    fastMove = false;
                    barFromNextMarkers = false;
                    startPlayTime = Environment.TickCount;
                    IsBusy4Jump = false;
                    inFading = false;
                    intEventArgs e;
                    if (isFastPlay)
                    {
                        e = new intEventArgs((int)StopMode.PlayOverExistingSong);
                    }
                    else
                        if (!ReloadAtStop)
                        {
                            soundBoard.CloseAllMp3();
                            e = new intEventArgs((int)(RqstToStop ? StopMode.StopPressed : StopMode.Normal));
                            currentSongLoaded = false;
                        }
                        else
                        {
                            e = new intEventArgs((int)StopMode.EndOfSong);
                        }
                    isFastPlay = false;
                    RqstToStop = false;
                    OnStop(e);
                    lastBeat = -1;
                }

                // Play runs only after any stop is reported.
                if (doPlay && !doNotifyStop && !RqstToStop)
                {
                    doPlay = false;
                    play();
                }

                if (doPlayLastRec)
                {
                    PlayLastRecActive = playFreescaleMp3(lastRecPath);
                    doPlayLastRec = false;
                }

                if (doStopLastRec)
                {
                    this.stopFreescaleMp3();
                    doStopLastRec = false;
                }
                if (doStop)
                {
                    Stop();
                    doStop = false;
                }

                if (soundBoard.isPlaying)
                {
                    ShortAndWizardJumpTask();
                }

                // An effect or recording that ended by itself raises EfxStop.
                if (efxActive && !efxPlayer.IsPlaying)
                {
                    OnEfxStop();
                    efxActive = false;
                }

                if (PlayLastRecActive && !efxPlayer.IsPlaying)
                {
                    OnEfxStop();
                    PlayLastRecActive = false;
                }

                if (reqDisableBridge)
                {
                    bridgeActive = false;
                }
                else
                {
                    // A bridge that ended raises BridgeStop and is started again with Run; a fade
                    // lowers VolEfx one step per pass until EndOfBridge.
                    if (bridgeActive)
                    {
                        if (!efxPlayer.IsPlaying)
                        {
                            OnBridgeStop();
                            bridgeActive = efxPlayer.Run();
                        }
                        if (isFadingBridge)
                        {
                            //gestione fading manuale
                            count4BridgeFade--;
                            if (count4BridgeFade <= 0)
                            {
                                EndOfBridge();
                            }
                            else
                            {
                                fadingBridgeLevel = fadingBridgeLevel - deltaFading;
                                // The level is truncated to a byte.
                                byte newVolMp3 = (byte)(fadingBridgeLevel);
                                if (soundBoard.VolEfx != newVolMp3)
                                    soundBoard.VolEfx = newVolMp3;
                            }

                        }
                    }
                }
            }
            // Recorded also while not opened.
            curActive = soundBoard.StreamActive;
        }
        #endregion
        #region Task di controllo stato SoundBoard
        /// <summary>
        /// Thread di supervisione dello stato della canzone in sonorizzazione
        /// </summary>
        private void WatchingStatusLoop()
        {
            // About every 10 ms while not suspended: moves lyrics and chords by tick (MIDI) or
            // milliseconds (MP3) unless a jump holds them, turns reqStop into soundBoard_Stopped,
            // and finishes a jump in state JUMP by one of four routes chosen by source and target
            // format.
            while (true)
            {
                if (!Suspend)
                {
                    if (soundBoard.isPlaying && !isPaused)
                    {
                        if (SongFormat == SongFormat.isMIDI)
                        {
                            // A MIDI internal jump keeps the lyrics moving.
                            if (!IsBusy4Jump || internalJump)
                            {
                                lyrics.updateKaraokeTick(soundBoard.AbsTick);
                                chords.UpdateByTick(soundBoard.AbsTick);
                            }
                        }
                        else
                        {
                            if (!IsBusy4Jump)
                            {
                                lyrics.updateKaraokeTime(soundBoard.mSecElapsed);
                                chords.UpdateByTime(soundBoard.mSecElapsed);
                            }
                        }

                    }

                    if (soundBoard.reqStop)
                    {
                        soundBoard_Stopped();
                        soundBoard.reqStop = false;
                    }


                    if (isJumping == SoundBoard.JumpStatus.JUMP)
                    {
                        //Da MP3 a MP3
                        if (this.isTargetSongMp3 && this.isMp3)
                        {
                            // MP3 to MP3: the current MP3 counts as done when no block was sent
                            // for over 1.5 times its average interval; with a 200 ms average,
                            // after 300 ms. Updates are suspended while the players swap.
                            if (soundBoard.currentMp3 != null)
                                if ((soundBoard.currentMp3.Mp3Control.tElapsedSinceLastSend
                                    > (int)((double)soundBoard.currentMp3.AverageTimeElapsedSinceLastSend * 1.5F)))
                                {
                                    Program.enableAlive = true;
                                    DebugPrint.WriteLine("MP3  Next--> MP3 Current");
                                    DebugPrint.WriteLine("FadeIn Joined");
                                    Suspend = true;
                                    soundBoard.Busy = true;
                                    soundBoard.CloseCurrentMp3();

                                    // A fast move stays in the same song, so its text is not
                                    // replaced.
                                    if (!fastMove)
                                    {
                                        TransferMetaDataFromNext();
                                    }
                                    DebugPrint.WriteLine("MP3  Next MetaData Copied");
                                    soundBoard.currentMp3 = soundBoard.nextMp3;

                                    if (!fastMove)
                                    {
                                        Program.ShowInfoCurrentSongInPlay(Program.NextSongInfo);
                                        this.lyrics.isMp3 = true;
                                       
                                        if (!internalJump && Cueing == CueingMode.CROSS_FADE)
                                        {

                                            this.lyrics.waitFade();
                                        }
                                        ReloadText4Display(false, true);

                                        Program.headerForm.HasMarker = this.Markers.Count > 0 && this.SongFormat == SongFormat.isMIDI;
                                        Program.setHeaderUpdateTime();
                                        Program.footerForm.WaitInfos();
                                        Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);
                                   }

                                    lyrics.setPause(34);

                                    SendEndOfJump();
                                    Program.enableAlive = false;
                                    soundBoard.nextMp3 = null;
                                    fastMove = false;
                                    streamMp3Enable = true;
                                }
                        }
                        //DA MP3 a MIDI
                        else if (!this.isTargetSongMp3 && this.isMp3)
                        {
                            // MP3 to MIDI: same end test, then the MIDI track data and effects of
                            // the new song are applied.
                            if (soundBoard.currentMp3 != null)
                                if ((soundBoard.currentMp3.Mp3Control.tElapsedSinceLastSend > (int)(soundBoard.currentMp3.AverageTimeElapsedSinceLastSend * 1.5F)))
                                {
                                    if (!internalJump && Cueing == CueingMode.CROSS_FADE)
                                    {

                                        this.lyrics.waitFade();
                                    }
                                    Suspend = true;
                                    streamMp3Enable = false;
                                    soundBoard.Busy = true;
                                    soundBoard.CloseCurrentMp3();
                                    if (Cueing == CueingMode.UNDEFINED)
                                        SetImmediateCueingMode();
                                    DebugPrint.WriteLine("MP3  Next--> MIDI Current");
                                    streamMp3Enable = true;
                                    TransferMetaDataFromNext();

                                    GetMidiTrackInfoAfterJump();
                                    soundBoard.nextMp3 = null;
                                    lyrics.isMp3 = false;
                                    
                                    if (!internalJump && Cueing == CueingMode.CROSS_FADE)
                                    {

                                        this.lyrics.waitFade();
                                    }
                                    ReloadText4Display(false, true);
                                    lyrics.setPause(secToTick(0.34));
                                    Program.ShowInfoCurrentSongInPlay(Program.NextSongInfo);
                                    Program.headerForm.HasMarker = this.Markers.Count > 0 && this.SongFormat == SongFormat.isMIDI;
                                    Program.setHeaderUpdateTime();
                                    Program.footerForm.WaitInfos();
                                    Program.updateMixer();
                                    Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);
                                    SendEndOfJump();
                                    copyAndSendCurrentEfxValue();
                                }
                        }
                        //DA midi a mp3
                        else if (this.isTargetSongMp3 && !this.isMp3)
                        {
                                // MIDI to MP3: the swap happens when the board's isNextLoaded
                                // changes and reads false.
                                if (soundBoard.isNextLoaded != isNextSongLoaded)
                                {
                                    isNextSongLoaded = soundBoard.isNextLoaded;
                                    if (!isNextSongLoaded)
                                    {
                                        //copio next da current
                                        DebugPrint.WriteLine("MP3  Next --> MIDI Current");
                                        TransferMetaDataFromNext();
                                        soundBoard.currentMp3 = soundBoard.nextMp3;
                                        soundBoard.nextMp3 = null;
                                        lyrics.isMp3 = true;

                                        if (!internalJump && Cueing == CueingMode.CROSS_FADE)
                                        {

                                            this.lyrics.waitFade();
                                        }
                                        ReloadText4Display(false, true);
                                        lyrics.setPause(34);

                                        // The block count carries over to the new current player.
                                        mp3CurrBlk = mp3NextBlk;

                                        Program.ShowInfoCurrentSongInPlay(Program.NextSongInfo);
                                        Program.headerForm.HasMarker = this.Markers.Count > 0 && this.SongFormat == SongFormat.isMIDI;
                                        Program.setHeaderUpdateTime();
                                        Program.footerForm.WaitInfos();
                                        Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);
                                        SendEndOfJump();
                                    }
                                }

                        }
                        else
                        {

                            // MIDI target: waits for the board's answer; a result other than
                            // GOTO_OK ends the jump with an error.
                            if (soundBoard.jumpAcknoledge != SoundBoard.JumpResult.PROCESSING)
                            {
                                if (soundBoard.jumpAcknoledge != SoundBoard.JumpResult.GOTO_OK)
                                {
                                    updateInterface(InterfaceMessageCode.Error_Goto);
                                    soundBoard.ReqJumpAck = false;
                                    isJumping = SoundBoard.JumpStatus.IDLE;
                                    fastMove = false;
                                }
                                else if (internalJump && soundBoard.jumpStatus == SoundBoard.JumpStatus.IDLE)
                                {
                                    // An internal jump ends once the board's jump state is IDLE;
                                    // the effect values are sent again.
                                    fastMove = false;
                                    sendCurrentEfxValue();
                                    SendEndOfJump();
                                }
                                else if (!internalJump)
                                {
                                    // An external jump ends when the board is idle, or during a
                                    // crossfade once its active stream differs from curActive.
                                    if ((soundBoard.jumpStatus == SoundBoard.JumpStatus.FADING && Cueing == CueingMode.CROSS_FADE && soundBoard.StreamActive != curActive) ||
                                        (soundBoard.jumpStatus == SoundBoard.JumpStatus.IDLE && Cueing == CueingMode.CROSS_FADE) ||
                                        (soundBoard.jumpStatus == SoundBoard.JumpStatus.IDLE && Cueing == CueingMode.IMMEDIATE))
                                    {
                                        isNextSongLoaded = soundBoard.isNextLoaded;
                                        DebugPrint.WriteLine("MIDI  Next--> MIDI Current");
                                        TransferMetaDataFromNext();

                                        soundBoard.currentMp3 = null;

                                        GetMidiTrackInfoAfterJump();
                                        soundBoard.nextMp3 = null;
                                        lyrics.isMp3 = false;

                                        if (!internalJump && Cueing == CueingMode.CROSS_FADE)
                                        {

                                            this.lyrics.waitFade();
                                        }
                                        ReloadText4Display(false, true);
                                        lyrics.setPause(secToTick(0.34));

                                        Program.ShowInfoCurrentSongInPlay(Program.NextSongInfo);
                                        Program.headerForm.HasMarker = this.Markers.Count > 0 && this.SongFormat == SongFormat.isMIDI;
                                        Program.footerForm.WaitInfos();
                                        Program.setHeaderUpdateTime();
                                        Program.updateMixer();
                                        Program.mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DEFAULT);
                                        SendEndOfJump();
                                        copyAndSendCurrentEfxValue();
                                    }
                                }
                            }
                        }
                    }

                }
                Thread.Sleep(10);

            }
        }
        #endregion

        public void TestSendingBlock()
        {
            if (dataTransfer != null)
                soundBoard.TestSendingBlock(dataTransfer);
        }

        void testBlockSending()
        {
            this.TestSendingBlockResult = soundBoard.TestSendingBlock(dataTransfer, countBlk);
        }

        public int TestSendingBlockIterations
        {
            get { return soundBoard.TestSendingBlockIterations; }
        }

        public int NumTransferError
        {
            get { return this.dataTransfer.NumTransferError; }
            set { this.dataTransfer.NumTransferError = value; }
        }

        /// <summary>
        /// Runs count test blocks on a new thread; TestSendingBlockResult reads true until that
        /// thread writes its result.
        /// </summary>
        public void TestSendingDefinedBlock(int count)
        {
            if (dataTransfer != null)
            {
                soundBoard.TestSendingBlockIterations = 0;
                Thread run = new Thread(new ThreadStart(testBlockSending));
                run.Name = "Test Block";
                TestSendingBlockResult = true;
                countBlk = count;
                run.Start();
            }
        }
        #region Queries songInfo
        /// <summary>
        /// Ottiene i parametri di modifica di un file mp3
        /// </summary>
        /// <param name="mp3path">path completa del file</param>
        /// <returns>parametri di tonalita e tempo</returns>
        private Mp3EditParam getMp3DbStruct(string mp3path)
        {
            // Edit parameters saved for the MP3; zero offsets and no voice cancel when the file
            // cannot be opened.
            Mp3EditParam ret = new Mp3EditParam();
            ret.deltaBpm = 0;
            ret.deltaKey = 0;
            ret.voiceCancel = false;
            SongFileRW songFileRW = new SongFileRW();

            if (songFileRW.openFile(mp3path))
            {
                ret = (Mp3EditParam)songFileRW.getSongEditParam();
            }
            return ret;
        }
        #endregion

        #region espose property
        /// <summary>
        /// Check if wizard mode is attive
        /// </summary>
        /// <returns></returns>
        public bool WizardActive
        {
            set
            {
                soundBoard.Wizard = value;
            }
            get
            {
                return soundBoard.Wizard;
            }
        }




        /// <summary>
        /// Current Bar
        /// </summary>
        /// <returns></returns>
        public int Bar
        {
            get
            {
                // Board bar minus one.
                return soundBoard.Bar - 1;
            }
        }

        /// <summary>
        /// Current Beat
        /// </summary>
        /// <returns></returns>
        public int Beat
        {
            get
            {
                return soundBoard.Beat;
            }
        }

        /// <summary>
        /// Current Bpm
        /// </summary>
        /// <returns></returns>
        public int RealBpm
        {
            get
            {
                // 0 for MP3.
                return isMp3 ? 0 : soundBoard.RealBpm;
            }
        }

        /// <summary>
        /// Absolute time Tick
        /// </summary>
        /// <returns></returns>
        public int AbsTick
        {
            get
            {
                return soundBoard.AbsTick;
            }
        }

        /// <summary>
        /// Returns started state
        /// </summary>
        /// <returns></returns>
        public bool isPlaying
        {
            get
            {
                return soundBoard.isPlaying;
            }
        }

        /// <summary>
        /// Returns paused state
        /// </summary>
        /// <returns></returns>
        public bool isLoaded
        {
            get
            {
                // Loaded means playing on the board but paused.
                return (soundBoard.isPlaying && isPause);
            }
        }

        public bool isPause
        {
            //Ritorna lo stato di pausa
            get
            {
                return isPaused;
            }
        }
 
        #region IN OUT AUDIO
        public bool EnableRecBackT
        {
            set
            {
                soundBoard.EnableRecMidi = value;

            }
            get
            {
                return soundBoard.EnableRecMidi;

            }
        }

        public bool EnableRecMic1
        {
            set
            {
                soundBoard.EnableRecMic1 = value;
            }
            get
            {
                return soundBoard.EnableRecMic1;
            }
        }

        public bool EnableRecMic2
        {
            set
            {
                soundBoard.EnableRecMic2 = value;
            }
            get
            {
                return soundBoard.EnableRecMic2;
            }
        }

        public NoiseGateMode MicNoiseGate
        {
            get
            {
                // Board byte back to a mode by its index in NoiseGateValues; a byte not in the
                // table gives -1, no named member. The setter indexes the table, so it needs a
                // defined mode.
                int ngVal = soundBoard.MicNoiseGate; ;
                return (NoiseGateMode)Array.IndexOf<byte>(NoiseGateValues, (byte)ngVal);
            }
            set
            {
                soundBoard.MicNoiseGate = NoiseGateValues[(int)value];
            }
        }
        public bool EnableLine1Rec
        {
            set
            {
                soundBoard.EnableLine1Rec = value;
            }
            get
            {
                return soundBoard.EnableLine1Rec;
            }
        }

        public bool EnableLine2Rec
        {
            set
            {
                soundBoard.EnableLine2Rec = value;
            }
            get
            {
                return soundBoard.EnableLine2Rec;
            }
        }

        public byte RecVolLineIn1
        {
            set
            {
                soundBoard.RecVolLineIn1 = value;
            }
            get
            {
                return soundBoard.RecVolLineIn1;
            }
        }

        public byte RecVolLineIn2
        {
            set
            {
                soundBoard.RecVolLineIn2 = value;
            }
            get
            {
                return soundBoard.RecVolLineIn2;
            }
        }


        /// <summary>
        /// Copies the recording switches from Setup.
        /// </summary>
        public void SetRecordingInit()
        {
            EnableRecMic1 = Setup.RecMic1;
            EnableRecMic2 = Setup.RecMic2;
            EnableLine1Rec = Setup.RecLine1;
            EnableLine2Rec = Setup.RecLine2;
            EnableRecBackT = Setup.RecBackT;
        }

        #endregion

        public MidiEditor.PlayStatus ToggleSolo(int n)
        {
            return soundBoard.ToggleSolo(n);
        }

        public MidiEditor.PlayStatus ToggleMute(int n)
        {
            return soundBoard.ToggleMute(n);
        }

        public MidiEditor.PlayStatus SliderStatus(int n)
        {
            return soundBoard.SliderStatus[n];
        }

        public int instrMeter(int n)
        {
            return soundBoard.instrMeter[n];
        }

        public bool StatusNoteOn(int i)
        {
            return soundBoard.StatusNoteOn(i);
        }
        #endregion

        #region Mixer update
        public void SendMidiParameter(int SelectedChannel, MidiTrackSettingsParameters type, int val)
        {
            soundBoard.SendMidiParameter(SelectedChannel, type, val);
        }

        public void SendMidProgramAndBank(int SelectedChannel, int bank, int prg)
        {
            soundBoard.SendMidiProgramAndBank(SelectedChannel, MidiTrackSettingsParameters.PrgChange, bank, prg);
        }

        #region Master keyboard
        /// <summary>
        /// The patch in use (soundBoard.actualPatch) has four parts; each part plays on its
        /// DestChannel, and its sound values go to the board as MIDI track parameters. Key and
        /// velocity limits are kept in the patch only: the board has no command for them.
        /// Patches are text files in the MasterK folder: "name=..." then one "part=" line each.
        /// </summary>
        public static string ActualPatchFilename = "ACTUALPATCH";
        /// <summary>
        /// Scales each part volume; 127 sends volumes unchanged.
        /// </summary>
        byte masterKeyboardVolume = 127;

        string patchFile(string file)
        {
            // Keeps only the file name of the argument, in the master-keyboard folder, adding .PTC
            // when there is no extension: ACTUALPATCH becomes ACTUALPATCH.PTC there.
            string f = Path.Combine(Program.mediaBrowser.RootMasterkeyboard, Path.GetFileName(file));
            return Path.HasExtension(f) ? f : f + ".PTC";
        }

        /// <summary>
        /// A part's volume as sent: its own level scaled by the master-keyboard volume.
        /// </summary>
        int masterPartVolume(Parts p)
        {
            // Volume 100 at master 64 gives 6400 / 127 = 50; integer division truncates.
            return p.volume * masterKeyboardVolume / 127;
        }

        public void SendMasterParam(int part, MidiTrackSettingsParameters type, int val)
        {
            // Stores the value in the part, then sends it to the part's channel; volume goes out
            // scaled by the master volume. Types not listed are sent without being stored, and
            // part is not range-checked.
            Parts[] parts = soundBoard.actualPatch.part;
            switch (type)
            {
                case MidiTrackSettingsParameters.Status: parts[part].Mute = (MidiEditor.PlayStatus)val; break;
                case MidiTrackSettingsParameters.Volume: parts[part].volume = (byte)val; val = masterPartVolume(parts[part]); break;
                case MidiTrackSettingsParameters.Pan: parts[part].pan = (byte)val; break;
                case MidiTrackSettingsParameters.Reverb: parts[part].Rev = (byte)val; break;
                case MidiTrackSettingsParameters.Chorus: parts[part].Chorus = (byte)val; break;
                case MidiTrackSettingsParameters.Inserts: parts[part].Insert = (byte)val; break;
                case MidiTrackSettingsParameters.PrgChange: parts[part].PrgChange = (byte)val; break;
                case MidiTrackSettingsParameters.BankSelect: parts[part].BankSelect = (byte)val; break;
                case MidiTrackSettingsParameters.Transpose: parts[part].Transpose = (byte)val; break;
                case MidiTrackSettingsParameters.Attack: parts[part].Attack = (byte)val; break;
                case MidiTrackSettingsParameters.Decay: parts[part].Decay = (byte)val; break;
                case MidiTrackSettingsParameters.Sustain: parts[part].Sustain = (byte)val; break;
                case MidiTrackSettingsParameters.Release: parts[part].Release = (byte)val; break;
                case MidiTrackSettingsParameters.CutOff: parts[part].CutOff = (byte)val; break;
                case MidiTrackSettingsParameters.Resonance: parts[part].Resonance = (byte)val; break;
            }
            soundBoard.actualPatch.UpdateParameters(part);
            soundBoard.SendMidiParameter(parts[part].DestChannel, type, val);
        }

        public void SendMasterContrain(int part, Patches.MasterkeyboardContrains type, int val)
        {
            // Stores a key, velocity or channel setting in the part only; nothing is sent to the
            // board.
            Parts[] parts = soundBoard.actualPatch.part;
            switch (type)
            {
                case Patches.MasterkeyboardContrains.LowRange: parts[part].LowKeyLimit = (byte)val; break;
                case Patches.MasterkeyboardContrains.HiRange: parts[part].HiKeyLimit = (byte)val; break;
                case Patches.MasterkeyboardContrains.LowVelocity: parts[part].LowVelLimit = (byte)val; break;
                case Patches.MasterkeyboardContrains.HighVelocity: parts[part].HiVelLimit = (byte)val; break;
                case Patches.MasterkeyboardContrains.DestChannel: parts[part].DestChannel = (byte)val; break;
                case Patches.MasterkeyboardContrains.SrcChannel: parts[part].SrcChannel = (byte)val; break;
            }
            soundBoard.actualPatch.UpdateConstrains(part);
        }

        /// <summary>
        /// A part switched off is muted on its channel; switched on, it gets its own status back.
        /// </summary>
        public void SendMasterActivate(int part, bool active)
        {
            if (active)
                soundBoard.actualPatch.Enable(part);
            else
                soundBoard.actualPatch.Disable(part);
            Parts p = soundBoard.actualPatch.part[part];
            // Switched off, the part is muted on its channel whatever its own status.
            soundBoard.SendMidiParameter(p.DestChannel, MidiTrackSettingsParameters.Status, active ? (int)p.Mute : (int)MidiEditor.PlayStatus.MUTE);
        }

        /// <summary>
        /// Sends every value of the active parts.
        /// </summary>
        public void SendMasterActualPatch()
        {
            // Per active part: program and bank, then the 13 settings in the order of types,
            // volume scaled.
            foreach (Parts p in soundBoard.actualPatch.part)
            {
                if (!p.IsActive) continue;
                soundBoard.SendMidiProgramAndBank(p.DestChannel, MidiTrackSettingsParameters.PrgChange, p.BankSelect, p.PrgChange);
                MidiTrackSettingsParameters[] types = { MidiTrackSettingsParameters.Inserts, MidiTrackSettingsParameters.Volume, MidiTrackSettingsParameters.Pan,
                    MidiTrackSettingsParameters.Reverb, MidiTrackSettingsParameters.Chorus, MidiTrackSettingsParameters.Transpose, MidiTrackSettingsParameters.Attack,
                    MidiTrackSettingsParameters.Decay, MidiTrackSettingsParameters.Sustain, MidiTrackSettingsParameters.Release, MidiTrackSettingsParameters.CutOff,
                    MidiTrackSettingsParameters.Resonance, MidiTrackSettingsParameters.Status };
                // vals lines up with types index by index; a change to one must match the other.
                int[] vals = { p.Insert, masterPartVolume(p), p.pan, p.Rev, p.Chorus, p.Transpose, p.Attack, p.Decay, p.Sustain, p.Release, p.CutOff, p.Resonance, (int)p.Mute };
                for (int i = 0; i < types.Length; i++)
                    soundBoard.SendMidiParameter(p.DestChannel, types[i], vals[i]);
            }
        }

        /// <summary>
        /// Mutes the active parts on the board; the patch itself is kept.
        /// </summary>
        public void SendMasterCancelPatch()
        {
            foreach (Parts p in soundBoard.actualPatch.part)
                if (p.IsActive)
                    soundBoard.SendMidiParameter(p.DestChannel, MidiTrackSettingsParameters.Status, (int)MidiEditor.PlayStatus.MUTE);
        }

        /// <summary>
        /// A new patch: full key and velocity range, centred pan, envelope and filter, part i on
        /// channel i, only part 0 active.
        /// </summary>
        public void InitActualPatch()
        {
            Patches patch = new Patches();
            for (int i = 0; i < patch.part.Length; i++)
            {
                // Part i plays on channel i, with volume 100 and key and velocity tops at 127.
                patch.part[i].DestChannel = (byte)i;
                patch.part[i].HiKeyLimit = patch.part[i].HiVelLimit = 127;
                patch.part[i].volume = 100;
                patch.part[i].pan = patch.part[i].Attack = patch.part[i].Decay = patch.part[i].Sustain = 64;
                patch.part[i].Release = patch.part[i].CutOff = patch.part[i].Resonance = 64;
            }
            patch.part[0].IsActive = true;
            soundBoard.actualPatch = patch;
        }

        public void ClearActualPatch()
        {
            InitActualPatch();
            soundBoard.actualPatch.part[0].IsActive = false;
        }

        public void SetMasterName(string name)
        {
            soundBoard.actualPatch.Name = name;
        }

        public void SaveActualPatch()
        {
            SaveActualPatch(ActualPatchFilename);
        }

        public void SaveActualPatch(string file)
        {
            // Writes name=<name>, then one part= line per part listing each public Parts field as
            // name:value;. The folder is created when missing.
            file = patchFile(file);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (StreamWriter w = new StreamWriter(file))
            {
                w.WriteLine("name=" + soundBoard.actualPatch.Name);
                foreach (Parts p in soundBoard.actualPatch.part)
                {
                    string line = "part=";
                    // Enum fields are written by name, which LoadActualPatch parses back with
                    // Enum.Parse.
                    foreach (System.Reflection.FieldInfo f in typeof(Parts).GetFields())
                        line += f.Name + ":" + f.GetValue(p) + ";";
                    w.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// A file that is missing or unreadable gives a new patch (InitActualPatch).
        /// </summary>
        public void LoadActualPatch(string file)
        {
            // Starts from a new patch, so fields absent from the file keep its defaults.
            InitActualPatch();
            try
            {
                string[] lines = File.ReadAllLines(patchFile(file));
                Patches patch = soundBoard.actualPatch;
                patch.Name = lines[0].Substring(lines[0].IndexOf('=') + 1).Trim();
                for (int i = 0; i < patch.part.Length && i + 1 < lines.Length; i++)
                {
                    // The part is boxed, changed through reflection and stored back, so the change
                    // lands even when Parts is a value type.
                    object p = patch.part[i];
                    foreach (string kv in lines[i + 1].Substring(5).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] x = kv.Split(':');
                        System.Reflection.FieldInfo f = typeof(Parts).GetField(x[0]);
                        // Unknown field names are skipped; a bad value throws, and the catch
                        // resets the whole patch.
                        if (f != null)
                            f.SetValue(p, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, x[1]) : Convert.ChangeType(x[1], f.FieldType));
                    }
                    patch.part[i] = (Parts)p;
                }
            }
            catch (Exception)
            {
                InitActualPatch();
            }
        }

        public bool DeleteMaster(string file)
        {
            try
            {
                // False when the file cannot be deleted.
                File.Delete(patchFile(file));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies part 'part' of the patch in use into a track, for the track editor.
        /// </summary>
        public void getActualMasterFromInstrument(MidiEditor.Track t, int part)
        {
            Parts p = soundBoard.actualPatch.part[part];
            t.InUse = p.IsActive;
            t.MuteSolo = p.Mute;
            t.IsDrumTrack = p.IsDrumKit;
            t.PrgCh = p.PrgChange;
            t.Bank = p.BankSelect;
            t.Insert = p.Insert;
            t.Volume = p.volume;
            t.Pan = p.pan;
            t.Reverb = p.Rev;
            t.Chorus = p.Chorus;
            // Transpose is stored as a byte and read back signed: 254 becomes -2.
            t.Transpose = (sbyte)p.Transpose;
            t.Attack = p.Attack;
            t.Decay = p.Decay;
            t.Sustain = p.Sustain;
            t.Release = p.Release;
            t.CutOff = p.CutOff;
            t.Resonance = p.Resonance;
        }

        public void SetActualMasterFromInstrument(MidiEditor.GS_INSTRUMENT_NAME instr)
        {
            setActualMasterSound(instr, false);
        }

        public void SetActualMasterFromDrumKit(MidiEditor.GS_INSTRUMENT_NAME instr)
        {
            setActualMasterSound(instr, true);
        }

        void setActualMasterSound(MidiEditor.GS_INSTRUMENT_NAME instr, bool isDrumKit)
        {
            Parts[] parts = soundBoard.actualPatch.part;
            // Sets part 0's sound only; nothing is sent until SendMasterActualPatch or
            // SendMasterParam.
            parts[0].PrgChange = (byte)instr.PrgCh;
            parts[0].BankSelect = (byte)instr.bank;
            parts[0].Insert = (byte)instr.Insert;
            parts[0].IsDrumKit = isDrumKit;
        }

        public byte getMasterKeyboardVolume()
        {
            return masterKeyboardVolume;
        }

        public void setMasterKeyboardVolume(byte vol)
        {
            // Resends the scaled volume of each active part.
            masterKeyboardVolume = vol;
            foreach (Parts p in soundBoard.actualPatch.part)
                if (p.IsActive)
                    soundBoard.SendMidiParameter(p.DestChannel, MidiTrackSettingsParameters.Volume, masterPartVolume(p));
        }

        /// <summary>
        /// The sequencer is the song player, so its volume is the board's MIDI volume.
        /// </summary>
        public byte getSequencerVolume()
        {
            return soundBoard.VolMidi;
        }

        public void setSequencerVolume(byte vol)
        {
            soundBoard.VolMidi = vol;
        }
        #endregion

        public int MidiEfxRevType
        {
            set
            {
                // Setting the type resends the master level too.
                midiEfxRevType = (byte)value;
                SendMidiParameter(MidiSettingsParameters.ReverbType, (int)(midiEfxRevType));
                SendMidiParameter(MidiSettingsParameters.ReverbMaster, (int)(midiEfxMasterVol));
            }
            get
            {
                return this.midiEfxRevType;
            }
        }
        public int MidiEfxChoType
        {
            set
            {
                midiEfxChoType = (byte)value;
                SendMidiParameter(MidiSettingsParameters.ChorusType, (int)(midiEfxChoType));
                SendMidiParameter(MidiSettingsParameters.ChorusMaster, (int)(midiEfxChoMasterVol));
            }
            get
            {
                return this.midiEfxChoType;
            }
        }

        public int MidiEfxRevMasterVol
        {
            set
            {
                midiEfxMasterVol = (byte)value;
                SendMidiParameter(MidiSettingsParameters.ReverbMaster, (int)(midiEfxMasterVol));
            }
            get
            {
                return this.midiEfxMasterVol;
            }
        }

        public int MidiEfxChoMasterVol
        {
            set
            {
                midiEfxChoMasterVol = (byte)value;
                SendMidiParameter(MidiSettingsParameters.ChorusMaster, (int)(midiEfxChoMasterVol));
            }
            get
            {
                return this.midiEfxChoMasterVol;
            }

        }



        /// <summary>
        /// Invia medianti i comandi spezzati, i nuovi valori dei parametri midi
        /// </summary>
        private void SendMidiParameter(MidiSettingsParameters type, int val)
        {
            soundBoard.SendMidiParameter(type, val);
        }
        #endregion

        #region esposto per wiz tran
        //
        //wizard trans
        /// <summary>
        /// ritorna i parametri nel formato per mp3;
        /// </summary>
        /// <returns></returns>
        public int NextDeltaBpm
        {
            get
            {
                // A next MP3 uses the MP3 field; a next MIDI song uses midiNextParameters, which
                // must be set.
                return isNextMp3 ? nextDeltaBpmMp3 : midiNextParameters.bpm;
            }
            set
            {
                if (isNextMp3)
                    nextDeltaBpmMp3 = value;
                else
                    midiNextParameters.bpm = value;
            }
        }


        public int NextTranspose
        {
            get
            {
                // Same choice as NextDeltaBpm, for the key.
                return isNextMp3 ? nextTransposeMp3 : midiNextParameters.key;

            }
            set
            {
                if (isNextMp3)
                    nextTransposeMp3 = value;
                else
                    midiNextParameters.key = value;
            }
        }


        #endregion
    }
}
