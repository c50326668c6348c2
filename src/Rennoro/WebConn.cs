/*
 * Fetches data from a web server through a NetworkConn into one temporary file, then turns it into
 * a local file with the HTTP header removed, an array of HTML lines, or an XmlDocument. Each
 * request has a blocking form, which polls the network and parses at once. It also has a
 * non-blocking form, which subscribes net_EndOfDownload, parses when the network signals the end,
 * and then raises EndDownload. The non-blocking path carries its state in the fields type,
 * localPath and tm, and every request shares tmpPath, so only one request can run at a time.
 * setNetwork must be called first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Rennoro
{
    class WebConn
    {
        private enum DOWNLOAD_TYPE { BIN,HTTP,XML };

        /// <summary>
        /// Every request writes here and every parser reads from here, so each new request
        /// overwrites the last response.
        /// </summary>
        private const string tmpPath = "\\Temp\\download.bin";

        public const string UrlServerDefault = "media-host.example";
        private NetworkConn net;
        /// <summary>
        /// Set by Download, GetHtmlContent and GetXmlContent, and read in net_EndOfDownload to pick
        /// the parser.
        /// </summary>
        private DOWNLOAD_TYPE type;
        private TimeCounter tm;
        /// <summary>
        /// Only Download sets this, yet OnEndDownload reads it on every completion. After an HTML
        /// or XML request it therefore still holds the last binary download's path, or null if
        /// there was none.
        /// </summary>
        private string localPath;
        public string[] htmlOutput;
        public XmlDocument xmlOutput;

        private EndDownloadHandler cd;
        public event EndDownloadHandler EndDownload
        {
            add
            {
                this.cd += value;
            }
            remove
            {
                this.cd -= value;
            }
        }

        public WebConn()
        {
        }
        /// <summary>
        /// Looks up song information for localPath first, so subscribers get the result flag, that
        /// SongInfos and Program.fileExists together.
        /// </summary>
        public virtual void OnEndDownload(Boolean result)
        {
            SongInfos tmpInfos = new SongInfos();
            Program.mediaBrowser.GetSongInfo(localPath,ref tmpInfos);
            
            downloadEventArgs newArgs = new downloadEventArgs(result,tmpInfos,Program.fileExists);
            if (this.cd != null)
                cd(this, newArgs);
        }
        public void setNetwork(NetworkConn n)
        {
            net = n;
        }
        public bool isConnected()
        {
            return net.PenConnected;
        }
        public bool isAssociated()
        {
            return (this.isConnected() && net.NetIsLinked);
        }
        public bool isJoined()
        {
            return net.NetIsJoined;
        }
        private bool downloadFile(string remotePath, Boolean waitUntilEnd)
        {
            return downloadFile(remotePath, waitUntilEnd,UrlServerDefault);
        }
        
        /// <summary>
        /// Returns false without starting anything when net is missing, a transfer is already
        /// running, or the temporary file cannot be created. The FileStream is handed to
        /// net.StartDownload, and setting fw to null later drops only this method's reference. A
        /// true result means only that the transfer started.
        /// </summary>
        private bool downloadFile(string remotePath, Boolean waitUntilEnd, string urlServer)
        {
            if (net == null)
            {
                DebugPrint.WriteLine("ERROR download: Network not initialized");
                return false;
            }
            if (net.Download == true)
            {
                return false;
            }
            FileStream fw;

            try 
            {
                fw = new FileStream(tmpPath,FileMode.Create);
            } catch
            {
                DebugPrint.WriteLine("ERROR download: unable to create dest");
                return false;
            }

            net.StartDownload(fw, urlServer,remotePath);

            if (waitUntilEnd)
            {
                // Programma principale fermo
                while (net.Download == true)
                {
                    System.Threading.Thread.Sleep(50);
                }
                fw = null;
            } else
            {
                // Programma principale non fermo
                net.EndOfDownload += new EndOfDownloadHandler(net_EndOfDownload);
            }
            return true;
        }

        /// <summary>
        /// Same flow as downloadFile, but sends the query with StartPost and always to
        /// UrlServerDefault. It has no busy check of its own; GetXmlContentAndWait makes that check
        /// before calling it.
        /// </summary>
        private bool postQuery(string remotePath, string query, Boolean waitUntilEnd)
        {
            if (net == null)
            {
                DebugPrint.WriteLine("ERROR download: Network not initialized");
                return false;
            }
            FileStream fw;
            try
            {
                fw = new FileStream(tmpPath, FileMode.Create);
            }
            catch
            {
                DebugPrint.WriteLine("ERROR download: unable to create dest");
                return false;
            }

            net.StartPost(fw, UrlServerDefault,remotePath,query);

            if (waitUntilEnd)
            {
                // Programma principale fermo
                while (net.Download == true)
                {
                    System.Threading.Thread.Sleep(50);
                }
                fw = null;
            }
            else
            {
                // Programma principale non fermo
                net.EndOfDownload += new EndOfDownloadHandler(net_EndOfDownload);
            }
            return true;
        }

        private void net_EndOfDownload(object sender, emptyEventArgs e) {
            Boolean funcResult = false;
            // Removing with a new delegate works because delegates with the same target and method
            // compare equal, which keeps this handler from firing again on a later request.
            net.EndOfDownload -= new EndOfDownloadHandler(net_EndOfDownload);
            // A stopped transfer skips parsing and reports false. Otherwise type selects the
            // parser: HTML and XML failures become false, while exceptions from ParseBinFile are
            // not caught here.
            if (net.isDownloadStopped()==false)
            {
                if (type == DOWNLOAD_TYPE.BIN)
                {
                    funcResult = ParseBinFile(localPath);
                }
                else if (type == DOWNLOAD_TYPE.HTTP)
                {
                    try
                    {
                        funcResult = ParseHtml();
                    }
                    catch (Exception)
                    {
                        funcResult = false;
                    }
                }
                else if (type == DOWNLOAD_TYPE.XML)
                {
                    try
                    {
                        funcResult = ParseXml();
                    }
                    catch (Exception)
                    {
                        funcResult = false;
                    }
                }
                tm.print("--> Download :End");
                tm = null;
            }
            else
            {
                tm.print("--> Download :Stopped");
                tm = null;
            }
            OnEndDownload(funcResult);
        }
        /// <summary>
        /// Removes the HTTP response header by finding CR LF CR LF, which ends it, and writes the
        /// bytes that follow to LocalPath, leaving out the last 13 bytes. For a 1000-byte file
        /// whose CR LF CR LF starts at offset 200, ib becomes 204 and 1000 - 204 - 13 = 783 bytes
        /// are written.
        /// </summary>
        private bool ParseBinFile(string LocalPath)
        {
            byte[] byteBuffer;
            FileInfo fr = new FileInfo(tmpPath);
            FileStream fs = new FileStream(tmpPath, FileMode.Open);
            // The 100 spare bytes stay zero and sit past the data. The byteBuffer[ib + i] checks,
            // up to three bytes past a match near the end, therefore stay inside the array and
            // simply fail to match.
            byteBuffer = new byte[fr.Length+100];
            fs.Read(byteBuffer, 0,(int)fr.Length);
            fs.Close();
            
            byte[] isequence = new Byte[4] { 0x0D, 0x0A, 0x0D, 0x0A };
            int ib = 6;
            bool sequence_found = false;
            while (!sequence_found)
            {
                ib = Array.IndexOf<byte>(byteBuffer, isequence[0], ib);
                if (ib < 0 || ib > byteBuffer.Length)
                    break;
                int i;
                for (i = 1; i < isequence.Length; i++)
                {
                    if (byteBuffer[ib + i] != isequence[i])
                    {
                        // On a mismatch at position i the search resumes at ib + i. For bytes 0D
                        // 0D 0A 0D 0A, the first 0D fails at i = 1, and the next search starts on
                        // the second 0D, which matches.
                        ib = ib + i;
                        break;
                    }
                }
                if (i == isequence.Length)
                {
                    ib = ib + 4;
                    sequence_found = true;
                }
            }
            if (!sequence_found)
            {
                DebugPrint.WriteLine("ERROR download: Init sequence file not found");
                return false;
            }

            if (TestDirs.FileExists(LocalPath)) File.Delete(LocalPath);

            FileStream fw = new FileStream(LocalPath, FileMode.Create);
            try
            {
                fw.Write(byteBuffer, ib, (int)fr.Length - ib - 13);
                fw.Close();
            }
            catch (Exception e)
            {
                fw.Close();
                DebugPrint.WriteLine("ERROR download: unable to create destination file " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Blocking binary download that strips the header into LocalPath before returning; it
        /// raises no EndDownload and leaves type and localPath untouched.
        /// </summary>
        public bool DownloadAndWait(string LocalPath, string RemotePath)
        {
            return DownloadAndWait(LocalPath, RemotePath, UrlServerDefault);
        }
        public bool DownloadAndWait(string LocalPath, string RemotePath, string urlServer)
        {
            tm = new TimeCounter("--> Download :Start");
            if (!downloadFile(RemotePath, true, urlServer))
                return false;

            if (!ParseBinFile(LocalPath))
                return false;
            tm.print("--> Download :End");
            tm = null;
            return true;
        }
       
        public Boolean Download(string LocalPath, string RemotePath)
        {
            return Download(LocalPath, RemotePath, UrlServerDefault);
        }
        
        /// <summary>
        /// type and localPath must be set before the transfer starts, because net_EndOfDownload
        /// reads them when it ends.
        /// </summary>
        public Boolean Download(string LocalPath, string RemotePath, string urlServer)
        {
            tm = new TimeCounter("--> Download :Start");
            type = DOWNLOAD_TYPE.BIN;
            localPath = LocalPath;
            return downloadFile(RemotePath, false, urlServer);
            
        }
        /// <summary>
        /// Cuts the last character of each line (the '\r' when lines end in CR LF), trims it, and
        /// stops at an empty line or at "&lt;/html&gt;"; j marks that stop. The first blank line
        /// before j ends the HTTP header, and the lines after it, up to and including
        /// "&lt;/html&gt;", become htmlOutput. For lines "HTTP/1.1 200 OK\r", "\r",
        /// "&lt;html&gt;\r", "&lt;/html&gt;\r", the loop gives j = 3 and i = 1, so j2 = 2 and
        /// htmlOutput holds "&lt;html&gt;" and "&lt;/html&gt;".
        /// </summary>
        private bool ParseHtml()
        {
            this.htmlOutput = null;
            FileInfo fr = new FileInfo(tmpPath);
            string[] allLines;

            StreamReader fs = new StreamReader(tmpPath);
            allLines = fs.ReadToEnd().Split((char)'\n');
            fs.Close();
            int j;
            for (j = 0; j < allLines.Length; j++)
            {
                if (allLines[j] == "")
                    break;
                allLines[j] = allLines[j].Remove(allLines[j].Length - 1, 1).Trim();
                if (allLines[j] == "</html>")
                    break;
            }
            int i;
            for (i = 0; i < j; i++)
            {
                if (allLines[i] == "")
                    break;
            }
            if (i == j)
            {
                DebugPrint.WriteLine("ERROR download: Error parsing HTML");
                return false;
            }
            // When the scan ran to the end without "</html>", j equals allLines.Length, and
            // Math.Min keeps the copy inside the array.
            int j2 = Math.Min(j, allLines.Length - 1) - i;
            htmlOutput = new string[j2];
            Array.Copy(allLines,i+1,htmlOutput,0,j2);
            return true;
        }

        /// <summary>
        /// Keeps only the text from the first '&lt;' to the last '&gt;', dropping header lines and
        /// trailing bytes, then removes line breaks and tabs before loading. A response with no
        /// '&lt;' makes Substring throw; both callers catch that and report false.
        /// </summary>
        private bool ParseXml()
        {
            FileInfo fr = new FileInfo(tmpPath);
            string allLines;

            StreamReader fs = new StreamReader(tmpPath);
            allLines = fs.ReadToEnd();
            fs.Close();
            allLines = allLines.Substring(allLines.IndexOf("<"));
            allLines = allLines.Substring(0, allLines.LastIndexOf(">") + 1);

            allLines = allLines.Replace("\n", "");
            allLines = allLines.Replace("\t", "");
            allLines = allLines.Replace("\r", "");

            allLines = allLines.Replace("&", "e"); // quick fix del problema di e commerciale dentro le stringhe xml
            
            xmlOutput = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external resources, such as DTDs, that
            // the document refers to.
            xmlOutput.XmlResolver = null;
            xmlOutput.LoadXml(allLines);
            return true;
        }
        public Boolean GetHtmlContentAndWait(string RemotePath)
        {
            if (net.Download == true)
            {
                return false;
            }
            tm = new TimeCounter("HTTP:Start");
            if (!downloadFile(RemotePath, true))
                return false;

            // Exceptions from ParseHtml reach the caller here, unlike the XML path below, which
            // catches them.
            if (!ParseHtml())
                return false;
            
            tm.print("HTTP:End");
            tm = null;
            return true;
        }
        public Boolean GetXmlContentAndWait(string RemotePath, string query)
        {
            if (net.Download == true)
            {
                return false;
            }
            tm = new TimeCounter("HTTP:Start");
            if (!postQuery(RemotePath, query, true))
                return false;

            try
            {
                if (!ParseXml())
                    return false;
            }
            catch (Exception) 
            {
                return false; 
            }

            tm.print("HTTP:End");
            tm = null;
            return true;
        }
        public Boolean GetHtmlContent(string RemotePath)
        {
            tm = new TimeCounter("HTTP:Start");
            type = DOWNLOAD_TYPE.HTTP;
            return downloadFile(RemotePath, false);
        }
        public Boolean GetXmlContent(string RemotePath, string query)
        {
            tm = new TimeCounter("HTTP:Start");
            type = DOWNLOAD_TYPE.XML;
            return postQuery(RemotePath, query, false);
        }

        /// <summary>
        /// Asks net to associate if needed, then posts to the status page and returns true only
        /// when service_status reads "online". The time value is passed through Program.verifySign,
        /// has its last character dropped, and is parsed with the it-IT culture. If it differs from
        /// the device's UTC clock by more than 30 minutes either way (say 45 minutes), the server
        /// time goes to the panel and date setting is enabled. Any exception, such as a missing
        /// node, yields false.
        /// </summary>
        public bool checkServiceStatus()
        {
            string status = "";
            if (!this.isAssociated())
            {
                net.GetAssociatedNetwork();
            }
            if (this.isAssociated())
            {
                try
                {
                    if (this.GetXmlContentAndWait("/service/service_status.php", "") == true)
                    {
                        XmlDocument xmlDoc = this.xmlOutput;
                        status = xmlDoc.DocumentElement.SelectSingleNode("/songservice_message/service_status").InnerText;
                        if (status == "online")
                        {
                            string serviceTimeString = Program.verifySign(xmlDoc.DocumentElement.SelectSingleNode("/songservice_message/time").InnerText);
                            DateTime serviceTime = Convert.ToDateTime(serviceTimeString.Substring(0, serviceTimeString.Length - 1), new System.Globalization.CultureInfo("it-IT", true));
                            TimeSpan timeSpan = DateTime.UtcNow - serviceTime;
                            if (Math.Abs(timeSpan.TotalMinutes) > 30.0)
                            {
                                Program.panel.web_date = serviceTimeString;
                                Program.panel.enableSetDate();
                            }
                            return true;
                        }
                    }
                }
                catch
                {
                }
            }
            return false;
        }
    }
}
