/*
 * Provides small network helpers: a holder for MAC address bytes, a Wake-on-LAN sender that builds
 * a magic packet from those bytes and sends it over UDP, an NTP client that asks a time server for
 * UTC time, and static ping wrappers that resolve a host name to its first address. WebFileInfo
 * reads a remote file's Last-Modified header on first access and downloads the file to disk,
 * raising progress events. Both of its request paths set the same useProxy flag: a 407 answer
 * switches them to the system proxy with default network credentials and retries once. DownloadTo
 * reuses one mutable event-args object, so a handler can set Cancel on it and the download code
 * sees the change.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Principal;
using System.Web;

using TalvaRel.ComponentModel;
using TalvaRel.IO;
using TalvaRel.Text;

namespace TalvaRel.Net
{
    /// <summary>
    /// Wraps raw address bytes; WakeOnLAN reads the first six, so a shorter array makes Send throw
    /// an index error.
    /// </summary>
    public class MACAddress
    {
        byte[] address;

        /// <summary>
        /// Turns the hex text into bytes through HexEncoding; the byte count is not checked.
        /// </summary>
        public static MACAddress Parse(string macAddress)
        {
            return new MACAddress(HexEncoding.GetBytes(macAddress));
        }

        /// <summary>
        /// Stores the caller's array itself, so later changes to that array show through Address.
        /// </summary>
        public MACAddress(byte[] macAddress)
        {
            this.address = macAddress;
        }

        public byte[] Address
        {
            get { return address; }
        }
    }
}

namespace TalvaRel.Net
{
    /// <summary>
    /// Gets the current UTC time from an NTP server with one UDP request and reply.
    /// </summary>
    public class Ntp : IDateTimeProvider
    {
        /// <summary>
        /// Default server host; HostAddress can replace it before GetDateTime is called.
        /// </summary>
        string ntpServer = "time.windows.com";

        static Ntp ntpClient;

        /// <summary>
        /// Created on first access and shared afterwards, so a HostAddress change on it applies to
        /// every caller that uses Instance.
        /// </summary>
        public static Ntp Instance
        {
            get
            {
                return ntpClient
                    ?? (ntpClient = new Ntp());
            }
        }

        public string HostAddress
        {
            get { return ntpServer; }
            set { ntpServer = value; }
        }

        /// <summary>
        /// Resolves the host, sends a 48-byte NTP request to port 123 and parses the reply in the
        /// same buffer.
        /// </summary>
        public DateTime GetDateTime()
        {
            DateTime result;
            try
            {
                // Only the first resolved address is tried; the socket is IPv4 (InterNetwork).
                IPAddress[] addressList = Dns.GetHostEntry(ntpServer).AddressList;
                byte[] byteReq = new byte[48];
                // 27 is 0x1B, binary 00 011 011 in the NTP first header byte: leap indicator 0,
                // version 3, mode 3 (client); every other request byte stays zero.
                byteReq[0] = 27;
                var ep = new IPEndPoint(addressList[0], 123);

                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Connect(ep);
                    // Without this timeout Receive could wait forever for a lost datagram; after
                    // 3000 ms it throws, and that exception turns into NtpClientException.
                    socket.ReceiveTimeout = 3000;
                    socket.Send(byteReq);
                    // The reply overwrites the request bytes, so byteReq holds the server packet
                    // from here on.
                    socket.Receive(byteReq);
                    socket.Close();
                }

                result = ParseNetworkTime(byteReq);
            }

            catch (Exception)
            {
                // Any failure, from DNS, the socket or parsing, ends up here; the inner exception
                // is not attached, only the host name.
                throw new NtpClientException("Failed to return time from " + ntpServer);
            }

            return result;
        }

        /// <summary>
        /// Reads the NTP transmit timestamp: whole seconds since 1900 at byte 40 and a 32-bit
        /// binary fraction at byte 44.
        /// </summary>
        DateTime ParseNetworkTime(byte[] byteArr)
        {
            DateTime result;

            ulong num1 = BitConverter.ToUInt32(byteArr, 40);
            ulong num2 = BitConverter.ToUInt32(byteArr, 44);
            ulong num3 = SwapEndianness(num1);
            ulong num4 = SwapEndianness(num2);
            // Turns seconds and fraction into milliseconds; the fraction counts units of 1/2^32 s.
            // Example: seconds 3,900,000,000 and fraction 2,147,483,648 (half of 2^32) give
            // 3,900,000,000,000 + 500 ms.
            ulong num5 = num3 * 1000ul + num4 * 1000ul / 4294967296ul;

            var st1 = new DateTime(1900, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);

            result = st1.AddMilliseconds((double)(long)num5);

            var t = DateTime.MinValue;

            // If the result equals DateTime.MinValue, the local UtcNow is returned in its place.
            if(DateTime.Equals(result, t))
                result = DateTime.UtcNow;

            return result;
        }

        /// <summary>
        /// Reverses the four low bytes, because NTP sends numbers big-endian and BitConverter reads
        /// in host order; for example 0x78563412 becomes 0x12345678.
        /// </summary>
        uint SwapEndianness(ulong convertNum)
        {
            return
                (uint)(((convertNum & 0xfful) << 24) +
                    ((convertNum & 0xff00ul) << 8) +
                    ((convertNum & 0xff0000ul) >> 8) +
                    ((convertNum & 0xff000000ul) >> 24));
        }
    }
}

namespace TalvaRel.Net
{
    /// <summary>
    /// Static shortcuts over the framework Ping; each overload without a timeout uses
    /// DefaultTimeout, which is in milliseconds.
    /// </summary>
    public class Ping
    {
        public const int DefaultTimeout = 5000;

        public static PingReply Send(string hostName)
        {
            return Send(hostName, DefaultTimeout);
        }

        public static PingReply Send(string hostName, int timeout)
        {
            // Pings only the first address that DNS returns for the host.
            IPHostEntry ipHostEntry = Dns.GetHostEntry(hostName);
            if (ipHostEntry.AddressList != null && ipHostEntry.AddressList.Length > 0)
                return Send(ipHostEntry.AddressList[0], timeout);

            // Reached when the address list is null or empty.
            throw new Exception(string.Format("Unable to resolve host name '{0}' to IP address.", hostName));
        }

        public static PingReply Send(IPAddress ipAddress)
        {
            return Send(ipAddress, DefaultTimeout);
        }

        public static PingReply Send(IPAddress ipAddress, int timeout)
        {
            PingReply result = null;
            // A new framework Ping is created and disposed for each call.
            using (var ping = new System.Net.NetworkInformation.Ping())
            {
                result = ping.Send(ipAddress, timeout);
            }
            return result;
        }
    }
}

namespace TalvaRel.Net
{
    /// <summary>
    /// Sends a Wake-on-LAN magic packet over UDP, by default to the limited broadcast address.
    /// </summary>
    public static class WakeOnLAN
    {
        public static void Send(MACAddress macAddress)
        {
            Send(IPAddress.Broadcast, macAddress);
        }

        public static void Send(IPAddress ipAddress, MACAddress macAddress)
        {
            // Port 40000 is used when the caller gives none.
            Send(ipAddress, 40000, macAddress);
        }

        public static void Send(IPAddress ipAddress, int port, MACAddress macAddress)
        {
            var client = new UdpClient();
            try
            {
                client.Connect(ipAddress, port);
                // 102 bytes: six 0xFF bytes, then the six MAC bytes repeated 16 times at offsets
                // 6, 12, ... 96.
                byte[] packet = new byte[17 * 6];
                for (int i = 0; i < 6; i++)
                    packet[i] = 0xff;
                // Only bytes 0..5 of Address are used; extra bytes are ignored.
                for (int i = 1; i <= 16; i++)
                    for (int j = 0; j < 6; j++)
                        packet[i * 6 + j] = macAddress.Address[j];

                client.Send(packet, packet.Length);
            }
            finally
            {
                // Close runs even when Connect or Send throws, so the socket is released.
                client.Close();
                client = null;
            }
        }
    }
}

namespace TalvaRel.Net
{
    /// <summary>
    /// Describes one remote file by URL: reads its Last-Modified time lazily and downloads it,
    /// raising ProgressChanged events that are marshalled to UI targets when needed.
    /// </summary>
    public class WebFileInfo : IDisposable
    {
        /// <summary>
        /// When set, this is the exact read buffer size for downloads; when null the size comes
        /// from the content length.
        /// </summary>
        internal Int32? bufferSize = null;

        /// <summary>
        /// Bounds in bytes (64 KiB and 1 MiB) for the automatic buffer size.
        /// </summary>
        const Int32 MinBuffer = 65536;
        const Int32 MaxBuffer = 1048576;

        private Uri url = null;
        private String name = null;
        private String fullPath = null;
        private DateTime lastWriteTime;

        /// <summary>
        /// infoBinded stops BindWebFileInfo from repeating its request; useProxy is set after the
        /// first 407 and stays on for all later requests of this instance.
        /// </summary>
        private bool infoBinded = false;
        private bool useProxy = false;

        #region Constructor

        public WebFileInfo(Uri uri) : this(uri, null) { }

        /// <summary>
        /// Name is the last path segment of the URL-decoded original string, so "a%20b.zip" becomes
        /// "a b.zip"; DownloadTo(DirectoryInfo) uses it as the file name.
        /// </summary>
        public WebFileInfo(Uri uri, Int32? bufferSize)
        {
            if (uri == null || String.IsNullOrEmpty(uri.OriginalString))
                throw new MissingFieldException("Url not specified.");

            url = uri;
            name = System.IO.Path.GetFileName(HttpUtility.UrlDecode(uri.OriginalString));
            fullPath = uri.OriginalString;
            this.bufferSize = bufferSize;
        }

        #endregion

        #region Public Properties

        public Uri Url { get { return url; } }
        public String FullPath { get { return fullPath; } }
        public String Name { get { return name; } }
        /// <summary>
        /// The first read sends a request; if the server gives no Last-Modified header, the value
        /// stays default(DateTime).
        /// </summary>
        public DateTime LastWriteTime
        {
            get
            {
                BindWebFileInfo();
                return lastWriteTime;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Replaces the process-wide WebRequest.DefaultWebProxy with a proxy at the address that
        /// the current default resolves for url, using the logged-on user's credentials; this
        /// affects every later WebRequest in the process.
        /// </summary>
        void ApplyWebProxy()
        {
            var defaultProxy = new WebProxy(WebRequest.DefaultWebProxy.GetProxy(url));
            defaultProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            WebRequest.DefaultWebProxy = defaultProxy;
        }

        /// <summary>
        /// Sends one request and fills lastWriteTime from the Last-Modified header; after one
        /// success it returns at once on later calls.
        /// </summary>
        void BindWebFileInfo()
        {
            if (infoBinded)
                return;

            if (url == null || String.IsNullOrEmpty(url.OriginalString))
                throw new MissingFieldException("Url not specified.");

            WebRequest request = null;
            WebResponse response = null;

            try
            {
                OnProgressChanged(new ProgressChangedEventArgs(url, 0, 0, Actions.Connecting));

                if (useProxy)
                    ApplyWebProxy();

                request = WebRequest.Create(url);
                request.UseDefaultCredentials = true;
                request.Credentials = CredentialCache.DefaultCredentials;

                OnProgressChanged(new ProgressChangedEventArgs(url, 0, 0, Actions.Enquiring));
                response = request.GetResponse();

                String sLastModified = null;
                try
                {
                    // Looks for an exact, case-sensitive key match first, then falls back to the
                    // typed header lookup.
                    for (int i = 0; i < response.Headers.Keys.Count; i++)
                        if (response.Headers.GetKey(i) == "Last-Modified")
                        {
                            sLastModified = response.Headers["Last-Modified"];
                            break;
                        }

                    if (String.IsNullOrEmpty(sLastModified)) // sometimes header key "Last-Modified" exists although it is not returned.
                        sLastModified = response.Headers[HttpRequestHeader.LastModified];
                }
                finally
                {
                    // Runs even if the header lookup threw; a parse failure throws here and is
                    // wrapped as WebFileInfoException by the general catch below.
                    try
                    {
                        if (!String.IsNullOrEmpty(sLastModified))
                            lastWriteTime = DateTime.Parse(sLastModified);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("File last write time not valid. " + ex.Message, ex);
                    }
                }

                infoBinded = true;
                OnProgressChanged(new ProgressChangedEventArgs(url, 0, 0, Actions.Completed));
            }
            catch (WebException ex)
            {
                // On a first 407, RaiseWebException sets useProxy and the recursive call retries
                // through the proxy; a second 407 throws.
                bool proxyAuthRequired = false;
                RaiseWebException(ex, out proxyAuthRequired);
                if (proxyAuthRequired) BindWebFileInfo();
            }
            catch (InvalidOperationException ex)
            {
                // The response header collection throws this InvalidOperationException text for a
                // request header lookup; the file is then reported as not valid.
                if (ex.Message.Contains("This collection holds response headers and cannot contain the specified request header."))
                    throw new FileLoadException("File not valid.", Name, ex);

                throw new WebFileInfoException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                throw new WebFileInfoException(ex.Message, ex);
            }
            finally
            {
                if (request != null)
                    request = null;

                if (response != null)
                {
                    response.Close();
                    response = null;
                }
            }
        }

        /// <summary>
        /// Maps the HTTP status found in the exception message text ("(404)" or " 404:") to a
        /// specific exception. It always throws, except on a first 407, where it turns on useProxy
        /// and asks the caller to retry.
        /// </summary>
        void RaiseWebException(Exception ex, out bool proxyAuthRequired)
        {
            if (ex.Message.Contains("(401)") || ex.Message.Contains(" 401:"))
                throw new UnauthorizedAccessException("Unauthorized access.", ex);

            if (ex.Message.Contains("(403)") || ex.Message.Contains(" 403:"))
                throw new UnauthorizedAccessException("Forbidden.", ex);

            if (ex.Message.Contains("(404)") || ex.Message.Contains(" 404:"))
                throw new FileNotFoundException("File not found.", Name, ex);

            // A 407 when the proxy is already in use means proxy login failed, so it is not
            // retried again.
            if (ex.Message.Contains("(407)") || ex.Message.Contains(" 407:"))
            {
                if (useProxy)
                    throw new WebFileInfoException("Proxy authentication required.", ex);

                useProxy = true;
                proxyAuthRequired = true;
            }
            else
            {
                throw new WebFileInfoException(ex.Message, ex);
            }
        }

        #endregion

        #region Public Methods

        public FileInfo DownloadTo(DirectoryInfo targetDirectory)
        {
            return DownloadTo(targetDirectory, false);
        }

        /// <summary>
        /// Builds the target path with a backslash separator and Name.
        /// </summary>
        public FileInfo DownloadTo(DirectoryInfo targetDirectory, bool overwrite)
        {
            return DownloadTo(new FileInfo(targetDirectory.FullName + @"\" + Name), overwrite);
        }

        public FileInfo DownloadTo(FileInfo targetFile)
        {
            return DownloadTo(targetFile, false);
        }

        /// <summary>
        /// Downloads url into targetFile and returns a fresh FileInfo for it. Progress events run
        /// Connecting, Enquiring, Verifying, Downloading (one per buffer read), then Completed or
        /// Cancelled.
        /// </summary>
        public FileInfo DownloadTo(FileInfo targetFile, bool overwrite)
        {
            Int64 bytesProcessed = 0;
            Int64 contentLength = 0;

            WebRequest request = null;
            WebResponse response = null;
            Stream stream = null;

            ProgressChangedEventArgs args = new ProgressChangedEventArgs(url, bytesProcessed, contentLength, Actions.Connecting);

            try
            {
                OnProgressChanged(args);

                if (useProxy)
                    ApplyWebProxy();

                request = WebRequest.Create(url);
                request.UseDefaultCredentials = true;
                request.Credentials = CredentialCache.DefaultCredentials;

                OnProgressChanged(args.Update(Actions.Enquiring));

                response = request.GetResponse();
                // ContentLength can be -1 when the server sends no length; the buffer sizing and
                // progress then work with that value.
                contentLength = response.ContentLength;

                OnProgressChanged(args.Update(bytesProcessed, contentLength, Actions.Verifying));

                #region file/dir validation

                // A missing directory is created; an existing file is deleted only when overwrite
                // is true.
                if (!targetFile.Directory.Exists)
                {
                    targetFile.Directory.Create();
                }
                else if (targetFile.Exists)
                {
                    if (overwrite)
                        targetFile.Delete();
                }

                // FileInfo caches Exists, so a new instance is needed to see the delete; a file
                // that remains gives an IOException, which the general catch wraps as
                // WebFileInfoException.
                targetFile = new FileInfo(targetFile.FullName);
                if (targetFile.Exists)
                    throw new IOException("File already exists.");
                #endregion

                // A handler can set Cancel on the shared args during the Verifying event to skip
                // the download.
                if (!args.Cancel)
                {
                    stream = response.GetResponseStream();

                    if (!args.Cancel)
                    {
                        OnProgressChanged(args.Update(bytesProcessed, contentLength, Actions.Downloading));

                        using (FileStream fileStream = new FileStream(targetFile.FullName, FileMode.Create))
                        {
                            Int32 bytesRead;
                            Byte[] buffer;

                            // Example: a length of 10,485,760 gives 104,857 bytes; 500 MB hits the
                            // 1 MiB cap; -1 or any length under 6,553,600 gives the 64 KiB floor.
                            if (bufferSize.HasValue)
                                buffer = new Byte[bufferSize.Value];
                            else
                                buffer = new Byte[Math.Max(MinBuffer, Math.Min(contentLength / 100, MaxBuffer))];

                            while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0)
                            {
                                fileStream.Write(buffer, 0, bytesRead);

                                bytesProcessed += bytesRead;
                                // Once Cancel is set, the loop still reads to the end but raises
                                // no more Downloading events.
                                if (!args.Cancel)
                                    OnProgressChanged(args.Update(bytesProcessed, contentLength, Actions.Downloading));
                            }
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // Same single proxy retry as BindWebFileInfo; the recursive call's return value is
                // not used, targetFile is refreshed below.
                bool proxyAuthRequired = true;
                RaiseWebException(ex, out proxyAuthRequired);

                if (proxyAuthRequired)
                    DownloadTo(targetFile, overwrite);
            }
            catch (Exception ex)
            {
                throw new WebFileInfoException(ex.Message, ex);
            }
            finally
            {
                if (request != null)
                    request = null;

                if (response != null)
                {
                    response.Close();
                    response = null;
                }

                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }

            // Refreshes the cached file state so Length and Exists reflect what was written.
            if (targetFile != null)
                targetFile = new FileInfo(targetFile.FullName);

            // Cancelled is reported if any handler set Cancel at any point; otherwise Completed.
            OnProgressChanged(args.Update(bytesProcessed, contentLength, args.Cancel ? Actions.Cancelled : Actions.Completed));

            return targetFile;
        }

        #endregion

        #region Events

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Calls each handler in turn. When a handler's target implements ISynchronizeInvoke and
        /// needs invoking, it runs through Invoke on that target's thread; otherwise it runs
        /// directly.
        /// </summary>
        private void OnProgressChanged(ProgressChangedEventArgs e)
        {
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                foreach (ProgressChangedEventHandler item in handler.GetInvocationList())
                {
                    ISynchronizeInvoke synchronizeInvoke = item.Target as ISynchronizeInvoke;
                    // Exceptions thrown by a handler are swallowed, so one failing handler neither
                    // stops the others nor aborts the download.
                    try
                    {
                        if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
                            synchronizeInvoke.Invoke(item, new object[] { this, e });
                        else
                            item.Invoke(this, e);
                    }
                    catch { }
                }
            }
        }

        #endregion

        public void Dispose()
        {
        }

        #region Inclusions

        public enum Actions { Connecting, Enquiring, Verifying, Verified, Downloading, Copying, Saving, Completed, Cancelled }

        public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

        /// <summary>
        /// Mutable progress data; DownloadTo passes the same instance to every event, so Cancel set
        /// by a handler persists.
        /// </summary>
        public class ProgressChangedEventArgs : EventArgs
        {
            private Uri url;
            private Int64 bytesProcessed;
            private Int64 contentLength;
            private Int32 progress;
            private Actions action;

            private bool cancel = false;

            /// <summary>
            /// Runs the full Update so Progress is computed from the start values.
            /// </summary>
            public ProgressChangedEventArgs(Uri url, Int64 bytesProcessed, Int64 contentLength, Actions action)
            {
                this.url = url;
                Update(bytesProcessed, contentLength, action);
            }

            public Int64 BytesProcessed { get { return bytesProcessed; } }
            public Int64 ContentLength { get { return contentLength; } }

            public Int32 Progress { get { return progress; } }
            public Uri Url { get { return url; } }
            public Actions Action { get { return action; } }

            public bool Cancel { get { return cancel; } set { cancel = value; } }

            /// <summary>
            /// Changes only the action; Progress, byte counts and length keep their previous
            /// values.
            /// </summary>
            public ProgressChangedEventArgs Update(Actions action)
            {
                this.action = action;
                return this;
            }

            /// <summary>
            /// Progress comes from Progress.Calculate on bytes processed and content length, cast
            /// to Int32.
            /// </summary>
            public ProgressChangedEventArgs Update(Int64 bytesProcessed, Int64 contentLength, Actions action)
            {
                this.bytesProcessed = bytesProcessed;
                this.contentLength = contentLength;
                this.action = action;

                this.progress = (Int32)TalvaRel.ComponentModel.Progress.Calculate(bytesProcessed, contentLength);
                return this;
            }
        }

        #endregion
    }
}
