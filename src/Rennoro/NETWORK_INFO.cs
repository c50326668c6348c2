using System;
using System.Windows.Forms;







namespace Rennoro 
{
	//dati delle reti wi-fi 
	public class NETWORK_INFO : IComparable
	{		
		public String SSID;
		public int 	power;
		public String Join;
		public String Mode;
		public String Encrypt;
		public String IP;
		public int Channel;
		public String Caps;
		public bool Associated;


		public void Clear()
		{
			SSID = "";
			// MinValue marks an unknown power so that it sorts last.
			power = int.MinValue;
			Join = "";
			Mode = "";
			Encrypt = "";
			IP = "";
			Channel = 0;
			Caps = "";
			Associated = false;
		}

		public NETWORK_INFO()
		{
			Clear();
		}

		public int CompareTo(Object obj) 
		{ 
			NETWORK_INFO pi2= (NETWORK_INFO) obj; 
			// Higher power sorts first; CompareTo keeps int.MinValue in order without overflow.
			int sub=pi2.power.CompareTo(power); 
			return sub; 
		} 		
	}

}
