using System;
using System.Runtime.InteropServices;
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
}
