/*
 * Three EventArgs types each carry a payload fixed at construction and exposed only through
 * getters: a Panel.keyCode, a slider name with its byte value, or an integer encoder value.
 */
using System;

namespace Rennoro
{
	/// <summary>
	/// Description of keyboardEventArgs.
	/// </summary>
	public class keyboardEventArgs : EventArgs
	{
		Panel.keyCode locCode;
		public keyboardEventArgs(Panel.keyCode code)
		{
			locCode = code;
		}
		public Panel.keyCode Code {
			get {
				return locCode;
			}
		}
	}
	public class sliderEventArgs : EventArgs
	{
		string _name;
		byte _value;
		/// <summary>
		/// The byte parameter limits a slider value to the range 0 to 255.
		/// </summary>
		public sliderEventArgs(string name, byte val)
		{
			_name = name;
			_value = val;
		}
		public string Name {
			get {
				return _name;
			}
		}
		public byte Value {
			get {
				return _value;
			}
		}
	}
	public class encoderEventArgs : System.EventArgs
	{
		int _n;
		public encoderEventArgs (int n)
		{
			_n = n;
		}
		public int Value {
			get {
				return _n;
			}
		}
	}
}
