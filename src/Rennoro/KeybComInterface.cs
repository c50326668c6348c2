/*
 * Thin static wrappers over the native library's keyboard serial port: open at 38400 baud, close,
 * purge, write one byte and read a buffer. Each public method calls its native function directly
 * and returns its result unchanged, except WriteKeyboard, which discards the success flag.
 */
using System;
using System.Runtime.InteropServices;
using GUI;


namespace Rennoro
{
    public class KeybComInterface
    {
	// openKeyboardCom
	[DllImport("ComDLL.dll")] 
		public static extern int open_keyb_com(int baud);


	// closeKeyboardCom
	[DllImport("ComDLL.dll")] 
		private static extern void close_keyb_com();


	// writeKeyboard
	[DllImport("ComDLL.dll")] 
		private static extern bool write_byte_keyboard(byte b);


	// readKeyboard
	[DllImport("ComDLL.dll")] 
		private static extern char read_byte_keyboard();

	// keyboard_buffer
	[DllImport("ComDLL.dll")] 
		private static extern int read_buffer_keyboard(byte[] buffer, int numOfBytes);

	// purgeCom
	[DllImport("ComDLL.dll")] 
		private static extern int purge_keyb_com();

	static Object thisLock = new Object();

	// openKeyboardCom
	public static int OpenKeyboard()
	{
		return open_keyb_com(38400);
	}

		    
	// closeKeyboardCom
	public static void CloseKeyboardCom()
	{
		close_keyb_com();
	}
	// writeKeyboard
	public static void WriteKeyboard(byte b)
	{

		write_byte_keyboard(b);
	
	}

	// purgeCom
	public static int PurgeCom()
	{
		return purge_keyb_com();
	}

	// keyboard_buffer
	public static int ReadKeybBuffer(ref byte[] buffer, int count)
	{
		// Returns the native read count. buffer must hold at least count bytes.
		return read_buffer_keyboard(buffer, count);
	}
    

    }
}
