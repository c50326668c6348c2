using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Rennoro {
	/// <summary>
	/// Drives the Wi-Fi adapter through AT commands; callers queue one command at a time with
	/// sendcommand, WiFiLoop sends it and collects the reply, and the getters poll the shared done
	/// flag and stringReceived.
	/// </summary>
	internal class NetworkConn {
		/// <summary>
		/// Values are cast straight from the numeric wifi_state the adapter reports, so the order
		/// of members must stay as it is; UNKNOWN is -1 so it never collides with a reported state.
		/// </summary>
		public enum NET_CONNECTION_STATE {
			HARDWARE_POWER_UP,
			HARDWARE_FAILURE,
			RADIO_TASK_TERMINATED_BY_USER,
			RADIO_IDLE,
			SCAN_IN_PROGRESS,
			SCAN_COMPLETE,
			JOIN_IN_PROGRESS,
			JOINED,
			ACCESS_POINT_STARTED,
			PROT_802_11_HANDSHAKE_COMPLETE,
			READY_TO_TRANSMIT_DATA,
			UNKNOWN = -1
		};

		public enum NET_STATE {
			UNPLUGGED,
			NOT_ASSOCIATED,
			ASSOCIATED,
			IP_NOT_AVAILABLE
		};
				
		public NETWORK_INFO ActualNet = new NETWORK_INFO();
		public ArrayList Networks;
		
		// Threads used for Wi-Fi communication
		bool commandReady = false;			// True if there is a command to execute
		string commandToExecute = "";		
		bool createFile = false;			// True if band download is in 'file' mode, false in 'memory' mode
		bool receiverIsRunning = false;		// True if Thread thread_wifi_download is running
		// Thread esecution state
		bool receiving = false;				// True if there is a command being executed
		bool done = false;					// True if a command has been executed

		bool isConnected = false;			// True if the Wi-Fi gateway is connected
		bool isClosed = true;				// True if the USB device is not connected (the pen is unplugged)
		bool stopDownload = false;			// Notify to the Thread thread_wifi_download to stop                                                                          
		int MEM_BLOCK = 16384;				// Length of the block read from the USB device, in bytes 
		int STEP = 2;						// Displaying update step, in blocks 
		int NUM_BUFFER = 10;				// Number of MEM_BLOCK buffers to allocate for the download Thread
		int timeout = 0;					// Used to count some timeouts (STEP) in the main Thread loop 
		int SLEEP_LOOP = 10;				// Maximum number of timeouts (STEP) before Whatchdog
		int totByteReceived = 0;			// Total number of received bytes
		int IndxBlk = 0;                    // Read block pointer
		int[] ComByteReceived;				// Array of the numbers of bytes per block
		byte[][] ComBlk;					// Array con i dati delle letture del dispositivo USB
		byte[] byteReceived;				// Buffer used for completing data transfer
		string stringReceived = "";			// Buffer string used for Wi-Fi GateWay commands

		int joinedCounter = 0;	// Counts the number of attempts to join the network
		int JOINED_THRESHOLD = 10; // Number of tries to join the network. When reached the USB device is reset

		public bool LedPen { set { sendcommand("+S.GPIOW=13," + (value == true ? "1" : "0")); } }
		/// <summary>
		/// True while a queued or running command is writing into a file rather than into
		/// stringReceived.
		/// </summary>
		public bool Download { get { return (receiving || commandReady) && createFile == true; } }		

		public bool PenConnected { 
			// Reading this property closes the port when the link is lost, so it also raises
			// Disconnected once.
			get { if (isConnected == false) Close();
				  return isConnected; }
		}

		public bool NetIsLinked {
			get { if (isConnected == false) return false;
				  return ActualNet.Associated; }
		}
		
		public bool NetIsJoined {
			get {
				if (isConnected == false) return false;
				// True only after JOINED_THRESHOLD polls without association; GetAssociatedNetwork
				// resets the counter when it reaches the threshold, so this is seldom seen true.
				return (joinedCounter >= JOINED_THRESHOLD && ActualNet.Associated == false);
			}
		}

		NET_CONNECTION_STATE state = NET_CONNECTION_STATE.UNKNOWN;

		FileStream downloadFile;

		Thread thread_wifi;			// Main thread
		Thread thread_wifi_download;// Download thread

		public NetworkConn(bool useHndshk) {
			Networks = new ArrayList();

			thread_wifi = new Thread(new ThreadStart(WiFiLoop));
			thread_wifi.Name = "WiFi";
			thread_wifi.Priority = ThreadPriority.Normal;

			// Inizializza buffer per download
			thread_wifi_download = new Thread(new ThreadStart(WiFiReceiver));
			thread_wifi_download.Name = "WiFi Downaload";
			thread_wifi_download.Priority = ThreadPriority.Highest;

			// Ten 16384-byte slots form a ring shared with WiFiReceiver; a count of 0 marks a slot
			// as free for the next read.
			ComByteReceived = new int[NUM_BUFFER];
			ComBlk = new byte[NUM_BUFFER][];
			for (int i = 0; i < NUM_BUFFER; i++)
				ComBlk[i] = new byte[MEM_BLOCK];
			// Holds STEP blocks, e.g. 2 x 16384 = 32768 bytes, which is as much as WiFiLoop copies
			// out per pass.
			byteReceived = new byte[MEM_BLOCK * STEP];
			// Only the main loop starts here; the download thread is created again for every
			// command in WiFiLoop.
			thread_wifi.Start();
		}

		event EndOfDownloadHandler eh;
		public event EndOfDownloadHandler EndOfDownload {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { eh += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { eh -= value; }
		}

		event ProgressHandler ei;
		public event ProgressHandler Progress {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ei += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ei -= value; }
		}

		event DisconnectHandler ej;
		public event DisconnectHandler Disconnected {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ej += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ej -= value; }
		}

		event NetStatusChangedHandler ek;
		public event NetStatusChangedHandler NetStatusChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ek += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ek -= value; }
		}


		public virtual void OnNetStatusChanged(int state) {
			intEventArgs e = new intEventArgs(state);
			if (ek != null)
				ek(this, e);
		}

		public virtual void OnDisconnect() {
			emptyEventArgs e = new emptyEventArgs();
			if (ej != null)
				ej(this, e);
		}

		public virtual void OnProgress(int bytes) {
			intEventArgs e = new intEventArgs(bytes);
			if (ei != null)
				ei(this, e);
		}

		public void StartDownload(FileStream file, string WebSite, string RemotePath) {
			downloadFile = file;

			// Must be set before sendcommand so WiFiLoop routes the reply into the file and raises
			// EndOfDownload.
			createFile = true;
			sendcommand("+S.HTTPGET=" + WebSite + "," + RemotePath);
		}

		public void StartPost(FileStream file, string WebSite, string RemotePath, string query) {
			downloadFile = file;

			createFile = true;
			sendcommand("+S.HTTPPOST=" + WebSite + "," + RemotePath + "," + query);
		}

		bool SetEcho(bool value) {
			if (!SetParameterAndCheck("localecho1", (value ? "1" : "0")))
				return false;
			return true;
		}

		public bool CheckHandshake() { // Called by main Thread.
			DebugPrint.WriteLine("Checking network...");
			// An empty command sends a bare "AT"; a lone "OK" reply proves the adapter answers.
			sendcommand("");
			return WellReceived();
		}

		public bool isMPenPlugged() {
			return !isClosed;
		}

		public bool PenConnect() {    // Called by main Thread.
			// The previous state is kept so NetStatusChanged fires only on a real change.
			bool prec = isConnected;

			isConnected = false;
			bool opened = WiFiComInterface.Connect();
			if (opened) {
				isClosed = false;
				DebugPrint.WriteLine("Wi-Fi COM open OK");

				isConnected = CheckHandshake();
				if (isConnected == false) {
					WiFiComInterface.Close();
				}
				string s = "+S.SCFG=console1_hwfc, 0";
				sendcommand(s);
			}

			DebugPrint.WriteLine("Wi-Fi is connect: " + isConnected);
			if (prec != isConnected) {
				joinedCounter = 0;
				OnNetStatusChanged(isConnected ? 1 : 0);
			}

			// Timeout set for reading and writing USB commands
			WiFiComInterface.SetTimeout(100, 300);

			SetEcho(false);					// Disable echoing
			LedPen = isConnected;			// Set the status LED
			return isConnected;
		}

		public bool SelectFromNetDetected(string SSID, string passw) {
			foreach (NETWORK_INFO ni in Networks) {
				// Matching is case-insensitive, but the SSID is sent as it was spelled in the scan
				// result.
				if (ni.SSID.ToLower() == SSID.ToLower()) {
					return SetNetwork(ni.SSID, passw);
				}
			}
			return false;
		}

		public bool SetNetwork(string SSID, string passw) {
			sendcommand("+S.SSIDTXT=" + SSID);
			if (!WellReceived()) return false;

			// A null or empty password selects an open network and clears any stored key.
			if (passw != null && passw != "") {
				// Set WiFi Protected Access encription mode
				if (!SetParameterAndCheck("wifi_wpa_psk_text", passw))
					return false;

				// A TKIP, B AES, C both TKIP and AES, Default B, values not case sensitive
				if (!SetParameterAndCheck("wifi_priv_mode", "2"))
					return false;
			}
			else {
				if (SetParameterAndCheck("wifi_wpa_psk_text", "") == false)
					return false;

				// 0=none, 1=wep64, 2=wpa, 3=wep128, 4=wpa2
				if (SetParameterAndCheck("wifi_priv_mode", "0") == false)
					return false;
			}

			// Set infrastructure mode
			if (!SetParameterAndCheck("wifi_mode", "1"))
				return false;

			// Save parameters
			if (!SaveOnKey())
				return false;

			// The adapter restarts after the saved settings; the two-second pause lets it come
			// back before the next command.
			KeyReset();
			System.Threading.Thread.Sleep(2000);

			return true;
		}

		public bool SaveOnKey() { // Guarda
			sendcommand("&W");
			return WellReceived();
		}

		public bool isDownloadStopped() {
			return stopDownload;
		}

		public void releaseDownloadStopped() {
			stopDownload = false;
		}
		
		public void setStopDownload() {
			stopDownload = true;
		}

		/// <summary>
		/// Producer side of the ring: fills slots in turn until an "OK\r\n" tail or several empty
		/// reads.
		/// </summary>
		void WiFiReceiver() {
			int hitEof = 0;			// Time out for the Wi-Fi Gateway
			int hitMax = 10;		// Maximum number of time outs
			bool stopDownloading = false;

			// The expected number of blocks to read
			IndxBlk = 0;
			receiverIsRunning = true;
			
			for (;;) {
				byte[] block = ComBlk[IndxBlk % NUM_BUFFER];

				// Wait for the data in this buffer has been read
				while (ComByteReceived[IndxBlk % NUM_BUFFER] != 0) {
					Thread.Sleep(10);
				}

				if (stopDownload) {
					WiFiComInterface.purge_com();
					break;
				}

				ComByteReceived[IndxBlk % NUM_BUFFER] = WiFiComInterface.ReadBuffer(ref block, MEM_BLOCK);
								
				// No data to read
				if (ComByteReceived[IndxBlk % NUM_BUFFER] == 0) {
					hitEof++;
					// Up to 10 empty reads are allowed before the first data, but only 3 once data
					// has started.
					if (hitEof > hitMax) {
						break;
					}
					else if (stopDownloading == true) {
						break;
					}
					Thread.Sleep(10);
					continue;
				}

				hitEof = 0;
				hitMax = 3;

				totByteReceived += ComByteReceived[IndxBlk % NUM_BUFFER];
               
				// Check the download completion (an abnormally partial block)
				if (ComByteReceived[IndxBlk % NUM_BUFFER] < MEM_BLOCK && ComByteReceived[IndxBlk % NUM_BUFFER] > 4) {
					stopDownloading = block[ComByteReceived[IndxBlk % NUM_BUFFER] - 4] == (byte)'O' &&
					block[ComByteReceived[IndxBlk % NUM_BUFFER] - 3] == (byte)'K' &&
					block[ComByteReceived[IndxBlk % NUM_BUFFER] - 2] == (byte)'\r' &&
					block[ComByteReceived[IndxBlk % NUM_BUFFER] - 1] == (byte)'\n';
				}
				
				//Update total byte number
				OnProgress(totByteReceived);

				// IndxBlk only grows; slots are addressed modulo NUM_BUFFER, e.g. block 13 lands
				// in slot 3.
				IndxBlk++;
				Thread.Sleep(10);
			}
			receiverIsRunning = false;
		}
		
		void WiFiLoop() {
			int bytes;
			
			for (;;) {
				// Starts a new download
				if (commandReady) {
					// Stale bytes are discarded so they are not mixed into the reply to the new
					// command.
					ClearBuffer();
					stringReceived = "";

					if (WriteCommand(commandToExecute)) {
						stringReceived = "";
						receiving = true;
						commandReady = false;
						totByteReceived = 0;

						// Start the thread to do the Wi-Fi data reading
						thread_wifi_download = new Thread(new ThreadStart(WiFiReceiver));
						thread_wifi_download.Name = "WiFi Download";
						thread_wifi_download.Priority = ThreadPriority.Normal;
						thread_wifi_download.Start();

						DebugPrint.WriteLine("READ RESPONSE USB WIFI");

						// The first batch is complete when IndxBlk reaches 2, i.e. blocks 0 and 1
						// have been read.
						int RdBlk = STEP;
						Thread.Sleep(20);
		
						for (;;) {
							// Waiting for the reading of 'STEP' blocks
							bytes = 0;

							while (IndxBlk < RdBlk && receiverIsRunning) {
								Thread.Sleep(20);
							}

							if (!receiverIsRunning) break;

							// Copies the STEP slots just filled and frees each one by zeroing its
							// count.
							for (int i = (RdBlk - STEP) % NUM_BUFFER; i <= (RdBlk - 1) % NUM_BUFFER; i++) {
								ComBlk[i].CopyTo(byteReceived, bytes);
								bytes = bytes + ComByteReceived[i];
								ComByteReceived[i] = 0;
							}

							if (createFile == true) {
								// Relocate data to file
								downloadFile.Write(byteReceived, 0, bytes);
							} else {
								char[] app = new char[bytes];
								for (int i = 0; i < bytes; i++) app[i] = (char)byteReceived[i];
								stringReceived += new string(app);
							}
							Thread.Sleep(2);
							RdBlk = RdBlk + STEP;
						}
                                                        
					    // Copy the remaining blocks
						for (int b = RdBlk - STEP; b < IndxBlk; b++) {
							int i = b % NUM_BUFFER;
							if (bytes + ComByteReceived[i] > byteReceived.Length) {
								FlushReceived(bytes);
								bytes = 0;
							}
							Array.Copy(ComBlk[i], 0, byteReceived, bytes, ComByteReceived[i]);
							bytes = bytes + ComByteReceived[i];
							ComByteReceived[i] = 0;
						}
						
						// On a stopped download the tail is not written, but EndOfDownload is
						// still raised.
						if (stopDownload && createFile) {
							downloadFile.Close();
							if (eh != null) eh(this, new emptyEventArgs());
						}
						else {
							// Update the file and send the EndOfDownload event to the view
							FlushReceived(bytes);
							if (createFile)
								downloadFile.Close();
							if (eh != null && createFile == true) eh(this, new emptyEventArgs());
						}
					} // if (WriteCommand(commandToExecute))

					createFile = false;
					receiving = false;
					done = true;
					// Holds off the watchdog for 40 idle passes of 200 ms, about 8 seconds, after
					// each command.
					timeout = SLEEP_LOOP * STEP * 2;
				}

				
				else if (timeout <= 0) { // Cyclic deadline for whatchdog
					byte[] xok = new byte[10];
					ClearBuffer();
					if (WriteCommand("")) {
						int j;
						for (j = 0; j < 2; j++) {
							int kk = WiFiComInterface.ReadBuffer(ref xok, 6);
							if (kk >= 6) break;
							DebugPrint.WriteLine(string.Format("WIFI : NO ANSWER"));
						}

						if (j == 2) {
							Close();
						}
						else {
							DebugPrint.WriteLine("Whatchdog ok, sleep.");
							timeout = SLEEP_LOOP;
						}
					}
				}
				else
					timeout--;
				
				Thread.Sleep(200);
			}
		}

		private void FlushReceived(int count) {
			if (createFile) {
				if (!stopDownload) downloadFile.Write(byteReceived, 0, count);
			}
			else {
				char[] app = new char[count];
				for (int i = 0; i < count; i++) app[i] = (char)byteReceived[i];
				stringReceived += new string(app);
			}
		}

		bool WriteCommand(string cmd) {
			string buffer;
			byte[] bufferByte;
			// Each command is prefixed with "AT" and ended with a carriage return.
			buffer = string.Format("AT{0}\r", cmd);
			bufferByte = new byte[buffer.Length];
						
			for (int i = 0; i < buffer.Length; i++)
				bufferByte[i] = (byte)buffer[i];

			// The WPA key is masked in the log; only this exact prefix is masked.
			if (cmd.Length > 0) DebugPrint.WriteLine(string.Format("WIFI Snd:{0}", cmd.StartsWith("+S.SCFG=wifi_wpa_psk_text") ? "AT+S.SCFG=wifi_wpa_psk_text,***\r" : buffer));
			return WiFiComInterface.WriteBuffer(bufferByte, buffer.Length);
		}

		public void ClearBuffer() {
			WiFiComInterface.purge_com();
		}

		public static int rateSignalByPower(int db) {
			int numLevel = 0;
			// Maps dBm to 0..200: -100 dBm gives 0, -60 dBm gives 80, which yields level 1 +
			// 240/100 = 3.
			int signalLevel = 2 * (db + 100);
			if (signalLevel >= 95) numLevel = 4;
			else if (signalLevel <= 15) numLevel = 0;
			else numLevel = 1 + signalLevel * 3 / 100;
			return numLevel;
		}

		// Scan : risposta: 'WIFI STAT: SCAN COMPLETE'; 
		// Per ogni rete:
		// WIFI STAT: 0 BSS, ch=06, sig=-053, sec=0x0009, ssid=''; AckScan
		void sendcommand(string command) {  // Called by main Thread.
			done = false;
			int i;

			// Cerca di release the thread_wifi
			for (i = 0; i < 100 && (commandReady || receiving); i++) {
				Thread.Sleep(100);
			}

			if (i >= 100)
				return;

			// Queues the command once the previous one has finished.
			done = false;
			commandToExecute = command;
			commandReady = true;

			// Queuing any command clears a pending stop request.
			stopDownload = false;
		}

		//4.3.6 Gateway Non Associated States
		public bool GetAssociatedNetwork() { // Called by main Thread
			bool bantAss = ActualNet.Associated;

			DebugPrint.WriteLine("***** Ricerca reti associate ***********");
			LedPen = true;

			// Resetting numTry at 20 keeps the loop polling while a join is still counting
			// towards JOINED_THRESHOLD.
			for (int numTry = 1; numTry <= 20; numTry++) {
				ActualNet.Clear();
				state = GetWiFiNetConnectionState();

				// Stato normale, rete ok
				if (state == NET_CONNECTION_STATE.READY_TO_TRANSMIT_DATA) {
					joinedCounter = 0;
					ActualNet.SSID = GetWiFiNetSSID();

					if (ActualNet.SSID == "") return false;

					bool isOK = GetWiFiInternalStatus("ip_ipaddr", ref ActualNet.IP);
					if (isOK == false)
						return false;
					else {
						string pow = "";
						isOK = GetWiFiPeersInfo("rx_rssi", ref pow);
						if (isOK == false) return false;
						// Signal strength comes from peer 0's rx_rssi, in dBm.
						ActualNet.power = Convert.ToInt32(pow);
					}

					ActualNet.Associated = true;
					LedPen = true;
					if (bantAss != ActualNet.Associated) OnNetStatusChanged(2);
					return ActualNet.Associated;
				}

				// Joined: attende oltre e poi resetta USB
				if (state == NET_CONNECTION_STATE.JOINED) {
					joinedCounter++;
					if (joinedCounter == JOINED_THRESHOLD) {
						Reset_USB();
						joinedCounter = 0;
						return false;
					}
				}

				// Non associato o proprietà ignoto
				else if (state == NET_CONNECTION_STATE.UNKNOWN || state == NET_CONNECTION_STATE.SCAN_COMPLETE) {
					// ex stato connesso
					if (bantAss != ActualNet.Associated) OnNetStatusChanged(1);
					// Gives up on the second unassociated poll, so one transient reading does not
					// fail.
					if (ActualNet.Associated == false && numTry >= 2) {
						return false;
					}
				}

				// In corso numerazione 
				else if (state == NET_CONNECTION_STATE.PROT_802_11_HANDSHAKE_COMPLETE) {
					joinedCounter++;
					if (joinedCounter == JOINED_THRESHOLD) {
						ActualNet.SSID = GetWiFiNetSSID();
						OnNetStatusChanged(3);
						joinedCounter = 0;
						return false;
					}
				}
				Thread.Sleep(250);
				if (numTry == 20 && (state == NET_CONNECTION_STATE.JOINED || state == NET_CONNECTION_STATE.PROT_802_11_HANDSHAKE_COMPLETE)) numTry = 1;
			}

			if (bantAss != ActualNet.Associated) OnNetStatusChanged(1);
			return false;
		}

		public void KeyReset() { //Reset
			sendcommand("+CFUN=1");
		}

		void ParseNetInfo(string s, ref NETWORK_INFO ni) {
			string[] tkns;
			int pos = s.IndexOf("CHAN:");

			// Lines without "CHAN:" leave ni unchanged.
			if (pos > 0) {
				s = s.Substring(pos + 5).Trim();
				tkns = s.Split(' ');
				ni.Channel = Convert.ToInt32(tkns[0]);
				
				// POWER-> +S.SCAN risposta: 'WIFI STAT: 0 BSS, ch=06, sig=-053, sec=0x0009, ssid=''
				pos = s.IndexOf("RSSI:");
				if (pos > 0) {
					s = s.Substring(pos + 5).Trim();
					tkns = s.Split(' ');
					ni.power = Convert.ToInt32(tkns[0]);
				}

				pos = s.IndexOf("SSID:");
				if (pos > 0) {
					s = s.Substring(pos + 5).Trim();
					tkns = s.Split('\'');
					// The SSID is the text between the first pair of single quotes.
					ni.SSID = tkns[1].Trim();
				}
				
				pos = s.IndexOf("CAPS:");
				if (pos > 0) {
					s = s.Substring(pos + 5).Trim();
					tkns = s.Split(' ');
					ni.Caps = tkns[0];
					s = s.Substring(tkns[0].Length);
				}
				ni.Encrypt = s.Trim();
			}
		}

		public int Scan() { // Called by main Thread
			DebugPrint.WriteLine("***** Ricerca altre reti ***********");
			SetEcho(false);
			Networks.Clear();
			sendcommand("+S.SCAN");

			int i;
			for (i = 0; i < 1000 && !done; i++)
				Thread.Sleep(10);

			if (i >= 1000)
				return 0;

			string[] lns = stringReceived.Split('\n');                        
			for (i = 0; i < lns.Length; i++) {
				DebugPrint.WriteLine(lns[i]);
				int pos = lns[i].IndexOf("BSS");

				if (pos >= 0) {
					NETWORK_INFO ni = new NETWORK_INFO();
					ParseNetInfo(lns[i], ref ni);
					Networks.Add(ni);
				}
				else if (lns[i] == "OK")
					break;
			}

			// Sorting depends on NETWORK_INFO's own comparison.
			Networks.Sort();
			return Networks.Count;
		}

		bool GetWiFiInternalInfo(string command, string register, ref string val) {
			val = "";

			sendcommand("+" + command + "=" + register.Trim().ToLower());
			int i;
			for (i = 0; i < 1000 && !done; i++)
				Thread.Sleep(10);

			if (i >= 1000)
				return false;

			string[] lns = stringReceived.Split('\n');
			for (i = 0; i < lns.Length; i++) {
				string rr = register.Trim().ToLower();
				// Peer registers such as "0,rx_rssi" are reported as "0.rx_rssi", so the comma is
				// replaced to match.
				if (command == "S.PEERS" && rr.Length > 2 && rr[1] == ',')
					rr = rr.Replace(',', '.');
				// Reply lines have the form "#  name = value"; field 1 is the name and field 2 the
				// value.
				string[] dd = lns[i].Split('#', '=', '\r');
				if (dd.Length > 2 && dd[1].Trim().ToLower() == rr) {
					val = dd[2];
					return true;
				}
			}
			return false;
		}

		public NET_CONNECTION_STATE GetWiFiNetConnectionState() {
			// Gets the Wi-Fi radio and Wi-Fi Protected Access (WPA) state of Radio0
			string reg = "";

			bool ok = GetWiFiInternalStatus("wifi_state", ref reg);
			if (!ok) return NET_CONNECTION_STATE.UNKNOWN;
			// A non-numeric reply throws here instead of giving UNKNOWN.
			return (NET_CONNECTION_STATE)Convert.ToInt32(reg);
		}

		public void Reset_USB() {
			sendcommand("+S.SSIDTXT=\"\"");
			sendcommand("+S.SCFG=wifi_wpa_psk_text,\"\"");
			sendcommand("&W");

			KeyReset();
		}
		
		bool GetWiFiInternalStatus(string register, ref string val) {
			return GetWiFiInternalInfo("S.STS", register, ref val);
		}

		bool GetWiFiInternalConfig(string register, ref string val) {
			return GetWiFiInternalInfo("S.GCFG", register, ref val);
		}

		bool GetWiFiPeersInfo(string register, ref string val) {
			return GetWiFiInternalInfo("S.PEERS", "0," + register, ref val);
		}
		public bool Close() {
			if (isClosed == false) {
				WiFiComInterface.Close();
				isClosed = true;
				isConnected = false;
				if (receiving == true) { // sospende eventuale download
					if (downloadFile != null)
						downloadFile.Close();
					receiving = false;
				}

				joinedCounter = 0;
				ActualNet.Clear();
				OnDisconnect();
				OnNetStatusChanged(0);
				return true;
			}
			return false;
		}

		// Normalmente SaveOnKey diventa inutile qui: si saveonkey alla fine
		// Eventi OK chiamare KeyReset
		public bool SetParameterAndCheck(string param, string value) {
			SetParameter(param, value);
			return WellReceived();
		}

		public string GetWiFiNetSSID() {
			string temp = "", erg = "";
			if (GetWiFiInternalConfig("wifi_ssid", ref temp)) {
				// The SSID comes back as colon-separated hex bytes; a 00 byte ends it.
				string[] parts = temp.Trim().Split(':', '\r');
				for (int i = 0; i < parts.Length; i++) {
					int cc = Convert.ToInt32(parts[i], 16);
					if (cc == 0) break;
					erg += (char)cc;
				}
			}
			return erg;
		}

		// Sends a command to Wi-Fi Gateway for setting a parameter
		public void SetParameter(string param, string value) {
			sendcommand("+S.SCFG=" + param + "," + value);
		}

		// waits for an acknowledgament and checks if it is positive.
		public bool WellReceived() {
			int i; // TimeOut 5 sec.
			// Polls 100 times at 50 ms, about 5 seconds, for the command to finish.
			for (i = 0; i < 100 && !done; i++)
				Thread.Sleep(50);
			if (i == 100) return false;

			// Only a reply that is exactly "OK" after removing line breaks counts as success.
			string rec = stringReceived.Replace("\r\n", "");
			if (rec.ToUpper() == "OK")
				return true;
			return false;
		}
	} // Wifi
}
