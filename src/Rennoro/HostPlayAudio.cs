using System;
using System.Runtime.InteropServices;

namespace Rennoro
{
	/// This object is under Mp3Player.dll module
	/// This module must be built by the C++ project called Mp3Player
	public class HostPlayAudio
	{
		// interface to the dll with external calls
		[DllImport("Mp3Player.dll", EntryPoint = "init")]
		private static extern int init();
		[DllImport("Mp3Player.dll", EntryPoint = "pause")]
		private static extern int pause();
		[DllImport("Mp3Player.dll", EntryPoint = "stop")]
		private static extern int stop();
		[DllImport("Mp3Player.dll", EntryPoint = "run")]
		private static extern int run();
		[DllImport("Mp3Player.dll", EntryPoint = "play")]
		private static extern int play(char[] ptr);
		[DllImport("Mp3Player.dll", EntryPoint = "isPlaying")]
		private static extern bool isPlaying();
		[DllImport("Mp3Player.dll", EntryPoint = "release")]
		private static extern void release();

		bool active;    //monitors the start() has been called (but not yet stopped)
		

		public bool IsPlaying 
		{
			get 
			{
				if (!active)
					return false;
				return isPlaying();
			}
		}

		/// PUBLIC
		/// start playing
		/// returns true if player can start (i.e. dll is found)
		public bool Run() 
		{
			// active is set only when run returns exactly 1; IsPlaying then reports false without
			// calling the library while inactive.
			active = (run()==1)? true : false;
			return (active);
		}

		/// PUBLIC
		/// play is called when you want to play the song
		/// return true if player starts playing correcly (e.g. DLL is present and file found)
		public bool Play(string nameFile)
		{
			// The extra 10 chars leave room for the terminating '\0' that String2Char writes after
			// the copied text.
			char[] str = new char[nameFile.Length+10];
			String2Char(nameFile, str);
			return (play(str)==1)?true:false;		
		}
		/// Convert String to Char[] -- returns the string length
		private static int String2Char(string s, char[] c) 
		{ 	
			int j;
			if (s==null) 
				return 0;

			for (j=0; j<s.Length && j<c.GetLength(0); j++)
				c[j] = (char)s[j];
			// This write needs c to be longer than s; if the loop stopped at the end of c, j would
			// equal c's length and this would go past the end.
			c[j]='\0';
			return j;
		}

		/// PUBLIC
		/// Stop playing
		/// Returns true if stop was successful
		public bool Stop()
		{		   
			active = false;
			return (stop()==1)?true:false;	
		}

		/// PUBLIC
		/// Prepares the system for the end
		public void Release()
		{
			release();
		}

		/// <summary>
		/// PUBLIC
		/// Pause
		/// </summary>
		public bool Pause()
		{
			return (pause()==1)?true:false;	
		}

		/// Constructor 
		/// initializes the player		
		public HostPlayAudio() 
		{			
			// The return value of init is ignored, so a failed init is only seen later through Run
			// or Play.
			init();
		}
	}
	
} // namespace
