/*
 * Keeps the ordered list of slideshow image names, together with the seconds per image, whether
 * song text stays visible, and the transition, all stored in slideshow.DAT in the application
 * folder. salva saves every change at once, in the same format the constructor reads.
 * play_slideshow starts a background thread that shows the image at the given index, then moves
 * one step forward each period, wrapping around, until stop_slideshow clears the flag. List edits
 * and the thread's advance share a lock on the list.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Text;
using GUI;

namespace Rennoro
{
	//Gestisce l'elenco slideshow per la playlist attiva
	internal class Slideshow
	{
		public enum Transition
		{
			FADE,
			SCROLL,
			NONE
		}

		public Slideshow()
		{
			//legge la lista dalla memoria
			StreamReader stream = null; 
			listaImages=new ArrayList();

			// Format: the first nonempty line is "seconds|text flag|transition", e.g. "60|1|FADE",
			// and each following nonempty line is an image name. Splitting on both \r and \n
			// leaves empty entries for CRLF, and those are skipped.
			try {
				stream=new StreamReader(System.IO.Path.Combine(MediaBrowser.ApplicationPathDir,"slideshow.DAT"),System.Text.Encoding.UTF8);
				
				string[] line2;
				string data = stream.ReadToEnd();
				string[] lines = data.Split(new char[] {'\n','\r'});
				int count = 0;
				foreach (string l in lines) 
				{
					if(l==null || l.Equals(""))
						continue;
				
					if(count==0){
						//legge settingsslideshow
						line2=l.Split(new char[] {'|'});
						nsec=int.Parse(line2[0]);
						// The transition name is matched without regard to case.
						trans=(Transition)Enum.Parse(typeof(Transition),line2[2],true);
						text = (line2[1] != "0");
						count++;
					}else if(!l.Equals(""))
						listaImages.Add(l);
				}
				stream.Close();
			}catch(System.Exception)
			{
				if(stream!=null) stream.Close();
				// Any failure, such as a missing file or a bad first line, rewrites the file from
				// the current fields: the defaults plus whatever was parsed before the error.
				salva();
			}
		}
		
		

		public void addImage(string img) {
			listaImages.Add(img);
			salva();
		}


		public int getDuration()
		{
			return nsec;
		}
		
		public void setDuration(int n)
		{
			nsec=n;
			salva();
		}

		public Transition getTransition()
		{
			return trans;
		}
		
		public void setTransition(Transition n)
		{
			trans=n;
			salva();
		}

		public bool getTextallowed()
		{
			return text;
		}

		public void setTextallowed(bool n)
		{
			text=n;
			salva();
		}

		public void salva()
		{
			StreamWriter sw;
			string st="";
			st=nsec+"|"+((text)?"1":"0");
			st+="|"+trans+"\n";

			for(int i=0;i<listaImages.Count;i++)
				st+=listaImages[i]+"\n";

			sw=new StreamWriter(System.IO.Path.Combine(MediaBrowser.ApplicationPathDir,"slideshow.DAT"),false,System.Text.Encoding.UTF8);
			sw.Write(st);
			sw.Close();			
		}
		
		public bool isPlaying() 
		{
			return isplaying;
		}
		public void play_slideshow(int i) 
		{
			currentIndex = i;
			// With text turned off, the karaoke text on the TV output is hidden for the slideshow.
			if (!text) {
				Program.tvOutView.karaokeTV.setVisible(false); 
				Program.tvOutView.karaokeTV.draw();				
			}
			Thread slThread = new Thread(new ThreadStart(slideshowOn)); 
			slThread.Name = "slideshow"; 
			slThread.Start();         			
		}

		private void slideshowOn() 
		{	
			isplaying = true;
			int startT = Environment.TickCount;
			
			if(listaImages.Count == 0)
				return;
									
			Program.browserMediaForm.setImageSlideshow(System.IO.Path.Combine("\\SDMemory\\Images\\",(string)listaImages[currentIndex]), currentIndex);

			while (isplaying) 
			{
				Thread.Sleep(1000);
				// The check runs once per second, so the image changes on the first wake-up after
				// nsec seconds have passed.
				if(Environment.TickCount-startT > nsec*1000) 
				{
					startT=Environment.TickCount;
					string img = null;
					int idx = -1;
					lock(listaImages) {
						if(listaImages.Count > 0) {
							// The next index wraps around: with 3 images and current index 2 it
							// goes to 0. The display call happens outside the lock.
							idx = (currentIndex + 1) % listaImages.Count;
							img = (string)listaImages[idx];
							currentIndex = idx;
						}
					}
					if(img != null)
						Program.browserMediaForm.setImageSlideshow(System.IO.Path.Combine("\\SDMemory\\Images\\",img), idx);
				}
			}
		}
				

		public void stop_slideshow() 
		{
			currentIndex = -1;
			// The thread sees the cleared flag within about a second and leaves its loop.
			isplaying = false;
		}


		//elimina immagine e cancella file
    	public void deletePath(string name)
    	{
			int i;

			lock(listaImages) {
			for(i = 0;i < listaImages.Count; i++) {
				if(((string)listaImages[i]).Equals(name))
				{
					listaImages.RemoveAt(i);
					// Stepping back rechecks the element that shifted into slot i, so every
					// matching entry is removed.
					i--;
				}
			}
			}
			salva();
		}

		public void deleteImage(int i)
        {
			lock(listaImages) {
				listaImages.RemoveAt(i);
			}
			salva();
		}
		
		public SongInfos getImage(int i)
		{
			SongInfos si = new SongInfos();
			
			// Only the upper bound is checked; for an index past the end the empty SongInfos is
			// returned.
			if(i < listaImages.Count) {
				Program.mediaBrowser.GetSongInfo((string)listaImages[i], ref si);
				si.type=EntryType.File;
				si.format = 5;
			}
			return si;
		}

		public int getCurrentIndex()
		{
			return currentIndex;
		}

		public void changeImagePosition(int pos, int mod)
		{
			//mod>0 scorre un precedente indietro, mod<0 scorre un successivo in avanti
			lock(listaImages) {
			// Moves the item by mod places. With [A,B,C,D], pos 0 and mod 2, inserting at 3 gives
			// [A,B,C,A,D] and removing index 0 gives [B,C,A,D]. With pos 3 and mod -2, inserting
			// at 1 gives [A,D,B,C,D], then the original, now at pos+1, is removed, giving
			// [A,D,B,C]. A mod of 0 leaves the list unchanged.
			if(mod>0){
				listaImages.Insert(pos+mod+1,listaImages[pos]);
				listaImages.RemoveAt(pos);
			}else{
				listaImages.Insert(pos+mod,listaImages[pos]);
				listaImages.RemoveAt(pos+1);
			}
			}
			salva();
		}

		public int getImageNum()
        {
			return listaImages.Count;
		}

	
		
		
		private ArrayList listaImages;
		/// <summary>
		/// Seconds each image stays on screen.
		/// </summary>
		private int nsec=60;
		private Transition trans;
		private bool text=true;
		private bool isplaying=false;
        /// <summary>
        /// -1 when no slideshow is running.
        /// </summary>
        private int currentIndex = -1;
	}
}
