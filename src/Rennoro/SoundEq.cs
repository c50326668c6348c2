using System;

/// <summary>
/// 4.3 sound
/// </summary>
namespace Rennoro {
	/// <summary>
	/// Holds three equalizer gains (low, mid, high), kept in sync with a 3-byte buffer owned by the
	/// caller.
	/// </summary>
	public class SoundEq {
		public EqValues Eq;
		private byte[] soundEqGain;
		private SaveDelegate saveHandler;
		public delegate void SaveDelegate(byte[] buffer);

		event EqChangedHandler eo;
		public event EqChangedHandler Eq2Send {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { eo += value; }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { eo -= value; }
		}

		// Invoked when a new equalization level has been setted
		protected virtual void OnEq2Send(emptyEventArgs e) {
			if (eo != null)
				eo(this, e);
		}

		/// <summary>
		///  Restore the equalization settings from buffer
		/// </summary>
		/// <param name="buffer">Parameters from the Audio section of the file UserMusic.xml</param>
		public SoundEq(byte[] buffer, SaveDelegate saveFunc) {
			// The buffer must have exactly three bytes, in the order low, mid, high.
			if (buffer == null)
				throw new System.Exception("invalid param: buffer required");

			if (buffer.Length != 3)
				throw new System.Exception("invalid param: buffer lenght must be 3");

			// The caller's array is kept, not copied, so SaveActualEq writes back into it.
			soundEqGain = buffer;
			saveHandler = saveFunc;

			Eq = new EqValues();
			Eq.Low = soundEqGain[0];
			Eq.Mid = soundEqGain[1];
			Eq.High = soundEqGain[2];
		}

		public void reloadParameters() {
			// Discards unsaved changes in Eq and reloads the last saved gains.
			Eq = new EqValues();
			Eq.Low = soundEqGain[0];
			Eq.Mid = soundEqGain[1];
			Eq.High = soundEqGain[2];
		}

		// Send the actual equalization level to the device
		public void SendEq() {
			emptyEventArgs e = new emptyEventArgs();
			OnEq2Send(e);
		}

		// Save the actual paramters into the Audio section of file UserMusic.xml
		public void SaveToDisk() {
			SaveActualEq();
		}

		// Equalization levels from values in Eq to soundEqGain array (buffer)
		public void SaveActualEq() {
			soundEqGain[0] = Eq.Low;
			soundEqGain[1] = Eq.Mid;
			soundEqGain[2] = Eq.High;
			if (saveHandler != null) {
				// The same shared 3-byte array is passed to the handler every time.
				saveHandler(soundEqGain);
			}
		}

	} //sound
}
