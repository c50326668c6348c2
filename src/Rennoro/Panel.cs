/*
 * Runs a serial front panel from its own thread. panelLoop steps TransmitLed through three states
 * that send a header, the LED byte and a checksum, then reads the board's reply. AnalizeBuffer
 * turns that reply into key, encoder and fader events. OnKeyHit latches a key and checkKeyHit
 * delivers it later, after the double-Play and pedal countdowns. The same link reads and writes
 * the board's clock and seven-digit code, and a second thread can replay a command file as
 * simulated input. Construct the object, call Init once, and set Enabled so exchanges begin.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;

using GUI;
using Microsoft.Win32;

namespace Rennoro
{
    public class Panel
    {
        //PIN MM25
        private const int POT_HARM = 6;
        /// <summary>
        /// The POT_ values are byte positions in the board reply (keyboardBuffer) from which
        /// AnalizeBuffer reads each fader level.
        /// </summary>
        private const int POT_MIDI = 5;
        private const int POT_MP3 = 9;
        private const int POT_DELAY1 = 8;
        private const int POT_DELAY2 = 10;
        private const int POT_REV1 = 3;
        private const int POT_REV2 = 4;
        private const int POT_MIC2 = 20;
        private const int POT_MIC1 = 19;
        private const int POT_MASTER = 21;
        private const int POT_AUDIOIN1 = 15;
        private const int POT_AUDIOIN2 = 16;
        private const int POT_MIC1HIGH = 18;
        private const int POT_MIC1MED = 13;
        private const int POT_MIC1BASS = 7;
        private const int POT_MIC2HIGH = 17;
        private const int POT_MIC2MED = 12;
        private const int POT_MIC2BASS = 14;
        private const int POT_SPIA = 11;

        private const int TIME_LED_BLIP_OFF = 80;       // OFF period for blip led
        private const int TIME_LED_BLIP_ON = 20;		// ON period for blip led
        private const bool RENNORO_PLUS = true;

        /// <summary>
        /// Repeat thresholds in scans for held UP/DN, indexed by statusRep: {1, 20, 4, 4}. The
        /// first event fires on the first scan, the second after 20 more scans, and then one every
        /// 4 scans while the key stays down.
        /// </summary>
        readonly private int[] REPEAT = new int[] { 1, TIME_REP_LONG, (TIME_REP_LONG/5), (TIME_REP_LONG/5) };		// tempi di ripetizione per i tasti
        private const int TIME_REP = 1;
        private const int TIMEOUT_STANDBY = 200;

        //struttura rappresentante un led
        private struct LedControlStruct
        {
            /// <summary>
            /// The struct is stored in an array and updated in place through ledControl[i], so its
            /// fields keep their values between calls to ledBlinkManage.
            /// </summary>
            public ledState state;                  //stato di funzionamento corrente
            /// <summary>
            /// Counts ledBlinkManage calls within the current flash period. It is reset to 0 when
            /// it reaches period.
            /// </summary>
            public int runningCnt;
            public int period;
            public int onTime;
            /// <summary>
            /// Remaining flash cycles: -1 flashes forever because it is never decremented, a
            /// positive value counts down once per period, and 0 makes ledBlinkManage switch the
            /// LED OFF.
            /// </summary>
            public int repeat;
            public keyCode code;                    //codice associato al led
            public byte mask;                       //maschera associate al led
        }

        // stati di funzionamento di un led
        private enum ledState { ON=0, OFF, FLASHING }

        //i diversi stati di funzionamento che un led puo' assumere
        public enum LED_MODE { ON=0 , OFF , FLASH , BIP ,TWO_BIP}

        //bitmask associate ai singoli led
        private const byte REC_MASK = 0x01;    // maschera di bit associati ai led registrazione
        /// <summary>
        /// Each mask is a distinct single bit, so ledBlinkManage can OR any mix of lit LEDs into
        /// the one byte TransmitLed sends.
        /// </summary>
        private const byte ENTER_MASK = 0x02;    // maschera di bit associati ai led enter
        private const byte GOTO_MASK = 0x04;    // maschera di bit associati ai led goto
        private const byte HARM_MASK = 0x08;    // maschera di bit associati ai led harmonizer
        private const byte MMUTE_MASK = 0x20;    // maschera di bit associati ai led melody mute 
        private const byte SMOOTH_MASK = 0x10;    // maschera di bit associati ai led smooth

        /// <summary>
        /// Of these three timing constants, TIMEOUT_FASTKEY sets the TimeCounter and the cntFastKey
        /// reload, and TIME_REP_LONG sets the long-press length for ENTER and SEARCH and feeds
        /// REPEAT.
        /// </summary>
        private const int TIMEOUT_TIMEDKEY = 200;
        private const int TIMEOUT_FASTKEY = 100;
        private const int TIME_REP_LONG = 20;

        //
        //
        //strutture
        //
        //
        private struct SYSTEMTIME
        {
            /// <summary>
            /// Field order and ushort sizes follow the Win32 SYSTEMTIME layout, which the P/Invoke
            /// call below passes by reference.
            /// </summary>
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        /// <summary>
        /// coredll.dll is the Windows CE core library. Win32 SetSystemTime interprets the structure
        /// as UTC, so readDate's values become the UTC clock.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SetSystemTime")]
        private static extern uint SetSystemTime(ref SYSTEMTIME lpSystemTime);

        //enable set new clock from dialer
        private bool forceReadPot = false;
        /// <summary>
        /// Set by enableSetDate. panelLoop checks it once per scan, applies web_date or the date
        /// file, and then clears it even when the set failed.
        /// </summary>
        private bool setDate = false;

        //
        //
        //variabili public di classe
        //
        //
        //
        public enum keyCode
        {
            /// <summary>
            /// NOCODE and WAIT_FOR_RELEASE are internal markers, not buttons. Members without an
            /// explicit value follow the previous one, for example KSTOP is 2, KESC is 12,
            /// KBAR_SEARCH is 18, KHARMONIZER is 23 and KREC is 86.
            /// </summary>
            NOCODE = 0x80,
            KPLAY = 0x01,
            KSTOP,
            KKEY_INC = 5,
            KKEY_DEC,
            KBPM_DEC,
            KBPM_INC,
            WAIT_FOR_RELEASE = 0x81,
            KMMUTE = 9,
            KENTER = 11,
            KESC,
            KESC_LONG = 94,
            KBAR_EFX = 13,
            KGOTO,
            KVFX,
            KSMOOTH = 31,
            KBAR_HOME = 17,
            KBAR_SEARCH,
            KSELECT = 22,
            KHARMONIZER,
            KSAVE = 28,
            KDN = 37,
            KUP = 36,
            KBPM_RES = 66,
            KKEY_RES,
            TIMED_KESC = 69,
            KRNEXTSONG = 73,
            KPEDAL = 0x50,
            KDJ = 85,
            KREC,
			KHELP_ON = 87,
			KHELP_OFF = 88,
            KSEARCH_LONG = 89,
            PSTART_STOP = 0x51,
            PSMOOTH_ON_OFF = 0x52,
            PHARMONIZER = 0x53,
            P_NEXTSONG = 0x54,
        }
        //
        //
        //variabili stanza e tempo di lancio per il gestore dei comandi batch
        //
        private int startTime;
        /// <summary>
        /// Guards StartBatchCommand against a second batch. cmdLoop sets it true when it starts and
        /// false when the file ends or a delay cannot be parsed.
        /// </summary>
        private bool isBatRunning = false;

        //flag di abilitazione/disabilitazione boards
        public bool KeyboardEnabled;

        //variabili per l'accesso al buffer keyboard dall'esterno
        public bool newkey = false;

        //variabili per l'accesso dall'esterno agli slider
        public byte potSpia, potHarm, potMic1, potMic2, potMed1, potMed2, potBass1, potHigh1, potBass2, potHigh2, potMusic,
                potReverb1, potDelay1, potReverb2, potDelay2, potAudio, potAudioIn1, potAudioIn2, potMaster;

        //abilitazione ripetizioni multiple dei tasti
        public bool enable_rep = false;

        //codice dell'ultimo tasto premuto
        public keyCode code;

        //variabili per accedere ai dati del dialer
        public byte[] rennoroCode = new byte[7];
        public byte[] Sliders = new byte[6];

        /// <summary>
        /// panelLoop exchanges data with the board only while this is true and the program is not
        /// in standby. The constructor sets it false and Init leaves it unchanged.
        /// </summary>
        public bool Enabled = false;
        public bool debug = false;

        //
        //
        //definizione eventi
        //
        //
        public event keyboardEventHandler KeyHit;
        /// <summary>
        /// Raised on the panel thread, with a name such as "VolMIC1" and the new level, for each
        /// fader that passes isPotChanged.
        /// </summary>
        public event sliderEventHandler SliderChanged;
        /// <summary>
        /// Carries the signed encoder movement summed over one scan, or the value given in a batch
        /// ENCODER line.
        /// </summary>
        public event encoderEventHandler EncoderChanged;
        /// <summary>
        /// Raised on the batch command thread once cmdLoop has closed the command file.
        /// </summary>
        public event batchStoppedHandler BatchStopped;

        /// <summary>
        /// Holds only the most recent key. Each OnKeyHit replaces it, so if several keys arrive
        /// before checkKeyHit runs, only the last one reaches subscribers.
        /// </summary>
        public keyboardEventArgs keyEvent;
        /// <summary>
        /// Set by OnKeyHit when KeyHit has subscribers, and cleared by checkKeyHit when it raises
        /// the event.
        /// </summary>
        private bool keypr;

        /// <summary>
        /// The thread is created here but started only by Init. The six LED slots are bound to
        /// their key codes and bit masks, all starting OFF.
        /// </summary>
        public Panel()
        {
            Enabled = false;
            thread_keyb = new Thread(new ThreadStart(panelLoop));
            thread_keyb.Name = "Panel";
            RennoroDebugNoQueue.WriteLine(string.Format("{0:x} Panel thread", thread_keyb.ManagedThreadId));
            InitLedStruct(0, keyCode.KGOTO, GOTO_MASK);
            InitLedStruct(1, keyCode.KENTER, ENTER_MASK);
            InitLedStruct(2, keyCode.KREC, REC_MASK);
            InitLedStruct(3, keyCode.KHARMONIZER, HARM_MASK);
            InitLedStruct(4, keyCode.KMMUTE, MMUTE_MASK);
            InitLedStruct(5, keyCode.KSMOOTH, SMOOTH_MASK);
        }

        /// <summary>
        /// The clock and code update runs later on the panel thread, at the end of the next scan,
        /// so this call returns at once.
        /// </summary>
        public void enableSetDate() {
            setDate = true;
        }

        //
        //
        //funzioni invocate da altre classi per gestire gli eventi
        //
        //

        //
        // evento indotto dalla pressione di un tasto del rennoro
        //
        public virtual void OnKeyHit(keyCode code)
        {
            // In standby a key is dropped completely: it is not logged, not latched, and does not
            // affect double-Play timing.
            if (Program.isStandBy)
                return;
            RennoroKeyLogger.AddLogKey(code, System.Environment.TickCount);
			keyEvent = new keyboardEventArgs(code);

			// A first Play arms a 20-tick window. A second Play within 20 checkKeyHit calls sets
			// doppioPlay and disarms the window. Any other key cancels the window.
			if (code == keyCode.KPLAY) {
				if (doublePlayTimer > 0) {
					doppioPlay = true;
					doublePlayTimer = 0;
				} else {
					doppioPlay = false;
					doublePlayTimer = 20;
				}

			}else {
				doublePlayTimer = 0;
			}

			// Delivery is deferred to checkKeyHit, so the event fires on whichever thread calls
			// that method rather than on the panel or batch thread.
			if (KeyHit != null)
				keypr = true;
		}

        /// <summary>
        /// Each call is one tick. While the double-Play window is open, nothing is delivered, so a
        /// Play waits up to 20 ticks to learn whether a second press follows. The pedal countdown
        /// likewise holds back all keys and MIDI flags until it ends.
        /// </summary>
        public void checkKeyHit() {

			if (doublePlayTimer > 0) {
				doublePlayTimer--;
				return;
			}

            if (timerPedal > 0) {
                timerPedal--;
                // When the 20 ticks run out, a pedalPressed flag raised again during the countdown
                // means a second press, so the double-press handler runs. Otherwise the
                // single-press handler runs.
                if (timerPedal==0) {
                    if (Program.soundBoard.pedalPressed) {
                        Program.engine.OnPedalDoublePressed();
                    } else {
                        Program.engine.OnPedalPressed();
                    }
                    Program.soundBoard.pedalPressed = false;
                }
                return;
            }

            if (keypr) {
				keypr = false;
				if (KeyHit != null)
					KeyHit(this, keyEvent);
			}

            // A new pedal press only starts the countdown and clears the flag, so the same flag
            // can record a second press during the countdown.
            if (Program.soundBoard.pedalPressed) {
                timerPedal = 20;
                Program.soundBoard.pedalPressed = false;
            }

            // 0xFA, 0xFB and 0xFC are the MIDI real-time Start, Continue and Stop messages. Each
            // flag is forwarded once and then cleared.
            if (Program.soundBoard.midiIn_start) {
                Program.engine.OnMidiInCmd(0xfa);
                Program.soundBoard.midiIn_start = false;
            }
            if (Program.soundBoard.midiIn_continue) {
                Program.engine.OnMidiInCmd(0xfb);
                Program.soundBoard.midiIn_continue = false;
            }
            if (Program.soundBoard.midiIn_stop) {
                Program.engine.OnMidiInCmd(0xfc);
                Program.soundBoard.midiIn_stop = false;
            }
        }

        //
        // evento indotto dall'arrivo alla fine di un batch di comandi
        //
        protected virtual void OnBatchStopped()
        {
            // A new empty argument object is built for each call, even when BatchStopped has no
            // subscribers.
            emptyEventArgs e = new emptyEventArgs();
            if (BatchStopped != null) BatchStopped(this, e);
        }

        //
        // evento indotto dalla variazione di un fader
        //
        protected virtual void OnSliderChange(sliderEventArgs e)
        {
            // Faders moved during standby are not reported here. panelLoop also skips reading the
            // board in standby.
            if (Program.isStandBy)
                return;
            if (SliderChanged != null) SliderChanged(this, e);
        }

        //
        // evento indotto dalla variazione di un encoder
        //
        protected virtual void OnEncoderChange(int value)
        {
            if (Program.isStandBy)
                return;
            // The movement is logged before the standby-free event is raised, mirroring how
            // OnKeyHit logs keys.
            RennoroKeyLogger.AddLogEncoder(value, System.Environment.TickCount);
            encoderEventArgs e = new encoderEventArgs(value);
            if (EncoderChanged != null) EncoderChanged(this, e);
        }

        //
        // funzione di invalidazione dei valori dei potenziometri
        // letti dalla scheda di interfaccia
        //
        public void ForceReadPots()
        {
            // Takes effect at the next AnalizeBuffer call, which reports every fader once and then
            // clears the flag.
            forceReadPot = true;
        }

        //
        //
        //funzioni per la gestione dell'impulsiva
        //
        public void activateLed(keyCode cmd, LED_MODE value)
        {
            // A key code with no LED slot (any code other than the six bound in the constructor)
            // makes the called helper find nothing, so the call has no effect.
            switch(value)
            {
                case LED_MODE.ON:  SetLed(cmd);     break;
                case LED_MODE.OFF: ResLed(cmd);     break;
                case LED_MODE.FLASH: FlashLed(cmd); break;
                case LED_MODE.BIP: BipLed(cmd); break;
                case LED_MODE.TWO_BIP: TwoBipLed(cmd); break;

            }
        }

        /// <summary>
        /// These properties are write-only. Each change alters ledControl, and the lamp follows
        /// only after ledBlinkManage rebuilds ledValue, which happens every second scan.
        /// </summary>
        public LED_MODE LedHarmonizer { 
            set { 
                activateLed(keyCode.KHARMONIZER, value); 
            } 
        }

        public LED_MODE LedSmooth { 
            set { 
                activateLed(keyCode.KSMOOTH , value); 
            } 
        }

        public LED_MODE LedMelodyMute { 
            set { 
                activateLed(keyCode.KMMUTE, value); 
            } 
        }

        public LED_MODE LedRecording { 
            set { 
                activateLed(keyCode.KREC, value); 
            } 
        }

        public LED_MODE LedEnter { 
            set { 
                activateLed(keyCode.KENTER, value); 
            } 
        }

        public LED_MODE LedGoto { 
            set { 
                activateLed(keyCode.KGOTO, value); 
            } 
        }

        /// <summary>
        /// This version's panel has no Web key, so there is no LED to set.
        /// </summary>
        public LED_MODE LedWeb { set { } }

        /// <summary>
        /// A signed time from the song shop (dd/MM/yyyy HH:mm:ss and one more character). When set,
        /// enableSetDate sets the clock from it instead of from the date file.
        /// </summary>
        public string web_date = null;

        //
        //
        //variabili private di classe
        //
        //
        //
        private keyCode last = keyCode.NOCODE;
        /// <summary>
        /// Set to the decoded key at the end of each ReadKey call, including NOCODE when nothing is
        /// pressed.
        /// </summary>
        private keyCode lastIn = keyCode.NOCODE;

        private Thread thread_keyb;
        /// <summary>
        /// Created anew by each successful StartBatchCommand and runs cmdLoop.
        /// </summary>
        private Thread thread_keyb_cmd;

        /// <summary>
        /// Six slots, filled in the constructor in the order GOTO, ENTER, REC, HARMONIZER, MMUTE,
        /// SMOOTH. The helpers search it by key code and use the first match.
        /// </summary>
        private LedControlStruct[] ledControl = new LedControlStruct[6];

        /// <summary>
        /// period and onTime stay 0 until FlashLed, BipLed or TwoBipLed sets them for this slot.
        /// </summary>
        private void InitLedStruct(int i, keyCode code, byte mask)
        {
            ledControl[i].code = code;
            ledControl[i].mask = mask;
            ledControl[i].state = ledState.OFF;
            ledControl[i].repeat = 0;
            ledControl[i].runningCnt = 0;
        }

        /// <summary>
        /// Rebuilds ledValue from zero each call, so an LED left ON in a previous call goes dark
        /// unless its slot is still ON or inside its lit part. A flashing slot is lit while
        /// runningCnt is 1..onTime of its period. When a finite repeat reaches 0, the slot switches
        /// to OFF on the following call.
        /// </summary>
        private void ledBlinkManage() {
            ledValue = 0;
			for (int i=0;i<ledControl.Length;i++) {
				if (ledControl[i].state==ledState.ON) {
					ledValue |= ledControl[i].mask;
				} else if (ledControl[i].state==ledState.FLASHING) {
                    if (ledControl[i].repeat != 0) {
						ledControl[i].runningCnt++;
						if (ledControl[i].runningCnt <= ledControl[i].onTime) {
							ledValue |= ledControl[i].mask;
						}
						if (ledControl[i].runningCnt >= ledControl[i].period) { 
							if (ledControl[i].repeat > 0)
								ledControl[i].repeat--;
							ledControl[i].runningCnt = 0;
						}
					}
                    else
                    ledControl[i].state = ledState.OFF;
                }
            }
        }

        /// <summary>
        /// Counts board replies that were not 24 bytes long and were therefore discarded.
        /// </summary>
        private int fail;
        /// <summary>
        /// Before looping, readDate and readCode each retry until the board returns a reply with a
        /// valid checksum, so this thread stays in them until the board answers.
        /// </summary>
        private void panelLoop()
        {
            int state = 0;
            int timeCount = 0;

            TimeCounter t = new TimeCounter(TIMEOUT_FASTKEY);
            t.Description = "Panel Board";

            readDate();
            readCode();

            while (true) {
				// timeCount is passed by reference, so this call can see and change the same
				// counter used to pace ledBlinkManage.
				Program.LogAlive("KB", TIMEOUT_FASTKEY, ref timeCount);

				if (Enabled && !Program.isStandBy) {
					// One call per iteration: state 0 sends the header, state 1 sends the LED
					// byte, and state 2 sends the checksum and reads the reply. With the 3 ms
					// sleep each iteration and 15 ms after each cycle, a scan includes at least 24
					// ms of sleep.
					TransmitLed(state);
					state++;
					if (state >= 3) {
						state = 0;
						timeCount++;
						Thread.Sleep(15);

						// LED timing advances every second scan, so FlashLed's period of 20 spans
						// 40 scans.
						if (timeCount >= 2) {
							timeCount = 0;
							ledBlinkManage();
							
						}

						if (setDate) {
							if (web_date != null) {
								// The last character of web_date is dropped before parsing,
								// leaving the date and time text for SetDate.
								if (SetDate(web_date.Substring(0, web_date.Length - 1)))
									readDate();
								web_date = null;
							}
							else if (File.Exists(MediaBrowser.DateTimeFile)) {
								StreamReader f = new StreamReader(MediaBrowser.DateTimeFile);
								string s = f.ReadLine();
								// Appending ";" guarantees tokens[1] exists. A line without a code
								// gives an empty code, which SetCode rejects.
								string[] tokens = (s + ";").Split(';');
								f.Close();

                                RennoroDebugNoQueue.WriteLine("SetDate :" + tokens[0]);

								if (SetDate(tokens[0])) {
									readDate();

									RennoroDebugNoQueue.WriteLine("SetCode :" + tokens[1]);

									if (SetCode(tokens[1])) {
										readCode();
										System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("it-IT");
										string strDate = DateTime.UtcNow.ToString("g", culture);
										// The string concatenation appends each code byte as its
										// decimal digits, so a code of seven single digits shows
										// as a seven-digit number.
										Program.messageBox.ShowModal("SET DATE CODE",  strDate + "\ncode: " + Program.panel.rennoroCode[0] + Program.panel.rennoroCode[1] + Program.panel.rennoroCode[2] + Program.panel.rennoroCode[3] + Program.panel.rennoroCode[4] + Program.panel.rennoroCode[5] + Program.panel.rennoroCode[6], MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
									}

									// The date file is deleted only when its date was accepted,
									// whether or not the code was. A date that fails to parse
									// leaves the file in place, and setDate is cleared anyway.
									File.Delete(MediaBrowser.DateTimeFile);
								}
							}

						    setDate = false;
						}
					}
				}  else {
					// Restarting at state 0 makes the next enabled cycle begin with the header
					// byte rather than partway through a frame.
					state = 0;
				}

				Thread.Sleep(3);
			}
        }

        /// <summary>
        /// Must be called only once, because Thread.Start on an already started thread throws.
        /// Sending keys is enabled only after the thread has started.
        /// </summary>
        public void Init(bool enable)
        {
            KeyboardEnabled = false;
            enable_rep = true;
            wait_rel = false;
            newkey = false;

            code = keyCode.NOCODE;

            thread_keyb.Start();

            KeyboardEnabled = enable;
        }

        /// <summary>
        /// Returns true only when the interface reports exactly 1.
        /// </summary>
        public bool OpenPanel()
        {
            int value = KeybComInterface.OpenKeyboard();
            if (value == 1)
                return true;
            return false;
        }

        /// <summary>
        /// The panel thread is aborted and joined before the port closes, so the loop is not using
        /// the port when it shuts.
        /// </summary>
        public void ClosePanel()
        {
            thread_keyb.Abort();
            thread_keyb.Join();
            KeybComInterface.CloseKeyboardCom();
        }

        /// <summary>
        /// Maps a batch command name to either a panel key code or, when code is NOCODE, a
        /// touch-screen virtual key.
        /// </summary>
        public struct KeyName {
            public string name;
            public keyCode code;
            public PanelTouch.virtualKey vcode;

            public KeyName(string s, keyCode n, PanelTouch.virtualKey v) {
                code = n;
                name = s;
                vcode = v;
            }

        }

        /// <summary>
        /// SendCommand scans this table first. Names whose code is not NOCODE become key presses,
        /// and the MAINBAR, FILTER, HLIST, BOTTOM, TOP and KARAOKE names fall through to its
        /// switch.
        /// </summary>
        public static KeyName[] KeysName = {
            new KeyName("PLAY", keyCode.KPLAY, PanelTouch.virtualKey.NONE), 
            new KeyName("STOP", keyCode.KSTOP, PanelTouch.virtualKey.NONE),
            new KeyName("KEY_INC", keyCode.KKEY_INC, PanelTouch.virtualKey.NONE),
            new KeyName("KEY_DEC", keyCode.KKEY_DEC, PanelTouch.virtualKey.NONE),
            new KeyName("BPM_DEC", keyCode.KBPM_DEC, PanelTouch.virtualKey.NONE),
            new KeyName("BPM_INC", keyCode.KBPM_INC, PanelTouch.virtualKey.NONE),
            new KeyName("MMUTE", keyCode.KMMUTE, PanelTouch.virtualKey.NONE),
            new KeyName("ENTER", keyCode.KENTER, PanelTouch.virtualKey.NONE),
            new KeyName("GOTO", keyCode.KGOTO, PanelTouch.virtualKey.NONE),
            new KeyName("HARMONIZER", keyCode.KHARMONIZER, PanelTouch.virtualKey.NONE),
            new KeyName("SMOOTH", keyCode.KSMOOTH, PanelTouch.virtualKey.NONE),
            new KeyName("DN", keyCode.KDN, PanelTouch.virtualKey.NONE),
            new KeyName("UP", keyCode.KUP, PanelTouch.virtualKey.NONE),
            new KeyName("ESC", keyCode.KESC, PanelTouch.virtualKey.NONE),
            new KeyName("DJ", keyCode.KDJ, PanelTouch.virtualKey.NONE),
            new KeyName("SEARCH", keyCode.KBAR_SEARCH, PanelTouch.virtualKey.NONE),
            new KeyName("REC", keyCode.KREC, PanelTouch.virtualKey.NONE),
            new KeyName("MAINBAR_1", keyCode.NOCODE, PanelTouch.virtualKey.KLIBRARY),
            new KeyName("MAINBAR_2", keyCode.NOCODE, PanelTouch.virtualKey.KMIXER),
            new KeyName("MAINBAR_3", keyCode.NOCODE, PanelTouch.virtualKey.KCHORDS),
            new KeyName("MAINBAR_4", keyCode.NOCODE, PanelTouch.virtualKey.KADD2ONTHEFLY),
            new KeyName("MAINBAR_5", keyCode.NOCODE, PanelTouch.virtualKey.KMENU),
            new KeyName("TOP_MARKER", keyCode.NOCODE, PanelTouch.virtualKey.KMARKER_CUR),
            new KeyName("BOTTOM_NEXT", keyCode.NOCODE, PanelTouch.virtualKey.KNEXTSONG),
            new KeyName("BOTTOM_MARKER", keyCode.NOCODE, PanelTouch.virtualKey.KRMARKER),
            new KeyName("KARAOKE", keyCode.NOCODE, PanelTouch.virtualKey.KFULLKAR),
            new KeyName("FILTER_TITLE", keyCode.NOCODE, PanelTouch.virtualKey.KFOLDERS),
            new KeyName("FILTER_ARTIST", keyCode.NOCODE, PanelTouch.virtualKey.KINTERP), 
            new KeyName("FILTER_PLIST", keyCode.NOCODE, PanelTouch.virtualKey.KPLIST), 
            new KeyName("FILTER_QLIST", keyCode.NOCODE, PanelTouch.virtualKey.KSEL_OTF), 
            new KeyName("HLIST_NEWPL", keyCode.NOCODE, PanelTouch.virtualKey.KNEW_PLL), 
            new KeyName("HLIST_SELALL", keyCode.NOCODE, PanelTouch.virtualKey.KSELECT_ALL), 
            new KeyName("HLIST_DELALL", keyCode.NOCODE, PanelTouch.virtualKey.KDELETE_ALL), 
            new KeyName("HLIST_BACK", keyCode.NOCODE, PanelTouch.virtualKey.KBACK), 
            new KeyName("HLIST_ADD_OTF", keyCode.NOCODE, PanelTouch.virtualKey.KADD2ONTHEFLY)
    
        };

        /// <summary>
        /// A replayed encoder step goes through OnEncoderChange, so standby blocks it and the
        /// logger records it just as a physical turn.
        /// </summary>
        private void SendCmdEncoder(int step) {
            DebugPrint.WriteLine(string.Format("<<AUTOMATIC DIALER>> {0}", step));
            OnEncoderChange(step);
        }

		/// <summary>
		/// The name arrives already upper-cased and trimmed by cmdLoop. A name found in neither
		/// KeysName nor the switch is ignored.
		/// </summary>
		private void SendCommand(string c) {
			DebugPrint.WriteLine("AUTOMATIC <<" + c + ">>");
			foreach (KeyName k in KeysName) {
                if (k.name == c && k.code != keyCode.NOCODE) {
					OnKeyHit(k.code);
					return;
				}
			}

            // Each case acts only if its form has been created, so a command aimed at a form that
            // does not exist yet does nothing.
            switch (c) {

                case "MAINBAR_1":
                    if (Program.mainBarForm != null)
                        Program.mainBarForm.ClickButt_1();
                    break;
                case "MAINBAR_2":
                    if (Program.mainBarForm != null)
                        Program.mainBarForm.ClickButt_2();
                    break;
                case "MAINBAR_3":
                    if (Program.mainBarForm != null)
                        Program.mainBarForm.ClickButt_3();
                    break;
                case "MAINBAR_4":
                    if (Program.mainBarForm != null)
                        Program.mainBarForm.ClickButt_4();
                    break;
                case "MAINBAR_5":
                    if (Program.mainBarForm != null)
                        Program.mainBarForm.ClickButt_5();
                    break;
                case "BOTTOM_NEXT":
                    if (Program.footerForm != null)
                        Program.footerForm.PressButtNextSong();
                    break;
                case "BOTTOM_MARKER":
                    if (Program.footerForm != null)
                        Program.footerForm.pressButtMarker();
                    break;
                case "TOP_MARKER":
                    if (Program.headerForm != null)
                        Program.headerForm.pressButtMarker();
                    break;
                case "KARAOKE":
                    if (Program.mainForm2 != null)
                        Program.mainForm2.pressKaraoke();
                    break;
                case "FILTER_TITLE":
                    if (Program.mainForm2 != null)
                        Program.filterBarForm.pressFolder();
                    break;
                case "FILTER_ARTIST":
                    if (Program.mainForm2 != null)
                        Program.filterBarForm.pressArtist();
                    break;
                case "FILTER_PLIST":
                    if (Program.mainForm2 != null)
                        Program.filterBarForm.pressPList();
                    break;
                case "FILTER_QLIST":
                    if (Program.mainForm2 != null)
                        Program.filterBarForm.pressSelOTF();
                    break;
                case "HLIST_NEWPL":
                    if (Program.headerListForm != null)
                        Program.headerListForm.pressNewPList();
                    break;
                case "HLIST_SELALL":
                    if (Program.headerListForm != null)
                        Program.headerListForm.pressSelectAll();
                    break;
                case "HLIST_DELALL":
                    if (Program.headerListForm != null)
                        Program.headerListForm.pressDeleteAll();
                    break;
                case "HLIST_BACK":
                    if (Program.headerListForm != null)
                        Program.headerListForm.pressBackButt();
                    break;
                case "HLIST_ADD_OTF":
                    if (Program.headerListForm != null)
                        Program.headerListForm.pressAddQuick();
                    break;
            
            }

		}
        

		/// <summary>
		/// Counts state-2 exchanges in TransmitLed and appears in the error log line.
		/// </summary>
		private int nCnt;
        /// <summary>
        /// Running checksum of one LED frame: state 0 loads the header, state 1 adds the LED byte,
        /// and state 2 sends 0xFF minus the total.
        /// </summary>
        private byte chkUartKbd;
        /// <summary>
        /// Each line is "delay,COMMAND[,args]", with ',' or ';' as separators. The delay in
        /// milliseconds is slept after the line is read and before its command runs.
        /// </summary>
        private void cmdLoop() {
            StreamReader sw = new StreamReader(commandFile);
            string c = "";
            // Kept between lines, so a skipped line with a single field still sleeps the previous
            // line's delay in the finally block.
            int delay = 10;
            isBatRunning = true;
            while (isBatRunning) {
                string[] tokens;
				try {
					// At end of file ReadLine returns null, Split then throws, and the catch-all
					// below ends the batch. A non-numeric delay ends the batch in the same way.
					string s = sw.ReadLine();
					tokens = s.Split(',', ';');
					if (tokens.Length > 1) {
						delay = Convert.ToInt32(tokens[0]);
						c = tokens[1].ToUpper().Trim();
					} else {
						// The finally block still runs on continue, so the sleep happens before
						// the next line is read.
						continue;
					}
				}
				catch {
					isBatRunning = false;
					break;
				}
				finally {
					if (delay > 0)
						Thread.Sleep(delay);
				}


                try {
                // Errors in a command's arguments are caught below and skip only that line, unlike
                // a bad delay, which stops the batch.
                if (c == "ENCODER") {
                    SendCmdEncoder(Convert.ToInt32(tokens[2]));
                } else if (c == "MOUSE_DOWN") {

                    // MOUSE_DOWN and MOUSE_DCLICK take a sprite id and x and y positions and queue
                    // a GUI event directly.
                    int sprite = Convert.ToInt32(tokens[2]);
                    int posX = Convert.ToInt32(tokens[3]);
                    int posY = Convert.ToInt32(tokens[4]);

                    GUI.GraphicLib.EVENT_INFO evt;

                    evt.type = GUI.GraphicLib.EV_MOUSE_DW;
                    evt.sprtId = sprite;
                    evt.p1 = posX;
                    evt.p2 = posY;
                    Program.gui.graphic.setEvent(evt);

                } else if (c == "MOUSE_DCLICK") {

                    int sprite = Convert.ToInt32(tokens[2]);
                    int posX = Convert.ToInt32(tokens[3]);
                    int posY = Convert.ToInt32(tokens[4]);

                    GUI.GraphicLib.EVENT_INFO evt;

                    evt.type = GUI.GraphicLib.EV_MOUSE_DCLICK;
                    evt.sprtId = sprite;
                    evt.p1 = posX;
                    evt.p2 = posY;
                    Program.gui.graphic.setEvent(evt);

                } else if (c == "KEYBOARD") {

                    // KEYBOARD queues a key-down event with tokens[2] as p1 and tokens[3] as p2,
                    // and sprite id 0.
                    int posX = Convert.ToInt32(tokens[2]);
                    int posY = Convert.ToInt32(tokens[3]);
                    char k = Convert.ToChar(posY);

                    GUI.GraphicLib.EVENT_INFO evt;

                    evt.type = GUI.GraphicLib.EV_KEY_DW;
                    evt.sprtId = 0;
                    evt.p1 = posX;
                    evt.p2 = posY;
                    Program.gui.graphic.setEvent(evt);
                }
                else SendCommand(c);
                }
                // A line with missing or non-numeric arguments is skipped.
                catch (FormatException) { }
                catch (OverflowException) { }
                catch (IndexOutOfRangeException) { }
            }

            sw.Close();
            // Raised after the file is closed, so a handler can start another batch or change the
            // command file.
            OnBatchStopped();

        }

        /// <summary>
        /// Returns false if a batch is running or the file is missing. Otherwise it starts cmdLoop
        /// on a new thread and returns at once.
        /// </summary>
        public bool StartBatchCommand() {
            if (isBatRunning)
                return false;
            if (File.Exists(commandFile)) {
                startTime = Environment.TickCount;
                thread_keyb_cmd = new Thread(new ThreadStart(cmdLoop));
                thread_keyb_cmd.Name = "Command Panel";
                thread_keyb_cmd.Start();
                return true;
            }
            return false;
        }
		/// <summary>
		/// True after an event has fired for a key that must be released before another is
		/// accepted. It is cleared on the first empty scan.
		/// </summary>
		private Boolean wait_rel;
        /// <summary>
        /// Scans counted for the key being held, compared against each key's threshold in ReadKey.
        /// </summary>
        private uint cnt_rep;
        /// <summary>
        /// Index into REPEAT, advancing 0 to 3 while UP or DN is held and reset to 0 on release.
        /// </summary>
        private byte statusRep;
        /// <summary>
        /// Reloaded to TIMEOUT_FASTKEY on each accepted press and decreased once per scan down to
        /// 0.
        /// </summary>
        private int cntFastKey;

        /// <summary>
        /// Magnitude of the encoder step in the current reply, before its sign is applied.
        /// </summary>
        private int absValEnc;

		/// <summary>
		/// Read after a Play event to tell a double press from a single one. It is set by OnKeyHit.
		/// </summary>
		public bool doppioPlay = false;
		/// <summary>
		/// Ticks left, counted down in checkKeyHit, in which a second Play counts as a double
		/// press.
		/// </summary>
		private int doublePlayTimer = 0;
        /// <summary>
        /// Ticks left, counted down in checkKeyHit, before the pedal is reported as a single or a
        /// double press.
        /// </summary>
        private int timerPedal = 0;
        /// <summary>
        /// Built by ledBlinkManage and sent by TransmitLed state 1. Both run on the panel thread.
        /// </summary>
        private byte ledValue;
		/// <summary>
		/// Batch command file replayed by cmdLoop. StartBatchCommand checks that it exists.
		/// </summary>
		private string commandFile = @"\Hard Disk\Commands.dat";

        /// <summary>
        /// Runs once per valid reply. Keys with no special case fire once on the first scan and
        /// then wait for release. ESC, ENTER and SEARCH fire their short code on release, or a long
        /// code after 100, 20 or 20 scans held. UP and DN repeat as REPEAT sets while enable_rep is
        /// true.
        /// </summary>
        void ReadKey(byte ks0, byte ks1, byte ks2)
        {
            keyCode c = keyCode.NOCODE;
            
            // Any nonzero key byte counts as pressed. All three zero counts as released.
            if (ks0 != 0 || ks1 != 0 || ks2 != 0)
            {
                c = get_row(ks0, ks1, ks2);
               
                // While wait_rel is set a held key is ignored, which is what stops a second event
                // on one press.
                if (!wait_rel) 
                {
               
                    // With enable_rep false, UP and DN fall through to the final branch and fire
                    // once per press.
                    if ((c == keyCode.KUP || c == keyCode.KDN) && enable_rep)
                    {
                        // Example: on the first scan cnt_rep goes 0 to 1, which reaches REPEAT[0]
                        // = 1, so UP fires and statusRep becomes 1. The next event needs cnt_rep
                        // to reach 20.
                        if (cnt_rep <= REPEAT[statusRep])
                            cnt_rep++;

                        if (cnt_rep >= REPEAT[statusRep])
                        {
                            newkey = true;
                            code = c;
                            last = code;
                            cntFastKey = TIMEOUT_FASTKEY;
                            cnt_rep = 0;
                            if (statusRep < 3) statusRep++;
                            OnKeyHit(code);
                        }
                    }

                    else if (c == keyCode.KESC)
                    {
                        // Held for 100 scans, ESC fires KESC_LONG and waits for release. Until
                        // then each scan marks the press as pending with WAIT_FOR_RELEASE, so
                        // releasing earlier fires plain KESC.
                        if (cnt_rep <= 100)
                            cnt_rep++;
                        if (cnt_rep >= 100)
                        {
                            newkey = true;
                            if (c == keyCode.KESC)
                                code = keyCode.KESC_LONG;
                            OnKeyHit(code);
                            last = code;
                            cntFastKey = TIMEOUT_FASTKEY;
                            cnt_rep = 0;
                            wait_rel = true;
                        }
                        else if (cnt_rep >= TIME_REP)
                        {
                            // Remembering c in last lets the release branch send the short key
                            // code.
                            code = keyCode.WAIT_FOR_RELEASE;
                            last = c;
                            cntFastKey = TIMEOUT_FASTKEY;
                            wait_rel = false;

                        }
                    }
                    else if (c == keyCode.KENTER)
                    {
                        // Held for 20 scans, ENTER fires KHELP_ON. After release, the first empty
                        // scan clears wait_rel and the next one fires KHELP_OFF. A shorter press
                        // fires KENTER on release.
                        if (cnt_rep <= TIME_REP_LONG)
                            cnt_rep++;
                        if (cnt_rep >= TIME_REP_LONG)
                        {
                            newkey = true;
                            if (c == keyCode.KENTER)
                                code = keyCode.KHELP_ON;
                            OnKeyHit(code);
                            last = code;
                            cntFastKey = TIMEOUT_FASTKEY;
                            cnt_rep = 0;
                            wait_rel = true;
                        }
                        else if (cnt_rep >= TIME_REP)
                        {
                            code = keyCode.WAIT_FOR_RELEASE;
                            last = c;
                            cntFastKey = TIMEOUT_FASTKEY;
                            wait_rel = false;

                        }
                    } else if (c == keyCode.KBAR_SEARCH) {
                        // Held for 20 scans, SEARCH fires KSEARCH_LONG. A shorter press fires
                        // KBAR_SEARCH on release.
                        if (cnt_rep <= TIME_REP_LONG)
                            cnt_rep++;
                        if (cnt_rep >= TIME_REP_LONG)
                        {
                            newkey = true;
                            if (c == keyCode.KBAR_SEARCH)
                                code = keyCode.KSEARCH_LONG;
                            OnKeyHit(code);
                            last = code;
                            cntFastKey = TIMEOUT_FASTKEY;
                            cnt_rep = 0;
                            wait_rel = true;
                        }
                        else if (cnt_rep >= TIME_REP)
                        {
                            code = keyCode.WAIT_FOR_RELEASE;
                            last = c;
                            cntFastKey = TIMEOUT_FASTKEY;
                            wait_rel = false;

                        }
                    } else
                    {
                        // cnt_rep is 0 on a fresh press, so this fires on the first scan and then
                        // sets wait_rel so that holding the key does not fire again.
                        if (cnt_rep <= 1)
                            cnt_rep++;
                        if (cnt_rep >= 1)
                        {
                            newkey = true;
                            code = c;
                            last = code;
                            cntFastKey = TIMEOUT_FASTKEY;
                            cnt_rep = 0;
                            wait_rel = true;
                            OnKeyHit(code);
                        }
                    }
                }

            } 
            else
            {
                // Event-firing branches reset cnt_rep to 0, so usually one empty scan is enough to
                // clear wait_rel.
                if (wait_rel)
                {
                    if (cnt_rep > 0)
                        cnt_rep--;

                    if (cnt_rep == 0)
                        wait_rel = false;

                }
                else
                {
					// On release, a pending short press or an active help mode is turned into one
					// final event. In every other case no event fires.
					bool check = true;
					if (code == keyCode.WAIT_FOR_RELEASE) {
						newkey = true;
						code = last;
					} else if (code == keyCode.KHELP_ON) {
						newkey = true;
						code = keyCode.KHELP_OFF;

					} else {
						check = false;
					}

					if (check)
						OnKeyHit(code);

                    // Resetting here makes the next UP or DN press start again with the fast
                    // first-repeat step.
                    statusRep = 0;
               		cnt_rep = 0;
                }
            }
            lastIn = c;
            if (cntFastKey > 0) cntFastKey--;
        }
        
        /// <summary>
        /// The first register is checked first and the first matching case wins. Values 17 (bits 1
        /// and 16) are two keys held together and map to reset codes. Any other combination of bits
        /// falls through and can end in NOCODE.
        /// </summary>
        private keyCode get_row(byte reg1, byte reg2, byte reg3)
        {
            switch (reg1)
            {
                // 17 = 1 + 16, meaning BPM_DEC and BPM_INC held together.
                case 17: return keyCode.KBPM_RES;
                case 1: return keyCode.KBPM_DEC;
                case 2: return keyCode.KUP;
                case 4: return keyCode.KBAR_SEARCH;
                case 8: return keyCode.KESC;
                case 16: return keyCode.KBPM_INC;
                case 32: return keyCode.KMMUTE;
                case 64: return keyCode.KHARMONIZER;
                case 128: return keyCode.KENTER;
            }
            switch (reg2)
            {
                // 17 = 1 + 16, meaning KEY_INC and KEY_DEC held together.
                case 17: return keyCode.KKEY_RES;
                case 1: return keyCode.KKEY_INC;
                case 2: return keyCode.KGOTO;
                case 4: return keyCode.KREC;
                case 8: return keyCode.KPLAY;
                case 16: return keyCode.KKEY_DEC;
                case 128: return keyCode.KSMOOTH;
                case 32: return keyCode.KDN;
                case 64: return keyCode.KDJ;
            }
            switch (reg3)
            {
                case 1: return keyCode.KSTOP;
            }
            return keyCode.NOCODE;
        }

        /// <summary>
        /// TransmitLed reads up to 27 bytes into this buffer, and only a 24-byte reply is decoded.
        /// The clock and code replies use their own buffers.
        /// </summary>
        private byte[] keyboardBuffer = new byte[27];
        private byte[] timeBuffer = new byte[27];
        private byte[] codeBuffer = new byte[27];
        /// <summary>
        /// Injects a key through the same path as a physical press, so standby, logging and
        /// double-Play handling all apply.
        /// </summary>
        public void PushKey(keyCode code)
        {
            OnKeyHit(code);
        }

        /// <summary>
        /// Readings of 0, 1 or 2 become 0, so a fader resting near the bottom reports as exactly
        /// zero, for example 2→0 and 3→3.
        /// </summary>
        private byte soglia(int val)
        {
            return (byte)(val > 2 ? val : 0);
        } 

        /// <summary>
        /// Summed from the reply's encoder byte and cleared to 0 as soon as it is reported, so each
        /// event carries one scan's movement.
        /// </summary>
        public int encoder = 0;

        /// <summary>
        /// A fader counts as changed when it moves more than 2 from the last reported value, which
        /// filters jitter. A reading of 0 while the stored value is nonzero always reports, so a
        /// fader pulled to the bottom always reaches zero. forceReadPot makes every fader report
        /// once.
        /// </summary>
        private bool isPotChanged(byte pot, byte last)
        {
            // Callers pass the stored value first and the fresh reading second. For example,
            // stored 40 with a reading of 42 gives a difference of 2 and no report, while a
            // reading of 43 reports.
            if (forceReadPot)
                return true;
            if (last == 0 && pot != 0) 
                return true;
            else return (Math.Abs(pot - last) > 2);
        }
        public byte potVolume = 0xff;
        /// <summary>
        /// Key bytes are handled first, then the encoder, then each fader in a fixed order. Every
        /// fader whose value changes is stored and reported in the same pass.
        /// </summary>
        private void AnalizeBuffer()
        {
            byte ks0 = keyboardBuffer[0];
            byte ks1 = keyboardBuffer[1];
            byte ks2 = keyboardBuffer[2];

            ReadKey(ks0, ks1, ks2);

            // Byte 22 holds a two's-complement step. Values of 128 and above are negative: 0xFE
            // gives (0xFE ^ 0xFF) + 1 = 2, so encoder drops by 2, while 0x03 adds 3.
            if (keyboardBuffer[22] >= 128)
            {
                absValEnc = (keyboardBuffer[22] ^ 0xFF) + 1;
                encoder -= absValEnc;
            }
            else
            {
                absValEnc = keyboardBuffer[22];
                encoder += absValEnc;
            }

            if (encoder != 0)
            {
                OnEncoderChange(encoder);
                encoder = 0;
            }

            //gestione slider
            if (isPotChanged(potAudio,soglia(keyboardBuffer[9])))
            {
                // This fader reads index 9, the same position as POT_MP3.
                potAudio = soglia(keyboardBuffer[9]);
                sliderEventArgs e= new sliderEventArgs("VolAUDIO" , potAudio);
                OnSliderChange(e);
            }

            if (isPotChanged(potMic1, soglia(keyboardBuffer[POT_MIC1])))
            {
                potMic1 = soglia(keyboardBuffer[POT_MIC1]); ;
                sliderEventArgs e = new sliderEventArgs("VolMIC1", potMic1);
                OnSliderChange(e);
            }

            if (isPotChanged(potMic2, soglia(keyboardBuffer[POT_MIC2])))
            {
                potMic2 = soglia(keyboardBuffer[POT_MIC2]);
                sliderEventArgs e = new sliderEventArgs("VolMIC2", potMic2);
                OnSliderChange(e);
            }

            // The MED, HIGH and BASS controls and REV2 are compared raw, without soglia, so their
            // low readings 1 and 2 are kept.
            if (isPotChanged(potMed1, keyboardBuffer[POT_MIC1MED]))
            {
                potMed1 = keyboardBuffer[POT_MIC1MED];
                sliderEventArgs e = new sliderEventArgs("VolMED1", potMed1);
                OnSliderChange(e);
            }

            if (isPotChanged(potHigh1, keyboardBuffer[POT_MIC1HIGH]))
            {
                potHigh1 = keyboardBuffer[POT_MIC1HIGH];
                sliderEventArgs e = new sliderEventArgs("VolHIGH1", potHigh1);
                OnSliderChange(e);
            }

            if (isPotChanged(potHigh2, keyboardBuffer[POT_MIC2HIGH]))
            {
                potHigh2 = keyboardBuffer[POT_MIC2HIGH];
                sliderEventArgs e = new sliderEventArgs("VolHIGH2", potHigh2);
                OnSliderChange(e);
            }

            if (isPotChanged(potBass1, keyboardBuffer[POT_MIC1BASS]))
            {
                potBass1 = keyboardBuffer[POT_MIC1BASS];
                sliderEventArgs e = new sliderEventArgs("VolBASS1", potBass1);
                OnSliderChange(e);
            }

            if (isPotChanged(potBass2, keyboardBuffer[POT_MIC2BASS]))
            {
                potBass2 = keyboardBuffer[POT_MIC2BASS];
                sliderEventArgs e = new sliderEventArgs("VolBASS2", potBass2);
                OnSliderChange(e);
            }

            if (isPotChanged(potMed2, keyboardBuffer[POT_MIC2MED]))
            {
                potMed2 = keyboardBuffer[POT_MIC2MED];
                sliderEventArgs e = new sliderEventArgs("VolMED2", potMed2);
                OnSliderChange(e);
            }

            if (isPotChanged(potMusic, soglia(keyboardBuffer[POT_MIDI])))
            {
                potMusic = soglia(keyboardBuffer[POT_MIDI]);
                sliderEventArgs e = new sliderEventArgs("VolMIDI", potMusic);
                OnSliderChange(e);
            }

            if (isPotChanged(potReverb1, soglia(keyboardBuffer[POT_REV1])))
            {
                potReverb1 = soglia(keyboardBuffer[POT_REV1]);
                sliderEventArgs e = new sliderEventArgs("VolREVERB1", potReverb1);
                OnSliderChange(e);
            }

            if (isPotChanged(potReverb2, keyboardBuffer[POT_REV2]))
            {
                potReverb2 = keyboardBuffer[POT_REV2];
                sliderEventArgs e = new sliderEventArgs("VolREVERB2", potReverb2);
                OnSliderChange(e);
            }

            if (isPotChanged(potDelay1, soglia(keyboardBuffer[POT_DELAY1])))
            {
                potDelay1 = soglia(keyboardBuffer[POT_DELAY1]);
                sliderEventArgs e = new sliderEventArgs("VolDELAY1", potDelay1);
                OnSliderChange(e);
            }

            if (isPotChanged(potDelay2, soglia(keyboardBuffer[POT_DELAY2])))
            {
                potDelay2 = soglia(keyboardBuffer[POT_DELAY2]);
                sliderEventArgs e = new sliderEventArgs("VolDELAY2", potDelay2);
                OnSliderChange(e);
            }

            if (isPotChanged(potMaster, soglia(keyboardBuffer[POT_MASTER])))
            {
                potMaster = soglia(keyboardBuffer[POT_MASTER]);
                sliderEventArgs e = new sliderEventArgs("VolMaster", potMaster);
                OnSliderChange(e);
            }

            //send to start/stop charge    
            if (isPotChanged(potSpia, soglia(keyboardBuffer[POT_SPIA])))
            {
				potSpia = soglia(keyboardBuffer[POT_SPIA]);
				sliderEventArgs e = new sliderEventArgs("VolSpia", potSpia);
                OnSliderChange(e);
            }

            if (isPotChanged(potHarm, soglia(keyboardBuffer[POT_HARM])))
            {
                potHarm = soglia(keyboardBuffer[POT_HARM]);
                sliderEventArgs e = new sliderEventArgs("VolHarmonizer", potHarm);
                OnSliderChange(e);
            }

            if (isPotChanged(potAudioIn1, soglia(keyboardBuffer[POT_AUDIOIN1])))
            {
                potAudioIn1 = soglia(keyboardBuffer[POT_AUDIOIN1]);
                sliderEventArgs e = new sliderEventArgs("VolAudioIn1", potAudioIn1);
                OnSliderChange(e);
            }

            if (isPotChanged(potAudioIn2, soglia(keyboardBuffer[POT_AUDIOIN2])))
            {
                potAudioIn2 = soglia(keyboardBuffer[POT_AUDIOIN2]);
                sliderEventArgs e = new sliderEventArgs("VolAudioIn2", potAudioIn2);
                OnSliderChange(e);
            }

            // Cleared only after every fader has been compared, so a forced read reports all of
            // them in one pass.
            forceReadPot = false;
        }

        /// <summary>
        /// Expects "dd/MM/yyyy HH:mm:ss" and splits on '/', space and ':' into exactly six numbers.
        /// A wrong count, a non-number or an impossible date, which makes the DateTime constructor
        /// throw, returns false without writing to the board.
        /// </summary>
        public bool SetDate(string date) {
            
            string[] toks = date.Split(new char[] { '/', ' ', ':' });
            if (toks.Length == 6) {
                try {
                    int[] v = new int[6];
                    for (int i = 0; i < 6; i++) {
                        v[i] = Convert.ToInt32(toks[i]);
                    }
                    DateTime d = new DateTime(v[2], v[1], v[0], v[3], v[4], v[5]);
                    // The DateTime is built only to validate the fields. The board receives the
                    // year as two digits, year % 100.
                    SetDate((byte)d.Day, (byte)d.Month, (byte)(d.Year % 100), (byte)d.Hour, (byte)d.Minute, (byte)d.Second);
                }
                catch {
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends 0xEE, then year, month, day, hour and minute, then a checksum. The port is purged
        /// first so the one-byte reply read afterwards belongs to this command.
        /// </summary>
        public void SetDate(byte d, byte m, byte y, byte h,byte mm,byte s) {
            int state = 0;
            byte b;

            byte[] reply = new byte[1];

            b = 0xEE;


            KeybComInterface.PurgeCom();

            KeybComInterface.WriteKeyboard(b);	// write command
            KeybComInterface.WriteKeyboard((byte)(y));
            KeybComInterface.WriteKeyboard((byte)(m));
            KeybComInterface.WriteKeyboard((byte)(d));
            KeybComInterface.WriteKeyboard((byte)(h));
            KeybComInterface.WriteKeyboard((byte)(mm));
            // The sum is done in int and cast to byte, keeping the low 8 bits. With y=1, m=2, d=3,
            // h=4, mm=5: 0xEE + 15 = 253, and 255 − 253 = 2.
            KeybComInterface.WriteKeyboard((byte)(0xff - (b + y + m + d + h + mm)));	// write checksum

            System.Threading.Thread.Sleep(25);

            state = KeybComInterface.ReadKeybBuffer(ref reply, 1);

        }

        /// <summary>
        /// Needs exactly seven characters, each a decimal digit. Anything else throws inside the
        /// try and returns false, and then nothing is sent.
        /// </summary>
        public bool SetCode(string code) {
            if (code.Length == 7) {
                byte[] value = new byte[7];

                try {
                    char[] ch = code.ToCharArray();
                    for (int i = 0; i < 7; i++) {
                        // Each character is converted through a one-character string, so '7'
                        // becomes 7 rather than its character code.
                        value[i] = (byte)Convert.ToInt16(ch[i] + "");
                    }
                    SetCode(value);
                    return true;
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// Expects at least seven bytes. It sends 0xAA, 0, the length 7, the seven digits and a
        /// checksum, then waits 200 ms before reading one reply byte.
        /// </summary>
        public void SetCode(byte[] c) {
            int state = 0;
            byte b;

            byte[] reply = new byte[1];

            b = 0xAA;

            KeybComInterface.PurgeCom();

            KeybComInterface.WriteKeyboard(b);	// write command
            KeybComInterface.WriteKeyboard(0);
            KeybComInterface.WriteKeyboard(7);	// code length
            KeybComInterface.WriteKeyboard(c[0]);
            KeybComInterface.WriteKeyboard(c[1]);
            KeybComInterface.WriteKeyboard(c[2]);
            KeybComInterface.WriteKeyboard(c[3]);
            KeybComInterface.WriteKeyboard(c[4]);
            KeybComInterface.WriteKeyboard(c[5]);
            KeybComInterface.WriteKeyboard(c[6]);
            // The 0 byte is left out of the checksum. For the code 0000000 it is 255 − (0xAA + 7)
            // = 255 − 177 = 78.
            KeybComInterface.WriteKeyboard((byte)(0xff - (b + 7 + c[0] + c[1] + c[2] + c[3] + c[4] + c[5] + c[6])));	// write checksum

            System.Threading.Thread.Sleep(200);

            state = KeybComInterface.ReadKeybBuffer(ref reply, 1);

        }

        /// <summary>
        /// True only when all seven code bytes are decimal digits 0..9, as SetCode writes them.
        /// </summary>
        public bool isCodeSet(){
            for (int i = 0; i < 7; i++) {
                if (rennoroCode[i] > 9)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sends 0xDD with checksum 0x22 and retries until a 7-byte reply passes the check. The
        /// loop never gives up, so the caller blocks until the board answers correctly.
        /// </summary>
        public void readDate() {
            int state = 0;
            byte b;
            int i;

            b = 0xDD;

            while (state == 0) {

                KeybComInterface.PurgeCom();

                KeybComInterface.WriteKeyboard(b);	 // write command
                KeybComInterface.WriteKeyboard((byte)(0xff-b));	 // write checksum

                System.Threading.Thread.Sleep(25);

                state = KeybComInterface.ReadKeybBuffer(ref timeBuffer, 7);

                if (state > 0) {
                    KeybComInterface.PurgeCom();
                    byte chk = 0;
                    // The low 8 bits of the sum of bytes 0..5 must equal 0xFF minus byte 6. For
                    // example, bytes 1..6 sum to 21, so byte 6 must be 234.
                    for (i = 0; i < 6; i++) {
                        chk += (byte)timeBuffer[i];
                    }
                    if (chk!=(byte)(0xff-timeBuffer[6]))
                        state = 0;

                }
            }

            SYSTEMTIME SystemTime;
            SystemTime = new SYSTEMTIME();

            // Reply order is two-digit year, month, day, hour, minute, second. Day of week is set
            // to 0.
            SystemTime.wYear = (ushort)(timeBuffer[0] + 2000);
            SystemTime.wMonth = (ushort)(timeBuffer[1]);
            SystemTime.wDayOfWeek = 0;
            SystemTime.wDay = (ushort)(timeBuffer[2]);
            SystemTime.wHour = (ushort)(timeBuffer[3]);
            SystemTime.wMinute = (ushort)(timeBuffer[4]);
            SystemTime.wSecond = (ushort)(timeBuffer[5]);
            SetSystemTime(ref SystemTime);


        }
        /// <summary>
        /// Command 0xCC asks for 7 code bytes. The reply's bytes 2 to 8 are the code and byte 9 is
        /// the checksum. This loops until valid, although rennoroCode is also copied from rejected
        /// replies along the way.
        /// </summary>
        public void readCode() {
            int state = 0;
            byte b;

            b = 0xCC;

            while (state == 0) {

                KeybComInterface.PurgeCom();

                KeybComInterface.WriteKeyboard(b);	// write command
                KeybComInterface.WriteKeyboard(0);
                KeybComInterface.WriteKeyboard(7);	// code length
                // 255 − (0xCC + 7) = 255 − 211 = 44. The 0 byte is not part of this checksum.
                KeybComInterface.WriteKeyboard((byte)(0xff - (b + 7)));	// write checksum

                System.Threading.Thread.Sleep(25);

                state = KeybComInterface.ReadKeybBuffer(ref codeBuffer, 10);

                if (state > 0) {
                    KeybComInterface.PurgeCom();
                    byte chk = 0;
                    // Only the seven code bytes at positions 2..8 are summed and checked against
                    // byte 9.
                    for (int j = 2; j < 9; j++) {
                        chk += (byte)codeBuffer[j];
                    }
                    if (chk != (byte)(0xff - codeBuffer[9]))
                        state = 0;
                }

                for (int i = 0; i < 7; i++) {
                    rennoroCode[i] = codeBuffer[2 + i];
                }
            }

        }

        /// <summary>
        /// Must be called with states 0, 1, 2 in order, because chkUartKbd carries the checksum
        /// from one state to the next. Each state purges the port before writing.
        /// </summary>
        public void TransmitLed(int state)
        {
            KeybComInterface.PurgeCom();
            if (state==0)
            {
                byte hd = 0x5a;
                KeybComInterface.WriteKeyboard(hd);	// write transmit address, command
                chkUartKbd = hd;
            }

            else if (state==1)
            {
                // The LED byte is copied once, so the value sent is also the value added to the
                // checksum.
                byte ledW = ledValue;
                KeybComInterface.WriteKeyboard((byte)(ledW & 0xFF));	// write leds data (led on/off)	
                chkUartKbd += ledW;
            }
            else if (state == 2)
            {
                // For example, with REC and HARM lit (0x09): 0x5A + 0x09 = 0x63, and 0xFF − 0x63 =
                // 0x9C is sent.
                byte chk = (byte)(0xff - chkUartKbd);
                KeybComInterface.WriteKeyboard(chk);	// write checksum        

                int val = KeybComInterface.ReadKeybBuffer(ref keyboardBuffer, 27);
                
				nCnt++;
				// A reply of any other length is counted in fail and skipped, leaving key, encoder
				// and fader state as they were.
				if (val == 24) {
					AnalizeBuffer();
				} else {
					fail++;
					DebugPrint.WriteLine("---- PANEL ERROR {0}", nCnt);
				}
			}

        }

        /// <summary>
        /// Changes only the state, so a slot later switched back to flashing takes its timing from
        /// FlashLed, BipLed or TwoBipLed again.
        /// </summary>
        private void SetLed(keyCode ledCode)
        {
            for (int i = 0; i < ledControl.Length; i++)
            {
                if (ledControl[i].code == ledCode)
                { 
                    ledControl[i].state = ledState.ON;
                    break;
                }
            }
        }

        /// <summary>
        /// Flashes until changed, since repeat −1 is never decremented: lit for 10 of every 20
        /// ledBlinkManage calls, which is 20 of every 40 scans.
        /// </summary>
        private void FlashLed(keyCode ledCode)
        {

            for (int i = 0; i < ledControl.Length; i++)
            {
                if (ledControl[i].code == ledCode)
                {
                    ledControl[i].state = ledState.FLASHING;
                    ledControl[i].runningCnt = 0;
                    ledControl[i].repeat = -1;
                    ledControl[i].period = 20;
                    ledControl[i].onTime = 10;
                    break;
                }
            }
        }

        /// <summary>
        /// Two blips: lit for 1 call of each 5-call period. After two periods repeat is 0 and the
        /// next call turns the LED OFF.
        /// </summary>
        private void TwoBipLed(keyCode ledCode) {

            for (int i = 0; i < ledControl.Length; i++) {
                if (ledControl[i].code == ledCode) {
                    ledControl[i].state = ledState.FLASHING;
                    ledControl[i].runningCnt = 0;
                    ledControl[i].repeat = 2;
                    ledControl[i].period = 5;
                    ledControl[i].onTime = 1;
                    break;
                }
            }
        }

        /// <summary>
        /// Short blips repeated until changed: lit for 3 of every 8 ledBlinkManage calls.
        /// </summary>
        private void BipLed(keyCode ledCode)
        {

            for (int i = 0; i < ledControl.Length; i++)
            {
                if (ledControl[i].code == ledCode)
                {
                    ledControl[i].state = ledState.FLASHING;
                    ledControl[i].runningCnt = 0;
                    ledControl[i].repeat = -1;
                    ledControl[i].period = 8;
                    ledControl[i].onTime = 3;
                    break;
                }
            }
        }


        /// <summary>
        /// The lamp goes dark at the next ledBlinkManage, which runs every second scan.
        /// </summary>
        private void ResLed(keyCode ledCode)
        {
            for (int i = 0; i < ledControl.Length; i++)
            {
                if (ledControl[i].code == ledCode)
                { 
                    ledControl[i].state = ledState.OFF;
                    break;
                }
            }
        }

        /// <summary>
        /// Discards whatever is waiting on the serial port.
        /// </summary>
        public void PurgeBuffer(){
            KeybComInterface.PurgeCom();
        }
    }
}
