/*
 * Detects a song file's kind from its first four bytes and loads its header into one of three
 * reader/writer objects, which are then edited and saved. openFile must succeed first: it sets
 * fileFormat to 0 for MIDI, to 1 for MP3, or to the MFX reader's fileType() value. Every later
 * method dispatches on that field, and values above 1 go to the MFX object. setSongInfo and
 * setSongEditParam change the loaded header in memory. saveToFile writes it back, rebuilding MP3
 * files through a temporary file and writing MIDI and MFX files in place.
 */
using System;
using System.Text;

namespace Rennoro
{
    class SongFileRW
    {
        private MidiRW midiRW;
        private MfxRW mfxRW;
        private Mp3RW mp3RW;
        /// <summary>
        /// Stays -1 until an openFile succeeds; a failed openFile leaves the previous value
        /// unchanged.
        /// </summary>
        private int fileFormat;
        public SongFileRW()
        {
            midiRW=new MidiRW();
            mfxRW = new MfxRW();
            mp3RW = new Mp3RW();
            fileFormat = -1;
        }
        public bool openFile(string fileName)
        {
            try
            {
                // Any exception, including a missing file, yields false; the paths without an
                // exception close the stream before returning.
                MyFileStream ifile = new MyFileStream(fileName,System.IO.FileMode.Open, System.IO.FileAccess.Read);
                if (!ifile.CanRead)
                {
                    ifile.Close();
                    return false;
                }
                // Files shorter than four bytes are rejected.
                byte[] buf = new byte[4];
                int nByteLetti = ifile.Read(buf, 0, buf.Length);
                if (nByteLetti < buf.Length)
                {
                    ifile.Close();
                    return false;
                }
                // Rewinding makes the MFX header read below start at byte 0, so its buffer
                // includes the four signature bytes.
                ifile.Seek(0, System.IO.SeekOrigin.Begin);
                string intestazione = System.Text.Encoding.ASCII.GetString(buf, 0, buf.Length);
                if (intestazione == "_MF3" || intestazione=="_MF4" || intestazione=="_MF5")//HEADER MFX
                {
                    // _MF5 headers are read as 1024 bytes, _MF3 and _MF4 headers as 512.
                    int nByteDaLeggere = 512;
                    if (intestazione == "_MF5") nByteDaLeggere = 1024;
                    byte[] bufFile = new byte[nByteDaLeggere];
                    nByteLetti = ifile.Read(bufFile, 0, nByteDaLeggere);
                    if (mfxRW.loadHeader(bufFile))
                    {
                        fileFormat=mfxRW.fileType();//Int16 file_type() : 0=NULL 1=GO 2=KAR 3=GOM 4=KARM 
                        ifile.Close();
                        return true;
                    }
                }
                else if (intestazione == "MThd")//HEADER MIDI
                {
                    // MIDI files are read whole, and a short read returns false.
                    byte[] bufFile = new byte[ifile.Length];
                    nByteLetti=ifile.Read(bufFile, 0, bufFile.Length);
                    ifile.Close();
                    if (nByteLetti < bufFile.Length)
                    {
                        return false;
                    }
                    if (midiRW.loadHeader(bufFile))
                    {
                        fileFormat = 0;
                        return true;
                    }
                }
                else//HEADER MP3
                {
                    // The extension must be .mp3 in any letter case, and the first bytes must
                    // match one of three patterns: the text ID3, a 0xFF byte followed by a byte
                    // above 0xF2, or two zero bytes.
                    bool hasExtMp3 = (System.IO.Path.GetExtension(fileName).ToUpper() == ".MP3");
                    bool hasHeaderID3 = intestazione.StartsWith("ID3");
                    bool hasHeaderMPEG = ((buf[0] == 0xFF) && (buf[1] > 0xF2));
                    bool hasLameDecoder = ((buf[0] == 0x00) && (buf[1] == 0x00));

                    if (hasExtMp3)
                    {
                        if (hasHeaderID3 || hasHeaderMPEG || hasLameDecoder)
                        {
                            byte[] bufFile = new byte[1000000];//CARICA SOLO LA PARTE INIZIALE (HEADER+INFO_ID3+RENNORO_ID3)
                            nByteLetti = ifile.Read(bufFile, 0, bufFile.Length);
                            ifile.Close();
                            if (mp3RW.loadHeader(bufFile))
                            {
                                fileFormat = 1;
                                return true;
                            }
                        }
                    }
                }
                ifile.Close();
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        public void setSongInfo(SongInfos songInfo)
        {
            // MFX headers take only title, artist and genre; MIDI and MP3 also take author, key
            // and bpm. With fileFormat -1 nothing changes.
            if (fileFormat > 1)
            {
                mfxRW.setTitle(songInfo.titolo);
                mfxRW.setArtist(songInfo.interprete);
                mfxRW.setGenre(songInfo.genere);
                return;
            }
            if (fileFormat == 0)
            {
                midiRW.setTitle(songInfo.titolo);
                midiRW.setArtist(songInfo.interprete);
                midiRW.setGenre(songInfo.genere);
                midiRW.setAuthor(songInfo.autore);
                midiRW.setKey(songInfo.keySign);
                midiRW.setUserBpm(songInfo.bpm);
                return;
            }
            if (fileFormat == 1)
            {
                mp3RW.setTitle(songInfo.titolo);
                mp3RW.setArtist(songInfo.interprete);
                mp3RW.setGenre(songInfo.genere);
                mp3RW.setAuthor(songInfo.autore);
                mp3RW.setKey(songInfo.keySign);
                mp3RW.setUserBpm(songInfo.bpm);
                return;
            }
        }

        /// <summary>
        /// Acts on the MIDI object whatever fileFormat is.
        /// </summary>
        public void resetMissingControl()
        {
            midiRW.resetMissingControl();
        }

        public void setSongEditParam(object editParam)
        {
            // editParam must match the format, MidiEditParam for MIDI and MFX and Mp3EditParam for
            // MP3, or the cast throws InvalidCastException.
            if (fileFormat == 0)
            {
                MidiEditParam ep = (MidiEditParam)editParam;
                // The chorus pair is passed to setDelayEffect.
                midiRW.setDelayEffect(ep.chorusEffect, ep.chorusEffectVol);
                midiRW.setReverbEffect(ep.reverbEffect, ep.reverbEffectVol);

                midiRW.setDeltaKey(ep.deltaKey);
                midiRW.setDeltaBpm(ep.deltaBpm);
                // Tracks are applied from 15 down to 0 with null slots skipped;
                // AddMissingController runs only after all of them.
                for (int i = 15; i >= 0; i--)
                {
                    if (ep.tracks[i] != null)
                    {
                        midiRW.setTrackParameter(i, ep.tracks[i]);
                    }
                }
                midiRW.AddMissingController();
                return;
            }
            if (fileFormat == 1)
            {
                Mp3EditParam ep = (Mp3EditParam)editParam;
                mp3RW.setRennoroEditParam(ep.deltaBpm, ep.deltaKey, ep.voiceCancel);
                return;
            }
            if (fileFormat > 1)
            {
                MidiEditParam ep = (MidiEditParam)editParam;
                mfxRW.setDeltaKey(ep.deltaKey);
                mfxRW.setDeltaBpm(ep.deltaBpm);
                for (int i = 15; i >= 0; i--)
                {
                    if (ep.tracks[i] != null)
                    {
                        mfxRW.setTrackParameter(i, ep.tracks[i]);
                    }
                }
                return;
            }

        }

        public object getSongEditParam()
        {
            // Only MP3 files return settings; every other value, including no file loaded, gives
            // null.
            if (fileFormat == 1)
            {
                Mp3EditParam ep = mp3RW.getRennoroEditParam();
                return ep; 
            }
            return null;
        }

        public byte[] getHeaderID3Bytes()
        {
            if (fileFormat == 1)
            {
                //Se il file contiene qualche informazione ritorna l'array di bytes
                return mp3RW.getId3Bytes();
            }
            // Other formats get a one-byte array rather than null.
            return new byte[1];
        }
        public bool saveToFile(string fileName)
        {
            // For MP3 the new tag bytes from mp3RW.stream() go into a temporary file, and the
            // audio from getAudioDataStartPos() onward is copied after them in chunks of 100000
            // bytes. The original is then deleted and the temporary file renamed over it, so
            // song.mp3 is rebuilt as song.tmp in the same folder.
            if (fileFormat == 1)
            {
                string sTmpName = System.IO.Path.ChangeExtension(fileName, ".tmp");
                // Both streams are opened before the try, so a failure while opening them reaches
                // the caller instead of returning false.
                MyFileStream ifile = new MyFileStream(fileName,System.IO.FileMode.Open, System.IO.FileAccess.Read);
                MyFileStream ofile = new MyFileStream(sTmpName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                try
                {
                    byte[] id3Info = mp3RW.stream();
                    ofile.Write(id3Info, 0, id3Info.Length);
                    ifile.Seek(mp3RW.getAudioDataStartPos(), System.IO.SeekOrigin.Begin);
                    byte[] dataBuf=new byte[100000];
                    int nByteLetti=0;
                    while ((nByteLetti = ifile.Read(dataBuf, 0, dataBuf.Length)) > 0)
                    {
                        ofile.Write(dataBuf, 0, nByteLetti);
                    }
                    ifile.Close();
                    ofile.Close();

                    System.IO.File.Delete(fileName);
                    System.IO.File.Move(sTmpName, fileName);
                    return true;
                }
                catch
                {
                    // Both streams are closed and the temporary file is deleted, so no partial
                    // .tmp file remains.
                    ifile.Close();
                    ofile.Close();
                    System.IO.File.Delete(sTmpName);
                    return false;
                }
            }
            else
            {
                // MIDI and MFX are written in place. OpenOrCreate does not truncate, so MIDI is cut
                // to the new length; for MFX bytes past the new data are left as they were.
                MyFileStream ofile = new MyFileStream(fileName,System.IO.FileMode.OpenOrCreate);
                if (fileFormat == 0)
                {
                    byte[] midiBytes = midiRW.stream();
                    ofile.Write(midiBytes, 0, midiBytes.Length);
                    ofile.SetLength(midiBytes.Length);
                    ofile.Close();
                    return true;
                }
                if (fileFormat > 1)
                {
                    byte[] mfxBytes = mfxRW.header();
                    ofile.Write(mfxBytes, 0, mfxBytes.Length);
                    ofile.Close();
                    return true;
                }
            }
            // Reached when fileFormat is below 0, as before any successful openFile; the file has
            // already been opened, and created if it did not exist, by this point.
            return false;
        }
    }
}
