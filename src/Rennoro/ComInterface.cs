/*
 * Static wrappers over a native serial and SPI library for opening, closing and purging the port,
 * reading raw buffers and sending framed command packets. SendPacket and ReadBuffer each guard
 * their native call with their own busy flag, claimed through TryTake, so only one send and one
 * read run at a time. A caller that cannot claim its flag retries with sleeps and then gives up.
 * ReadBuffer also keeps a running error ratio in errors.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using GUI;

namespace Rennoro
{
    public class ComInterface
    {
        public static double errors = 0.0;
        static int countRead = 0;
        static int err = 0;
        /// <summary>
        /// Crude guards, busy for SendPacket and busy1 for ReadBuffer; they are plain flags that
        /// are tested and taken together under flagLock.
        /// </summary>
        static bool busy = false;
        static bool busy1 = false;
        static readonly object flagLock = new object();

        /// <summary>
        /// Claims flag under flagLock: returns false if it is already set, otherwise sets it and
        /// returns true. The holder clears the flag with a plain assignment when done.
        /// </summary>
        internal static bool TryTake(ref bool flag)
        {
            lock (flagLock)
            {
                if (flag) return false;
                flag = true;
                return true;
            }
        }
        // openCom( )
        [DllImport("ComDLL.dll")]
        public static extern int open_com(int baud);


        // closeCom(void)			
        [DllImport("ComDLL.dll")]
        private static extern void close_com();


        // read_byte()			
        [DllImport("ComDLL.dll")]
        private static extern int read_byte();


        // get_sys_time(char *)
        [DllImport("ComDLL.dll")]
        private static extern void get_sys_time(byte[] buffer);

        // read_buffer(char *, int)
        [DllImport("ComDLL.dll")]
        private static extern int read_buffer(byte[] buffer, int numOfBytes);

        // write_command(char *)
        [DllImport("ComDLL.dll")]
        private static extern int write_command(byte[] command);

        // read_command_byte()	
        [DllImport("ComDLL.dll")]
        private static extern int read_command_byte();

        // write_spi_buffer( )

        [DllImport("ComDLL.dll")]
        private static extern int write_spi_buffer(byte[] buffer);


        // purgeCom
        [DllImport("ComDLL.dll")]
        private static extern int purge_com();


        // enableDTR
        [DllImport("ComDLL.dll")]
        private static extern void enable_hwline();


        // disableDTR
        [DllImport("ComDLL.dll")]
        private static extern void disable_hwline();


        // openSpiPort
        [DllImport("ComDLL.dll")]
        private static extern int open_spi_port();


        // CloseSPI
        [DllImport("ComDLL.dll")]
        private static extern void close_spi();

        // writeBuffer(char *, int)
        [DllImport("ComDLL.dll")]
        private static extern int write_buffer(byte[] buffer, int numOfBytes, int offset);

        

     
        /// <summary>
        /// true enables the hardware line and false disables it.
        /// </summary>
        public static void SetOutputDirection(bool dir)
        {
            if (dir)
            {
                enable_hwline();
            }
            else
            {
                disable_hwline();
            }
        }
        // OpenCom
        public static int OpenCom()
        {
            // Opens the SPI port first. If that returns 0, the serial port is not opened and 0 is
            // returned; otherwise the result of opening the serial port at 1,500,000 baud is
            // returned.
            if (open_spi_port() == 0) return 0;
            return open_com(1500000);
        }

        // CloseCom
        public static void CloseCom()
        {
            close_spi();
            close_com();
        }

        // purgeCom
        public static int PurgeCom()
        {
           
            int ret =0;
            ret = purge_com();
            return ret;
        }

       

        // GetSysTime
        public static string GetSysTime()
        {
            // Copying stops at the first zero byte or after 100 bytes, and each byte becomes one
            // char.
            byte[] buffer = new byte[100];
            get_sys_time(buffer);
            char[] nc = new char[100];
            int i;
            for (i = 0; i < buffer.Length && buffer[i] != 0; i++)
            {
                nc[i] = (char)buffer[i];
            }
            string newString = new string(nc);
            return newString;
        }
        // ReadBuffer
        public static bool ReadBuffer(ref byte[] buffer, int cnt)
        {
           
            int read;
            bool ret;
            int c = 0;
            // Retries about 100 times at 10 ms intervals to claim the read flag, then logs and
            // returns false without reading.
            while (!TryTake(ref busy1))
            {
                Thread.Sleep(10);
                c++;
              
                if (c > 100)
                {
                    DebugPrint.Push("---------! Read Packet ?", 0);
                    Thread.Sleep(50);
                    return false;
                }
            }
            
            read = read_buffer(buffer, cnt);
            
           
            // errors is failed reads divided by all reads, so 1 short read in 50 gives 0.02.
            countRead++;
            if (read == cnt)
            {
                ret = true;
            }
            else
            {
                err++;
                errors = ((double)err/ countRead);
                ret=false;
            }
 
            busy1 = false;

            return ret;
        }

        // SendPacket
        public static void  SendPacket(byte[] cmd)
        {
            // With at most 20 payload bytes, the frame needs 3 header bytes + 20 + 2 terminator
            // bytes = 25, well inside the 100-byte buffer.
            if (cmd.Length > 20)
                throw new System.ArgumentException("Buffer too long  for command");
            int i = 0;

            // Serialize commands
            while (!TryTake(ref busy))
            {
                Thread.Sleep(20);
                i++;
                // After more than 50 waits of 20 ms, the packet is dropped with only a debug
                // message, and the caller gets no indication.
                if (i > 50)
                {
                    DebugPrint.Push("---------! Send Packet ?", 0);
                    Thread.Sleep(50);
                    return;
                }

            }
            int k = 0;
            byte[] buffer = new byte[100];
            buffer[0] = (byte)(125);					// '}'
            buffer[1] = (byte)(62);					// '>'
            // The length is sent as a character offset from '0' (48): a 5-byte payload sends '5',
            // and lengths over 9 produce the characters after '9'.
            buffer[2] = (byte)(cmd.Length + 48);			// Number of command
            k = 3;
            for (; k < cmd.Length + 3; k++)
            {
                buffer[k] = cmd[k - 3];
            }
            // The frame ends with a line feed and then a carriage return, so k finishes at payload
            // length + 5, the number of bytes written.
            buffer[k++] = 0x0a;
            buffer[k++] = 0x0d;
            
            write_buffer(buffer, k, 0);

            busy = false;
        }
    }
}
