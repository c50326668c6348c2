/*
 * Keeps the song catalogue in a SQL Server Compact file. The file is copied to a RAM file on
 * construction and copied back by copyDatabaseToDisk after several kinds of write. Searches run on
 * a native in-memory song store reached through ExtractInterface, whose find calls fill byte
 * buffers with 4-byte item offsets, plus two managed arrays of artist and genre summaries. Songs
 * from the external drive share that store, are counted by GetExtSongs, and are saved to a text
 * file delimited by '|' and '§'. The comparer classes order mixed lists of songs, artists, genres
 * and folders. The constructor runs first, then Start fills the store and summaries before
 * searches or edits.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Rennoro
{
	/// <summary>
	/// Classe che gesisce il database in Sql server
	/// </summary>
	internal partial class Database
	{
		/// <summary>
		/// Sorts search results as artists, then genres, then folders, then songs. Within one kind,
		/// names are compared by CompareMethod. Example: an artist against any song returns -1 from
		/// the Artist branch, and the song against the artist returns 1 from the File branch, so
		/// both directions agree.
		/// </summary>
		public class SongInfoComparer : IComparer
		{
			private int PRIMO = -1;  //first string before second (ascending)
			private int SECONDO = 1;  //second string before first (descending)
			/// <summary>
			/// Counts calls to CompareMethod over the life of this comparer instance; it drives the
			/// periodic pause below.
			/// </summary>
			private int flag;

			private int CompareMethod(string first,string second) {
				flag++;
				// Every 15th comparison, while Program.engine reports that it is playing, the
				// sorting thread sleeps one millisecond. A long sort therefore gives up the CPU at
				// regular steps instead of running in one burst.
				if( flag % 15 == 0 && Program.engine.isPlaying )
					Thread.Sleep(1);
				// Names that start with Database.pattern come before names that only contain it or
				// lack it. The match ignores case, so the lower-cased pattern set by Cerca works
				// on upper-case titles. Example with pattern "ro": "ROSSO" against "AMORE" gives
				// positions 0 and 2 and returns -1, although AMORE is alphabetically first. When
				// both or neither start with the pattern, String.Compare with ignoreCase decides.
				// A null or empty pattern goes straight to that plain comparison.
				if(	Database.pattern != "" && Database.pattern != null ){
					int pos_first =  first.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
					int pos_second =  second.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
					if(  pos_first == 0 ) {
						if( pos_second != 0 )
							return PRIMO;
						int ret = String.Compare(first, second, true);
						return ret;
					}
					else if(  pos_second == 0 ) {
						return SECONDO;
					}
				}
				return String.Compare(first,second,true);
			}
				
			/// <summary>
			/// Both arguments are cast to SongInfos, so the list must hold only SongInfos values;
			/// any other object throws on the cast. An entry type not named in the switch returns 0
			/// and is treated as equal.
			/// </summary>
			int IComparer.Compare(object a, object b)
			{
				SongInfos songInfoA;
				SongInfos songInfoB;
			
				songInfoA=(SongInfos) a;
				songInfoB=(SongInfos) b;
				switch (songInfoA.type)
				{
					case(EntryType.File):
						if(songInfoB.type == EntryType.File){
							if( Database.pattern != null && Database.pattern != "" ) {
								int ip3 = songInfoA.titolo.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
								int ip4 = songInfoB.titolo.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
								if( ip3 < 0 && ip4 < 0 )
									return CompareMethod(songInfoA.titolo,songInfoB.titolo);
							}
							return CompareMethod(songInfoA.titolo,songInfoB.titolo);
						}
						else
							return SECONDO;
					case(EntryType.Artist):
						if(songInfoB.type == EntryType.Artist)
							return CompareMethod(songInfoA.interprete  ,songInfoB.interprete  );
						else
							return PRIMO;
					case(EntryType.Genre):
						if(songInfoB.type == EntryType.File)
							return PRIMO;
						if(songInfoB.type == EntryType.Artist)
							return SECONDO;
						else if(songInfoB.type == EntryType.Genre)
							return CompareMethod(songInfoA.genere, songInfoB.genere);
						else
							return PRIMO;
					case(EntryType.Directory):
						if(songInfoB.type == EntryType.Directory){
							return CompareMethod(songInfoA.titolo,songInfoB.titolo);
						}
						else if(songInfoB.type == EntryType.File){
							return PRIMO;
						}
						return SECONDO;
				}
				return 0;
			}
				
		}

		/// <summary>
		/// Orders song lists by title alone, without the pattern ranking, and keeps the same
		/// periodic pause as SongInfoComparer. GetSongInterpFilter and GetSongGenreFilter use it on
		/// the results of native searches.
		/// </summary>
		public class OnlySongTitleComparer : IComparer
		{
			private int PRIMO = -1;  //first string before second (ascending)
			private int SECONDO = 1;  //second string before first (descending)
			private int flag;

			private int CompareMethod(string first,string second) 
			{
				flag++;
				if( flag % 15 == 0 && Program.engine.isPlaying )
					Thread.Sleep(1);
				return String.Compare(first,second,true);
			}


			int IComparer.Compare(object a, object b)
			{
				SongInfos songInfoA;
				SongInfos songInfoB;
			
				songInfoA=(SongInfos) a;
				songInfoB=(SongInfos) b;
				// Only the type of the first argument is checked. A File is compared by title
				// against whatever the second argument is, and an artist, folder or genre in first
				// place returns 1.
				switch (songInfoA.type)
				{
					case(EntryType.File):
						return CompareMethod(songInfoA.titolo,songInfoB.titolo);
					case(EntryType.Artist):
					case(EntryType.Directory):
					case(EntryType.Genre):
						return SECONDO;
				}
				return 0;
			}
				
		}

		/// <summary>
		/// Ranks songs by where the pattern appears. A title containing it comes first; among
		/// titles without it, an artist containing it comes first. Ties fall back to CompareMethod
		/// on titles or artists. Each comparison writes both titles to DebugPrint.
		/// </summary>
		public class SongInfoCopyComparer : IComparer
		{
			private int PRIMO = -1;  //first string before second (ascending)
			private int SECONDO = 1;  //second string before first (descending)

			private int CompareMethod(string first,string second) {
				if(	Database.pattern != "" && Database.pattern != null ){
					int pos_first =  first.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
					int pos_second =  second.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
					if(  pos_first == 0 ) {
						if( pos_second != 0 )
							return PRIMO;
						int ret = String.Compare(first, second, true);
						return ret;
					}
					else if(  pos_second == 0 ) {
						return SECONDO;
					}
				}
				return String.Compare(first,second,true);
			}

				
			int IComparer.Compare(object a, object b)
			{
				SongInfos songInfoA;
				SongInfos songInfoB;
			
				songInfoA=(SongInfos) a;
				songInfoB=(SongInfos) b;
				DebugPrint.WriteLine(songInfoA.titolo + " - " + songInfoB.titolo );
				// When the second item is not a File, or no pattern is set, the result is -1,
				// first argument before second. Example with pattern "ros": titles "ROSA" and
				// "BLU" give positions 0 and -1, so ROSA comes first through the ip3 >= 0 branch.
				if(songInfoB.type == EntryType.File){
					if(	Database.pattern != null && Database.pattern != "" ) {
						int ip3 = songInfoA.titolo.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
						int ip4 = songInfoB.titolo.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
						if( ip3 < 0 && ip4 < 0 ) {
							int ip1 = songInfoA.interprete.IndexOf( Database.pattern,StringComparison.OrdinalIgnoreCase);
							int ip2 = songInfoB.interprete.IndexOf( Database.pattern,StringComparison.OrdinalIgnoreCase);
							if( ip1 < 0 && ip2 < 0 )
								return CompareMethod(songInfoA.titolo,songInfoB.titolo);
							else if( ip1 >= 0 && ip2 < 0 )
								return PRIMO;
							else if( ip1 < 0 && ip2 >= 0 )
								return SECONDO;
							else 
								return CompareMethod(songInfoA.interprete  ,songInfoB.interprete  );
						}
						else if( ip3 >= 0 && ip4 < 0 )
							return PRIMO;
						else if( ip3 < 0 && ip4 >= 0 )
							return SECONDO;
						return CompareMethod(songInfoA.titolo,songInfoB.titolo);
					}
				}
				return PRIMO;
			}
				
		}

		/// <summary>
		/// Used by Cerca for artist searches: orders artists first, then songs, then genres, then
		/// folders. Within each kind, CompareMethod applies the same prefix ranking as
		/// SongInfoComparer.
		/// </summary>
		public class ArtistComparer : IComparer
		{
			private int PRIMO = -1;  //first string before second (ascending)
			private int SECONDO = 1;  //second string before first (descending)

			private int
				CompareMethod(string first,string second) {
				if(	Database.pattern != "" && Database.pattern != null ){
					int pos_first =  first.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
					int pos_second =  second.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
					if(  pos_first == 0 ) {
						if( pos_second != 0 )
							return PRIMO;
						int ret = String.Compare(first, second, true);
						return ret;
					}
					else if(  pos_second == 0 ) {
						return SECONDO;
					}
				}
				return String.Compare(first,second,true);
			}

				
			int IComparer.Compare(object a, object b)
			{
				SongInfos songInfoA;
				SongInfos songInfoB;
			
				songInfoA=(SongInfos) a;
				songInfoB=(SongInfos) b;
				switch (songInfoA.type)
				{
					case(EntryType.Artist):
						if(songInfoB.type == EntryType.Artist)
							return CompareMethod(songInfoA.interprete  ,songInfoB.interprete  );
						else
							return PRIMO;
					case(EntryType.File):
						if(songInfoB.type == EntryType.File){
							if(	Database.pattern != null && Database.pattern != "" ) {
								int ip3 = songInfoA.titolo.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
								int ip4 = songInfoB.titolo.IndexOf(Database.pattern,StringComparison.OrdinalIgnoreCase);
								if( ip3 < 0 && ip4 < 0 )
									return CompareMethod(songInfoA.titolo,songInfoB.titolo);
							}
							return CompareMethod(songInfoA.titolo,songInfoB.titolo);
						}
						else if(songInfoB.type == EntryType.Artist){
							return SECONDO;
						}
						else
							return PRIMO;
					case(EntryType.Genre):
						if(songInfoB.type == EntryType.File)
							return SECONDO;
						if(songInfoB.type == EntryType.Artist)
							return SECONDO;
						else if(songInfoB.type == EntryType.Genre)
							return CompareMethod(songInfoA.genere, songInfoB.genere);
						else
							return PRIMO;
					case(EntryType.Directory):
						if(songInfoB.type == EntryType.Directory){
							return CompareMethod(songInfoA.titolo,songInfoB.titolo);
						}
						else
							return SECONDO;
				}
				return 0;
			}
				
		}
		/// <summary>
		/// Orders entries by full path, ignoring case, with no pattern ranking.
		/// </summary>
		private class SongInfoPathFinder : IComparer 
		{
			int IComparer.Compare(object a, object b)
			{
				SongInfos songInfoA;
				SongInfos songInfoB;
			
				songInfoA=(SongInfos) a;
				songInfoB=(SongInfos) b;
				return string.Compare(songInfoA.path,songInfoB.path,true);
			}
				
		}

		/// <summary>
		/// Maximum characters kept for the title, artist, genre, author, key and drive fields by
		/// formatField and adjustString. createFastDbSupport also uses it as the row interval
		/// between short sleeps while filling artists.
		/// </summary>
		private const int KEY_TITLE_LEN = 100;
		private const int KEY_PATH_LEN  = 200;
		///maximum number of results, it automatically activates the "Full selection mode" (too many results)
		private const int MAX_SEARCH_RESULT = 1000;
		///number of songs showed per query
		public const int N_SONG_LOADED = 1000;
		///max items inside fast DB, more than 100,000 items we have memory allocation problems
		private const int MAX_DB_ENTRIES = 100000;

		//indirizzo database su dispositivo disco
		private ProgressForm progressForm;
		private string dbDiskFile;
		/// <summary>
		/// RAM working copy of the database. conn normally points here, and copyDatabaseToDisk
		/// copies it back over dbDiskFile.
		/// </summary>
		private string dbRamFile = "\\Temp\\SongsDb.sdf";
		/// <summary>
		/// Shared connection used by every query method; connect closes it and replaces it with a
		/// new one.
		/// </summary>
		public SqlCeConnection conn;
		/// <summary>
		/// Command reused by most read methods. Each one overwrites it with a fresh CreateCommand,
		/// so its text only lasts until the next call.
		/// </summary>
		private SqlCeCommand listCmd;
		/// <summary>
		/// Pending INSERT text built by buildQuery and emptied by executeInsertQuery; an empty
		/// string means no row is pending.
		/// </summary>
		private string queryInsert = "";
		private int recPos;
		/// <summary>
		/// Password placed in the connection string by connect, for both the disk file and the RAM
		/// file.
		/// </summary>
		private string password = "<db-password>";
		/// <summary>
		/// Denominator of Progress. It starts at 1 so Progress reads 0 rather than NaN before a job
		/// sets it. Jobs set it to a step count of 4 or to the number of files found.
		/// </summary>
		public int numRec = 1;
		/// <summary>
		/// True while a search, load or rebuild runs; isWorking exposes it.
		/// </summary>
		private bool working = false;
		public bool InternalListFilled;
		public bool HasDbInfo;
		public bool canPlay;
		public bool isAvailable;
		/// <summary>
		/// True while RebuildDb, readFile or the fast rebuilds run.
		/// </summary>
		public bool isBuilding = false;
		/// <summary>
		/// Set by Cerca when the combined hit count reaches MAX_SEARCH_RESULT.
		/// </summary>
		private bool tooMuchItems;
		/// <summary>
		/// Milliseconds slept by the summary and folder search loops every 122 items while playback
		/// runs.
		/// </summary>
		private int timeout = 1;

		/// <summary>
		/// Browser that supplies the volume name, scanned file lists, tag reading, and the
		/// AllFolders list used by searchDirectorySubstring.
		/// </summary>
		private MediaBrowser mediaBrowser;
		//pattern utilizzato per l'ordinamento gerarchico
		public static string pattern;
		//memorizzazione dati per ricerca con TAB
		public SongInfos[] fastartistDB;
		/// <summary>
		/// Genre summaries, with the same shape as fastartistDB. Each entry has type Genre, the
		/// upper-cased name in genere, the song count in length, and the text " N Songs" in path,
		/// so it can be shown in a result list beside songs. Both arrays hold only used slots:
		/// merges build larger working copies and then copy back just the filled part.
		/// </summary>
		public SongInfos[] fastgenresDB;

		/// <summary>
		/// Per-search tallies, reset by Cerca. The format and artist tallies appear in its summary
		/// string, and ngen keeps the genre hit count.
		/// </summary>
		private int nmidi;
		private int nart;
		private int nmp3;
		private int ngen;

		public bool isWorking {
			get { return working; }
		}

		/// <summary>
		/// Row count last read by GetNumSongs, or set by a rebuild from its processed file count.
		/// </summary>
		private int numdBRows;
		/// <summary>
		/// Song count captured by Start only while InternalListFilled is false.
		/// </summary>
		private int intNumOfSongDb;
		public int NumOfSongDb;
		/// <summary>
		/// Fraction of the current job done, recPos over numRec. Example: RegenAllSupportTables
		/// sets numRec to 4, so after its second step Progress is 0.5.
		/// </summary>
		public float Progress
		{
			get {return ((float)recPos/(float)numRec);}
		}
		public bool TooMuchItems
		{
			get {return tooMuchItems;}
		}

		/// <summary>
		/// Backing delegates of UpdateProgress and ChangeProgress. The add and remove accessors are
		/// Synchronized, which locks the instance, so subscriptions made from different threads do
		/// not overwrite each other's changes.
		/// </summary>
		private UpdateDatabaseProgress cd;
		private ChangeDatabaseProgress ce;

		public event UpdateDatabaseProgress UpdateProgress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				cd = (UpdateDatabaseProgress) Delegate.Combine(cd, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				cd = (UpdateDatabaseProgress) Delegate.Remove(cd, value);
			}
		}
		public event ChangeDatabaseProgress ChangeProgress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				ce = (ChangeDatabaseProgress) Delegate.Combine(ce, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				ce = (ChangeDatabaseProgress) Delegate.Remove(ce, value);
			}
		}

		/// <summary>
		/// Values above 100 are clamped before the event is raised. With no subscribers, nothing is
		/// raised or logged.
		/// </summary>
		protected virtual void OnUpdateProgress(int perc)
		{
			if (cd != null) {
				if(perc>100)
					perc=100;
				DebugPrint.WriteLine("Progresso Bar {0}", perc);
				cd(this, new intEventArgs(perc));
			}
		}
		protected virtual void OnChangeProgress(string title)
		{
			if (ce != null) {
				ce(this, new messageEventArgs(title));
			}
		}

		/// <summary>
		/// The order matters. dbDiskFile must be set before copyDatabaseFromDisk uses it, the copy
		/// must exist before Connect2ramDb opens it, and the index checks need the open connection.
		/// If the copy fails, the constructor throws.
		/// </summary>
		public Database(MediaBrowser mb)
		{
			//creo il percorso completo all'hard disk flash
			dbDiskFile = Path.Combine(MediaBrowser.ApplicationPathDir, "SongsDb.sdf");
			//copio il database su ram
			copyDatabaseFromDisk();
			// Apro la connessione al database
			Connect2ramDb();
			
			mediaBrowser = mb;

			// insertBordero writes rows only when this flag is set.
			setEnableBordero(Setup.enableBordero!=0);

			//Imposto gli indici di testo
			listCmd = conn.CreateCommand();
			
			//controllo se l'indice di ricerca per il percorso è creato
			string query;
			// Each index check counts matching INFORMATION_SCHEMA rows and creates the index only
			// when the count text is "0", so an index that already exists is left alone. The three
			// blocks repeat this for filename, artist and genre.
			query = "SELECT count(*) as num FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_NAME='paths' AND COLUMN_NAME='filename'";
			
			string num = "0";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			//se l'indice non è creato lo creo
			if(num.Equals("0")){
				listCmd = conn.CreateCommand();
				listCmd.CommandText = "CREATE INDEX paths ON songs (filename)";
				listCmd.ExecuteNonQuery();
				listCmd.Dispose();
			}

			//controllo se l'indice di ricerca per il campo artist è creato
			listCmd = conn.CreateCommand();
			query = "SELECT count(*) as num FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_NAME='index_artists' AND COLUMN_NAME='artist'";
			num = "0";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			//se non è in indice lo creo
			if(num.Equals("0")){
				listCmd = conn.CreateCommand();
				listCmd.CommandText = "CREATE INDEX index_artists ON songs (artist)";
				listCmd.ExecuteNonQuery();
				listCmd.Dispose();
			}
			//controllo se l'indice di ricerca per il campo genre è creato
			listCmd = conn.CreateCommand();
			query = "SELECT count(*) as num FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_NAME='index_genres' AND COLUMN_NAME='genre'";
			num = "0";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			//se non è in indice lo creo
			if(num.Equals("0")){
				listCmd = conn.CreateCommand();
				listCmd.CommandText = "CREATE INDEX index_genres ON songs (genre)";
				listCmd.ExecuteNonQuery();
				listCmd.Dispose();
			}
		}

		/// <summary>
		/// Set the link to the progress form
		/// </summary>
		/// <param name="pf"></param>
		public void SetProgressForm(ProgressForm pf)
		{
			progressForm = pf;
		}

		/// <summary>
		/// copia il database da disco hard disk a ram
		/// </summary>
		public void copyDatabaseFromDisk()
		{
			// Any failure, including a missing disk file, is replaced by a plain Exception with
			// the message "Database file not found". The old RAM copy is deleted first because
			// File.Copy without overwrite throws when the target exists.
			try{
				if(File.Exists(dbRamFile))
					File.Delete(dbRamFile);
				File.Copy(dbDiskFile, dbRamFile);
			}catch{
				throw new Exception("Database file not found");
			}
		}

		/// <summary>
		/// The external database counts as present when its text file exists at the external drive
		/// path.
		/// </summary>
		public static bool HasExtDrvValidDb()
		{
			return File.Exists(dbExtDiskFile);
		}
	
		public static bool HasExtDrvOldDb()
		{
			return File.Exists(oldDbExtDiskFile);
		}

		/// <summary>
		/// Deletes the old-named file and the current external file. Progress shows 25 after the
		/// first and 50 after the second. The result is true only when the current file existed;
		/// otherwise the progress form is hidden.
		/// </summary>
		public bool deleteExternalDB()
		{
			if(HasExtDrvOldDb()){
				File.Delete(oldDbExtDiskFile);
				if(progressForm != null)
					progressForm.Value=25;
			}
			if(HasExtDrvValidDb()){
				File.Delete(dbExtDiskFile);
				if(progressForm != null)
					progressForm.Value=50;
				return true;
			}
			else{
				if(progressForm != null)
					progressForm.Hide();
				return false;
			}
		}
		/// <summary>
		/// Scrive il file Db esterno, nel formato letto da readFile
		/// </summary>
		private void writeFast2Ext()
		{
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			SongInfos si = new SongInfos();
			// External songs occupy the last GetExtSongs slots of the native store. Example: 1200
			// songs with 200 external gives indexes 1000 to 1199.
			for(int i=ExtractInterface.GetNumSongs()-ExtractInterface.GetExtSongs(); i<ExtractInterface.GetNumSongs(); i++){
				ExtractInterface.GetInfosItem(ref si,i);
				// Each record has thirteen fields in the order readFile expects: title, bpm,
				// drive, file name, format, genre, artist, key, an empty slot, length, marker,
				// path, author. Each record ends with '§'.
				str.Append(String.Join("|", new string[]{si.titolo, si.bpm.ToString(), si.drive, si.filename, si.format.ToString(), si.genere,
					si.interprete, si.keySign, "", si.length.ToString(), si.marker.ToString(), si.path, si.autore})).Append('§');
			}
			// StreamWriter replaces the file. Write errors are caught and dropped, so the method
			// returns normally either way.
			try{
				using(StreamWriter objWriter = new StreamWriter(dbExtDiskFile))
					objWriter.Write(str.ToString());
			}catch{}
		}

		/// <summary>
		/// Legge il file Db esterno
		/// </summary>
		public void readFile()
		{
			string str = "";
			// Merges the external file into the native store and the summary arrays. Nothing
			// happens if the file is missing or cannot be read.
			if(HasExtDrvValidDb()){
				try{
					using(StreamReader objReader = new StreamReader(dbExtDiskFile))
						str = objReader.ReadToEnd();
				}catch{
					return;
				}

				// Every record ends with '§', so Split returns one extra empty element after the
				// last record; that is why the arrays below use ret.Length-1. Example: "a|…§b|…§"
				// splits into three parts and two songs.
				string[] ret = str.Split(new char[]{'§'});
				if(progressForm != null && progressForm.isVisible()){
					progressForm.Value=0;
					progressForm.SetMessage("Please wait while adding new media information\nDo not remove the drive while working!","Merging database");
					Thread.Sleep(50);
				}
			
				SongInfos[] songD = new SongInfos[ret.Length-1];
				// The working copies get one spare slot per record, enough for every record to
				// bring a new artist or genre.
				SongInfos[] fastartist = new SongInfos[fastartistDB.Length+ret.Length-1];
				SongInfos[] fastgenres = new SongInfos[fastgenresDB.Length+ret.Length-1];
				fastartistDB.CopyTo(fastartist,0);
				fastgenresDB.CopyTo(fastgenres,0);
				int newgenre=0;
				int newartist=0;

				for(int i=0;i<songD.Length;i++){
					if(!ret[i].Equals("")){
						string[] tmp = ret[i].Split(new char[]{'|'});
						songD[i].autore=tmp[12];
						if(!tmp[1].Equals("")){
							try{
								songD[i].bpm=Convert.ToInt16(tmp[1]);
							}catch(Exception){
								songD[i].bpm=0;
							}
						}
						songD[i].drive=tmp[2];
						songD[i].filename=tmp[3];
						if(!tmp[4].Equals("")){
							try{
								songD[i].format=Convert.ToInt16(tmp[4]);
							}catch(Exception){
								songD[i].format=0;
							}
						}
						if(!tmp[5].Equals("")){
							int j;
							// The scan stops at the first empty slot, which is the first free one
							// because new names are appended contiguously, or at the last index. A
							// case-insensitive match raises that entry's count; otherwise the
							// empty slot becomes a new entry. Example: genres POP(3) and ROCK(1)
							// plus a record with "rock" turn ROCK into length 2 with path " 2
							// Songs".
							for( j=0; j<fastgenres.Length-1 && fastgenres[j].genere != null ; j++){
								if( fastgenres[j].genere.Equals(tmp[5],System.StringComparison.OrdinalIgnoreCase )){
									fastgenres[j].length++;
									fastgenres[j].path = String.Format(" {0} Songs", fastgenres[j].length);
									break;
								}
							}
							if(fastgenres[j].genere == null){
								fastgenres[j].genere=tmp[5];
								fastgenres[j].length = 1;
								fastgenres[j].type = EntryType.Genre;
								fastgenres[j].path = String.Format(" {0} Songs", fastgenres[j].length);
								newgenre++;
							}
						}
						songD[i].genere=tmp[5];
						if(!tmp[6].Equals("")){
							int j;
							for( j=0; j<fastartist.Length-1 && fastartist[j].interprete != null; j++){
								if( fastartist[j].interprete.Equals(tmp[6],System.StringComparison.OrdinalIgnoreCase)){
									fastartist[j].length++;
									fastartist[j].path = String.Format(" {0} Songs", fastartist[j].length);
									break;
								}
							}
							if(fastartist[j].interprete == null){
								fastartist[j].interprete=tmp[6];
								fastartist[j].length = 1;
								fastartist[j].type = EntryType.Artist;
								fastartist[j].path = String.Format(" {0} Songs", fastartist[j].length);
								newartist++;
							}
						}
						songD[i].interprete=tmp[6];
						songD[i].keySign=tmp[7];
						if(!tmp[9].Equals("")){
							try{
								songD[i].length=Convert.ToInt32(tmp[9]);
							}catch(Exception){
								songD[i].length=0;
							}
						}
						// Any text other than "False" counts as marked, matching how bool.ToString
						// wrote it in writeFast2Ext.
						songD[i].marker=!tmp[10].Equals("False");
						songD[i].path=tmp[11];
						songD[i].titolo=tmp[0];
						songD[i].type = EntryType.File;
					}
					if(progressForm != null && progressForm.isVisible())
						progressForm.Value=i*100/songD.Length;
				}
			
				// isBuilding is raised only around the native inserts, not during parsing.
				isBuilding = true;
			
				if(songD != null) {
					for(int i=0; i<songD.Length; i++){
						ExtractInterface.AddInfos(songD[i]);
					}
				}
				// Passes the number of records read to the native store as its external song
				// count.
				ExtractInterface.SetExtSongs(songD.Length);
				isBuilding = false;
				
				// Trims each array to its old length plus the names added. New names were appended
				// after the copied entries, so copying that many leading slots keeps them all.
				fastgenresDB= new SongInfos[fastgenresDB.Length+newgenre];
				Array.Copy(fastgenres,fastgenresDB,fastgenresDB.Length);
				
				fastartistDB= new SongInfos[fastartistDB.Length+newartist];
				Array.Copy(fastartist,fastartistDB,fastartistDB.Length);
			}
		}

		/// <summary>
		/// Adds the external songs' artists and genres to the summary arrays, which
		/// createFastDbSupport rebuilds from SQL tables that hold only internal songs. Unlike in
		/// readFile, names here match case-sensitively.
		/// </summary>
		public void regenExtSupportTableFast()
		{
			int narthitsts = 0;
			int ngenreitsts = 0;
			SongInfos si = new SongInfos();
			int nextsong = ExtractInterface.GetExtSongs();

			// The working copies have a spare slot for each external song. Each new name found in
			// the loop is appended into that space.
			SongInfos[] fastartist = new SongInfos[fastartistDB.Length+nextsong];
			SongInfos[] fastgenres = new SongInfos[fastgenresDB.Length+nextsong];
			fastartistDB.CopyTo(fastartist,0);
			fastgenresDB.CopyTo(fastgenres,0);

			// Start of the external block at the end of the native store; the loop reads nextsong
			// items from there.
			int extStart = ExtractInterface.GetNumSongs() - ExtractInterface.GetExtSongs();

			for( int i=0; i<nextsong; i++) {
				ExtractInterface.GetInfosItem(ref si,i+extStart);
				if(si.genere != null && !si.genere.Equals("") ){
					int j = 0;
					for( ; j<fastgenres.Length-1 && fastgenres[j].genere != null ; j++){
						if( fastgenres[j].genere.Equals(si.genere) ){
							fastgenres[j].length++;
							fastgenres[j].path = String.Format(" {0} Songs", fastgenres[j].length);
							break;
						}
					}
					if(fastgenres[j].genere == null){
						fastgenres[j].genere = si.genere;
						fastgenres[j].length = 1;
						fastgenres[j].type = EntryType.Genre;
						fastgenres[j].path = String.Format(" {0} Songs", fastgenres[j].length);
						ngenreitsts++;
					}
				}

				if(si.interprete != null && !si.interprete.Equals("") ){
					int j = 0;
					for( ; j<fastartist.Length-1 && fastartist[j].interprete != null ; j++){
						if( fastartist[j].interprete.Equals(si.interprete) ){
							fastartist[j].length++;
							fastartist[j].path = String.Format(" {0} Songs", fastartist[j].length);
							break;
						}
					}
					if(fastartist[j].interprete == null){
						fastartist[j].interprete = si.interprete;
						fastartist[j].length = 1;
						fastartist[j].type = EntryType.Artist;
						fastartist[j].path = String.Format(" {0} Songs", fastartist[j].length);
						narthitsts++;
					}
				}
				// Progress runs from 0 upward, and the last report is below 100. CopyItemCrossDb
				// sends its own 100 afterwards.
				OnUpdateProgress((int)((float)i / (float)nextsong * 100));
			}
			fastgenresDB= new SongInfos[fastgenresDB.Length+ngenreitsts];
			Array.Copy(fastgenres,fastgenresDB,fastgenresDB.Length);
				
			fastartistDB= new SongInfos[fastartistDB.Length+narthitsts];
			Array.Copy(fastartist,fastartistDB,fastartistDB.Length);
		}

		/// <summary>
		/// Removes the external songs from the native store and rebuilds both summary arrays from
		/// the SQL tables, so artists and genres known only from the external drive disappear.
		/// </summary>
		public void demerge_db()
		{
			working = true; 
			ExtractInterface.DeleteExtSongs();
			createFastDbSupport();
			working = false; 
		}

		/// <summary>
		/// apre la connessione al database indicato
		/// </summary>
		private void connect(ref SqlCeConnection cn, string file)
		{
			// The ref parameter lets this close the previous connection and store the new one in
			// the same field.
			if(cn != null)
			{
				cn.Close();
				cn = null;
			}

			string connParams = String.Format("Data Source={0};Password={1};Max Buffer Size=8000; Persist Security Info=False;", file, password);
			cn = new SqlCeConnection( connParams );
			cn.Open();
		}

		public void Connect2intDb()
		{
			// Points conn at the disk file itself; Connect2ramDb must be called to return to the
			// RAM copy.
			connect(ref conn, dbDiskFile);
		}

		public void Connect2ramDb()
		{
			connect(ref conn, dbRamFile);
		}

		private bool userLogged = false;

		/// <summary>
		/// The song shop's user, held in Program.user while the program runs. The subscription
		/// id is a number; endSub is the subscription's end date as the shop sends it.
		/// </summary>
		public void loginUser(int id, string name, string surname, string email, string deviceId, string subscription, string endSub)
		{
			// Copies the user's details into Program.user and marks the session as logged in.
			// refreshUser alone updates the details without changing that flag.
			refreshUser(id, name, surname, email, deviceId, subscription, endSub);
			userLogged = true;
		}

		public void refreshUser(int id, string name, string surname, string email, string deviceId, string subscription, string endSub)
		{
			int sub;
			Program.user.id = id;
			Program.user.name = name;
			Program.user.surname = surname;
			Program.user.email = email;
			// A subscription text that is not a whole number is stored as 0.
			Program.user.subscription = int.TryParse(subscription, out sub) ? sub : 0;
			Program.user.end_sub = endSub;
		}

		public void logoutUser()
		{
			userLogged = false;
			// Replaces the user with a fresh UserInfos rather than clearing its fields.
			Program.user = new UserInfos();
		}

		public bool isUserLogged()
		{
			return userLogged;
		}

		///copy ram DB to flash
		public void copyDatabaseToDisk()
		{
			// Waits in 50 ms steps while a command is executing. It then closes the connection so
			// the RAM file can be copied over the disk file, and reopens the RAM copy. Progress
			// goes 30, 60, 100. Afterwards conn points at the RAM file, even if it pointed at the
			// disk file before.
			while(conn.State == ConnectionState.Executing)
				Thread.Sleep(50);
			conn.Close();
			OnUpdateProgress(30);
			File.Copy(dbRamFile, dbDiskFile, true);
			OnUpdateProgress(60);
			Connect2ramDb();
			OnUpdateProgress(100);
		}

		/// <summary>
		/// rigenera le tabelle di supporto
		/// </summary>
		public void RegenAllSupportTables()
		{
			// Rebuilds the artists and genres tables from songs, grouping by name and format, so a
			// name has one row per format. createFastDbSupport then sums those rows into the
			// summary arrays. Example: an artist with 3 MIDI and 2 MP3 songs gets rows 3 and 2 and
			// one summary entry " 5 Songs".
			TimeCounter tc = new TimeCounter();
			//setto il contatore di avanzamento dei dati
			numRec = 4;
			recPos=0;
			
			SqlCeCommand cmdInsert = conn.CreateCommand();
			
			//Svuoto la tabella degli artisti e la riempio di nuovo
			cmdInsert.CommandText = "DELETE FROM artists";
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
			recPos++;
			OnUpdateProgress(20);

			cmdInsert = conn.CreateCommand();
			//Definizione della query sulla tabella degli artisti
			cmdInsert.CommandText = "INSERT INTO artists(name, format, count ) SELECT artist AS name, format, COUNT(*) AS count FROM songs";
			cmdInsert.CommandText += " GROUP BY artist, format";
			
			//esecuzione della query
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
			recPos++;
			OnUpdateProgress(40);
			

			//Svuoto la tabella dei generi e la riempio di nuovo
			cmdInsert = conn.CreateCommand();
			cmdInsert.CommandText = "DELETE FROM genres ";
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
			recPos++;
			OnUpdateProgress(60);
			
			//Definizione della query sulla tabella dei generi
			cmdInsert = conn.CreateCommand();
			cmdInsert.CommandText = "INSERT INTO genres(name, format, count) SELECT genre AS name, format, COUNT(*) AS count  FROM songs";
			cmdInsert.CommandText += " GROUP BY genre, format";
			//esecuzione della query
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
			recPos++;
			OnUpdateProgress(80);
			// Refreshes both managed summaries from the rebuilt tables, which drops names known
			// only from external songs. CopyItemCrossDb then calls regenExtSupportTableFast to add
			// them back.
			createFastDbSupport();
			tc.print("Tables creation");
			tc=null;
		}

		/// <summary>
		/// Pulisce il database
		/// </summary>
		public void ClearDatabase(){
			// Saves and restores working, so when RebuildDb calls this inside its own job the flag
			// stays true afterwards.
			bool lastStatus = working;
			working = true;
			TimeCounter tc1=new TimeCounter();
			recPos=1;
			//rimozione dei brani da memoria
			SqlCeCommand cmdInsert = conn.CreateCommand();
			cmdInsert.CommandText = "DELETE FROM songs";
			cmdInsert.ExecuteNonQuery();
			//rimozione elenco interpreti da memoria
			cmdInsert.CommandText = "DELETE FROM artists";
			cmdInsert.ExecuteNonQuery();
			//rimozione elenco generi da memoria
			cmdInsert.CommandText = "DELETE FROM genres";
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
			working = lastStatus;
			tc1.print("Song Deleted");
			tc1=null;
		}

		/// <summary>
		/// Rimuove dal database i brani contenuti in una directory
		/// </summary>
		private void DeletedBDirEntry(string dirName){
			SqlCeCommand cmdInsert = conn.CreateCommand();
			// Removes every song whose filename starts with dirName. Quotes are doubled so a name
			// such as "Rock'n Roll" stays inside the SQL literal.
			cmdInsert.CommandText = "DELETE FROM songs where filename like '"+dirName.Replace("'","''")+"%'";
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
		}

		public int getNArtists()
		{
			// Counts the in-memory artist summary, not the artists table.
			return fastartistDB.Length;
		}

		public int getNMidi()
		{
			string num="0";
			listCmd = conn.CreateCommand();
			// Format 0 is counted here as MIDI and 1 as MP3, the same codes the exports use for
			// their labels.
			string query = "SELECT count(*) as num FROM songs WHERE format=0";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			return Convert.ToInt32(num);
		}

		public int getNMp3()
		{
			string num="0";
			listCmd = conn.CreateCommand();
			string query = "SELECT count(*) as num FROM songs WHERE format=1";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			return Convert.ToInt32(num);
		}

		/// <summary>
		/// Modifica il percorso di un brano
		/// </summary>
		private void ModdBEntry(string filename, string srcDir, string destDir){
			SqlCeCommand cmdInsert = conn.CreateCommand();
			// Replaces srcDir with destDir inside one song's filename. Example:
			// "\sdmemory\A\x.mid" with srcDir "\sdmemory\A" and destDir "\sdmemory\B" becomes
			// "\sdmemory\B\x.mid".
			cmdInsert.CommandText = "UPDATE songs SET filename = replace( filename, '" + srcDir.Replace("'","''") + "', '"+ destDir.Replace("'","''") + "' ) WHERE filename='"+filename.Replace("'","''")+"'";
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
		}

		/// <summary>
		/// Modifica tutti i percorsi 
		/// </summary>
		/// <param name="dirName"></param>
		/// <param name="srcDir"></param>
		/// <param name="destDir"></param>
		private void ModdBDirEntry(string dirName, string srcDir, string destDir){
			SqlCeCommand cmdInsert = conn.CreateCommand();
			// Targets rows whose filename sorts after dirName plus a backslash and before dirName
			// plus a backslash and '|'. '|' sorts after letters and digits, so the range covers
			// paths inside that folder and can use the filename index.
			cmdInsert.CommandText = "UPDATE songs SET filename = replace( filename, '" + srcDir.Replace("'","''") + "', '"+ destDir.Replace("'","''") + "' ) WHERE filename >'"+dirName.Replace("'","''")+"\\' AND filename<'"+dirName.Replace("'","''")+"\\|'";
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
		}

		
		/// <summary>
		/// Rimuove un brano dal database
		/// </summary>
		private void DeletedBEntry(string filename, bool updateArtists)
		{
			SqlCeCommand cmdInsert;
			// The filename is trimmed and quote-doubled once and reused in every statement below.
			string cln_filename = filename.Trim().Replace("'","''");
			if(updateArtists)
			{
				//legge l'interprete e il genere
				string genre="";
				string artist="";
				// Artist and genre must be read before the song row is deleted, since the counts
				// are lowered by name.
				listCmd = conn.CreateCommand();
				string query = "SELECT artist, genre FROM songs WHERE filename='" + cln_filename + "'";
				listCmd.CommandText = query;
				using (SqlCeDataReader listReader = listCmd.ExecuteReader()) {
					while (listReader.Read()){
						genre = getTxtField( listReader, "genre").Trim().Replace("'","''");
						artist = getTxtField( listReader, "artist").Trim().Replace("'","''");
					}
				}
				//cancella il nome dell'interprete
				cmdInsert = conn.CreateCommand();
				cmdInsert.CommandText = "UPDATE artists SET count=count-1 WHERE name='" + artist + "'";
				cmdInsert.ExecuteNonQuery();
				cmdInsert.Dispose();
				//cancella il nome del genere
				cmdInsert = conn.CreateCommand();
				cmdInsert.CommandText = "UPDATE genres SET count=count-1 WHERE name='" + genre + "'";
				cmdInsert.ExecuteNonQuery();
				cmdInsert.Dispose();
			}
			//cancella il brano
			cmdInsert = conn.CreateCommand();
			cmdInsert.CommandText = "DELETE FROM songs WHERE filename='" + cln_filename + "'";
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
			// Each call copies the whole database back to disk, so deleting many songs repeats
			// that copy once per song.
			copyDatabaseToDisk();
		}

		/// <summary>
		/// output and start keep getOrderedVet's paged results between calls; passing begin = true
		/// resets both.
		/// </summary>
		private ArrayList output;
		private int start;
		private string taskRoot = "";


		/// <summary>
		/// legge il numero di brani e carica il database veloce in memoria
		/// </summary>
		public int Start(bool regen)
		{
			// Counts the songs table, loads the native store and summaries through createFastDB,
			// then sets canPlay and isAvailable. An empty table leaves isAvailable false.
			int num = 0;
			TimeCounter tc = new TimeCounter();
			working = true;
			NumOfSongDb = num = GetSongRows();
			if(!InternalListFilled)
				intNumOfSongDb = NumOfSongDb;

			tc.print("Getting Rows number");

			tc.print("Getting Infos from dB");
			createFastDB();
			working = false;
			canPlay=true;
			isAvailable = !(num == 0);

			return NumOfSongDb;
		}

		public SongInfos FastSongDB(int i)
		{
			// Returns a SongInfos filled by GetInfosItem for native slot i.
			SongInfos song = new SongInfos();
			ExtractInterface.GetInfosItem(ref song,i);
			return song;
		}

		public int FindSongInPathFastSongDb(string path, ref System.Collections.ArrayList Founds, bool all)
		{
			// The native search fills the buffer with 4-byte song offsets. Its size is set from
			// the list capacity (at least the 1000 offsets the native search may write), and the
			// loop stops 10 bytes before its end.
			byte[] bytes = new byte[Math.Max(Founds.Capacity, 1000)*4+10];
			SongInfos sInfo = new SongInfos();
			int found = ExtractInterface.FindPathInFastSongDb(path.ToUpper(),bytes);
			int k=0;
			if(	found > 0 ) {
				k=start;
				// Results come in pages. The first call (start == 0) returns up to 1000 items and
				// sets start to 1000. Each later call resumes at start and returns up to 20 more.
				// With all set, every match is returned.
				for(; k < found && (k*4) < bytes.Length-10; k++ ) {
					int pos = System.BitConverter.ToInt32(bytes,k*4);
					ExtractInterface.GetInfosItem(ref sInfo,pos);
					Founds.Add(sInfo);
					if( start == 0) {
						if( k < 999 || all )
							continue;
						else {
							k = 1000;
							break;
						}
					}
					else {
						if( (k - start) >= 19 && !all ) {
							k++;
							break;
						}
					}
				}
			}
			// start keeps the next index for the following call. Example with 1500 matches and a
			// large enough buffer: the first call reads 0 to 999, sets k to 1000 and returns 1000
			// items. The second reads 1000 to 1019 and leaves k at 1020. The third resumes at
			// 1020.
			start = k;
			return found;
		}

		public void createFastDbSupport()
		{
			// The first query only counts the grouped artist names to size the array; the second
			// fills it with the same grouping, summing each name's per-format counts. Blank and
			// single-space names are left out of artists but not out of genres.
			listCmd = conn.CreateCommand();
			string cmdstr = "SELECT COUNT(*) as num FROM artists WHERE name<>'' AND name<>' ' GROUP BY name";
			listCmd.CommandText = cmdstr;
			int ntracks = 0;
			recPos = 0;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while( listReader.Read() )
					ntracks++;
			}

			fastartistDB = new SongInfos[ntracks];

			listCmd.Dispose();

			cmdstr = "SELECT name, SUM(count) as sum FROM artists WHERE name<>'' AND name<>' ' GROUP BY name";
			
			listCmd = conn.CreateCommand();
			listCmd.CommandText = cmdstr;

			{
				int k=0;
				using (SqlCeDataReader listReader = listCmd.ExecuteReader())
				{
					while(listReader.Read())
					{
						// Names are stored in upper case; getTxtField turns an empty value into a
						// single space.
						fastartistDB[k].interprete = getTxtField( listReader, "name").ToUpper();
						fastartistDB[k].path = String.Format(" {0} Songs",getTxtField( listReader, "sum"));
						fastartistDB[k].type = EntryType.Artist;
						fastartistDB[k].length = Convert.ToInt32(getTxtField( listReader, "sum"));
						k++;
						// Sleeps 2 ms after every 100 artists so a long load does not hold the CPU
						// continuously.
						if( k%KEY_TITLE_LEN == 0 ) {
							Thread.Sleep(2);
						}
					}
				}
				listCmd.Dispose();

				cmdstr = "SELECT COUNT(*) as num FROM genres GROUP BY name";

				listCmd = conn.CreateCommand();
				listCmd.CommandText = cmdstr;
				ntracks = 0;
				recPos = 0;
				using (SqlCeDataReader listReader = listCmd.ExecuteReader())
				{
					while( listReader.Read() )
						ntracks++;
				}

				fastgenresDB = new SongInfos[ntracks];

				listCmd.Dispose();

				cmdstr = "SELECT name, SUM(count) as sum FROM genres GROUP BY name";
			
				listCmd = conn.CreateCommand();
				listCmd.CommandText = cmdstr;

				k=0;
				using (SqlCeDataReader listReader = listCmd.ExecuteReader())
				{
					while(listReader.Read())
					{
						fastgenresDB[k].genere=getTxtField( listReader, "name").ToUpper();
						fastgenresDB[k].path= String.Format(" {0} Songs", (getTxtField( listReader, "sum")));
						fastgenresDB[k].type=EntryType.Genre;
						fastgenresDB[k].length=Convert.ToInt32(getTxtField( listReader, "sum"));
						k++;
						if( k%100 == 0 ) {
							Thread.Sleep(2);
						}
					}
				}
				listCmd.Dispose();
			}
		}

		/// <summary>
		/// carica i brani, gli interpreti e i generi nel database veloce
		/// </summary>
		public void createFastDB()
		{
			// Loads every song from SQL into the native store in title order and collects the
			// distinct folders for the browser. It then builds both summary arrays with the same
			// queries as createFastDbSupport, without the periodic sleeps.
			listCmd = conn.CreateCommand();
			string cmdstr = "SELECT COUNT(*) as num FROM songs";
			listCmd.CommandText = cmdstr;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader()) {
				int num = 0;
				while(listReader.Read()){
					num = Convert.ToInt32(listReader["num"].ToString());
					// The allocation is capped at MAX_DB_ENTRIES + 1 slots, 100001. This matches
					// the read loop below, which stops after adding the 100001st row.
					if(num > MAX_DB_ENTRIES)
						num = MAX_DB_ENTRIES+1;
				}
				// With zero songs no native memory is allocated, and the read loop below adds
				// nothing.
				if(num > 0)
					ExtractInterface.AllocMemorySongInfo(num);
			}
			listCmd.Dispose();

			listCmd = conn.CreateCommand();
			cmdstr = "SELECT filename, title, artist, author, format, bpm, [key], marker, genre, onlyFilename FROM songs ORDER BY title ASC";
			listCmd.CommandText = cmdstr;
		
			ArrayList paths = new System.Collections.ArrayList();
			int nrec = 0;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader()) {
				SongInfos newinfo = new SongInfos();
				while(listReader.Read()){
					newinfo.filename = listReader["onlyFilename"].ToString().Trim().ToUpper();
					newinfo.path = listReader["filename"].ToString().Trim();
					newinfo.autore = listReader["author"].ToString().Trim();
					newinfo.titolo = listReader["title"].ToString().Trim().ToUpper();
					newinfo.interprete = listReader["artist"].ToString().Trim();
					newinfo.genere = listReader["genre"].ToString().Trim();
					newinfo.type = EntryType.File;
					newinfo.format = Convert.ToInt16(listReader["format"]);
					newinfo.bpm = Convert.ToInt16(listReader["bpm"]);
					newinfo.keySign = listReader["key"].ToString().Trim();
					newinfo.marker = Convert.ToBoolean(listReader["Marker"]);
					// ArrayList.Contains scans the whole list, so each song costs a pass over the
					// folders found so far. The result lists each folder once, in the order first
					// met.
					if( !paths.Contains(Path.GetDirectoryName(newinfo.path)) )
						paths.Add(Path.GetDirectoryName(newinfo.path));
					// A failed native add is logged and the row is skipped; nrec still counts it.
					if(!ExtractInterface.AddInfos(newinfo))
						DebugPrint.WriteLine(String.Format("Memory fail, {0} elemento", nrec));
					nrec++;
					if(nrec % 5000 == 0)
						DebugPrint.WriteLine(String.Format("Vettore RAM {0} elementi", nrec));
					if(nrec > MAX_DB_ENTRIES)
						break;
				}
			}
			// AllFolders is replaced as a whole and is the list searchDirectorySubstring scans.
			mediaBrowser.AllFolders = (string[])paths.ToArray(typeof(string));
			listCmd.Dispose();
	
			int ntracks = 0;
			listCmd = conn.CreateCommand();
			cmdstr = "SELECT COUNT(*) as num FROM artists WHERE name<>'' AND name<>' ' GROUP BY name";
			listCmd.CommandText = cmdstr;
			recPos = 0;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while( listReader.Read() )
					ntracks++;
			}

			fastartistDB = new SongInfos[ntracks];

			listCmd.Dispose();
	
			cmdstr = "SELECT name, SUM(count) as sum FROM artists WHERE name<>'' AND name<>' ' GROUP BY name";
		
			listCmd = conn.CreateCommand();
			listCmd.CommandText = cmdstr;

			{
				int k=0;
				using (SqlCeDataReader listReader = listCmd.ExecuteReader())
				{
					while(listReader.Read())
					{
						fastartistDB[k].interprete = getTxtField( listReader, "name").ToUpper();
						fastartistDB[k].path = String.Format(" {0} Songs",getTxtField( listReader, "sum"));
						fastartistDB[k].type = EntryType.Artist;
						fastartistDB[k].length = Convert.ToInt32(getTxtField( listReader, "sum"));
						k++;
					}
				}
				listCmd.Dispose();
			}
			listCmd = conn.CreateCommand();

			cmdstr = "SELECT COUNT(*) as num FROM genres GROUP BY name";

			listCmd.CommandText = cmdstr;
			ntracks = 0;
			recPos = 0;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader()) {
				while( listReader.Read() )
					ntracks++;
			}

			fastgenresDB = new SongInfos[ntracks];

			listCmd.Dispose();
	
			cmdstr = "SELECT name, SUM(count) as sum FROM genres GROUP BY name";
			
			listCmd = conn.CreateCommand();
			listCmd.CommandText = cmdstr;

			{
				int k=0;
				using (SqlCeDataReader listReader = listCmd.ExecuteReader())
				{
					while(listReader.Read())
					{
						fastgenresDB[k].genere=getTxtField( listReader, "name").ToUpper();
						fastgenresDB[k].path= String.Format(" {0} Songs", (getTxtField( listReader, "sum")));
						fastgenresDB[k].type=EntryType.Genre;
						fastgenresDB[k].length=Convert.ToInt32(getTxtField( listReader, "sum"));
						k++;
					}
				}
				listCmd.Dispose();
			}
		}



		/// <summary>
		/// prepara l'interrogazione delle canzoni con filtraggio
		/// </summary>
		/// <param name="filter"></param>
		private void OpenSongList(string filter, string order)
		{
			// Builds, but does not run, a song query limited to the current volume name. filter
			// and order are inserted as raw SQL fragments, and CloseSongList disposes the command.
			listCmd = conn.CreateCommand();
			
			//costruzione interrogazione
			string cmdSQL = "SELECT filename, title, artist, genre, format FROM songs WHERE (DriveName='" + mediaBrowser.VolumeName.Replace("'","''") + "')";
			if(filter != "")
				cmdSQL = cmdSQL + " AND (" + filter + ") ";
			if(order != "")
				cmdSQL = cmdSQL + " ORDER BY " + order;
			listCmd.CommandText = cmdSQL;
		}

		/// <summary>
		/// genera la lista delle canzoni con filtraggio sugli interpreti
		/// </summary>
		/// <param name="filter"></param>
		public void GetSongInterpFilter(string filter, ref System.Collections.ArrayList SongList, int max)
		{
			int found = 0;
			TimeCounter tc=new TimeCounter();
			working = true;
			SongList.Clear();
			byte[] bytes = new byte[4010];
			// Field code 4 is the one updateSongInfos passes with artist changes to the native
			// store. The 4010-byte buffer holds up to 1002 offsets.
			found = ExtractInterface.FindExactStringInFastSongDb(filter.ToUpper(), 4 , bytes);
			if(	found > 0 ) {
				for(int i=0; i<found; i++) {
					SongInfos song = new SongInfos();
					int pos = System.BitConverter.ToInt32(bytes,i*4);
					ExtractInterface.GetInfosItem(ref song,pos);
					SongList.Add(song);
				}
			}
			// Results are re-sorted by title only when external songs exist and the list has fewer
			// than 400 items; otherwise they stay in the order the native search returned them.
			if( ExtractInterface.GetExtSongs() > 0 && SongList.Count < 400) {
				OnlySongTitleComparer comparer = new OnlySongTitleComparer();
				SongList.Sort(comparer);
			}

			tc.print(String.Format("Interp  Selection filter {0} found", found));
			tc=null;
			working = false;
		}

		/// <summary>
		/// Builds one page of a folder listing. paths come from the browser, with a leading '?'
		/// marking a subfolder. The first plain file's folder is looked up in the native store and
		/// the songs found there are struck from paths. Subfolders become Directory entries, and
		/// the remaining files are read from disk. begin starts a new listing; later calls append
		/// the next page to the same output.
		/// </summary>
		public SongInfos[] getOrderedVet(string[] paths, out bool notIndb, bool begin, bool all)
		{
			if(begin){
				output = new ArrayList(paths.Length);
				start = 0;
			}
			bool not_indb=false;

			SongInfos si;
			string dir="";
			ArrayList toSort = new System.Collections.ArrayList();
			if(dir == ""){
				for( int i=0; i<paths.Length; i++ )
					if(dir.Length == 0 && paths[i][0] != '?'){
						dir = System.IO.Path.GetDirectoryName(paths[i]);
						break;
					}
			}
			int found=0;
			if(dir != ""){
				found = FindSongInPathFastSongDb(dir, ref output, all);
			}
			// ok is false while the native search reports more matches than output holds, as
			// happens when paging stops early. In that case paths is not thinned and files missing
			// from the store are not read from disk.
			bool ok = (output.Count >= found);
			toSort.AddRange(paths);
			int n;
			if(ok){
				for( int i=0; i<output.Count; i++){
					// BinarySearch requires paths to be sorted in the same case-insensitive
					// ordinal order. Otherwise songs already found are not removed and get added
					// twice. A db path such as "\hard disk/x" is compared in the browser's form
					// "/hard disk/x".
					n = toSort.BinarySearch(0, toSort.Count, ((SongInfos)output[i]).path.Replace('\\', '/'), StringComparer.OrdinalIgnoreCase);
					if(n >= 0 )
						toSort.RemoveAt(n);
				}
			}
			int nadds=0;
			if(toSort.Count > 0){
				for(int i=0; i<toSort.Count; i++){
					// The '?' is stripped to get the path, and the last segment becomes the title.
					// The entry is inserted at index i of output, the index it has in the thinned
					// path list.
					if(((string)toSort[i])[0] == '?'){
						si=new SongInfos();
						((string)toSort[i]).Substring(1);
						si.path = ((string)toSort[i]).Substring(1);
						si.titolo = Path.GetFileName(((string)toSort[i]).Substring(1));
						si.type = EntryType.Directory;
						output.Insert(i, si);
					}else if(ok) {
						nadds++;
						// Files not found in the store are read from disk with FileInfoFromPath.
						// Unless all is set, at most 101 are added on the first page and 21 on
						// later pages.
						output.Add(mediaBrowser.FileInfoFromPath((string)toSort[i], HasDbInfo ));
						not_indb = true;
						if( (nadds > 100 && begin && !all ) || ( nadds > 20 && !begin && !all ) )
							break;
					}
				}
			}
			// Only lists that gained files read from disk and hold fewer than 500 entries are
			// re-sorted, with SongInfoComparer and the current pattern.
			if(not_indb && output.Count < 500) {
				SongInfoComparer comparer = new SongInfoComparer();
				output.Sort(comparer);
			}

			SongInfos[] sret = (SongInfos[]) output.ToArray(typeof(SongInfos));
			notIndb = not_indb;
			return sret;
		}


		/// <summary>
		/// genera la lista delle canzoni con filtraggio sui generi
		/// </summary>
		/// <param name="filter"></param>
		public void GetSongGenreFilter(string filter, ref ArrayList SongList, int max)
		{	int found = 0;
			// Same flow as GetSongInterpFilter with field code 16, the code updateSongInfos passes
			// with genre changes. It also adds to the MIDI and MP3 tallies without resetting them.
			TimeCounter tc=new TimeCounter();
			working = true;
			SongList.Clear();
			filter = filter.ToUpper();
			
			byte[] bytes = new byte[4008];
			found = ExtractInterface.FindExactStringInFastSongDb(filter.ToUpper() , 16, bytes);
			if(	found > 0 ) {
				for(int i=0; i<found; i++) {
					SongInfos song = new SongInfos();
					int pos = System.BitConverter.ToInt32(bytes,i*4);
					ExtractInterface.GetInfosItem(ref song,pos);
					if(song.format == (int)Setup.MediaType.MID)
						nmidi++;
					else if(song.format == (int)Setup.MediaType.MP3)
						nmp3++;
					SongList.Add(song);
				}
			}

			if( ExtractInterface.GetExtSongs() > 0 && SongList.Count < 400) {
				OnlySongTitleComparer comparer = new OnlySongTitleComparer();
				SongList.Sort(comparer);
			}

			tc.print(String.Format("Genre Selection filter {0} found", found));
			tc=null;
			working = false;

		}


		

		/// <summary>
		/// Questa funzione chiude la lista aperta con la OpenSongList
		/// </summary>
		private void CloseSongList()
		{
			listCmd.Dispose();
		}


		/// <summary>
		/// ottiene il valore del canmpo nella tabella aperta con il dbreader
		/// </summary>
		private string getTxtField(SqlCeDataReader listReader, string field)
		{
			// An empty or whitespace value comes back as a single space. Callers that need an
			// empty string trim the result, as DeletedBEntry does.
			string ret = listReader[field].ToString().Trim();
			if (ret=="")
				ret=" ";
			return ret;
		}

		/// <summary>
		/// Ottiene la lista dei markers
		/// </summary>
		/// <returns></returns>
		public ArrayList getMarker()
		{
			ArrayList ls = new ArrayList();
			listCmd = conn.CreateCommand();
			string cmdstr = "SELECT nome FROM markers";
			listCmd.CommandText = cmdstr;
			using( SqlCeDataReader listReader = listCmd.ExecuteReader() ){
				while(listReader.Read()){
					MARKER_EV ev = new MARKER_EV();
					ev.Name = listReader["nome"].ToString().Trim();
					ls.Add(ev);
				}
			}
			// A final "<new>" entry is always appended after the stored markers.
			MARKER_EV ev1 = new MARKER_EV();
			ev1.Name = "<new>";
			ls.Add(ev1);
			return ls;
		}



		//Chiude la connessione esistente
		public void Close()
		{
			// Disposes the shared connection; later queries need Connect2ramDb or Connect2intDb
			// first.
			conn.Dispose();
		}

		//metod per la ricerca nel database

		/// <summary>
		/// Esegue la ricerca per titolo opere o nome interprete
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public string Cerca(string s, ref ArrayList Items, int max,bool artist, bool dir, bool search_dir, string path)
		{
			
			// Runs a search, puts sorted results into Items, and returns a summary line. Folder
			// mode (dir or search_dir) searches songs and subfolders of one folder; otherwise it
			// searches songs, artists, genres and all known folders. A one-character s uses
			// starts-with searches; longer patterns use contains searches.
			int found=0;
			nmidi=nart=nmp3= ngen=0;
			TimeCounter tc=new TimeCounter();
			Items.Clear();
			// The comparers rank by the static pattern, so it must be set before the sorts below.
			pattern = s.Trim().ToLower();
			working = true;
			numRec = 4; recPos=0;
			tooMuchItems = false;
			// With search_dir set, the folder comes from path; dir alone uses Program.ActualPath.
			string dire = Program.ActualPath;
			if(search_dir)
				dire=path;
			if(dir || search_dir){
				if(s.Length > 1){
					found = searchSubstringDir(dire, s, ref Items, search_dir);
					found = found + searchDirectoryDir(dire, s, ref Items);
				}
				else {
					found = searchSubstringInitDir(dire, s, ref Items, search_dir);
					found = found + searchDirectoryInitDir(dire, s, ref Items);
				}
				SongInfoComparer comparer = new SongInfoComparer();
				Items.Sort(comparer);
			}
			else {
				if(s.Length > 1){
					found = 0;
					found = searchSubstring(s,ref Items);
					// Each further source is searched only while the running total is below 1000.
					// Example: 1000 title hits skip artists, genres and folders, and tooMuchItems
					// becomes true.
					if(found < 1000)
						found = found + searchArtistSubstring(s,ref Items);
					if(found < 1000)
						found = found + searchGenreSubstring(s,ref Items);
					if(found < 1000){
						found = found + searchDirectorySubstring(s,ref Items);
					}
				}
				else {
					// The one-character mode looks only at titles and artists, not at genres or
					// folders.
					found = searchSubstringInit(s,ref Items);
					if(found < 1000)
						found = found + searchArtistSubstringInit(s,ref Items);
				}
				if(artist){
					ArtistComparer comparer = new ArtistComparer();
					Items.Sort(comparer);
				}
				else{
					SongInfoComparer comparer = new SongInfoComparer();
					Items.Sort(comparer);
				}
			}
			tc.print("total time search");
			tc=null;
			// MAX_SEARCH_RESULT is 1000, so exactly 1000 hits already counts as too many. In
			// folder mode nart holds the subfolder count, which the returned text labels
			// Directories.
			tooMuchItems = found >= MAX_SEARCH_RESULT;
			working = false;
			if(artist)
				return "Artists: "+nart + ", Midi: "+nmidi+", MP3: "+nmp3;
			else if(dir)
				return "Midi: "+nmidi+", MP3: "+nmp3+", Directories: "+nart;
			else
				return "Midi: "+nmidi+", MP3: "+nmp3+", Artists: "+nart;
		}

		private int searchSubstring(string pattern, ref ArrayList SongList)
		{
			int found=0;
			pattern = pattern.ToUpper();
			byte[] bytes = new byte[4008];
			// Field code 10 is also used by the folder-scoped searches. The 4008-byte buffer holds
			// up to 1002 offsets, read back with BitConverter.
			found = ExtractInterface.FindStringInFastSongDb(pattern, 10 , bytes );
			if( found > 0 ){
				for( int i=0; i<found; i++ ) {
					SongInfos song = new SongInfos();
					int pos = System.BitConverter.ToInt32(bytes,i*4);	
					ExtractInterface.GetInfosItem(ref song,pos);	
					if(song.format == (int)Setup.MediaType.MID)
						nmidi++;
					else if(song.format == (int)Setup.MediaType.MP3)
						nmp3++;
					SongList.Add(song);
				}
			}
			return found;
		}

		private int searchSubstringInit(string pattern, ref ArrayList SongList)
		{
			int found=0;
			pattern = pattern.ToUpper();
			byte[] bytes = new byte[4008];
			found = ExtractInterface.FindInitInFastSongDb(pattern, 10 , bytes );
			if( found > 0 ){
				for( int i=0; i<found; i++ ) {
					SongInfos song = new SongInfos();
					int pos = System.BitConverter.ToInt32(bytes,i*4);
					ExtractInterface.GetInfosItem(ref song,pos);
					if(song.format == (int)Setup.MediaType.MID)
						nmidi++;
					else if(song.format == (int)Setup.MediaType.MP3)
						nmp3++;
					SongList.Add(song);
				}
			}
			return found;
		}

		private int searchArtistSubstring(string pattern, ref ArrayList SongList)
		{
			int found=0;
			pattern = pattern.ToUpper();
			for(int i=0; i<fastartistDB.Length; i++) {
				if( fastartistDB[i].interprete != null && fastartistDB[i].interprete.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0 ) {
					SongList.Add(fastartistDB[i]);
					found++;
					// found is checked after adding, so at most 1001 artists are returned.
					if(found>MAX_SEARCH_RESULT)
						break;
				}
				// i % 122 == 0 is also true at i = 0, so the first item already pauses when
				// playback runs.
				if( i % 122 ==0 && Program.engine.isPlaying )
					Thread.Sleep(timeout);
			}
			nart=found;
			return found;
		}

		/// <summary>
		/// Same scan as searchArtistSubstring, over the genre summaries; the count goes to ngen.
		/// </summary>
		private int searchGenreSubstring(string pattern, ref ArrayList SongList)
		{
			int found=0;
			pattern = pattern.ToUpper();
			for(int i=0; i<fastgenresDB.Length; i++) {
				if( fastgenresDB[i].genere != null && fastgenresDB[i].genere.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0 ) {
					SongList.Add(fastgenresDB[i]);
					found++;
					if(found>MAX_SEARCH_RESULT)
						break;
				}
				if( i % 122 ==0 && Program.engine.isPlaying )
					Thread.Sleep(timeout);
			}
			ngen=found;
			return found;
		}

		/// <summary>
		/// Starts-with variant of the genre scan.
		/// </summary>
		private int searchGenreSubstringInit(string pattern, ref ArrayList SongList)
		{
			int found=0;
			pattern = pattern.ToUpper();
			for(int i=0; i<fastgenresDB.Length; i++) {
				if( fastgenresDB[i].genere != null && fastgenresDB[i].genere.StartsWith(pattern, StringComparison.OrdinalIgnoreCase) ) {
					SongList.Add(fastgenresDB[i]);
					found++;
					if(found>MAX_SEARCH_RESULT)
						break;
				}
				if( i % 122 ==0 && Program.engine.isPlaying )
					Thread.Sleep(timeout);
			}
			ngen=found;
			return found;
		}
		

		/// <summary>
		/// Starts-with variant of the artist scan, used by Cerca for one-character patterns.
		/// </summary>
		private int searchArtistSubstringInit(string pattern, ref ArrayList SongList)
		{
			int found=0;
			pattern = pattern.ToUpper();
			for(int i=0; i<fastartistDB.Length; i++) {
				if( fastartistDB[i].interprete != null && fastartistDB[i].interprete.StartsWith(pattern, StringComparison.OrdinalIgnoreCase) ) {
					SongList.Add(fastartistDB[i]);
					found++;
					if(found>MAX_SEARCH_RESULT)
						break;
				}
				if( i % 122 ==0 && Program.engine.isPlaying )
					Thread.Sleep(timeout);
			}
			nart=found;
			return found;
		}

		/// <summary>
		/// Matches only the last segment of each folder in AllFolders and builds a Directory entry
		/// for each. There is no result cap here.
		/// </summary>
		private int searchDirectorySubstring(string pattern, ref ArrayList SongList)
		{
			int found=0;
			for(int i=0; i<mediaBrowser.AllFolders.Length; i++) {
				string f = Path.GetFileName(mediaBrowser.AllFolders[i]);
				if( f.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0 ) {
					SongInfos si = new SongInfos();
					si.path = mediaBrowser.AllFolders[i];
					si.titolo = f;
					si.interprete="";
					si.genere="";
					si.type=EntryType.Directory;
					si.format=0;
					SongList.Add(si);
					found++;
				}
				if( i % 122 ==0 && Program.engine.isPlaying )
					Thread.Sleep(timeout);
			}
			return found;
		}

		/// <summary>
		/// ritorna le info dell'interprete passandogli l'offset della posizione i
		/// </summary>
		public ItemGroup GetInterpInfo(int i)
		{
			ItemGroup ret;
			ret = new ItemGroup();
			// An empty name is shown as "<no artist>"; count is the summed song count.
			if(fastartistDB[i].interprete != "")
				ret.name= fastartistDB[i].interprete;
			else
				ret.name= "<no artist>";
			ret.count = fastartistDB[i].length;
			return ( ret );
		}

		/// <summary>
		/// ritorna il numero di brani in memoria di massa
		/// </summary>
		public int GetNumSongs()
		{
			// Counts songs in SQL, not in the native store, and also keeps the count in numdBRows.
			SqlCeCommand cmdstr = conn.CreateCommand();
			cmdstr.CommandText="SELECT COUNT(filename) from Songs ";
			numdBRows = (int)cmdstr.ExecuteScalar();
			cmdstr.Dispose();
			return (numdBRows);
		}

		private int GetSongRows()
		{
			return GetNumSongs();
		}

		/// <summary>
		/// Truncates to maxChars and turns null into an empty string. It is used for parameter
		/// values, so it does no quote escaping.
		/// </summary>
		private string formatField(string value, int maxChars) {
			if(value == null)
				return "";
			if(value.Length > maxChars)
				value = value.Substring(0,maxChars);
			return value;
		}

		private string adjustString(string s, int num) {
			if( s == null ) {
				s="";
				return s;
			}
			if( s.Length > num )
				s = s.Substring(0,num);
			// Truncation happens before quote doubling, so the escaped text can be longer than
			// num. Example: "it's" with num 3 becomes "it'" and then "it''".
			s = s.Replace("'","''");
			return s;
		}

		/// <summary>
		/// Appends one VALUES row to queryInsert, starting the INSERT when the text is empty. The
		/// title falls back to the file name, DriveName is left empty, and marker becomes '1' or
		/// '0'. RebuildDb runs the statement after every row, so each statement holds one row.
		/// </summary>
		private void buildQuery(SongInfos sInfo ) {
			if(queryInsert == "" )
				queryInsert = "INSERT INTO songs( filename, onlyFilename, title, artist, genre, DriveName, format, author, bpm, [key], marker ) VALUES( ";
			else
				queryInsert += ", ( ";
			queryInsert = queryInsert + "'" + adjustString(sInfo.path,250)+"', ";
			queryInsert = queryInsert + "'" + adjustString(Path.GetFileName(sInfo.path), KEY_TITLE_LEN)+"', ";
			if(sInfo.titolo != "" && sInfo.titolo != null)
				queryInsert = queryInsert + "'" + adjustString(sInfo.titolo, KEY_TITLE_LEN)+"', ";
			else
				queryInsert = queryInsert + "'" + adjustString(Path.GetFileName(sInfo.path), KEY_TITLE_LEN)+"', ";
			queryInsert = queryInsert + "'" + adjustString(sInfo.interprete, KEY_TITLE_LEN)+"', ";
			queryInsert = queryInsert + "'" + adjustString(sInfo.genere, KEY_TITLE_LEN)+"', ";
			queryInsert += "'', "; //drive=DriveName
			queryInsert += "'"+sInfo.format+"', ";
			queryInsert = queryInsert + "'" + adjustString(sInfo.autore, KEY_TITLE_LEN)+"', ";
			queryInsert += "'"+sInfo.bpm+"', ";
			queryInsert = queryInsert + "'" + adjustString(sInfo.keySign, KEY_TITLE_LEN)+"', ";
			queryInsert = queryInsert + "'"+(sInfo.marker?"1":"0")+"')";
		}

		/// <summary>
		/// Runs and clears the pending INSERT; nothing happens when no row is pending.
		/// </summary>
		private void executeInsertQuery() {
			if(queryInsert != ""){
				SqlCeCommand cmdInsert = conn.CreateCommand();
				cmdInsert.CommandText = queryInsert;
				cmdInsert.ExecuteNonQuery();
				queryInsert = "";
				cmdInsert.Dispose();
			}
		}

		/// <summary>
		/// Drops whichever of the three songs indexes exist; SQL Server Compact names them as
		/// table.index in DROP INDEX.
		/// </summary>
		private void dropIndex() {
			listCmd = conn.CreateCommand();
			
			//controllo se l'indice di ricerca per il percorso è creato
			string query;
			query = "SELECT count(*) as num FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_NAME='paths' AND COLUMN_NAME='filename'";
			
			string num = "0";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			//se l'indice esiste lo elimino
			if(!num.Equals("0")){
				listCmd = conn.CreateCommand();
				listCmd.CommandText = "DROP INDEX songs.paths";
				listCmd.ExecuteNonQuery();
				listCmd.Dispose();
			}

			//controllo se l'indice di ricerca per il campo artist è creato
			listCmd = conn.CreateCommand();
			query = "SELECT count(*) as num FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_NAME='index_artists' AND COLUMN_NAME='artist'";
			num = "0";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			//se l'indice esiste lo elimino
			if(!num.Equals("0")){
				listCmd = conn.CreateCommand();
				listCmd.CommandText = "DROP INDEX songs.index_artists";
				listCmd.ExecuteNonQuery();
				listCmd.Dispose();
			}
			//controllo se l'indice di ricerca per il campo genre è creato
			listCmd = conn.CreateCommand();
			query = "SELECT count(*) as num FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_NAME='index_genres' AND COLUMN_NAME='genre'";
			num = "0";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			//se l'indice esiste lo elimino
			if(!num.Equals("0")){
				listCmd = conn.CreateCommand();
				listCmd.CommandText = "DROP INDEX songs.index_genres";
				listCmd.ExecuteNonQuery();
				listCmd.Dispose();
			}
		}

		/// <summary>
		/// Creates any of the three songs indexes that are missing, using the same checks the
		/// constructor runs.
		/// </summary>
		private void createIndex() {
			listCmd = conn.CreateCommand();
			
			//controllo se l'indice di ricerca per il percorso è creato
			string query;
			query = "SELECT count(*) as num FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_NAME='paths' AND COLUMN_NAME='filename'";
			
			string num = "0";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			//se l'indice non è creato lo creo
			if(num.Equals("0")){
				listCmd = conn.CreateCommand();
				listCmd.CommandText = "CREATE INDEX paths ON songs (filename)";
				listCmd.ExecuteNonQuery();
				listCmd.Dispose();
			}

			//controllo se l'indice di ricerca per il campo artist è creato
			listCmd = conn.CreateCommand();
			query = "SELECT count(*) as num FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_NAME='index_artists' AND COLUMN_NAME='artist'";
			num = "0";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			//se non è in indice lo creo
			if(num.Equals("0")){
				listCmd = conn.CreateCommand();
				listCmd.CommandText = "CREATE INDEX index_artists ON songs (artist)";
				listCmd.ExecuteNonQuery();
				listCmd.Dispose();
			}
			//controllo se l'indice di ricerca per il campo genre è creato
			listCmd = conn.CreateCommand();
			query = "SELECT count(*) as num FROM INFORMATION_SCHEMA.INDEXES WHERE INDEX_NAME='index_genres' AND COLUMN_NAME='genre'";
			num = "0";
			listCmd.CommandText = query;
			using (SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				while (listReader.Read())
				{
					num = getTxtField( listReader, "num");
				}
			}
			//se non è in indice lo creo
			if(num.Equals("0")){
				listCmd = conn.CreateCommand();
				listCmd.CommandText = "CREATE INDEX index_genres ON songs (genre)";
				listCmd.ExecuteNonQuery();
				listCmd.Dispose();
			}
		}
		/// <summary>
		/// Parameterised insert of one song. Title, artist and genre are upper-cased, so artist and
		/// genre must not be null. An empty or null title falls back to the file name. isAvailable
		/// is set because the table now has a row.
		/// </summary>
		private void InsertNewSong(string path, string title, string artist, string genre, DateTime date, string DriveName,int formato, string author, int bpm, string key, bool marker)
		{
			SqlCeCommand cmdInsert = conn.CreateCommand();			
			cmdInsert.CommandText = "INSERT INTO songs( filename, onlyFilename, title, artist, genre, lastModify, DriveName, format, author, bpm, [key], marker ) VALUES( @filename, @onlyFilename, @title, @artist, @genre, @dateMod, @drive, @formato, @autore, @bpm, @keySign, @marker)";
			
			SqlCeParameter cmdParam1 = cmdInsert.CreateParameter();
			cmdParam1.ParameterName = "@filename";
			cmdParam1.Value = formatField(path,250);

			SqlCeParameter cmdParam11 = cmdInsert.CreateParameter();
			cmdParam11.ParameterName = "@onlyFilename";
			cmdParam11.Value = formatField(Path.GetFileName(path),KEY_TITLE_LEN);
			
			SqlCeParameter cmdParam2 = cmdInsert.CreateParameter();
			cmdParam2.ParameterName = "@title";
			if(title != ""&& title != null)
			{
				cmdParam2.Value = formatField(title.ToUpper(),KEY_TITLE_LEN);
			}
			else 
			{
				cmdParam2.Value = formatField(Path.GetFileName(path),KEY_TITLE_LEN);
			}
			
			SqlCeParameter cmdParam3 = cmdInsert.CreateParameter();
			cmdParam3.ParameterName = "@artist";
			cmdParam3.Value = formatField(artist.ToUpper(),KEY_TITLE_LEN);

			SqlCeParameter cmdParam4 = cmdInsert.CreateParameter();
			cmdParam4.ParameterName = "@genre";
			cmdParam4.Value = formatField(genre.ToUpper(),KEY_TITLE_LEN);

			SqlCeParameter cmdParam5 = cmdInsert.CreateParameter();
			cmdParam5.ParameterName = "@dateMod";
			cmdParam5.Value = date;
			
			SqlCeParameter cmdParam6 = cmdInsert.CreateParameter();
			cmdParam6.ParameterName = "@drive";
			cmdParam6.Value = formatField(DriveName, KEY_TITLE_LEN);

			SqlCeParameter cmdParam7 = cmdInsert.CreateParameter();
			cmdParam7.ParameterName = "@formato";
			cmdParam7.Value = formato;


			SqlCeParameter cmdParam8 = cmdInsert.CreateParameter();
			cmdParam8.ParameterName = "@autore";
			cmdParam8.Value = formatField(author, KEY_TITLE_LEN);


			SqlCeParameter cmdParam9 = cmdInsert.CreateParameter();
			cmdParam9.ParameterName = "@bpm";
			cmdParam9.Value = bpm;

			SqlCeParameter cmdParam10 = cmdInsert.CreateParameter();
			cmdParam10.ParameterName = "@keySign";
			cmdParam10.Value = formatField(key, KEY_TITLE_LEN);

			SqlCeParameter cmdParam12 = cmdInsert.CreateParameter();
			cmdParam12.ParameterName = "@marker";
			cmdParam12.Value = marker;

			
			cmdInsert.Parameters.AddRange( new SqlCeParameter[]{cmdParam1, cmdParam11, cmdParam2, cmdParam3, cmdParam4, cmdParam5, cmdParam6, cmdParam7, cmdParam8, cmdParam9, cmdParam10, cmdParam12} );
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
			isAvailable = true;
		}

		/// <summary>
		/// aggiunge un marker nel DB
		/// </summary>
		/// <param name="nome"></param>
		public void insertMarker(string nome)
		{
			// Adds a marker name of up to 255 characters and copies the database to disk.
			SqlCeCommand cmdInsert = conn.CreateCommand();			
			cmdInsert.CommandText = "INSERT INTO markers( nome ) VALUES( @nome)";
			
			SqlCeParameter cmdParam1 = cmdInsert.CreateParameter();
			cmdParam1.ParameterName = "@nome";
			cmdParam1.Value = formatField(nome,255);

			cmdInsert.Parameters.AddRange( new SqlCeParameter[]{cmdParam1} );
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
			copyDatabaseToDisk();
		}
		/// <summary>
		/// Reads the tags of file into sInfo, which the caller keeps. It then inserts the song with
		/// the file's last write time and an empty drive name.
		/// </summary>
		public void AddSongInfo2Db(string file, ref SongInfos sInfo)
		{

			mediaBrowser.GetSongInfo(file, ref sInfo);
			InsertNewSong(file, sInfo.titolo, sInfo.interprete, sInfo.genere, Directory.GetLastWriteTime(file), "",
				sInfo.format, sInfo.autore, sInfo.bpm, sInfo.keySign, sInfo.marker);
			
		}

		/// <summary>
		/// pulisce il database e rigenera il contenuto
		/// </summary>
		public void RebuildDb(string root)
		{
			// Clears all tables, drops both summary arrays, rescans root and inserts every file
			// found into SQL. Until createFastDbSupport or createFastDB runs again, fastartistDB
			// and fastgenresDB stay null.
			isBuilding = true;
			TimeCounter tc = new TimeCounter();
			working = true;
			tc.printLap("Cleaning DB");
			ClearDatabase();
			fastartistDB = null;
			fastgenresDB = null;
			GC.Collect();
			tc.printLap("START BUILDING DB");
			mediaBrowser.hasScanned = false;
			mediaBrowser.setSongsFilter();
			mediaBrowser.GetFilesIncludingSubdirs(root);
			SongInfos sInfo=new SongInfos();
			numRec = mediaBrowser.fInfosCount;
			// Progress runs on a 0 to 1000 scale. Example: 2000 files at recPos 500 gives 250.
			// perc only rises, so the form is updated at most 1000 times.
			if(progressForm != null)
				progressForm.Max = 1000;
			String msg=String.Format("Files Found {0}", numRec);
			tc.printLap(msg);
			MyFileStream.LogActive = false;
			int perc=0;
			recPos = 0;
			while(recPos < mediaBrowser.fInfos.Length) {
				sInfo = new SongInfos();
				mediaBrowser.GetSongInfo(mediaBrowser.fInfos[recPos], ref sInfo, true);
				// Entries whose format comes back as 9 are not inserted and do not move the bar.
				if(sInfo.format != 9) {
					buildQuery(sInfo);
					executeInsertQuery();
					if(progressForm != null && perc < (recPos*1000/numRec))
					{
						perc = recPos*1000/numRec;
						progressForm.Value = perc;
					}
				}
				recPos++;
			}
			numdBRows = recPos;
			tc.printLap("Stop Build");
			MyFileStream.LogActive = true;
			working = false;
			isBuilding = false;
			tc.printLap("End regen tables");
			tc=null;
			mediaBrowser.LastDrvKey = "";
		}
		
		/// <summary>
		/// carica nel database veloce i soli nomi dei file trovati
		/// </summary>
		public void RebuildFastDbOnlyNames_task()
		{
			// Runs on the thread started by RebuildFastDbOnlyNames. Adds each file found under
			// taskRoot to the native store with only its name, its path, and a format taken from
			// the extension.
			isBuilding = true;
			TimeCounter tc = new TimeCounter();
			working = true;
			tc.printLap("START BUILDING FAST DB ONLY NAMES");
			mediaBrowser.hasScanned = false;
			mediaBrowser.setSongsFilter();
			mediaBrowser.GetFilesIncludingSubdirs(taskRoot);
			if(progressForm != null)
				progressForm.Value = 40;
			SongInfos sInfo=new SongInfos();
			numRec = mediaBrowser.fInfosCount;
			try{
				recPos=0;
				foreach(string file in mediaBrowser.fInfos){
					{
						sInfo.titolo = Path.GetFileName(file);
						sInfo.filename = Path.GetFileName(file);
						sInfo.path = file;
						sInfo.format = (short)(Path.GetExtension(file).ToUpper().Equals(".MP3") ?
							(int)Setup.MediaType.MP3 : 0 );
						// The first file goes in with AddInfos and sets the external count to 1.
						// Later files use InsertInfos with true, the flag the other external
						// inserts also pass.
						if(recPos == 0){
							ExtractInterface.AddInfos(sInfo);
							ExtractInterface.SetExtSongs(1);
						}else{
							ExtractInterface.InsertInfos(sInfo,true);
						}
							
					}
					recPos++;
					// Sleeps 1 ms per file. Any exception ends the loop silently, keeping the
					// entries added so far.
					System.Threading.Thread.Sleep(1);
				}
			}catch{

			}
			tc.printLap("Stop Build");
			working = false;
			tc.printLap("End regen tables");
			tc=null;
			mediaBrowser.LastDrvKey = "";
			isBuilding = false;
		}
		
	
		public void RebuildFastDbOnlyNames(string volumeName, string root)
		{
			// Roots the scan at a backslash plus root and returns right after starting the thread,
			// so isBuilding may still be false just after this call.
			taskRoot = "\\"+root;
			Thread thd = new Thread(new ThreadStart(RebuildFastDbOnlyNames_task));
			thd.Name="Database";
			thd.Start();
		}

		
		/// <summary>
		/// rigenera il database veloce del drive esterno
		/// </summary>
		public void RebuildFastDb(string volumeName, string root)
		{
			// Scans root on the external drive and adds each file to the native store and the
			// summary arrays. It then records the external count and writes the external file. If
			// the progress form's abort is set, demerge_db removes the external songs and the
			// method returns early.
			isBuilding = true;
			TimeCounter tc = new TimeCounter();
			working = true;
			tc.printLap("START BUILDING FAST DB");
			mediaBrowser.hasScanned = false;
			mediaBrowser.setSongsFilter();
			mediaBrowser.GetFilesIncludingSubdirs(root);
			
			SongInfos sInfo=new SongInfos();
			numRec = mediaBrowser.fInfosCount;
			if(progressForm != null)
				progressForm.Max = numRec;
			recPos = 0;
			String msg=String.Format("Files Found {0}", numRec);
			tc.printLap(msg);
			MyFileStream.LogActive = false;

			// The working copies get one spare slot per file, so every file can bring a new name;
			// matching here is case-sensitive.
			SongInfos[] fastartist = new SongInfos[fastartistDB.Length+mediaBrowser.fInfos.Length];
			SongInfos[] fastgenres = new SongInfos[fastgenresDB.Length+mediaBrowser.fInfos.Length];
			fastartistDB.CopyTo(fastartist,0);
			fastgenresDB.CopyTo(fastgenres,0);
			int newgenre=0;
			int newartist=0;

			foreach(string file in mediaBrowser.fInfos){
				mediaBrowser.GetSongInfo(file, ref sInfo);
				// genere and interprete must be non-null after GetSongInfo, since Equals is called
				// on them.
				if(!sInfo.genere.Equals("") ){
					int j = 0;
					for( ; j<fastgenres.Length-1 && fastgenres[j].genere != null ; j++){
						if( fastgenres[j].genere.Equals(sInfo.genere) ){
							fastgenres[j].length++;
							fastgenres[j].path = String.Format(" {0} Songs", fastgenres[j].length);
							break;
						}
					}
					if(fastgenres[j].genere == null){
						fastgenres[j].genere = sInfo.genere;
						fastgenres[j].length = 1;
						fastgenres[j].type = EntryType.Genre;
						fastgenres[j].path = String.Format(" {0} Songs", fastgenres[j].length);
						newgenre++;
					}
				}
				if(!sInfo.interprete.Equals("") ){
					int j = 0;
					for( ; j<fastartist.Length-1 && fastartist[j].interprete != null; j++){
						if( fastartist[j].interprete.Equals(sInfo.interprete)){
							fastartist[j].length++;
							fastartist[j].path = String.Format(" {0} Songs", fastartist[j].length);
							break;
						}
					}
					if(fastartist[j].interprete == null){
						fastartist[j].interprete = sInfo.interprete;
						fastartist[j].length = 1;
						fastartist[j].type = EntryType.Artist;
						fastartist[j].path = String.Format(" {0} Songs", fastartist[j].length);
						newartist++;
					}
				}
				sInfo.filename = Path.GetFileName(file);
				sInfo.path = file;
				ExtractInterface.AddInfos(sInfo);
				recPos++;
				if(progressForm != null)
				{
					if(progressForm.abort){
						demerge_db();
						MyFileStream.LogActive = true;
						progressForm.Hide();
						isBuilding = false;
						return;
					}
					progressForm.Value= recPos;
				}
			}

			// numRec is the scanned count, so the external count set here equals the number of
			// files added.
			ExtractInterface.SetExtSongs(numRec);

			fastgenresDB= new SongInfos[fastgenresDB.Length+newgenre];
			Array.Copy(fastgenres,fastgenresDB,fastgenresDB.Length);
				
			fastartistDB= new SongInfos[fastartistDB.Length+newartist];
			Array.Copy(fastartist,fastartistDB,fastartistDB.Length);
			
			numdBRows = recPos;
			// Saves the merged external songs so readFile can load them next time.
			writeFast2Ext();
			tc.printLap("Stop Build");
			MyFileStream.LogActive = true;
			if(progressForm != null)
				progressForm.Hide();
			working = false;
			isBuilding = false;
			tc.printLap("End regen tables");
			tc=null;
			mediaBrowser.LastDrvKey = "";
		}

		/// <summary>
		/// Turns the two record delimiters of the external file into spaces, so a value cannot
		/// split a record; null becomes empty.
		/// </summary>
		private string replaceEscapeChar(string input) {
			if(input == null)
				return "";
			string ret = input;
			ret = ret.Replace('|', ' ');
			ret = ret.Replace('§', ' ');
			return ret;
		}

		public void DeleteSingleFile(string path)
		{
			// The SQL row and the artist and genre counts are removed only when the browser's
			// drive is not removable. The native entry is removed in both cases.
			if(mediaBrowser.driveType != DriveType.Removable)
				DeletedBEntry(path, true);
			deleteFastEntry(path);
			if(File.Exists(path)) {
				Program.removeFileReadOnlyFlag(path);
				File.Delete(path);
			}
			// Companion files are deleted too: path plus .DAT or .BAK, and for an MP3 the .CDG
			// with the same base name. The read-only flag is cleared first because File.Delete
			// fails on read-only files.
			if(File.Exists(path+".DAT")) {
				Program.removeFileReadOnlyFlag(path+".DAT");
				File.Delete(path+".DAT");
			}
			if(File.Exists(path+".BAK")) {
				Program.removeFileReadOnlyFlag(path+".BAK");
				File.Delete(path+".BAK");
			}
			if(Path.GetExtension(path).ToUpper() == ".MP3") {
				string tmpathCDG=Path.ChangeExtension(path,".CDG");
				if(File.Exists(tmpathCDG)) {
					Program.removeFileReadOnlyFlag(tmpathCDG);
					File.Delete(tmpathCDG);
				}
			}
		}

		/// <summary>
		/// Rewrites the SQL filename of every native song under si.path, swapping the folder
		/// prefix. Example: si.path "\sdmemory\Old" and newDir "\sdmemory\New" turn
		/// "\sdmemory\Old\a.mid" into "\sdmemory\New\a.mid". The native store is not changed here,
		/// and a failed update is logged while the loop continues.
		/// </summary>
		public void updateDirInfos(SongInfos si, string newDir) {
			string key="";
			byte[] bytes = new byte[4010];
			int found = ExtractInterface.FindPathInFastSongDb(si.path.ToUpper(), bytes);
			if( found > 0 ) {
				for( int j=0; j<found; j++ ) {
					SongInfos newinfo= new SongInfos();
					int pos = System.BitConverter.ToInt32(bytes,j*4);
					ExtractInterface.GetInfosItem(ref newinfo,pos);
					key = newinfo.path+"";
					newinfo.path  = newinfo.path.Replace(si.path, newDir);
					SqlCeCommand cmdInsert = conn.CreateCommand();
					cmdInsert.CommandText = "UPDATE songs SET filename='"+newinfo.path.Replace("'","''")+"' WHERE filename='"+key.Replace("'","''")+"'";
					try{
						cmdInsert.ExecuteNonQuery();
					}catch{
						DebugPrint.WriteLine("ERROR DB: entry path {0} not found", si.path);
					}
				}
			}
		}
		/// <summary>
		/// Writes the new title, artist and genre to SQL, then updates the counts and the native
		/// store for the matching entry. For that second part only one kind of change is applied
		/// per call, checked in this order: artist, genre, title. The database is copied to disk at
		/// the end.
		/// </summary>
		public void updateSongInfos(ref SongInfos si)
		{
			SqlCeCommand cmdInsert = conn.CreateCommand();
			cmdInsert.CommandText = "UPDATE songs SET title='"+si.titolo.ToUpper().Replace("'","''")+"', artist='"+si.interprete.ToUpper().Replace("'","''")+"', genre='"+si.genere.ToUpper().Replace("'","''")+"' WHERE filename='"+si.path.Replace("'","''")+"'";
			try{
				cmdInsert.ExecuteNonQuery();
			}catch{
				DebugPrint.WriteLine("ERROR DB: entry path {0} not found", si.path);
			}
			byte[] bytes = new byte[4010];
			int found = ExtractInterface.FindExactStringInFastSongDb(si.path.ToUpper(), 1, bytes );
			if(	found > 0 ) {
				for(int i=0; i<found; i++) {
					bool find=false;
					SongInfos newinfo= new SongInfos();
					int pos = System.BitConverter.ToInt32(bytes,i*4);
					ExtractInterface.GetInfosItem(ref newinfo,pos);
					if( !newinfo.interprete.Equals(si.interprete) ) {
						try{
							// Artist counts are kept per name and format. The old row goes down by
							// one and the new row up by one; when no row matched the new name, a
							// row with count 1 is inserted. Example: moving a format-0 song from A
							// to B with no B row yet lowers A and adds the row B, 0, 1.
							cmdInsert.CommandText = "UPDATE artists SET count=count-1 WHERE name='"+newinfo.interprete.Replace("'","''")+"' AND format="+ si.format;
							int ret = cmdInsert.ExecuteNonQuery();
							cmdInsert.CommandText = "UPDATE artists SET count=count+1 WHERE name='"+si.interprete.Replace("'","''")+"' AND format="+ si.format;
							ret = cmdInsert.ExecuteNonQuery();
							if(ret == 0) {
								cmdInsert.CommandText = "INSERT INTO artists( name, count, format) VALUES( @name, 1, "+si.format+")";
								SqlCeParameter param = cmdInsert.CreateParameter();
								param.ParameterName = "@name";
								param.Value = formatField(si.interprete,255);
								
								cmdInsert.Parameters.AddRange( new SqlCeParameter[]{param} );
								cmdInsert.ExecuteNonQuery();
								cmdInsert.Dispose();
							}
							for(int j=0; j<fastartistDB.Length; j++) {
								if( fastartistDB[j].interprete.ToUpper().Equals(newinfo.interprete.ToUpper()) ) {
									fastartistDB[j].length--;
									fastartistDB[j].path = String.Format(" {0} Songs", fastartistDB[j].length);
								}
								if( fastartistDB[j].interprete.ToUpper().Equals(si.interprete.ToUpper()) ) {
									fastartistDB[j].length++;
									fastartistDB[j].path = String.Format(" {0} Songs", fastartistDB[j].length);
									find=true;
								}
							}
							// A name not found in the summary array is added as a new entry at
							// index 0 with length 1, shifting the rest by one.
							if(!find) {
								SongInfos[] tmpDB = (SongInfos[])fastartistDB.Clone();
								fastartistDB = new SongInfos[tmpDB.Length+1];
								fastartistDB[0].interprete=si.interprete.ToUpper();
								fastartistDB[0].type=EntryType.Artist;
								fastartistDB[0].length=1;
								fastartistDB[0].path=String.Format(" {0} Songs", fastartistDB[0].length);
								tmpDB.CopyTo(fastartistDB, 1);
							}
						}catch{
							DebugPrint.WriteLine("ERROR DB: entry path {0} not found", si.path);
						}
						// Field code 4 changes the artist of the native entry found by its path
						// with code 1.
						ExtractInterface.FindAndChangeStringFastSongDb(newinfo.path,1,si.interprete,4);
					}
					else if(!newinfo.genere.Equals(si.genere) ) {
						try{
							// Genre rows are changed by name only, across all formats, unlike the
							// artist rows above.
							cmdInsert.CommandText = "UPDATE genres SET count=count-1 WHERE name='"+newinfo.genere.Replace("'","''")+"'";
							int ret = cmdInsert.ExecuteNonQuery();
							cmdInsert.CommandText = "UPDATE genres SET count=count+1 WHERE name='"+si.genere.Replace("'","''")+"'";
							ret = cmdInsert.ExecuteNonQuery();
							if(ret == 0) {
								cmdInsert.CommandText = "INSERT INTO genres( name, count, format) VALUES( @name, 1, "+si.format+")";

								SqlCeParameter param = cmdInsert.CreateParameter();
								param.ParameterName = "@name";
								param.Value = formatField(si.genere,255);
								
								cmdInsert.Parameters.AddRange( new SqlCeParameter[]{param} );
								cmdInsert.ExecuteNonQuery();
								cmdInsert.Dispose();
							}
							for(int j=0; j<fastgenresDB.Length; j++){
								if( fastgenresDB[j].genere.ToUpper().Equals(newinfo.genere.ToUpper()) ) {
									fastgenresDB[j].length--;
									fastgenresDB[j].path = String.Format(" {0} Songs", fastgenresDB[j].length);
								}
								if( fastgenresDB[j].genere.ToUpper().Equals(si.genere.ToUpper()) ) {
									fastgenresDB[j].length++;
									fastgenresDB[j].path = String.Format(" {0} Songs", fastgenresDB[j].length);
									find=true;
								}
							}
							if(!find) {
								SongInfos[] tmpDB = (SongInfos[])fastgenresDB.Clone();
								fastgenresDB = new SongInfos[tmpDB.Length+1];
								fastgenresDB[0].genere=si.genere.ToUpper();
								fastgenresDB[0].type=EntryType.Genre;
								fastgenresDB[0].length=1;
								fastgenresDB[0].path=String.Format(" {0} Songs", fastgenresDB[0].length);
								tmpDB.CopyTo(fastgenresDB, 1);
							}
						}catch{
							DebugPrint.WriteLine("ERROR DB: entry path {0} not found", si.path);
						}
						ExtractInterface.FindAndChangeStringFastSongDb(newinfo.path,1,si.genere,16);
					}
					else
						ExtractInterface.FindAndChangeStringFastSongDb(newinfo.path,1,si.titolo,2);
				}
			}
			copyDatabaseToDisk();
		}

		/// <summary>
		/// Deletes each file directly inside dirPath through DeleteSingleFile, then deletes the
		/// folder and everything under it from disk. Returns false when any of those file deletions
		/// threw; an error from Directory.Delete propagates.
		/// </summary>
		public bool RemoveDirectory(string dirPath)
		{
			string[] files = Directory.GetFiles(dirPath);
			bool retval=true;
			foreach(string file in files) {
				try{
					DeleteSingleFile(file);
				}
				catch {
					retval=false;
				}
			}
			Directory.Delete(dirPath,true);
			return retval;
		}

		/// <summary>
		/// Enables recording of played songs in the bordero table; the constructor sets it from
		/// Setup.enableBordero.
		/// </summary>
		private bool enablebordero;

		public void setEnableBordero(bool val)
		{
			enablebordero = val;
		}

		public bool isBorderoEnabled()
		{
			return enablebordero;
		}

		public ArrayList getBordero()
		{
			ArrayList ret = new ArrayList();
			SetupBordero.BorderoLine bll;
			int i=0;
			// Waits up to 10 times 200 ms for the connection to be open, and returns an empty list
			// if it never is.
			for(; conn.State != ConnectionState.Open && i<10; i++)
				Thread.Sleep(200);
			if( i==10 )
				return ret;
			listCmd = conn.CreateCommand();
			string cmdstr = "SELECT titolo, autore, nomefile, data FROM bordero ORDER BY data DESC";
			listCmd.CommandText = cmdstr;
			using(SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("it-IT");
				while(listReader.Read())
				{
					bll = new SetupBordero.BorderoLine();
					bll.title=listReader["titolo"].ToString().Trim();
					bll.author=listReader["autore"].ToString().Trim();
					bll.filename=listReader["nomefile"].ToString().Trim();
					// Dates are shown in the it-IT short date form, day before month.
					bll.date=((DateTime)listReader["data"]).ToString("d",ci).Trim();
					ret.Add( bll);
				}
			}
			return ( ret );
		}

		/// <summary>
		/// esporta il database in format CSV
		/// </summary>
		public string exportDbCSV()
		{
			// Exports every native store song as CSV; each field is quoted and quotes inside
			// values are doubled. Setting abort on the progress form stops early and returns the
			// rows built so far.
			if(progressForm != null) {
				progressForm.Max = ExtractInterface.GetNumSongs();
				progressForm.SetMessage("Exporting DB...","EXPORT DATABASE LIST");
				progressForm.Show();
			}
			SongInfos si=new SongInfos();
			int num = ExtractInterface.GetNumSongs();

			string retvet = "TITLE,INTERPRETER,AUTHOR,BPM,FORMAT,FILENAME\n";
			string formato;
			for(int i=0; i<num; i++) {
				ExtractInterface.GetInfosItem(ref si,i);
				// An empty title falls back to the file name. titolo and filename must not be
				// null, since they are trimmed.
				if(si.titolo.Trim().Equals(""))
					retvet += "\""+si.filename.Trim().Replace("\"","\"\"") + "\",";
				else
					retvet += "\""+si.titolo.Trim().Replace("\"","\"\"") + "\",";
				if(si.interprete != null)
					retvet += "\""+si.interprete.Trim().Replace("\"","\"\"") + "\",";
				else
					retvet += "\"\",";
				if(si.autore != null)
					retvet += "\""+si.autore.Trim().Replace("\"","\"\"") + "\",";
				else
					retvet += "\"\",";
				retvet += "\""+si.bpm + "\",";
				formato = "MIDI";
				// Format 1 is labelled MP3; any other value is labelled MIDI.
				if(si.format == 1)
					formato = "MP3";
				retvet += "\""+formato + "\",";
				retvet += "\""+si.filename.Trim().Replace("\"","\"\"") + "\"\n";
				if(progressForm != null) {
					if(progressForm.abort)
						break;
					progressForm.Value= i;
				}
				// Each song sleeps 1 ms, so a 10000-song export waits at least 10 seconds.
				System.Threading.Thread.Sleep(1);
				
			}
			if(progressForm != null)
				progressForm.Hide();
			return retvet;
		}

		/// <summary>
		/// esporta il database in format TXT
		/// </summary>
		public string exportDbTXT()
		{
			// Same loop as exportDbCSV, with labelled lines and a blank line between songs.
			// Missing artist or author lines are left out.
			if(progressForm != null) {
				progressForm.Max = ExtractInterface.GetNumSongs();
				progressForm.SetMessage("Exporting DB...","EXPORT DATABASE LIST");
				progressForm.Show();
			}
			SongInfos si=new SongInfos();
			int num = ExtractInterface.GetNumSongs();
			string retvet = "";
			string formato;
			for(int i=0; i<num; i++) {
				ExtractInterface.GetInfosItem(ref si,i);
				if(si.titolo.Trim().Equals(""))
					retvet += "TITLE: "+si.filename.Trim().Replace("\"","\"\"") + "\r\n";
				else
					retvet += "TITLE: "+si.titolo.Trim().Replace("\"","\"\"") + "\r\n";
				if(si.interprete != null)
					retvet += "INTERPRETER: "+si.interprete.Trim().Replace("\"","\"\"") + "\r\n";
				if(si.autore != null)
					retvet += "AUTHORS: "+si.autore.Trim().Replace("\"","\"\"") + "\r\n";
				retvet += "BPM: "+si.bpm + "\r\n";
				formato = "MIDI";
				if(si.format == 1)
					formato = "MP3";
				retvet += "FORMAT: "+formato + "\r\n";
				retvet += "FILENAME: "+si.filename.Trim().Replace("\"","\"\"") + "\r\n\r\n";
				if(progressForm != null) {
					if(progressForm.abort)
						break;
					progressForm.Value= i;
				}
				System.Threading.Thread.Sleep(1);
				
			}
			if(progressForm != null)
				progressForm.Hide();
			return retvet;
		}

		/// <summary>
		/// esporta il borderè in format CSV
		/// </summary>
		public string exportBorderoCSV()
		{
			// Lists the bordero newest first as CSV; a row without a title shows the file name
			// instead.
			listCmd = conn.CreateCommand();
			string cmdstr = "SELECT titolo, autore, nomefile, data FROM bordero ORDER BY data DESC";
			listCmd.CommandText = cmdstr;
			string retvet = "TITLE,AUTHOR,DATE\n";
			using(SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("it-IT");
				while(listReader.Read())
				{
					if(listReader["titolo"].ToString().Trim().Equals(""))
						retvet += "\""+listReader["nomefile"].ToString().Trim().Replace("\"","\"\"") + "\",";
					else
						retvet += "\""+listReader["titolo"].ToString().Trim().Replace("\"","\"\"") + "\",";
					retvet += "\""+listReader["autore"].ToString().Trim().Replace("\"","\"\"") + "\",";
					retvet += "\""+((DateTime)listReader["data"]).ToString("d",ci).Trim().Replace("\"","\"\"") + "\"\n";
				}
			}
			return retvet;
		}

		/// <summary>
		/// esporta il borderè in format Txt
		/// </summary>
		public string exportBorderoTXT() {
			// Text form of the bordero; rows without a title show only the file name and no
			// author.
			listCmd = conn.CreateCommand();
			string cmdstr = "SELECT titolo, autore, nomefile, data FROM bordero ORDER BY data DESC";
			listCmd.CommandText = cmdstr;
			string retvet = "";
			using(SqlCeDataReader listReader = listCmd.ExecuteReader())
			{
				System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("it-IT");
				while(listReader.Read())
				{
					if(listReader["titolo"].ToString().Trim().Equals(""))
						retvet += "FILE: "+listReader["nomefile"].ToString().Trim() + "\r\n";
					else{
						retvet += "TITLE: "+listReader["titolo"].ToString().Trim() + "\r\n";
						retvet += "AUTHOR: "+listReader["autore"].ToString().Trim() + "\r\n";
					}
					retvet += "DATE: "+((DateTime)listReader["data"]).ToString("d",ci).Trim() + "\r\n\r\n";
				}
			}
			return retvet;
		}

		/// <summary>
		/// Does nothing unless bordero recording is enabled. Null arguments become empty, only the
		/// file name of file is stored, text is cut to 255 characters, and the database is copied
		/// to disk at once.
		/// </summary>
		public void insertBordero(string titolo, string autore, string file)
		{
			if(enablebordero){
				if(titolo == null)
					titolo = "";
				if(autore == null)
					autore = "";
				if(file == null)
					file = "";
				SqlCeCommand cmdInsert = conn.CreateCommand();			
				// The time is stored as UTC, passed as a date value rather than culture-formatted text.
				cmdInsert.CommandText = "INSERT INTO bordero( titolo, autore, nomefile, data ) VALUES( @titolo, @autore, @filename, @data)";
			
				SqlCeParameter cmdParam = cmdInsert.CreateParameter();
				cmdParam.ParameterName = "@data";
				cmdParam.Value = DateTime.UtcNow;

				cmdInsert.Parameters.AddRange( new SqlCeParameter[]{cmdParam} );
			
				cmdParam = cmdInsert.CreateParameter();
				cmdParam.ParameterName = "@titolo";
				cmdParam.Value = formatField(titolo,255);

				cmdInsert.Parameters.AddRange( new SqlCeParameter[]{cmdParam} );
			
				cmdParam = cmdInsert.CreateParameter();
				cmdParam.ParameterName = "@autore";
				cmdParam.Value = formatField(autore,255);

				cmdInsert.Parameters.AddRange( new SqlCeParameter[]{cmdParam} );
			
				cmdParam = cmdInsert.CreateParameter();
				cmdParam.ParameterName = "@filename";
				cmdParam.Value = formatField(Path.GetFileName(file),255);

				cmdInsert.Parameters.AddRange( new SqlCeParameter[]{cmdParam} );

				cmdInsert.ExecuteNonQuery();
				cmdInsert.Dispose();
				copyDatabaseToDisk();
			}
		}

		/// <summary>
		/// Empties the bordero table and copies the database to disk.
		/// </summary>
		public void resetBordero()
		{
			SqlCeCommand cmdInsert = conn.CreateCommand();
			cmdInsert.CommandText = "DELETE FROM bordero";
			cmdInsert.ExecuteNonQuery();
			cmdInsert.Dispose();
			copyDatabaseToDisk();
			
		}

		private void getDrives4Copy(ArrayList songs, string destPath, ref string destDrive,
			ref string srcDrive,ArrayList songDest )
		{
			// For a path such as "\sdmemory\Songs" (or "/sdmemory/Songs") the split gives "",
			// "sdmemory", "Songs", so index 1 is the drive folder. songs must hold at least one item.
			string[] dirs = destPath.Split(new Char[]{'\\', '/'});
			destDrive = dirs[1];
			// The source drive comes from the first song only, so the whole list is treated as
			// coming from that drive.
			SongInfos si = (SongInfos)songs[0];
			songDest.Clear();
			string[] src=si.path.Split(new Char[]{'\\', '/'});
			srcDrive=src[1];
			// SongInfos is a struct, since its arrays are filled without creating objects, so tmp
			// is a copy. songs keeps the source paths, and songDest gets destPath plus each file
			// name, in the same order.
			foreach(SongInfos s in songs) {
				SongInfos tmp = s;
				tmp.path = Path.Combine(destPath, Path.GetFileName(s.path));
				songDest.Add(tmp);
			}
		}

		/// <summary>
		/// Removes songs and whole folders from SQL. With artistsUpdate false the count tables are
		/// left unchanged; MoveItemCrossDb rebuilds them afterwards with RegenAllSupportTables.
		/// Each single-song delete also copies the database to disk.
		/// </summary>
		private void DeleteSongInDatabase(ArrayList songs, string srcDrive, bool artistsUpdate) {
			int pos=0;
			foreach(SongInfos s in songs) {
				if( (int)s.type == (int)EntryType.File )
					DeletedBEntry(s.path, artistsUpdate);
				else if( s.type == EntryType.Directory ) 
					DeletedBDirEntry(s.path);
				pos++;
				OnUpdateProgress((int)(((float)pos/(float)songs.Count)*100));
			}
		}

		/// <summary>
		/// Rewrites SQL paths from srcDir to destDir for each file, and for every file under each
		/// folder.
		/// </summary>
		private void ModSongInDatabase(ArrayList songs, string srcDrive, string srcDir, string destDir) {
			int pos=0;
			foreach(SongInfos s in songs) {
				if( (int)s.type == (int)EntryType.File )
					ModdBEntry(s.path, srcDir, destDir);
				else if( s.type == EntryType.Directory ) 
					ModdBDirEntry(s.path, srcDir, destDir);
				pos++;
				OnUpdateProgress((int)(((float)pos/(float)songs.Count)*100));
			}
		}

		/// <summary>
		/// posUpdate is reset by the cross-drive operations. copiedSongs holds the SongInfos read
		/// by the last AddNewPathInDatabase, which AddSongsInFast then inserts.
		/// </summary>
		private double posUpdate;
		private ArrayList copiedSongs;

		private void AddNewPathInDatabase(ArrayList songs, string destDrive) {
			int pos=0;
			copiedSongs = new ArrayList();
			foreach(SongInfos s in songs) {
				if( (int)s.type == (int)EntryType.File ) {
					// Only files that already exist at the destination are added, so the physical
					// copy must be done before this runs.
					if(File.Exists(s.path)) {
						SongInfos si = new SongInfos();
						AddSongInfo2Db(s.path, ref si);
						copiedSongs.Add(si);
					}
				}
				else if( s.type == EntryType.Directory ) {
					ArrayList Results = new ArrayList();
					// ScanDirectory fills Results with string arrays of file paths; each path is
					// added if the file exists.
					if(Directory.Exists(s.path)) {
						mediaBrowser.ScanDirectory(s.path, Results);
						foreach(string[] info in Results) {
							foreach(string il in info ) {
								if(File.Exists(il)) {
									SongInfos si = new SongInfos();
									AddSongInfo2Db(il, ref si);
									copiedSongs.Add(si);
								}
							}
						}
					}
				}
				pos++;
				OnUpdateProgress((int)(((float)pos/(float)songs.Count)*100));
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Reads the tags of each destination file, or of every file under a destination folder,
		/// and inserts it into the native store with true.
		/// </summary>
		private void AddSongsInFastExt(ArrayList songs) {
			int pos=0;
			foreach(SongInfos s in songs) {
				if( (int)s.type == (int)EntryType.File ) {
					SongInfos si = new SongInfos();
					mediaBrowser.GetSongInfo(s.path, ref si);
					ExtractInterface.InsertInfos(si,true);
				}
				else if( s.type == EntryType.Directory ) {
					ArrayList Results = new ArrayList();
					mediaBrowser.ScanDirectory(s.path, Results);
					foreach(string[] info in Results) {
						foreach(string il in info ) {
							SongInfos si1 = new SongInfos();
							mediaBrowser.GetSongInfo(il, ref si1);
							ExtractInterface.InsertInfos(si1,true);
						}
					}
				}
				pos++;
				OnUpdateProgress((int)(((float)pos/(float)songs.Count)*100));
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Ignores its argument and inserts copiedSongs from the last AddNewPathInDatabase with
		/// false, so it must follow that call.
		/// </summary>
		private void AddSongsInFast(ArrayList songs) {
			foreach(SongInfos s in copiedSongs){
				ExtractInterface.InsertInfos(s,false);
			}
		}

		/// <summary>
		/// songs and songDest are index-aligned, as getDrives4Copy builds them. Each native path
		/// (field code 1) is replaced by its destination.
		/// </summary>
		public void changeSongsInFastInt(ArrayList songs, ArrayList songDest) {
			for(int j=0; j<songs.Count; j++) {
				ExtractInterface.FindAndChangeStringFastSongDb(((SongInfos)songs[j]).path,1,((SongInfos)songDest[j]).path,1);
				OnUpdateProgress((int)(((float)j/(float)songs.Count)*100));
			}
		}

		public void changeSongsInFastExt(ArrayList songs, ArrayList songDest) {
			for(int j=0; j<songs.Count; j++) {
				if( (int)((SongInfos)songDest[j]).type == (int)EntryType.File )
					ExtractInterface.FindAndChangeStringFastSongDb(((SongInfos)songs[j]).path,1,((SongInfos)songDest[j]).path,1);
				else {
					ArrayList found = new ArrayList();
					// Folders are expanded with FindSongInPathFastSongDb, and every song under
					// them gets the folder prefix swapped. This call reads and moves the start
					// field that getOrderedVet's paging also uses.
					FindSongInPathFastSongDb(((SongInfos)songs[j]).path, ref found, true);
					for(int k=0; k<found.Count; k++) {
						ExtractInterface.FindAndChangeStringFastSongDb(((SongInfos)found[k]).path,1,
							((SongInfos)found[k]).path.Replace(((SongInfos)songs[j]).path, ((SongInfos)songDest[j]).path),1);
					}
				}
				OnUpdateProgress((int)(((float)j/(float)songs.Count)*100));
			}
		}

		/// <summary>
		/// Moves native entries to new paths with SaveMoveFastSongDb: files directly, and folders
		/// through every entry found under the source path with its prefix replaced. moved counts
		/// the folder entries moved.
		/// </summary>
		public void moveSongsInFastExt2Int(ArrayList songs, ArrayList songDest) {
			int moved=0;
			int todo = songs.Count;
			byte[] bytes = new byte[4010];
			for(int j=0; j<songs.Count; j++) {
				if( (int)((SongInfos)songDest[j]).type == (int)EntryType.File ){
					ExtractInterface.SaveMoveFastSongDb(((SongInfos)songs[j]).path, ((SongInfos)songDest[j]).path);
				}else{
					int found = 	ExtractInterface.FindPathInFastSongDb(((SongInfos)songs[j]).path, bytes);
					if(	found > 0 ) {
						for( int k=0; k<found; k++ ) {
							SongInfos newinfo= new SongInfos();
							int pos = System.BitConverter.ToInt32(bytes,k*4);
							ExtractInterface.GetInfosItem(ref newinfo,pos);
							ExtractInterface.SaveMoveFastSongDb(newinfo.path, newinfo.path.Replace(((SongInfos)songs[j]).path, ((SongInfos)songDest[j]).path));
							moved++;
						}
					}
				}
				OnUpdateProgress((int)(((float)j/(float)todo)*100));
			}
		}

		/// <summary>
		/// Same steps as moveSongsInFastExt2Int; the two are told apart only by where they are
		/// called.
		/// </summary>
		public void moveSongsInFastInt2Ext(ArrayList songs, ArrayList songDest) {
			int moved=0;
			int todo = songs.Count;
			byte[] bytes = new byte[4010];
			for(int j=0; j<songs.Count; j++) {
				if( (int)((SongInfos)songDest[j]).type == (int)EntryType.File ){
					ExtractInterface.SaveMoveFastSongDb(((SongInfos)songs[j]).path, ((SongInfos)songDest[j]).path);
				}else{
					int found = 	ExtractInterface.FindPathInFastSongDb(((SongInfos)songs[j]).path, bytes);
					if(	found > 0 ) {
						for( int k=0; k<found; k++ ) {
							SongInfos newinfo= new SongInfos();
							int pos = System.BitConverter.ToInt32(bytes,k*4);
							ExtractInterface.GetInfosItem(ref newinfo,pos);
							ExtractInterface.SaveMoveFastSongDb(newinfo.path, newinfo.path.Replace(((SongInfos)songs[j]).path, ((SongInfos)songDest[j]).path));
							moved++;
						}
					}
				}
				OnUpdateProgress((int)(((float)j/(float)todo)*100));
			}
		}

		/// <summary>
		/// Removes each path from the native store without touching the summary arrays.
		/// </summary>
		public void deleteSongInFast(ArrayList songs) {
			for(int j=0; j<songs.Count; j++) {
				ExtractInterface.DeleteSongInFastSongDb(((SongInfos)songs[j]).path);
				OnUpdateProgress((int)(((float)j/(float)songs.Count)*100));
			}
		}

		/// <summary>
		/// Lowers the first artist and the first genre summary whose names equal the song's. The
		/// comparison uses ==, so case must match.
		/// </summary>
		private void decrementGenreAndArtist(SongInfos s) {
			for( int i=0; i<fastartistDB.Length; i++ ) {
				if(s.interprete == fastartistDB[i].interprete) {
					fastartistDB[i].length--;
					fastartistDB[i].path = String.Format(" {0} Songs", fastartistDB[i].length);
						break;
				}
			}
			for( int i=0; i<fastgenresDB.Length; i++ ) {
				if(s.genere == fastgenresDB[i].genere) {
					fastgenresDB[i].length--;
					fastgenresDB[i].path = String.Format(" {0} Songs", fastgenresDB[i].length);
					return;
				}
			}
		}
		public void deleteFastEntry(string path){
			int offset=-1;
			byte[] bytes = new byte[4010];
			int found = ExtractInterface.FindExactStringInFastSongDb(path.ToUpper(), 1,bytes );
			// The summaries are lowered only when the path matches exactly one native entry; the
			// delete call runs regardless.
			if(	found == 1 ) {	
				for( int i=0; i<found; i++ ) {
					SongInfos song = new SongInfos();
					offset = System.BitConverter.ToInt32(bytes,i*4);
					ExtractInterface.GetInfosItem(ref song,offset);
					decrementGenreAndArtist(song);
				}
			}
			ExtractInterface.DeleteSongInFastSongDb(path);
			// The external file is rewritten when external songs exist and the path is not on
			// //sdmemory, so the file keeps matching the native store.
			if(HasExtDrvValidDb() && ExtractInterface.GetExtSongs()>0 && !path.StartsWith("//sdmemory", StringComparison.OrdinalIgnoreCase))
				writeFast2Ext();
		}

		/// <summary>
		/// Updates the databases after songs or folders were copied to destPath; an empty list
		/// returns at once. A destination on sdmemory goes into SQL, the count tables, both
		/// summaries and the native store, then to disk. Another destination, with an external file
		/// present, goes only into the native store and the external file. The method ends by
		/// reopening the RAM connection.
		/// </summary>
		public void CopyItemCrossDb(ArrayList songs, string destPath) {
			string destDrive = "";
			string srcDrive = "";
			if(songs.Count == 0)
				return;
			ArrayList songDest = new ArrayList();
			posUpdate = 0;
			getDrives4Copy(songs, destPath, ref destDrive, ref srcDrive, songDest);
			if(destDrive == "sdmemory"){
				OnChangeProgress("Step 1/4");
				AddNewPathInDatabase(songDest, destDrive);
				OnChangeProgress("Step 2/4");
				RegenAllSupportTables();

				OnChangeProgress("Step 3/4");
				// RegenAllSupportTables rebuilt the summaries from SQL only, so the external names
				// are counted in again before the new songs are added to the native store.
				regenExtSupportTableFast();
				AddSongsInFast(songDest);
				OnChangeProgress("Step 4/4");
				copyDatabaseToDisk();
			}
			else if(HasExtDrvValidDb()){
				OnChangeProgress("Step 1/3");
				AddSongsInFastExt(songDest);
				OnChangeProgress("Step 2/3");
				regenExtSupportTableFast();
				OnChangeProgress("Step 3/3");
				writeFast2Ext();
			}
			OnUpdateProgress(100);
			Connect2ramDb();
		}

		public void MoveItemCrossDb(ArrayList songs, string destPath, string srcDir) {
			string destDrive = "";
			string srcDrive = "";
			if(songs.Count == 0)
				return;
			ArrayList songDest = new ArrayList();
			posUpdate = 0;
			getDrives4Copy(songs, destPath, ref destDrive, ref srcDrive, songDest);
			// Drive names are compared ignoring case. On the same drive the move is a path
			// rewrite: SQL plus native store for sdmemory, native store plus external file
			// otherwise.
			if(destDrive.ToLower() == srcDrive.ToLower()) {
				if(destDrive == "sdmemory"){
					OnChangeProgress("Step 1/3");
					ModSongInDatabase(songs, srcDrive, srcDir, destPath);
					OnChangeProgress("Step 2/3");
					changeSongsInFastInt(songs, songDest);
					OnChangeProgress("Step 3/3");
					copyDatabaseToDisk();
				}
				else {
					if(HasExtDrvValidDb()){
						OnChangeProgress("Step 1/2");
						changeSongsInFastExt(songs, songDest);
						OnChangeProgress("Step 2/2");
						writeFast2Ext();
					}
					OnUpdateProgress(100);
				}
			}
			else {
				// Moving across drives into sdmemory gives the songs SQL rows and rebuilds the
				// count tables. With an external file the native entries are moved and the file
				// rewritten; otherwise AddSongsInFast inserts the copied songs.
				if(destDrive == "sdmemory"){
					if(HasExtDrvValidDb()){
						OnChangeProgress("Step 1/5");
						AddNewPathInDatabase(songDest, destDrive);
						OnChangeProgress("Step 2/5");
						moveSongsInFastExt2Int(songs, songDest);
						OnChangeProgress("Step 3/5");
						RegenAllSupportTables();
						OnChangeProgress("Step 4/5");
						copyDatabaseToDisk();
						OnChangeProgress("Step 5/5");
						writeFast2Ext();
					}
					else {
						OnChangeProgress("Step 1/3");
						AddNewPathInDatabase(songDest, destDrive);
						OnChangeProgress("Step 2/3");
						RegenAllSupportTables();
						OnChangeProgress("Step 3/3");
						copyDatabaseToDisk();
						AddSongsInFast(songDest);
					}
					OnUpdateProgress(100);
				}
				else {
					// Moving out of sdmemory deletes the SQL rows without per-song count updates,
					// since RegenAllSupportTables rebuilds the counts next. The native entries are
					// then moved, or just deleted when no external file exists.
					if(HasExtDrvValidDb()){
						OnChangeProgress("Step 1/5");
						DeleteSongInDatabase(songs, srcDrive, false);
						OnChangeProgress("Step 2/5");
						RegenAllSupportTables();
						OnChangeProgress("Step 3/5");
						copyDatabaseToDisk();
						OnChangeProgress("Step 4/5");
						moveSongsInFastInt2Ext(songs, songDest);
						OnChangeProgress("Step 5/5");
						writeFast2Ext();
					}
					else {
						OnChangeProgress("Step 1/4");
						DeleteSongInDatabase(songs, srcDrive, false);
						OnChangeProgress("Step 2/4");
						RegenAllSupportTables();
						OnChangeProgress("Step 3/4");
						copyDatabaseToDisk();
						OnChangeProgress("Step 4/4");
						deleteSongInFast(songs);
					}
					OnUpdateProgress(100);
				}
			}
			Connect2ramDb();
		}

		//cerca i brani che contengono il pattern all'interno di una directory
		private int searchSubstringDir(string dir, string pattern, ref ArrayList SongList, bool onlydir)
		{
			// Contains search limited to one folder. Both folder and pattern are upper-cased, and
			// the same field code 10 is used as in searchSubstring.
			int found=0;
			pattern = pattern.ToUpper();
			dir = dir.ToUpper();
			byte[] bytes = new byte[4008];
			found = ExtractInterface.FindStringInPathFastSongDb(dir, pattern, 10, bytes );
			if( found > 0 ){
				for( int i=0; i<found; i++ ) {
					SongInfos song = new SongInfos();
					int pos = System.BitConverter.ToInt32(bytes,i*4);	
					ExtractInterface.GetInfosItem(ref song,pos);
					if(song.format == (int)Setup.MediaType.MID)
						nmidi++;
					else if(song.format == (int)Setup.MediaType.MP3)
						nmp3++;
					SongList.Add(song);
				}
			}
			return found;
		}
		//cerca le sottodirectory che contengono il pattern
		private int searchDirectoryDir(string dir, string pattern, ref ArrayList SongList) {
			// Scans real subfolders on disk, not AllFolders. str starts at the last backslash, so
			// it includes that backslash. Any folder whose name contains the pattern is added, at
			// most 1001, and nart counts them.
			string[] FoundDirs = Directory.GetDirectories(dir);
			SongInfos si;
			string str;
			int found=0;
			pattern = pattern.ToLower();
			for(int i=0; i<FoundDirs.Length; i++) {
				str = FoundDirs[i].Substring(FoundDirs[i].LastIndexOf("\\"));
				if( str.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0 ) {
					si = new SongInfos();
					si.titolo = Path.GetFileName(FoundDirs[i]);
					si.interprete="";
					si.genere="";
					si.format=0;
					si.path=FoundDirs[i];
					si.type=EntryType.Directory;
					SongList.Add(si);
					found++;
					nart++;
					if(found>MAX_SEARCH_RESULT)
						break;
				}
			}
			return found;
		}
		//cerca le sottodirectory che iniziano con il pattern
		private int searchDirectoryInitDir(string dir, string pattern, ref ArrayList SongList) {
			string[] FoundDirs = Directory.GetDirectories(dir);
			SongInfos si;
			string str;
			int found=0;
			pattern = pattern.ToLower();
			for(int i=0; i<FoundDirs.Length; i++) {
				str = FoundDirs[i].Substring(FoundDirs[i].LastIndexOf("\\"));
				// Position 1 means the name starts with the pattern, since position 0 holds the
				// backslash. Example: "\Hard Disk\Rock" gives str "\Rock", and pattern "r" is
				// found at 1.
				if( str.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) == 1) {
					si = new SongInfos();
					si.titolo = Path.GetFileName(FoundDirs[i]);
					si.interprete="";
					si.genere="";
					si.format=0;
					si.path=FoundDirs[i];
					si.type=EntryType.Directory;
					SongList.Add(si);
					found++;
					nart++;
					if(found>MAX_SEARCH_RESULT)
						break;
				}
			}
			return found;
		}
						
		//cerca i brani che iniziano con il pattern all'interno di una directory
		private int searchSubstringInitDir(string dir, string pattern, ref ArrayList SongList, bool onlydir)
		{
			int found;
			pattern = pattern.ToUpper();
			byte[] bytes = new byte[4008];
			// Starts-with variant of searchSubstringDir; here the folder is passed without
			// upper-casing.
			found = ExtractInterface.FindStringInPathInitFastSongDb(dir, pattern, 10, bytes );
			if( found > 0 ){
				for( int i=0; i<found; i++ ) {
					SongInfos song = new SongInfos();
					int pos = System.BitConverter.ToInt32(bytes,i*4);
					ExtractInterface.GetInfosItem(ref song,pos);
					if(song.format == (int)Setup.MediaType.MID)
						nmidi++;
					else if(song.format == (int)Setup.MediaType.MP3)
						nmp3++;
					SongList.Add(song);
				}
			}
			return found;
		}
		
		/// <summary>
		/// Older external file name, only checked and deleted by deleteExternalDB.
		/// </summary>
		static private string oldDbExtDiskFile = "\\Hard Disk\\Rennoro.DB";
	
		/// <summary>
		/// External database file that readFile loads and writeFast2Ext writes.
		/// </summary>
		static private string dbExtDiskFile = "\\Hard Disk\\Rennoro3db2.DB";
	}
}
