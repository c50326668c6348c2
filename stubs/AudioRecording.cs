// Stand-in for the device's DirectX audio recorder (Microsoft.Samples.DirectX.AudioRecord.AudioRecording).
// There is no audio input here: while recording it captures silence (44100 Hz, 16-bit, mono) into the
// WAV it was given, and ConvertWav2Mp3 writes FinalMp3FileName as silent MPEG-1 Layer III frames
// (128 kb/s, mono) for the length of that WAV. DataReady and EndEncoding come from worker threads.
using System;
using System.IO;
using System.Threading;
using Rennoro;

namespace Microsoft.Samples.DirectX.AudioRecord
{
    public class AudioRecording
    {
        const int Rate = 44100;
        // The capture buffer still delivers its last quarter second after Stop.
        const int DrainMs = 250;
        const int FrameSize = 144 * 128000 / Rate;
        const int FrameSamples = 1152;
        static readonly byte[] zeros = new byte[65536];

        readonly string wavPath;
        FileStream wav;
        long written;
        int startTick, lengthMs;
        volatile bool recording, waiting, always, allowed;

        public event dataReadyHandler DataReady;
        public event EndEncodingHandler EndEncoding;
        public event ProgressConversionHandler ProgressConversion;

        public string FinalMp3FileName { get; set; }
        public SongInfos SongInfo { get; set; }
        public bool isAutoStartRecord { get; set; }
        public bool IsRecording { get { return recording; } }
        public bool IsWaiting { get { return waiting; } }
        public int RecordingTime { get { return recording ? Environment.TickCount - startTick : lengthMs; } }

        public AudioRecording(string wavPath)
        {
            this.wavPath = wavPath;
        }

        /// <summary>Arms the recorder: the next StartRecording(null) records to mp3Path.</summary>
        public void wait(string mp3Path)
        {
            FinalMp3FileName = mp3Path;
            waiting = true;
        }

        public void StartRecording(string mp3Path)
        {
            lock (this)
            {
                if (recording)
                    return;
                if (mp3Path != null)
                    FinalMp3FileName = mp3Path;
                Open();
                waiting = false;
                recording = true;
            }
        }

        /// <summary>Ends the take (or the wait); a worker writes the rest and raises DataReady.</summary>
        public void Stop()
        {
            int drain = DrainMs;
            lock (this)
            {
                if (recording)
                    lengthMs = Environment.TickCount - startTick + DrainMs;
                else if (waiting)
                {
                    Open();
                    lengthMs = drain = 0;
                }
                else
                    return;
                recording = waiting = false;
            }
            new Thread(delegate()
            {
                Thread.Sleep(drain);
                lock (this)
                {
                    WriteUpTo(lengthMs);
                    wav.Seek(0, SeekOrigin.Begin);
                    WriteHeader(written);
                    wav.Close();
                    wav = null;
                }
                if (DataReady != null)
                    DataReady(this, new sliderEventArgs(wavPath, 0));
            }) { IsBackground = true }.Start();
        }

        /// <summary>Only MIDI is playing: captured data may go to disk at every WriteRecord2Disk.</summary>
        public void alwaysWrite()
        {
            always = true;
        }

        /// <summary>An MP3 block was just sent: the next WriteRecord2Disk may write.</summary>
        public void canWrite()
        {
            always = false;
            allowed = true;
        }

        public void WriteRecord2Disk()
        {
            lock (this)
            {
                if (!recording || !(always || allowed))
                    return;
                allowed = false;
                WriteUpTo(Environment.TickCount - startTick);
            }
        }

        /// <summary>Converts the WAV on a worker, raising ProgressConversion (0-100) and EndEncoding.</summary>
        public void ConvertWav2Mp3()
        {
            new Thread(delegate()
            {
                bool ok = true;
                try
                {
                    long samples;
                    using (BinaryReader r = new BinaryReader(File.OpenRead(wavPath)))
                    {
                        r.BaseStream.Seek(40, SeekOrigin.Begin);
                        samples = r.ReadUInt32() / 2;
                    }
                    long frames = (samples + FrameSamples - 1) / FrameSamples;
                    byte[] frame = new byte[FrameSize];
                    frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90; frame[3] = 0xC0;
                    int percent = -1;
                    using (FileStream mp3 = new FileStream(FinalMp3FileName, FileMode.Create, FileAccess.Write))
                    {
                        for (long i = 0; i < frames; i++)
                        {
                            mp3.Write(frame, 0, FrameSize);
                            if (i * 100 / frames != percent)
                                Progress(percent = (int)(i * 100 / frames));
                        }
                    }
                    Progress(100);
                }
                catch (Exception)
                {
                    ok = false;
                }
                if (EndEncoding != null)
                    EndEncoding(this, new boolEventArgs(ok));
            }) { IsBackground = true }.Start();
        }

        void Progress(int percent)
        {
            if (ProgressConversion != null)
                ProgressConversion(this, new intEventArgs(percent));
        }

        void Open()
        {
            wav = new FileStream(wavPath, FileMode.Create, FileAccess.Write);
            WriteHeader(0);
            written = 0;
            startTick = Environment.TickCount;
        }

        // Appends silence until the file holds ms milliseconds of audio.
        void WriteUpTo(int ms)
        {
            long target = (long)ms * Rate / 1000 * 2;
            while (written < target)
            {
                int n = (int)Math.Min(zeros.Length, target - written);
                wav.Write(zeros, 0, n);
                written += n;
            }
            wav.Flush();
        }

        void WriteHeader(long dataBytes)
        {
            BinaryWriter w = new BinaryWriter(wav);
            w.Write(0x46464952); w.Write((uint)(36 + dataBytes));                  // "RIFF"
            w.Write(0x45564157); w.Write(0x20746D66); w.Write(16);                 // "WAVE" "fmt "
            w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); // PCM, mono
            w.Write((short)2); w.Write((short)16);
            w.Write(0x61746164); w.Write((uint)dataBytes);                         // "data"
            w.Flush();
        }
    }
}
