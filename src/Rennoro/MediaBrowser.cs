/*
 * Manages drives and folders for a song player: it builds a list of drives from the root
 * directories (internal storage, an external disk and a QuickList entry placed last), keeps one of
 * them selected and answers path questions against it. A filter chosen by the set...Filter methods
 * fixes which file extensions and which root folder the scans use. ScanActualFolder, ScanDirectory
 * and GetFilesIncludingSubdirs read directories under that filter into path arrays, and
 * GetSongInfo turns a path into a SongInfos entry through a cache. GetDrivesNames rebuilds the
 * drive list and, once enableUsbConnectionNotify has been called, raises connect or disconnect
 * events; with an older-format external disk it may offer to copy songs, bridges, effects and
 * playlists into internal storage. Getters that read the drive list wait while a rebuild runs, and
 * fields such as hasScanned and lastScanPath with modified let repeated calls skip a rescan.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;

namespace Rennoro
{
    public class MediaBrowser
    {

        /// <summary>
        /// Records which extension set is active. SONGS is set by both setSongsFilter and
        /// setSongsZipFilter, so this value alone cannot tell those two apart; the code that must
        /// tell them apart compares the availableExtensions array reference instead.
        /// </summary>
        private enum BROWSER_FILTER
        {
            NONE = 0,
            SONGS,
            MIDI,
            MP3,
            IMAGE,
            TEXT,
            VIDEO,
            MEDIA,
        }

        /// <summary>
        /// Stays null until setPlaylistManager is called; importOldRennoroPlaylist calls into it,
        /// so it must be set before a playlist import runs.
        /// </summary>
        PlaylistManager playlistManager;
        /// <summary>
        /// Set to true by the song, MIDI and MP3 filters and to false by the text, image, video and
        /// media filters.
        /// </summary>
        public bool useDatbaseForRemoveble;
        /// <summary>
        /// Filled only by ScanActualFolder for the folder it last read. Under a song filter, MP3
        /// files go to numOfAudioFiles and MID, KAR, MF3, MF4 and MF5 files go to numOfMidiFiles.
        /// </summary>
        private int numOfMidiFiles, numOfAudioFiles;      
        private int nOfDirs;
       

        /// <summary>
        /// When true, ScanActualFolder rereads a folder even if the path and filter match the
        /// previous scan. Each full scan clears it, and importRennoroMemory sets it after copying
        /// new files.
        /// </summary>
        public bool modified;

        /// <summary>
        /// Holds DriveInfos entries rebuilt by GetDrivesNames. The internal storage is at index 0
        /// and the On-The-Fly entry is always last, with any external disk between them.
        /// </summary>
        public ArrayList driveList;

        public int nDirsFound;
        public bool AddDirectoryToAllFolders;

        public string LastDrvKey;
        /// <summary>
        /// ScanActualFolder resets this to an empty array before it asks Program.orderSongInFolder
        /// to order the folder. FileInfoFromIndex reads from it first when the song filter is
        /// active.
        /// </summary>
        public SongInfos[] vetActualFolder;
        /// <summary>
        /// Caps the directory walk in both recurseSearchDir (count of collected folders) and
        /// ScanDirectory (count of visited folders).
        /// </summary>
        public static int MaxDirs = 5000;

        public static string RecordeFileFolderName = "Recorded files";
        public static string SoundEffectFolderName = "EFFECTS";
        public static string SystemFolderName = "system";
        public static string BridgeFolderName = "BRIDGES";
        public static string OnThFlyFolderName = "QuickList";
        public static string DateTimeFile = @"Hard Disk\Date.txt";

        /// <summary>
        /// Stays false until enableUsbConnectionNotify is called, so the drive scan in the
        /// constructor raises no connect or disconnect event.
        /// </summary>
        bool notifyConnection = false;
        private MediaBrowser.BROWSER_FILTER activeBrowserFilter = MediaBrowser.BROWSER_FILTER.NONE;      
        int selectedDrive;

        public bool validFolder;
        /// <summary>
        /// These two fields, together with modified, decide whether ScanActualFolder can skip a
        /// rescan.
        /// </summary>
        private string lastScanPath;
        private MediaBrowser.BROWSER_FILTER lastScanFilter;
        private FileStream song;

        /// <summary>
        /// Like the other drive getters, this waits for any GetDrivesNames rebuild to finish, so it
        /// never indexes a list that is being replaced.
        /// </summary>
        public string DriveName
        {
            get
            {
                waitForScanDriveEnd();
                return ((DriveInfos)driveList[selectedDrive]).Name;

            }
        }
        /// <summary>
        /// The setter reads DriveName right away, so the index must already be valid in driveList.
        /// GetDrivesNames writes the field directly and does not pass through this setter.
        /// </summary>
        public int SelectedDrive { get { return selectedDrive; } set { selectedDrive = value; volumeName = DriveName; } }
        public string DrivePath
        {
            get
            {
                waitForScanDriveEnd();
                return ((DriveInfos)driveList[selectedDrive]).Path;
            }
        }
        /// <summary>
        /// On the internal drive the filter's rootPath is appended and the result is lowercased.
        /// For example, a drive path "\SDMemory" after setImageFilter gives "\sdmemory\images".
        /// Other drives return their path unchanged.
        /// </summary>
        public string RootPath
        {
            get
            {
                waitForScanDriveEnd();
                DriveInfos d = (DriveInfos)driveList[selectedDrive];
                if (d.type == DriveType.Internal)
                {
                    return (Path.Combine(d.Path, rootPath)).ToLower();
                }
                else
                {
                    return d.Path;
                }
            }
        }
        public DriveType driveType
        {
            get
            {
                waitForScanDriveEnd();
                return ((DriveInfos)driveList[selectedDrive]).type;
            }
        }

        public int NumOfFiles
        {
            get
            {
                return numOfMidiFiles + numOfAudioFiles;
            }
        }

        public int NumOfMidi
        {
            get
            {
                return numOfMidiFiles;
            }
        }

        public int NumOfMp3
        {
            get
            {
                return numOfAudioFiles;
            }
        }

        public int NumOfSubdirs
        {
            get
            {
                return nOfDirs;
            }
        }

        /// <summary>
        /// The On-The-Fly entry is appended last by GetDrivesNames, so its index is the list count
        /// minus one.
        /// </summary>
        public int OTF_DriveNum
        {
            get
            {
                return DriveNum - 1;
            }
        }

        /// <summary>
        /// Empty until a filter sets it; setMediaFilter leaves whatever the previous filter put
        /// here.
        /// </summary>
        string rootPath = "";
        /// <summary>
        /// While this is empty, Path.Combine returns InternalStoragePath unchanged.
        /// RootInternalSongs is then the storage root itself, and RootEfx is that root plus
        /// "EFFECTS".
        /// </summary>
        public string RootBasi = "";
        public string rootImages = "Images";
        public string rootVideos = "Videos";
        string MerDrvFile = "RennoroDriveName.DAT";
        public string
                onTheFlyVolumeName = "On-The-Fly";
        public string DIRECTORY_PLAYLIST = (@"system\Playlist");
        public string ExternalDiskName = "External Disk";

        
        private bool showSystemFolders;
        private bool scanDrivesOp;

        public string InternalStoragePath;

        public string ConnectedDriveString;
        public DriveInfos internalDrive;
        public DriveInfos onTheFlyDrive;

        private string[] internal_fInfos;
        public string[] fInfos;
        public int fInfosCount;
        private string efxListFileName = "EfxPath.LST";
        private string bridgeListFileName = "BrgPath.LST";
        private FileCache cache;
        
        /// <summary>
        /// Holds folder names that scans exclude. The ShowSystemFolders setter builds it, and it
        /// must run before isSystemFolders is first called.
        /// </summary>
        string[] SystemFolders;

        /// <summary>
        /// Collects full directory paths found by SearchSubdir, or by ScanDirectory when
        /// AddDirectoryToAllFolders is set. fillAllFolders copies it into the AllFolders array.
        /// </summary>
        ArrayList allFolders;
        public string[] AllFolders;
        public string[] internal_AllFolders;

        string volumeName = "";
       
        public bool Busy = false;

        /// <summary>
        /// ScanActualFolder and FileInfoFromIndex compare availableExtensions with this array by
        /// reference. Their song-specific handling therefore runs only after setSongsFilter, not
        /// after setSongsZipFilter, even though the contents overlap.
        /// </summary>
        private readonly string[] songAvailableExtensions = new string[] { "MID", "MP3", "KAR", "MF3","MF4","MF5"};
        private readonly string[] songZipAvailableExtensions = new string[] { "MID", "MP3", "KAR", "MF3", "MF4", "MF5", "ZIP" };
        private readonly string[] audioAvailableExtensions = new string[] { "MP3" };
        private readonly string[] textAvailableExtensions = new string[] { "TXT" };
        private readonly string[] imageAvailableExtensions = new string[] { "JPG", "JPEG", "PNG", "BMP" };
        private readonly string[] videoAvailableExtensions = new string[] { "AVI", "WMV", "MPG", "MP4" };
        private readonly string[] mediaAvailableExtensions = new string[] { "JPG", "JPEG", "PNG", "BMP", "AVI", "WMV", "MPG", "MP4" };
        private readonly string[] midiAvailableExtensions = new string[] { "MID", "KAR", "MF3", "MF4", "MF5" };
      


        /// <summary>
        /// This starts as a separate array with the same contents as songAvailableExtensions, so
        /// the reference checks against that array are false until a filter has been set.
        /// </summary>
        private string[] availableExtensions = new string[] { "MID", "MP3", "KAR", "MF3", "MF4", "MF5" };

        public int ClusterSize = 30;

        public string BufferDir = "\temp";

        private ArrayList SubDirectories = new ArrayList();
        public string[] actualPathContent;
        public bool folderFullLoad;
        public bool hasScanned = false;
        /// <summary>
        /// Rotating counter used by IsSdAvailable; it runs 0 to 100 and then wraps back to 0.
        /// </summary>
        int cnt=0;
        bool manyFilesTips = true;
        public DriveInfos internalC;
       
        private byte[] contents = new byte[4608];

        /// <summary>
        /// Marker file. askForImportOldRennoroMedia asks only while this file is absent, and
        /// markRennoro3MemoryAsImported creates it.
        /// </summary>
        private string rennoro3ImportedFile=@"\hard disk\rennoro3.txt";


      
        /// <summary>
        /// The order matters here: the drive scan must run before the internal drive can be found,
        /// SelectedDrive must be set before DrivePath is read, and InternalStoragePath must be set
        /// before the Root... properties build the folders created below.
        /// </summary>
        public MediaBrowser()
        {
            
            allFolders = new ArrayList();
            notifyConnection = false;
            GetDrivesNames();

            // Finds the first Internal entry. If the loop runs off the end of the list, no
            // sdmemory directory was found and the program quits.
            int indexInternalDrive = 0;
            for (; indexInternalDrive < driveList.Count ; indexInternalDrive++)
            {
                DriveInfos d = (DriveInfos)driveList[indexInternalDrive];
                if (d.type == DriveType.Internal) break;
            }
            if (indexInternalDrive == driveList.Count)
            {
                Program.ErrorAndQuit("Internal Media not found");
            }

            // The setter also refreshes volumeName from the selected drive's Name.
            SelectedDrive = indexInternalDrive;
            InternalStoragePath = DrivePath;
            // These statics are shared by every instance, and the two .mhx path getters and the
            // efx and bridge list files depend on them.
            ApplicationPathDir = Path.Combine(InternalStoragePath,@"system\Rennoro");

            ApplicationPathDisk = InternalStoragePath;

            // The recorded-files folder sits below the songs root, and the effects and bridges
            // folders are created beside it; folders that already exist are left as they are.
            CreateIfNotExist(RootInternalSongs);
            CreateIfNotExist(RootEfx);
            CreateIfNotExist(RootBridge);
            CreateIfNotExist(RecordedSongPath);


            // Goes through the property setter so that SystemFolders is filled with the
            // hidden-folder list before any scan starts.
            ShowSystemFolders = false;

            
            
            // GetSongInfo reads this cache first, so no song lookup may run before this line.
            cache = new FileCache();

            playlistManager = null;
            vetActualFolder=new SongInfos[0];
        }



        public static string OnTheFlyDir;
        public static string ApplicationPathDir;
        public static string ApplicationPathDisk;
       

      

        /// <summary>
        /// SystemFolders is an exclusion list. With value true, the EFFECTS and BRIDGES folders
        /// drop out of it and become visible in scans. QuickList, system and Images stay excluded
        /// in both cases.
        /// </summary>
        public bool ShowSystemFolders
        {
            get
            {
                return showSystemFolders;
            }
            set
            {
                showSystemFolders = value;
                SystemFolders = null;
                if (value == true)
                {
                    SystemFolders = new string[] { OnThFlyFolderName, SystemFolderName, rootImages};
                }
                else
                {
                    SystemFolders = new string[] { SoundEffectFolderName, BridgeFolderName, OnThFlyFolderName, SystemFolderName, rootImages};
                }
            }
        }
        /// <summary>
        /// Both .mhx paths are built from the static ApplicationPathDir, so they are meaningful
        /// only after a MediaBrowser has been constructed.
        /// </summary>
        public static string FujitsuSwPathFiles
        {
            get
            {
                return Path.Combine(ApplicationPathDir,"MERISHT.mhx");
            }
        }

        public static string ProdFujitsuSwPathFiles
        {
            get
            {
                return Path.Combine(ApplicationPathDir,"MERISHT_P.mhx");
            }
        }

        /// <summary>
        /// Always built on internal storage, whichever drive is selected.
        /// </summary>
        public string RootImages
        {
            get
            {
                string d = Path.Combine(InternalStoragePath, rootImages);
                return d;
                
            }
        }
        public string RootVideos
        {
            get
            {
                return Path.Combine(InternalStoragePath, rootVideos);
            }
        }
        public void clearCache()
        {
            cache.clear();
        }

        /// <summary>
        /// The literal folder name here matches RecordeFileFolderName.
        /// </summary>
        public string RecordedSongPath
        {
            get
            {
                string d = Path.Combine(InternalStoragePath, RootBasi);
                return Path.Combine(d, "Recorded files");
            }
        }
        /// <summary>
        /// Where the song shop's downloads go, beside the recorded files.
        /// </summary>
        public string DownloadSongPath
        {
            get
            {
                string d = Path.Combine(InternalStoragePath, RootBasi);
                return Path.Combine(d, "Downloaded songs");
            }
        }
        public string RootInternalSongs
        {
            get
            {
                string d = Path.Combine(InternalStoragePath, RootBasi);
                return d;
            }
        }

        public string RootEfx
        {
            get
            {
                string d = Path.Combine(InternalStoragePath, RootBasi);
                return Path.Combine(d, SoundEffectFolderName);
            }
        }

        public string RootBridge
        {
            get
            {
                string d = Path.Combine(InternalStoragePath, RootBasi);
                return Path.Combine(d, BridgeFolderName);
            }
        }

        public string RootMasterkeyboard
        {
            get
            {
                return Path.Combine(ApplicationPathDir, "MasterK");
            }
        }


        public string VolumeName
        {
            get
            {
                return volumeName;
            }
        }
      

        /// <summary>
        /// Creates any missing parent folders as well, as Directory.CreateDirectory does.
        /// </summary>
        private void CreateIfNotExist(string dirPath)
        {
            
            if (Directory.Exists(dirPath) == false)
                Directory.CreateDirectory(dirPath);
        }

     

        /// <summary>
        /// The entry is cast out of the ArrayList, changed, and written back at the same index, so
        /// the list holds the updated song count.
        /// </summary>
        public void SetNumSong(int driveIndex,int value)
        {
             waitForScanDriveEnd();
            DriveInfos d = (DriveInfos)driveList[driveIndex];
            d.nSongs = value;
            driveList[driveIndex] = d;
        }
        /// <summary>
        /// Skips the first two separators after position 0. For "\hard disk\songs\a.mid", i goes to
        /// 10 and then 16, which returns "a.mid". For "\hard disk\a.mid" the second search gives
        /// -1, so the result is null.
        /// </summary>
        public static string RemoveRootPath(string file)
        {
            int i = 0;
            for (int j = 0; j < 2 && i >= 0; i = file.IndexOf(@"\", i + 1), j++);
            // 0 : root path
            // 1 : directory
            // 2 : file
            if (i < 0) return null;
            return file.Substring(i + 1);
        }
        /// <summary>
        /// Skips one separator after position 0. For "\hard disk\songs\a.mid" this returns
        /// "songs\a.mid". A string with no separator after its first character returns null.
        /// </summary>
        public static string RemoveDiskPath(string file)
        {
            int i = 0;
            for (int j = 0; j < 1 && i >= 0; i = file.IndexOf(@"\", i + 1), j++);
            // 0 : root path     
            // 1 : NAME OF THE FILE
            if (i < 0) return null; //already removed 
            return file.Substring(i + 1);
        }



        /// <summary>
        /// Returns the first line trimmed and lowercased, or "" when the file does not exist.
        /// </summary>
        private string GetSingleRowFromFile(string path)
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.StreamReader sr = new StreamReader(path);
                string s = sr.ReadLine().Trim().ToLower();
                sr.Close();
                return s;
            }
            return "";
        }

        /// <summary>
        /// Any existing file is deleted first, so the file ends up holding only the one name line.
        /// </summary>
        private void CreateDiskName(string path, string disk, string name)
        {
            path = Path.Combine(path, disk);
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            System.IO.StreamWriter sr = new StreamWriter(path);
            sr.WriteLine(name);
            sr.Close();
        }
        /// <summary>
        /// None of these checks covers SONGS, VIDEO or MEDIA; isMidiFilter is true only after
        /// setMidiFilter, not after a song filter.
        /// </summary>
        public bool isMp3Filter()
        {
            return activeBrowserFilter == BROWSER_FILTER.MP3;
        }

        public bool isMidiFilter()
        {
            return activeBrowserFilter == BROWSER_FILTER.MIDI;
        }
        public bool isTxtFilter()
        {
            return activeBrowserFilter == BROWSER_FILTER.TEXT;
        }

        public bool isImageFilter()
        {
            return activeBrowserFilter == BROWSER_FILTER.IMAGE;
        }

        /// <summary>
        /// Each filter sets three things together: the extension array used by every scan, the
        /// rootPath appended by RootPath, and the database flag. A filter switch also makes the
        /// next ScanActualFolder rescan, because lastScanFilter no longer matches.
        /// </summary>
        public void setMp3Filter()
        {
            activeBrowserFilter = BROWSER_FILTER.MP3;
            setAvailableExtensions(audioAvailableExtensions);
            rootPath = RootBasi;
            useDatbaseForRemoveble = true;
        }
        public void setMidiFilter()
        {
            activeBrowserFilter = BROWSER_FILTER.MIDI;
            setAvailableExtensions(midiAvailableExtensions);
            rootPath = RootBasi;
            useDatbaseForRemoveble = true;
        }
        public void setTextFilter()
        {
            activeBrowserFilter = BROWSER_FILTER.TEXT;
            setAvailableExtensions(textAvailableExtensions);
            rootPath = RootBasi;
            useDatbaseForRemoveble = false;
        }
        public void setSongsFilter()
        {
            activeBrowserFilter = BROWSER_FILTER.SONGS;
            setAvailableExtensions(songAvailableExtensions);
            rootPath = RootBasi;
            useDatbaseForRemoveble = true;
        }

        /// <summary>
        /// Same SONGS state as setSongsFilter, but the array differs, so the reference checks
        /// against songAvailableExtensions fail and no song ordering or many-files warning occurs.
        /// </summary>
        public void setSongsZipFilter()
        {
            activeBrowserFilter = BROWSER_FILTER.SONGS;
            setAvailableExtensions(songZipAvailableExtensions);
            rootPath = RootBasi;
            useDatbaseForRemoveble = true;
        }


        /// <summary>
        /// Points RootPath at the images folder instead of the songs root.
        /// </summary>
        public void setImageFilter()
        {
            activeBrowserFilter = BROWSER_FILTER.IMAGE;
            setAvailableExtensions(imageAvailableExtensions);          
            rootPath = rootImages;
            useDatbaseForRemoveble = false;
        }

        public void setVideoFilter()
        {
            activeBrowserFilter = BROWSER_FILTER.VIDEO;
            setAvailableExtensions(videoAvailableExtensions);
            rootPath = rootVideos;
            useDatbaseForRemoveble = false;
        }

        /// <summary>
        /// Images and videos together, on the drive already selected (import from a stick).
        /// </summary>
        public void setMediaFilter()
        {
            activeBrowserFilter = BROWSER_FILTER.MEDIA;
            setAvailableExtensions(mediaAvailableExtensions);
            useDatbaseForRemoveble = false;
        }

        /// <summary>
        /// TrimStart tolerates a path without an extension, which simply returns false.
        /// </summary>
        public bool isImageExtensions(string path)
        {
            return Array.IndexOf(imageAvailableExtensions, Path.GetExtension(path).TrimStart('.').ToUpper()) >= 0;
        }

        /// <summary>
        /// Files of the image and video roots whose name contains s (any case): images get
        /// format 5, videos format 10, as the media lists read them.
        /// </summary>
        public ArrayList getImagesAndVideos(string s)
        {
            ArrayList l = new ArrayList();
            foreach (string root in new string[] { RootImages, RootVideos })
            {
                if (!Directory.Exists(root))
                    continue;
                foreach (string f in Directory.GetFiles(root))
                {
                    string ext = Path.GetExtension(f).TrimStart('.').ToUpper();
                    string name = Path.GetFileName(f);
                    // An empty s matches every name, because IndexOf with an empty string returns
                    // 0. Only the top level of each root is listed, and a missing root is skipped.
                    if (Array.IndexOf(mediaAvailableExtensions, ext) < 0 || name.IndexOf(s, StringComparison.OrdinalIgnoreCase) < 0)
                        continue;
                    SongInfos si = new SongInfos();
                    si.type = EntryType.File;
                    si.path = f;
                    si.filename = name;
                    si.titolo = name;
                    si.format = (short)(isImageExtensions(f) ? 5 : 10);
                    l.Add(si);
                }
            }
            return l;
        }

        /// <summary>
        /// Stores the array reference itself, which is what the later reference comparisons rely
        /// on.
        /// </summary>
        private void setAvailableExtensions(string[] exts)
        {
            availableExtensions = exts;            
        }
        /// <summary>
        /// The path must carry an extension, because Substring(1) on the empty result of
        /// GetExtension throws. ScanActualFolder passes "." plus the extension to satisfy this.
        /// </summary>
        public bool isTextExtensions(string path)
        {
            for (int i = 0; i < textAvailableExtensions.Length; i++)
            {
                if (Path.GetExtension(path).Substring(1).ToUpper() == textAvailableExtensions[i])
                    return true;
            }
            return false;
        }

        public bool isMidiExtensions(string path)
        {
            for (int i = 0; i < midiAvailableExtensions.Length; i++)
            {
                if (Path.GetExtension(path).Substring(1).ToUpper() == midiAvailableExtensions[i])
                    return true;
            }
            return false;
        }

        public bool isAudioExtensions(string path)
        {
            for (int i = 0; i < audioAvailableExtensions.Length; i++)
            {
                if (Path.GetExtension(path).Substring(1).ToUpper() == audioAvailableExtensions[i])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the three checks above, this one returns false for a path with no extension
        /// instead of calling Substring on an empty string.
        /// </summary>
        public bool isAvailableSongExtensions(string path)
        {
            for (int i = 0; i < songAvailableExtensions.Length; i++)
            {
                string ext = Path.GetExtension(path);
                if (ext.Length == 0) return false;
                if (ext.Substring(1).ToUpper() == songAvailableExtensions[i])
                    return true;
            }
            return false;
        }

       
        /// <summary>
        /// Matches only the last path segment, case-insensitively and with any extension removed.
        /// So "\sdmemory\System" matches "system" at any depth, and so does a folder named
        /// "system.old".
        /// </summary>
        public bool isSystemFolders(string path)
        {
            int i = 0;
            for (; i < SystemFolders.Length; i++)
            {
                if (Path.GetFileNameWithoutExtension(path).Equals(SystemFolders[i], StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
            }
            return i < SystemFolders.Length ;
        }

        /// <summary>
        /// Depth-first walk. The limit is checked only when a call starts, so one folder's children
        /// are all added even if that takes the count past MaxDirs.
        /// </summary>
        private void recurseSearchDir(string path,ref ArrayList tank)
        {
            if (tank.Count > MaxDirs) return;            
            string[] dirs = Directory.GetDirectories(path);
            foreach(string d in dirs)
            {               
                tank.Add(d);
                recurseSearchDir(d, ref tank);
            }
        }

        /// <summary>
        /// Rebuilds AllFolders as a plain array snapshot of the allFolders list.
        /// </summary>
        void fillAllFolders()
        {
            AllFolders=null;
            AllFolders= new string[allFolders.Count];
            for (int i = 0; i < allFolders.Count; i++)
            {
                AllFolders[i] = (string)allFolders[i];
            }
        }

        /// <summary>
        /// Clears the previous result first, so AllFolders holds only the tree under path; the root
        /// itself is not included.
        /// </summary>
        public void SearchSubdir(string path)
        {          
            TimeCounter tc = new TimeCounter("Analisi cartelle");
            allFolders.Clear();
            recurseSearchDir(path,ref allFolders);
            fillAllFolders();
            tc.print("Fine");
            tc = null;
        }

        /// <summary>
        /// Publishes whatever ScanDirectory collected into allFolders while
        /// AddDirectoryToAllFolders was set.
        /// </summary>
        public void SaveDirectoryImage()
        {
           
            fillAllFolders();
        }

        /// <summary>
        /// Writes the given paths, one per line, to a list file
        /// </summary>
        private int writePathToList(string path, string[] src)
        {
            // Each entry is trimmed and uppercased. A null entry throws inside the try and is
            // written as an empty line, so line positions stay aligned with array indexes. The
            // return value is src.Length.
            int i = 0;
            if (File.Exists(path)) File.Delete(path);
            StreamWriter sw = new StreamWriter(path);

            for (i = 0; i < src.Length; i++)
            {
                try
                {
                    sw.WriteLine(src[i].Trim().ToUpper());
                }
                catch
                {
                    sw.WriteLine("");
                }
            }
            sw.Close();

            return i;
        }

        /// <summary>
        /// Reads exactly dest.Length lines into the caller's array, which must already have the
        /// wanted size. Past the end of the file ReadLine gives null, the call throws, and the slot
        /// becomes "". A missing file returns 0 and leaves dest unchanged.
        /// </summary>
        private int readPathFromList(string path, ref string[] dest)
        {
            int i = 0;
            if (File.Exists(path)==false) return 0;

            string s;

            StreamReader sw = new StreamReader(path);

            for (i = 0; i < dest.Length; i++)
            {
                try
                {
                    s = sw.ReadLine().Trim().ToUpper();
                }
                catch
                {
                    s = "";
                }

                dest[i] = s;
            }            
            sw.Close();

            return i;
        }

        /// <summary>
        /// The efx and bridge list files live in ApplicationPathDir and round-trip through
        /// writePathToList and readPathFromList in uppercase.
        /// </summary>
        public int ReadDefaultEfx(ref string[] pathEfx)
        {
            string path = Path.Combine(ApplicationPathDir,efxListFileName);
            return readPathFromList(path, ref pathEfx);
        }

        public int ReadDefaultBridge(ref string[] pathB)
        {
            string path = Path.Combine(ApplicationPathDir, bridgeListFileName);
            return readPathFromList(path, ref pathB);
        }


        public int WriteDefaultEfx(string[] pathEfx)
        {
            string path = Path.Combine(ApplicationPathDir, efxListFileName);
            return writePathToList(path, pathEfx);
        }

        public int WriteDefaultBridge(string[] pathB)
        {
            string path = Path.Combine(ApplicationPathDir, bridgeListFileName);
            return writePathToList(path, pathB);
        }


        /// <summary>
        /// Only root directories whose name contains "sdmemory" or "hard disk" (in any case) count
        /// as drives.
        /// </summary>
        private bool isValidDrive(string s1)
        {

            if (s1.ToLower().IndexOf("sdmemory") >= 0) return true;
            if (s1.ToLower().IndexOf("hard disk") >= 0) return true;
            return false;
        }

        /// <summary>
        /// Counts valid root directories plus one. The extra one matches the On-The-Fly entry, so
        /// the result equals the driveList count that a fresh GetDrivesNames would produce, without
        /// rebuilding the list.
        /// </summary>
        public int DriveConnected
        {
            get
            {
                int nDrives = 0;
                string[] s = Directory.GetDirectories(Path.DirectorySeparatorChar.ToString());
                foreach (string s1 in s)
                {
                    if (isValidDrive(s1))
                        nDrives++;
                }
                return nDrives + 1;
            }
        }

        private bool isValidVolumeName(string s)
        {
            return (s != null);
        }

        /// <summary>
        /// Probes the medium by opening the executable and reading one byte at offset cnt*1024,
        /// moving through offsets 0 to 102400 on successive calls. Any exception, such as the file
        /// being unreachable, gives false.
        /// </summary>
        public bool IsSdAvailable
        {
            get
            {
                string fname = Path.Combine(ApplicationPathDir, "Rennoro.exe");
                try
                {
                    MyFileStream fs = new MyFileStream(fname, System.IO.FileMode.Open, System.IO.FileAccess.Read);                                                            
                    fs.Seek(cnt * 1024, SeekOrigin.Begin);
                    fs.ReadByte();
                    fs.Close();
                    cnt++;
                    if(cnt>100)
                    {
                        cnt = 0;
                    }
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        public void enableUsbConnectionNotify()
        {
            notifyConnection = true;
        }
        /// <summary>
        /// Spins in 10 ms steps while GetDrivesNames is rebuilding driveList. If called on the
        /// rebuilding thread before the flag clears, it would never return.
        /// </summary>
        void waitForScanDriveEnd()
        {
            while (scanDrivesOp)
            {
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Returns the new drive count. The flag is cleared before notification on purpose:
        /// notifyRemovableDriveConnection calls isRemovableDriveConnected, which waits on that
        /// flag.
        /// </summary>
        public int GetDrivesNames()
        {
            scanDrivesOp = true;

            string[] s = Directory.GetDirectories(Path.DirectorySeparatorChar.ToString());
            // Remembers the type of the selected drive before the list is replaced; on the first
            // call, when there is no list yet, Internal is assumed.
            DriveType chosen = driveList == null ? DriveType.Internal : ((DriveInfos)driveList[selectedDrive]).type;
            
            driveList = null;
            driveList = new System.Collections.ArrayList();

            string tmpPath;
            // After the loop this is wrapped in parentheses, which gives "(DriveName ='Internal
            // Storage' )".
            ConnectedDriveString = "DriveName ='Internal Storage' ";
           

            foreach (string s1 in s)
            {
                if (isValidDrive(s1) == false)
                    continue;
                // scansiona tutte le unit\E0A 
              
                DriveInfos d2;
                d2 = new DriveInfos();
                d2.Path = s1;
                // The internal drive gets a fixed name and also sets internalDrive and the static
                // OnTheFlyDir, both of which later code depends on.
                if (s1.ToLower().IndexOf("sdmemory") >= 0)
                {

                    tmpPath = Path.Combine(s1, RootBasi);
                    d2.Name = "Internal Storage";//ASSIGN GENERIC NAME 
                    d2.type = DriveType.Internal;
                    internalDrive = d2;
                    OnTheFlyDir = Path.Combine(s1,"QuickList");
                }
              
                else if (s1.ToLower().IndexOf("hard disk") >= 0)
                {
                    // An external disk is always listed under ExternalDiskName, whatever its
                    // label.
                    d2.type = DriveType.Removable;
                    d2.Name = ExternalDiskName;
                   
                }
                else
                {
                    d2.type = DriveType.Unknown;
                    continue; //Non aggiungiamo le unit\E0 sconosciute.
                }

                /* Add to list: the internal storage first, as the device mounts it before a stick */
                driveList.Insert(d2.type == DriveType.Internal ? 0 : driveList.Count, d2);
            }

            // check on-the-fly directory
            if (Directory.Exists(OnTheFlyDir) == false)
            {
                Directory.CreateDirectory(OnTheFlyDir);
                string dirName=Path.Combine(OnTheFlyDir,RootBasi);         
            }
           
          

            // Appended after all physical drives, which is why OTF_DriveNum can use the last
            // index.
            DriveInfos ot;
            ot = new DriveInfos();
            ot.Path = OnTheFlyDir;
            ot.Name = "On-The-Fly";
            ot.type = DriveType.OnTheFly;
            ot.nSongs = 0;
            onTheFlyDrive = ot;
            driveList.Add(ot);

            
            ConnectedDriveString = "(" + ConnectedDriveString + ")";
            // SelectedDrive is a position in the list: it follows the drive chosen, and stays in
            // the list when that drive is gone (the disconnection then selects the internal one).
            selectedDrive = Math.Min(selectedDrive, driveList.Count - 1);
            // Picks the entry whose type matches the one chosen earlier, so a reconnect keeps the
            // same kind of drive selected. For example, with [Internal, Removable, OnTheFly] and
            // index 1 chosen, removing the stick leaves [Internal, OnTheFly], and the clamp above
            // keeps index 1.
            for (int i = 0; i < driveList.Count; i++)
                if (((DriveInfos)driveList[i]).type == chosen) selectedDrive = i;

            scanDrivesOp = false;

            if (notifyConnection)
            {
                notifyRemovableDriveConnection();
            }

            return driveList.Count;
        }


       
        /// <summary>
        /// True when any entry in the current list is Removable.
        /// </summary>
        public bool isRemovableDriveConnected()
        {
            waitForScanDriveEnd();
            
            foreach (DriveInfos d in driveList)
            {
                if (d.type == DriveType.Removable)
                    return true;
            }
          
            return false;
        }
        public delegate void ConnectDriveEventHandler();
        public delegate void DisconnectDriveEventHandler();


        public event ConnectDriveEventHandler ConnectedRemovableDrive;
        public event DisconnectDriveEventHandler DisconnectedRemovableDrive;

        protected void OnConnectedRemovableDrive()
        {
            if (ConnectedRemovableDrive != null)
            {
                ConnectedRemovableDrive();
            }
        }

        protected void OnDisconnectedRemovableDrive()
        {
            if (DisconnectedRemovableDrive != null)
            {
                DisconnectedRemovableDrive();
            }
        }
        /// <summary>
        /// This runs on every rebuild while notification is enabled, so the connect event fires
        /// again for a stick that is still present, not only when one is first attached.
        /// </summary>
        private void notifyRemovableDriveConnection()
        {
            if (isRemovableDriveConnected())
            {
                OnConnectedRemovableDrive();
                if (askForImportOldRennoroMedia())
                {
                    importRennoroMemory();
                }
                else
                {                  
                    // Clearing hasScanned forces the next GetFilesIncludingSubdirs to walk the
                    // disks again instead of returning the old fInfos.
                    hasScanned = false;                    
                    Program.manageExternalHdDatabase(true);
                }

            }
            else
            {
                OnDisconnectedRemovableDrive();
                Program.demergeExternalDb();                               
            }
        }
        /// <summary>
        /// Counts the On-The-Fly entry as well.
        /// </summary>
        public int DriveNum
        {
            get
            {
                return this.driveList.Count;
            }
        }

        /// <summary>
        /// Maps by name. A name containing "sdmemory" gives SDCard here, while GetDrivesNames
        /// labels the same directory Internal; only the exact name "Internal Storage" gives
        /// Internal.
        /// </summary>
        public DriveType getDriveType(string name)
        {
          
            if (name.ToLower() == "internal storage") return DriveType.Internal;
            if (name.ToLower().IndexOf("sdmemory") >= 0) return DriveType.SDCard;
            if (name.ToLower().IndexOf("hard disk") >= 0) return DriveType.Removable;
            return DriveType.Unknown;
        }
        DirectoryInfo di;

        /// <summary>
        /// A directory passes only when neither the Hidden nor the Compressed attribute is set.
        /// This overload also stores the DirectoryInfo in the di field.
        /// </summary>
        bool isValidDirectory(string path)
        {
            di = new DirectoryInfo(path);                                    
            return ((di.Attributes & FileAttributes.Hidden) | (di.Attributes & FileAttributes.Compressed)) == 0;
        }


        bool isValidDirectory(DirectoryInfo di)
        {                  
            return ((di.Attributes & FileAttributes.Hidden) | (di.Attributes & FileAttributes.Compressed)) == 0;
        }
        
        public void ScanDirectory(string path, ArrayList dirContent)
        {           
            ScanDirectory(path, true,dirContent);
        }

        /// <summary>
        /// A single-level version of the scan. Files are grouped by the order of
        /// availableExtensions, not sorted. It returns null for a hidden or compressed folder or
        /// when nothing matches, and an exception partway through keeps the arrays already
        /// gathered.
        /// </summary>
        public string[] GetMusicalFilesInDir(string path)
        {
            int nfiles=0;
            if (isValidDirectory(path) == false)
            {                
                return null;
            }
              ArrayList a = new ArrayList();
              
            try
            {
                string[] f1;
                for (int i = 0; i < availableExtensions.Length; i++)
                {
                     f1 = Directory.GetFiles(path, "*." + availableExtensions[i]);
                     if (f1.Length > 0) a.Add(f1);
                    nfiles+=f1.Length;
                     System.Threading.Thread.Sleep(5);
                }
            }
            catch(Exception)
            {
            }
            if (nfiles == 0)
            {
                return null;
            }
            // The total counted above sizes the array exactly, so the copies fill it with no gaps.
            string[] n = new string[nfiles];
            int j1 = 0;
            foreach (string[] f1 in a)
            {
                string[] f2 = f1;
                System.Array.Copy(f2, 0, n, j1, f2.Length);
                j1 += f2.Length;
                System.Threading.Thread.Sleep(5);
            }
            return n;
        }


        /// <summary>
        /// Appends one string array per matching extension to dirContent and adds its length to
        /// fInfosCount, which GetFilesIncludingSubdirs uses to size its result. Any exception ends
        /// this directory's work silently, keeping what was already added.
        /// </summary>
        private void ScanDirectory(string path, bool recurse,ArrayList dirContent)
        {
            if (isValidDirectory(path) == false)
            {
                return;
            }
            System.Threading.Thread.Sleep(5);
            // The folder is recorded before its files are read, so folders that later fail still
            // appear in allFolders.
            if (AddDirectoryToAllFolders) allFolders.Add(path);

            int oldfInfosCount =fInfosCount;

            try
            {
                string[] f1;
                for (int i = 0; i < availableExtensions.Length; i++)
                {
                     f1 = Directory.GetFiles(path, "*." + availableExtensions[i]);
                     if (f1.Length > 0) dirContent.Add(f1);
                   
                    fInfosCount += f1.Length;
                    System.Threading.Thread.Sleep(5);
                }
                if (fInfosCount - oldfInfosCount > 1000) oldfInfosCount = fInfosCount - oldfInfosCount;
                               

                nDirsFound++;

                if (nDirsFound % 50 == 0 )
                {
                    DebugPrint.WriteLine(string.Format("Num Directory {0}", nDirsFound));
                }
                // The count is checked after this folder's files are gathered, so the folder that
                // crosses MaxDirs still contributes its files but no subfolders.
                if (nDirsFound > MaxDirs)
                {
                    return;
                }
                string[] dirs = Directory.GetDirectories(path);
                // The recursive mode descends into every subfolder that is not a system folder.
                // The flat mode only replaces the SubDirectories list with the subfolders of this
                // path.
                if (recurse == true)
                {
                    foreach (string d in dirs)
                    {
                        
                        if (isSystemFolders(d) == false)
                        {                            
                            ScanDirectory(d, recurse,dirContent);
                        }
                        System.Threading.Thread.Sleep(5);
                    }
                }
                else
                {
                    SubDirectories.Clear();
                    foreach (string d in dirs)
                    {
                        if (isSystemFolders(d) == false)
                        {
                            SubDirectories.Add(d);                        
                        }
                        System.Threading.Thread.Sleep(5);
                    }
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Returns the cached fInfos while hasScanned is true, even if root differs from the
        /// earlier call. notifyRemovableDriveConnection is where the flag is cleared.
        /// </summary>
        public string[] GetFilesIncludingSubdirs(string root)
        {           
            if (hasScanned == true) return fInfos;

            fInfosCount = 0;
            ArrayList tank = new ArrayList();            
            nDirsFound = 0;           
            
            ScanDirectory(root, true,tank);
           
           fInfos = null;
           fInfos = new string[fInfosCount];           

           int j = 0;  
  
           // The result keeps the walk order: folders depth-first, and within each folder the
           // files grouped by extension.
           foreach (string[] f1 in tank)
           {
               string[] f2 = f1;
               System.Array.Copy(f2, 0, fInfos, j, f2.Length);
               j += f2.Length;
               System.Threading.Thread.Sleep(5);
           }
         

            if (AddDirectoryToAllFolders)
            {
                fillAllFolders();           
                            
            }
            hasScanned = true;
          
            return fInfos;
        }


        /// <summary>
        /// Fills actualPathContent with the kept subfolders followed by the matching files, then
        /// sorts it. For example, 2 kept subfolders, 3 .MID files and 1 .MP3 file under
        /// setSongsFilter give 6 entries, nOfDirs 2, numOfMidiFiles 3 and numOfAudioFiles 1. A
        /// missing path or an exception returns 0.
        /// </summary>
        public int ScanActualFolder(string path,bool showTips)
        {
            int j;
            int max=0;
            validFolder = false;
            try
            {
                if (!Directory.Exists(path))
                {                  
                    return 0;
                }           

                // A repeat call with the same path and filter returns 0 and leaves
                // actualPathContent as it was, unless modified is set. validFolder was already
                // cleared above, so it reads false after such a skip.
                if(lastScanFilter==activeBrowserFilter && lastScanPath==path)
                {
                    if (modified == false)
                    {
                        return 0;
                    }
                }
                modified = false;
                lastScanPath = path;
                lastScanFilter = activeBrowserFilter;

                DirectoryInfo dir = new DirectoryInfo(path);
                DirectoryInfo[] subdirs = dir.GetDirectories();
                for (j = 0; j < subdirs.Length; j++)
                {
                    // A rejected subfolder is nulled in place, so the copy loop below can skip it
                    // without building a second array.
                    if (isSystemFolders(subdirs[j].FullName)|| isValidDirectory(subdirs[j])==false
                    )
                    {
                        subdirs[j] = null;                       
                        continue;
                    }
                    max++;                    
                }
                nOfDirs = max;


                ArrayList tank2 = new ArrayList();
                numOfMidiFiles = 0; numOfAudioFiles = 0;
               
                string[] f1;
                for (int i = 0; i < availableExtensions.Length; i++)
                {                   
                    f1 = Directory.GetFiles(path, "*." + availableExtensions[i]);                   
                    // The extension is passed with a leading dot so the helper checks can call
                    // Substring(1) on it. A text extension goes to neither counter but still
                    // appears in the listing.
                    if (isAudioExtensions("." + availableExtensions[i])) numOfAudioFiles += f1.Length;
                    else
                        if (isMidiExtensions("." + availableExtensions[i])) numOfMidiFiles += f1.Length;                    
                    if (f1.Length > 0) tank2.Add(f1);                   
                    max+= f1.Length;
                }
               

                actualPathContent = null;
                actualPathContent = new string[max];
                int i2 = 0;
                for (j = 0; j < subdirs.Length; j++)
                {
                    if (subdirs[j] == null) continue;
                    // The '?' prefix marks a directory; FileInfoFromPath strips it and returns a
                    // Directory entry.
                    actualPathContent[i2] = '?'+subdirs[j].FullName;
                    i2++;
                }

                foreach (string[] f3 in tank2)
                {
                    string[] f2 = f3;
                    System.Array.Copy(f2, 0, actualPathContent, i2, f2.Length);
                    i2 += f2.Length;
                }

                if (showTips)
                {
                    // The warning button is shown only when there are more than 1000 entries and
                    // setSongsFilter (not setSongsZipFilter) is active.
                    if (actualPathContent.Length > 1000)
                     if (availableExtensions == songAvailableExtensions)
                    {
                        Program.headerListForm.HideInfo_Warning_Button();
                        Program.headerListForm.ShowWarningButton();
                    }
                }
                


               // In OrdinalIgnoreCase order '?' (0x3F) comes before '\' (0x5C), so directory
               // entries stay ahead of file paths that begin with a backslash.
               Array.Sort(actualPathContent, StringComparer.OrdinalIgnoreCase);
               vetActualFolder=new SongInfos[0];
               // Ordering is handed to Program.orderSongInFolder only for song folders under 10000
               // entries, and the warning button shows again when it returns true and tips are on.
               if (actualPathContent.Length < 10000)
               {                   
                   if (availableExtensions == songAvailableExtensions)
                   {
                       bool b=Program.orderSongInFolder(true);
                       if (showTips) if(b)
                       {
                           Program.headerListForm.HideInfo_Warning_Button();
                           Program.headerListForm.ShowWarningButton();
                       }
                   }
                 
               }
               tank2 = null;
               validFolder = true;
               // The result is the length of vetActualFolder, not of actualPathContent.
               return vetActualFolder.Length;
            }
            catch (Exception ex)
            {              
               return 0;
            }
        }

        /// <summary>
        /// s must be non-empty because its first character is read. Files get their details from
        /// GetSongInfo and then a format by extension: 4 for text, with the file name as title, and
        /// 5 for images.
        /// </summary>
        public SongInfos FileInfoFromPath(string s,bool readInside)
        {
            SongInfos fp=new SongInfos();
            if (s[0] == '?')
            {
                s = s.Substring(1);
                fp.path = s;
                fp.titolo = Path.GetFileName(s);
                fp.type = EntryType.Directory;
            }
            else
            {               
                fp.type = EntryType.File;
                fp.path = s;
                GetSongInfo(s, ref fp);
                string ext1 = Path.GetExtension(s).ToLower();
                // Only the first text extension is checked, which is the single entry "TXT".
                if (ext1 == "."+textAvailableExtensions[0].ToLower())
                {
                    fp.titolo = Path.GetFileName(s);
                    fp.format = 4;
                }
                else
                {
                    foreach (string p in imageAvailableExtensions)
                    {
                        string ext = "."+p.ToLower();
                        if (ext1 == ext)
                        {
                            fp.format = 5;
                            break;
                        }
                    }
                }
               

            }
            return fp;
        }

        /// <summary>
        /// With the song filter and fewer than 10000 entries, an index inside vetActualFolder is
        /// served from the ordered list; if that read throws, the whole folder is ordered and the
        /// read is tried again. In every other case the entry is built from actualPathContent at
        /// the same index.
        /// </summary>
        public SongInfos FileInfoFromIndex(int i, bool readInside)
        {
            if (actualPathContent.Length < 10000 && availableExtensions == songAvailableExtensions)
            {
                if (vetActualFolder.Length > i)
                {
                    // if the index is in range of the already ordered songs return it 
                    while (i >= vetActualFolder.Length)
                    {
                        Program.orderSongInFolder(false);
                    }
                    SongInfos si;
                    try
                    {                        
                         si = vetActualFolder[i];
                    }
                    catch (Exception)
                    {
                        Program.orderAllSongInFolder();
                        si = vetActualFolder[i];
                        return si;
                    }
                    return si;
                    
                }                
            }

            return FileInfoFromPath(actualPathContent[i], readInside);

        }

       
        public void GetSongInfo(string file, ref SongInfos sInfo)
        {
            GetSongInfo(file,ref sInfo, false);
        }
       

        /// <summary>
        /// When the file is cached, its entry is returned with filename and path refreshed.
        /// Otherwise the details are read from the file and cached. Format 9 marks a failed read
        /// when signred is true or when the read throws; format 0 marks an unreadable non-MP3 file
        /// and format 1 an MP3.
        /// </summary>
        public void GetSongInfo(string file, ref SongInfos sInfo,bool signred)
        {
            
            int bufSize=4096;
            int indx = cache.inCache(file);
            // inCache returns -1 on a miss; any other value is the index passed to getAtIndex.
            if (indx!=-1)
            {
                sInfo = cache.getAtIndex(indx);
                sInfo.filename = Path.GetFileName(file);
                sInfo.path = file;
                return;
            }
            try
            {
              
               int  ret = ExtractInterface.GetInfosOpenFile( bufSize, ref sInfo, file);               
                // A result of zero or less means the details could not be read. For example,
                // "a.MID" with result -1 and signred false gets format 0 and its file name as
                // title, while "a.mp3" gets format 1 (the comparison ignores case).
                if (ret <= 0)
                {
                    DebugPrint.WriteLine("Errore acquisizione informazioni file {0}",file);
                    sInfo.titolo = Path.GetFileName(file);
                    if (ret < 0 && signred != false)
                    {
                        sInfo.format = 9;
                    }
                    else
                    {
                      if(!Path.GetExtension(file).Equals(".mp3",StringComparison.OrdinalIgnoreCase))
                        {
                            sInfo.format = 0; // SE NON E' MP3 SET MID INVALID  
                        }
                      else
                            sInfo.format = 1;
                    }
                    sInfo.type = EntryType.File;
                        

                }
                // An MP3 reported with format 0 is promoted to 1, even after a successful read.
                if (Path.GetExtension(file).Equals(".mp3", StringComparison.OrdinalIgnoreCase)  )
                {
                    if(sInfo.format == 0) sInfo.format = 1;                    
                }
                sInfo.filename = Path.GetFileName(file);
                sInfo.path = file;
                // Failed reads are cached too, so a later lookup returns the fallback entry
                // without reading the file again.
                cache.insert(sInfo);
            }
            catch (Exception ex)
            {
                // Entries built here are not cached, so the next lookup tries the read again.
                sInfo.filename = Path.GetFileName(file);
                sInfo.titolo = sInfo.filename;
                sInfo.path = file;
                sInfo.type = EntryType.File;
                sInfo.format = 9;
            }           

        }

        /// <summary>
        /// Returns 2 if the external disk root holds any .id2 file, otherwise 1 for any .idx file,
        /// and 0 when there are neither or the search throws.
        /// </summary>
        private int isOldRennoroMedia()
        {
            
            try
            {
                string[] f1 = Directory.GetFiles(@"\hard disk", "*.id2");
                if (f1.Length>0)
                {
                    return 2;
                }
                f1 = Directory.GetFiles(@"\hard disk", "*.idx");
                if (f1.Length > 0)
                {
                    return 1;
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Returns true when there is no playlist.dat; when the file exists, returns true only if
        /// at least one .lfn file sits beside it.
        /// </summary>
        private bool chekOldRennoroPlaylist()
        {
            if (File.Exists(@"\hard disk\playlist\playlist.dat"))
            {
                string[] f1 = Directory.GetFiles(@"\hard disk\playlist", "*.lfn");
                if (f1.Length > 0)
                {
                    return true;                    
                }
                return false;               
            }
            return true;
        }

       

        /// <summary>
        /// Returns true only when older media is detected, the marker file is absent,
        /// Database.HasExtDrvValidDb is false, the user answers yes, and either the playlist check
        /// passes or the user chooses to continue.
        /// </summary>
        private bool askForImportOldRennoroMedia()
        {
            int mVersion = isOldRennoroMedia();
            if (mVersion > 0)
            {
                bool askAgain=true;
               
                if (File.Exists(rennoro3ImportedFile) == false)
                {                    
                    
                    if (Database.HasExtDrvValidDb() == false)
                    {
                        string s = Program.translate("Do you want to import Rennoro {0} memory\n into Rennoro 3 HD?");
                        Program.messageBox.ShowModal(Program.translate("Rennoro media detected"), string.Format(s, mVersion), MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO, true);
                        askAgain = Program.messageBox.askAgain;
                        if (Program.messageBox.result==true)
                        {
                            if (chekOldRennoroPlaylist() == false)
                            {
                                string pVer="";
                                // mVersion comes from isOldRennoroMedia: 1 for .idx files and 2 for
                                // .id2 files, which are checked first.
                                if (mVersion == 1) pVer = "1.71";
                                else                      if (mVersion == 2) pVer = "2.21";
                                string s2 = Program.translate("Can't import playlist from this version.\n");
                               s2 =  s2 + Program.translate("Please update Rennoro ")+mVersion+Program.translate(" to v. ")+pVer+Program.translate(" and retry.\n");
                               s2 = s2 + Program.translate("Continue anyway?");
                               Program.messageBox.ShowModal("Playlist error",s2, MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.ERROR);                              
                               if(Program.messageBox.result==false)
                               {
                                   return false;
                               }                                
                            }
                            return true;
                                                       
                        }
                        // Reached after a "no" answer; if the user also cleared "ask again", the
                        // marker file is written so the question is not asked on later
                        // connections.
                        if(askAgain==false)
                        {
                            markRennoro3MemoryAsImported();
                        }
                    }
                }                
            }
            return false;
        }

        public void setPlaylistManager(PlaylistManager plm)
        {
            playlistManager = plm;
        }

        /// <summary>
        /// Reads four bytes starting at startIndex with the first byte most significant; bytes 01
        /// 02 03 04 give 0x01020304.
        /// </summary>
        private int getBigEndianIntegerFromByteArray(byte[] data, int startIndex)
        {
            return (int)data[startIndex] << 24 | (int)data[startIndex+1] << 16 | (int)data[startIndex+2] << 8 | (int)data[startIndex+3];
        }

        /// <summary>
        /// The reverse byte order: bytes 01 02 03 04 give 0x04030201.
        /// </summary>
        private int getLittleEndianIntegerFromByteArray(byte[] data, int startIndex)
        {
            return (int)data[startIndex+3] << 24 | (int)data[startIndex+2]  << 16 | (int)data[startIndex+1] << 8 | (int)data[startIndex ];
        }
        /// <summary>
        /// Recreates each playlist listed in playlist.dat inside playlistManager and fills it from
        /// the matching .lfn file. Returns false when playlist.dat is missing or anything throws,
        /// and true otherwise, including when there is no playlist folder at all.
        /// </summary>
        private bool importOldRennoroPlaylist()
        {
            try
            {

                // remove 01 playlist if empty
                string oldPathPlaylist = @"\sdmemory\playlist";
                string[] f1;
                // An empty \sdmemory\playlist folder is removed before the import; a non-empty one
                // is kept.
                if (Directory.Exists(oldPathPlaylist))
                {
                    f1 = Directory.GetFileSystemEntries(oldPathPlaylist);
                    if (f1.Length == 0)
                    {
                        Directory.Delete(oldPathPlaylist);
                    }
                }

                // import from hd 
                string pathPlaylist = @"\hard disk\playlist";
                if (Directory.Exists(pathPlaylist))
                {
                    string playlistFile = pathPlaylist +@"\playlist.dat";
                    if (File.Exists(playlistFile) == false) return false;
                    
                    string message="Import playlists";
                    if( Program.progressForm!=null && Program.progressForm.isVisible())
                    {
                        Program.progressForm.Value = 0;
                        Program.progressForm.Max = 0;                        
                        Program.progressForm.SetMessage(string.Format("Playlist: {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max), message);
                    }
                    List<int> newPlylsts = new List<int>(); // newplid
                    List<int> oldPlylsts = new List<int>(); // listid                   

                    int res;
                    int bufSize = 32;
                    byte[] buftmp = new byte[64];
                    MyFileStream fs = new MyFileStream(playlistFile, FileMode.Open);
                    int oldid,newid;
                    // Each record is 32 bytes: a little-endian id followed by a 28-byte name
                    // padded with NUL characters. A short final read ends the loop, so a partial
                    // record at the end is ignored.
                    while (true)
                    {
                        res = fs.Read(buftmp, 0, bufSize);
                        if (res < bufSize) break;
                        oldid = getLittleEndianIntegerFromByteArray(buftmp, 0);                       
                        oldPlylsts.Add(oldid);
                       
                        // Bytes 4 to 31 of the record hold the name; the trailing NULs are
                        // trimmed.
                        string playlistName = System.Text.Encoding.Default.GetString(buftmp, 4, 28).TrimEnd('\0');
                        // create playlist in internal memory
                        newid=playlistManager.createNewPlaylist(playlistName);
                        newPlylsts.Add(newid);

                        if (Program.progressForm != null && Program.progressForm.isVisible())
                        {
                            
                            Program.progressForm.Value = 0;
                            Program.progressForm.Max = newPlylsts.Count;                            
                            Program.progressForm.SetMessage(string.Format("Playlist: {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max), message);
                        }

                        
                    }
                    fs.Close();

                    // The old and new id lists were filled in step, so position i pairs an old
                    // playlist with the one created for it.
                    for (int i = 0; i < newPlylsts.Count; i++)
                    {
                        int newplid = newPlylsts[i];
                        int oldplid = oldPlylsts[i];
                        if (Program.progressForm != null && Program.progressForm.isVisible())
                        {
                            
                            Program.progressForm.Value = i+1;
                            Program.progressForm.Max = newPlylsts.Count;                            
                            Program.progressForm.SetMessage(string.Format("Playlist: {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max), message);
                        }
                       PlayList plst=  playlistManager.getPlaylistAtIndex(newplid);

                         // The old id picks the song list file with four-digit zero padding, so id
                         // 7 gives "play0007.lfn".
                         string plFilePath = string.Format(@"{0}\play{1:0000}.lfn", pathPlaylist, oldplid);
                        if (File.Exists(plFilePath))
                        {
                            StreamReader sr = new StreamReader(plFilePath, Encoding.Default);
                            string line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                // Each stored path uses forward slashes and no drive part. For
                                // example, "/songs/a.mid" becomes InternalStoragePath followed by
                                // "\songs\a.mid".
                                line = line.Replace('/', '\\');// correct path           
                                line = this.InternalStoragePath + line;
                                
                                plst.AddItem(line);

                            }
                            sr.Close();
                            plst.Save();
                        }                        
                    }                    
                }                
            }
            catch (Exception ) 
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the marker file; a failure to write is ignored, so the question may be asked
        /// again later.
        /// </summary>
        private void markRennoro3MemoryAsImported()
        {
            try
            {
                StreamWriter sw = new StreamWriter(rennoro3ImportedFile);
                sw.WriteLine("Rennoro3 imported memory");
                sw.Close();
            }
            catch {
            }
        }

        /// <summary>
        /// nold is the running total carried through the recursion. For example, a root with 3
        /// files and one subfolder with 2 files, started with 0, returns 5. Each step also sets the
        /// progress maximum, so the bar's total grows while counting.
        /// </summary>
        public int countTotalDirectoryFiles(string startDir,int nold)
        {
            
            int nFiles = Directory.GetFiles(startDir).Length +nold;
           
            string[] dirs = Directory.GetDirectories(startDir);
            foreach (string dir in dirs)
            {
                nFiles = countTotalDirectoryFiles(dir, nFiles);
                if (Program.progressForm != null  && Program.progressForm.isVisible())
                {
                    Program.progressForm.Max = nFiles;                    
                    Program.progressForm.SetMessage(string.Format(Program.translate("File copied:")+" {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max),"Copy file");
                }
            }
            if (Program.progressForm != null && Program.progressForm.isVisible())
            {
                Program.progressForm.Max = nFiles;                
                Program.progressForm.SetMessage(string.Format(Program.translate("File copied:")+" {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max), "Copy file");
            }
            return nFiles;

        }

        /// <summary>
        /// Moves the older bridge and sfx MP3 files into the BRIDGES and EFFECTS folders, replacing
        /// files of the same name, and then deletes the old folders; a folder with anything else
        /// left in it is kept.
        /// </summary>
        private void mergeBridgeAndEffectsFolders()
        {
            string message = "Copy file";
            string destDir = @"\sdmemory\" + MediaBrowser.BridgeFolderName;
            if(Directory.Exists(destDir)==false)
                Directory.CreateDirectory(destDir);
            string srcDir = @"\sdmemory\bridge";            
            if (Directory.Exists(srcDir))
            {
                message = "Copy bridges file";
                string[] f1 = Directory.GetFiles(srcDir, "*.MP3");
                if (Program.progressForm != null && Program.progressForm.isVisible())
                {
                    Program.progressForm.Value = 0;
                    Program.progressForm.Max = f1.Length;                   
                    Program.progressForm.SetMessage(string.Format(Program.translate("File copied:")+" {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max), message);
                }
                foreach (string file in f1)
                {
                    string newFile = destDir + @"\" + Path.GetFileName(file);
                    // File.Move fails when the destination exists, so any file of the same name is
                    // deleted first.
                    if (File.Exists(newFile)) File.Delete(newFile);
                    File.Move(file, newFile);

                    if (Program.progressForm != null && Program.progressForm.isVisible())
                    {
                        Program.progressForm.Value += 1;                        
                        Program.progressForm.SetMessage(string.Format(Program.translate("File copied:")+" {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max), message);
                    }
                }
                try { Directory.Delete(srcDir); }
                catch { ; }
               
            }
            {
                // This block runs whether or not the bridge folder existed.
                string destDir2 = @"\sdmemory\" + MediaBrowser.SoundEffectFolderName;              
                if(Directory.Exists(destDir2)==false)
                    Directory.CreateDirectory(destDir2);

                string srcDir2 = @"\sdmemory\sfx";
                if (Directory.Exists(srcDir2))
                {
                    message = "Copy effects file";
                    string[] f2 = Directory.GetFiles(srcDir2, "*.MP3");
                    if (Program.progressForm != null && Program.progressForm.isVisible())
                    {
                        Program.progressForm.Value = 0;
                        Program.progressForm.Max = f2.Length;                        
                        Program.progressForm.SetMessage(string.Format(Program.translate("File copied:")+" {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max), message);
                    }
                    foreach (string file in f2)
                    {
                        string newFile = destDir2 + @"\" + Path.GetFileName(file);
                        if (File.Exists(newFile)) File.Delete(newFile);
                        File.Move(file, newFile);

                        if (Program.progressForm != null && Program.progressForm.isVisible())
                        {
                            Program.progressForm.Value += 1;                           
                            Program.progressForm.SetMessage(string.Format(Program.translate("File copied:")+" {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max), message);
                        }
                    }
                    try { Directory.Delete(srcDir2); }
                    catch { ; }
                }
            }
        }

        /// <summary>
        /// Stops playback, sizes the progress bar from a file count of the external disk, and
        /// copies it into internal storage. After a full copy it merges the bridge and effects
        /// folders, imports playlists and rebuilds the internal database. A copy error shows a
        /// message and returns false.
        /// </summary>
        bool importRennoroMemory()
        {
            bool isFilesOverwritten = false;
            bool askAgain = true;
            Program.engine.DoStop();
            if (Program.progressForm != null)
            {
                Program.progressForm.Show();
                Program.progressForm.Max = 0;                
                Program.progressForm.Value = 0;
                Program.progressForm.SetMessage(string.Format(Program.translate("File copied:")+" {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max), "Copy file");        
                // The count covers every file, including hidden ones and non-song files, while
                // copyDirectory advances the bar once for each non-hidden file, copied or not.
                countTotalDirectoryFiles(@"\hard disk", 0);
            }
            try
            {
                bool hasError = copyDirectory(@"\hard disk", @"\sdmemory", true, ref askAgain, ref isFilesOverwritten);
                // copyDirectory returns true when it finished the whole tree and false when the
                // progress form's abort flag stopped it, so this branch runs after a complete
                // copy.
                if (hasError == true)
                {
                    mergeBridgeAndEffectsFolders();
                    hasError = importOldRennoroPlaylist();
                    // The marker is written only when the playlist import returned true.
                    if (hasError == true) markRennoro3MemoryAsImported();

                    Program.RebuildInternalDatabase();
                    // Setting modified makes the next ScanActualFolder reread the current folder,
                    // which now holds the copied files.
                    modified = true;

                    if (Program.mainForm2 != null && Program.mainForm2.isVisible()
                        && Program.browserForm.isVisible())
                        Program.mainForm2.ShowLibraryWin();
                    
                    return true;
                }

            }
            catch
            {
                Program.messageBox.ShowModal("Error", "Unable to copy all files!\nPlease check the free memory\n on disk and try again", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
            }
            if (Program.progressForm != null)
            {
                Program.progressForm.Hide();
            }
            return false;
        }

      
        /// <summary>
        /// Copies the non-hidden files of one folder through copyFile, then recurses into the
        /// non-hidden subfolders when copySubDirs is set. It returns false as soon as the user
        /// aborts through the progress form, and that false passes up through every level of the
        /// recursion. askAgain and overwrite are passed on by reference.
        /// </summary>
        public bool copyDirectory(string sourceDirName, string destDirName, bool copySubDirs,ref bool askAgain,ref bool overwrite)
        {
            
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            if (Directory.Exists(destDirName) == false)
            {
                Directory.CreateDirectory(destDirName);

            }

            FileInfo[] fileInfos = dir.GetFiles();
            foreach (FileInfo file in fileInfos)
            {
                if ((file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    continue;
                }
                string destFile = Path.Combine(destDirName, file.Name);
                
                copyFile(file.FullName, destFile, ref askAgain,ref overwrite);
                if (Program.progressForm != null  && Program.progressForm.isVisible())
                {
                    Program.progressForm.Value += 1;                        
                    Program.progressForm.SetMessage(string.Format(Program.translate("File copied:")+" {0} "+Program.translate("of")+" {1}", Program.progressForm.Value, Program.progressForm.Max), "Copy file");
                    // The abort flag is checked only after a file and only while the progress form
                    // is visible.
                    if (Program.progressForm.abort) return false;
                }
            }
            
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    if ((subdir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        continue;
                    }
                    
                    string subdestDir = Path.Combine(destDirName, subdir.Name);
                    if (copyDirectory(subdir.FullName, subdestDir, copySubDirs,ref askAgain,ref overwrite) == false)
                    {                           
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only files with a song extension are copied, so text, images and playlists on the source
        /// disk are skipped. askAgain and overwrite are shared by reference across the whole
        /// recursive copy, so once the user clears "ask again" the last answer applies to every
        /// later clash. Returns false when the file is skipped or the user declines the overwrite.
        /// </summary>
        public bool copyFile(string srcFile, string destFile, ref bool askAgain, ref bool overwrite)
        {
           
                        if (isAvailableSongExtensions(srcFile) == false) return false;
                        if (File.Exists(destFile))
                        {
                            if (askAgain)
                            {
                                
                                string message = string.Format("\"{0}\" already exist.\nDo you want to overwrite?",Path.GetFileName(srcFile));
                                Program.messageBox.ShowModal("Warning", message, MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING, true);
                                askAgain = Program.messageBox.askAgain;
                                overwrite = Program.messageBox.result;
                            }
                            // A declined overwrite also skips the sidecar files below.
                            if (overwrite == false) return false;                                                   
                        }                       
                        File.Copy(srcFile, destFile, true);
                        string origDir=Path.GetDirectoryName(destFile);
                        
                        // The sidecar name keeps the full song file name: "a.mid" looks for
                        // "a.mid.dat", and the .bak file below works the same way.
                        string dat = srcFile + ".dat";
                       
                        string destDat = Path.Combine(origDir, Path.GetFileName(dat));
                        if (File.Exists(dat))
                        {
                            // The sidecar .dat, .bak and .cdg files replace any existing copies at
                            // the destination, following the song file itself.
                            File.Copy(dat, destDat, true);
                        }

                        string dat2 = srcFile + ".bak";
                        string destDat2 = Path.Combine(origDir, Path.GetFileName(dat2));
                        if (File.Exists(dat2))
                        {
                            File.Copy(dat2, destDat2, true);                            
                        }
                        if(Path.GetExtension(srcFile).ToLower() == ".mp3")
                        {
                            // Only for MP3 files, and here the extension is replaced rather than
                            // added: "a.mp3" looks for "a.cdg".
                            string dat3 = Path.ChangeExtension(srcFile, ".cdg");
                            string destDat3 = Path.Combine(origDir, Path.GetFileName(dat3));
                            if (File.Exists(dat3))
                            {
                                File.Copy(dat3, destDat3, true);
                            }
                        }
                        return true;

        }

    }

}
