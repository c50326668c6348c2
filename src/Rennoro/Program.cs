using System;
using System.Runtime.InteropServices;
using System.IO;
using System.IO.Ports;

namespace Rennoro
{
	/// <summary>
	/// Static wrapper over the native ComDLL serial functions. Only one WiFi port is handled for
	/// the whole process.
	/// </summary>
	public class WiFiComInterface
	{
		public const int WiFiBaudRate = 921600;
		public static int LastError = 0;

		[DllImport("ComDLL.dll")]
		extern private static Int32 open_wifi_com(Int32 baud);
		[DllImport("ComDLL.dll")]
		extern private static Int32 close_wifi_com();
		[DllImport("ComDLL.dll")]
		extern private static Int32 write_byte_wifi(byte b);
		[DllImport("ComDLL.dll")]
		extern private static Int32 read_wifi_byte();
		[DllImport("ComDLL.dll")]
		extern private static Int32 purge_wifi_com();
		[DllImport("ComDLL.dll")]
		extern private static Int32 write_wifi_buffer(byte[] buffer, int numOfBytes, int offset);
		[DllImport("ComDLL.dll")]
		extern private static Int32 read_buffer_wifi(byte[] buffer, int numOfBytes);
		[DllImport("ComDLL.dll")]
		extern private static Int32 set_wifi_timeout(int msec1, int msec2);
		[DllImport("ComDLL.dll")]
		extern private static void disable_send_wifi();
		[DllImport("ComDLL.dll")]
		extern private static void enable_send_wifi();
		/////////////////////////////////////////////////////////////////////////////////////////// end of DLL function ///////////////////////////////////////////////////////
		public static bool Connect()
		{
			// The native open returns 0 on failure; any other value counts as connected.
			if(open_wifi_com(WiFiBaudRate) == 0)
				return false;
			return true;
		}
		public static int SetTimeout(int millisec1, int millisec2)
		{
			return set_wifi_timeout(millisec1, millisec2);
		}
		public static int WriteByte(byte b)
		{
			
			return write_byte_wifi(b);
		}
		public static bool ReadByte(ref byte b)
		{
			int res;
			b = 0;

			res = read_wifi_byte();
			// A negative result is a native error code. It is stored as a positive number in
			// LastError, and b stays 0.
			if(res < 0)
			{
				LastError = -res;
				return false;
			}
			else
			{
				LastError = 0;
				b = (byte)res;
				return true;
			}
			
		}
		public static int ReadBuffer(ref byte[] buffer, int count)
		{
			return read_buffer_wifi(buffer, count);
		}
		public static int Close()
		{
			return close_wifi_com();
		}
		public static int purge_com()
		{
			return purge_wifi_com();
		}
		public static bool WriteBuffer(byte[] s, int len)
		{
			int val;
			val = write_wifi_buffer(s, len, 0);

			// Writes always start at offset 0. A zero or negative count of written bytes is
			// reported as failure.
			if(val <= 0)
				return false;

			return true;
		}
		public static bool ExistWiFiCom()
		{
			string[] com_names = SerialPort.GetPortNames();

			foreach(var name in com_names)
			{
				// The module is only detected on COM4; the same module on any other port is not
				// found.
				if(name == "COM4")
					return true;
			}

			return false;
		}
		/// <summary>
		/// The flag is inverted: true disables sending and false enables it.
		/// </summary>
		public static void SetGrantTxData(bool v)
		{
			if(v == false)
				enable_send_wifi();
			else
				disable_send_wifi();
		}	
	}

	/// <summary>
	/// The song shop's part of Program. Nothing in this version creates the web forms, the
	/// network connection or the user, so these fields stay null until something does.
	/// </summary>
	partial class Program
	{
		public static NetworkConn networkConn;
		public static UserInfos user;
		public static WebForm webForm;
		public static HeaderWebForm headerwebform;
		public static DownloadInfoForm downloadInfoForm;
		/// <summary>
		/// Whether the file being downloaded was already in the library, as told to setFileDownload.
		/// </summary>
		public static bool fileExists;

		private static GUI.GUIPanel iconSearch, iconCheck, wifiPowerIcon, searchWebBtn;

		public static void showWebForm()
		{
			webForm.Show();
		}
		/// <summary>
		/// With openDownload the download page is opened on si, and with load si is loaded too.
		/// </summary>
		public static void showWebForm(bool openDownload, bool load, SongInfos si)
		{
			webForm.Show();
			if (openDownload)
				webForm.openDownload(si, load);
		}
		public static void hideWebForm()
		{
			webForm.Hide();
		}
		public static void showAccountForm()
		{
			if (!webForm.isVisible())
				webForm.Show();
			webForm.openAccount();
		}

		/// <summary>
		/// The shop's request key is not in this version: nothing is encrypted and the request
		/// is sent empty, so the shop grants nothing.
		/// </summary>
		public static string crypt(string request)
		{
			return "";
		}
		/// <summary>
		/// The shop's signing key is not in this version, so no signature can be checked and
		/// nothing is accepted: the result is always empty, as for a bad signature.
		/// </summary>
		public static string verifySign(string signed)
		{
			return "";
		}
		/// <summary>
		/// Subscription MIDI files (.XMID) need the shop's key to be decrypted; it is not in this
		/// version, so no file is given back and the song is not played.
		/// </summary>
		public static string checkSubMidi(string path)
		{
			return "";
		}
		/// <summary>
		/// Subscription MP3 files (.XMP3): as checkSubMidi, the decryption is refused.
		/// </summary>
		public static bool initializeDecrypt()
		{
			return false;
		}

		/// <summary>
		/// "a=1&b=2" gives { {"a","1"}, {"b","2"} }; a pair without '=' gets an empty value.
		/// </summary>
		public static string[,] parseQueryString(string query)
		{
			string[] pairs = query.Split('&');
			string[,] props = new string[pairs.Length, 2];
			for (int i = 0; i < pairs.Length; i++)
			{
				int eq = pairs[i].IndexOf('=');
				props[i, 0] = eq < 0 ? pairs[i] : pairs[i].Substring(0, eq);
				props[i, 1] = eq < 0 ? "" : pairs[i].Substring(eq + 1);
			}
			return props;
		}
		/// <summary>
		/// The value of the first pair named key, or "" when there is none.
		/// </summary>
		public static string getValue(string[,] props, string key)
		{
			for (int i = 0; i < props.GetLength(0); i++)
				if (props[i, 0] == key)
					return props[i, 1];
			return "";
		}

		public static void setFileDownload(string url, string titolo, int size, bool fileDownloaded)
		{
			fileExists = fileDownloaded;
			webForm.setFileDownload(titolo, size);
			webForm.openDownloading();
		}
		public static void networkConn_Progress(object sender, intEventArgs e)
		{
			webForm.setProgress(e.Sel);
		}
		/// <summary>
		/// End of a bought song's download, written straight to its place: the song is added to
		/// the library unless it was already there, as DownloadInfoForm does for MIDI files.
		/// </summary>
		public static void webConn_EndDownload(object sender, downloadEventArgs e)
		{
			((WebConn)sender).EndDownload -= new EndDownloadHandler(webConn_EndDownload);
			networkConn.Progress -= new ProgressHandler(networkConn_Progress);
			SongInfos s = e.songDownloaded;
			if (e.Ok)
				addDownloadedSong(s.path, e.fileExists, ref s);
			webForm.endDownload(s);
		}
		/// <summary>
		/// End of a subscription song's download, which goes to \Temp\0_NAME: the file is moved
		/// to the download folder as NAME and added like webConn_EndDownload.
		/// </summary>
		public static void webConn_EndDownloadSplit(object sender, downloadEventArgs e)
		{
			((WebConn)sender).EndDownload -= new EndDownloadHandler(webConn_EndDownloadSplit);
			networkConn.Progress -= new ProgressHandler(networkConn_Progress);
			SongInfos s = e.songDownloaded;
			if (e.Ok)
			{
				string path = Path.Combine(mediaBrowser.DownloadSongPath, Path.GetFileName(s.path).Substring(2));
				if (File.Exists(path))
					File.Delete(path);
				File.Move(s.path, path);
				addDownloadedSong(path, e.fileExists, ref s);
			}
			webForm.endDownload(s);
		}
		private static void addDownloadedSong(string path, bool exists, ref SongInfos si)
		{
			if (!exists)
			{
				si = new SongInfos();
				database.AddSongInfo2Db(path, ref si);
				database.RegenAllSupportTables();
				ExtractInterface.InsertInfos(si, false);
				database.copyDatabaseToDisk();
			}
			mediaBrowser.modified = true;
			mediaBrowser.clearCache();
		}

		/// <summary>
		/// Icon strips of the shop's song lists: the library's song icons, as ListCellSearch has
		/// them, plus the search and downloaded marks.
		/// </summary>
		public static GUI.GUIPanel getIconDef() { return skinPanel(ref ListCellSearch.iconsDef, "library_icon_def_?.png", 1000, 50, 32, 26, 9, true); }
		public static GUI.GUIPanel getIconSel() { return skinPanel(ref ListCellSearch.iconsSel, "library_icon_sel_?.png", 1000, 80, 32, 26, 9, true); }
		public static GUI.GUIPanel getIconSearch() { return skinPanel(ref iconSearch, "library_icon_search_?.png", 1000, 110, 32, 26, 9, true); }
		public static GUI.GUIPanel getIconCheck() { return skinPanel(ref iconCheck, "check_icon_?.png", 1000, 140, 46, 44, 3, true); }
		/// <summary>
		/// Frames 0 to 4 as NetworkConn.rateSignalByPower rates the signal; the image AccountForm
		/// shows for the Wi-Fi row.
		/// </summary>
		public static GUI.GUIPanel getWifiPowerIcon() { return skinPanel(ref wifiPowerIcon, "wifi_signal_?.png", 1000, 190, 46, 44, 6, false); }
		public static GUI.GUIPanel getSearchWebBtnPanel() { return skinPanel(ref searchWebBtn, "butt_search_?.png", 1000, 240, 52, 52, 3, true); }
	}
}
