/*
 * Exercises the network helpers against endpoints on the loopback interface: a UDP receiver for
 * wake-on-LAN, a thread that answers as an NTP server, ping, an HTTP server for file downloads,
 * and XML for media items. LoopbackHttpServer finds a free port, listens on it with HttpListener
 * and answers each request on a background thread from its Files dictionary, keyed by the
 * unescaped path. Entries must be added to Files before the URL is requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using TalvaRel.Net;
using TalvaRel.Net.Scraping;
using Xunit;

namespace TalvaRel.Tests.Core
{
    /// <summary>
    /// Serves fixed files over HTTP on 127.0.0.1 for the download tests.
    /// </summary>
    public sealed class LoopbackHttpServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public string BaseUrl { get; private set; }

        public LoopbackHttpServer()
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped so that
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            // A background thread, so a server left open does not keep the test process running.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Closing the listener in Dispose makes GetContext throw, and that ends the
                // serving thread.
                try { context = listener.GetContext(); } catch { return; }
                byte[] body;
                // Unescaping turns a request for data%20file.bin into the dictionary key data
                // file.bin.
                var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'));
                if (Files.TryGetValue(path, out body))
                {
                    // A fixed Last-Modified in RFC 1123 form ("R"), which the download test
                    // compares with LastWriteTime.
                    context.Response.AddHeader("Last-Modified", new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc).ToString("R"));
                    context.Response.ContentLength64 = body.Length;
                    // A HEAD request gets the length header without the body.
                    if (context.Request.HttpMethod != "HEAD")
                        context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }
    }

    public class NetTests
    {
        [Fact]
        public void WakeOnLan_SendsMagicPacketToLoopback()
        {
            using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                receiver.Client.ReceiveTimeout = 5000;
                int port = ((IPEndPoint)receiver.Client.LocalEndPoint).Port;
                // Parse accepts ":" and "-" as separators and either letter case within one
                // string.
                var mac = MACAddress.Parse("00:1a-2B:3c:4D:5e");

                WakeOnLAN.Send(IPAddress.Loopback, port, mac);

                IPEndPoint from = null;
                var packet = receiver.Receive(ref from);
                // A magic packet is 6 bytes of 0xFF followed by the MAC repeated 16 times: 6 + 16
                // × 6 = 102 bytes, so the last copy starts at offset 96.
                Assert.Equal(102, packet.Length);
                Assert.All(new ArraySegment<byte>(packet, 0, 6), b => Assert.Equal(0xff, b));
                Assert.Equal(new byte[] { 0x00, 0x1a, 0x2b, 0x3c, 0x4d, 0x5e }, new ArraySegment<byte>(packet, 96, 6));
            }
        }

        [Fact]
        public void Ntp_ReadsTransmitTimeFromLoopbackResponder()
        {
            var when = new DateTime(2024, 2, 29, 12, 0, 0, DateTimeKind.Utc);
            // Binds port 123 on loopback, which Ntp is expected to query, since only HostAddress
            // is set.
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123)))
            {
                var responder = new Thread(() =>
                {
                    IPEndPoint client = null;
                    var request = server.Receive(ref client);
                    var reply = new byte[48];
                    reply[0] = 0x1C;
                    // Whole seconds counted from 1900, written big-endian into the transmit
                    // timestamp at offset 40 after BitConverter's bytes are reversed on a
                    // little-endian host.
                    var seconds = (uint)(when - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                    var bytes = BitConverter.GetBytes(seconds);
                    Array.Reverse(bytes);
                    Array.Copy(bytes, 0, reply, 40, 4);
                    reply[44] = 0x80; // half a second
                    // Replies only to a 48-byte request whose first byte matches; otherwise the
                    // client gets no answer and times out.
                    if (request.Length == 48 && request[0] == 0x1B)
                        server.Send(reply, reply.Length, client);
                }) { IsBackground = true };
                responder.Start();

                var ntp = new Ntp { HostAddress = "127.0.0.1" };
                Assert.Equal(when.AddMilliseconds(500), ntp.GetDateTime());
            }
            // nobody answers now: the client times out
            Assert.Throws<NtpClientException>(() => new Ntp { HostAddress = "127.0.0.1" }.GetDateTime());
        }

        [Fact]
        public void Ping_Localhost()
        {
            var reply = TalvaRel.Net.Ping.Send("127.0.0.1", 2000);
            Assert.Equal(System.Net.NetworkInformation.IPStatus.Success, reply.Status);
        }

        [Fact]
        public void WebFileInfo_LastModifiedAndDownloadWithProgress()
        {
            using (var server = new LoopbackHttpServer())
            {
                // Random bytes from a fixed seed, so every run serves the same content.
                var content = new byte[300000];
                new Random(1).NextBytes(content);
                server.Files["files/data file.bin"] = content;

                // The URL is escaped; Name is expected unescaped, and LastWriteTime must match the
                // server's header once converted to UTC.
                var info = new WebFileInfo(new Uri(server.BaseUrl + "files/data%20file.bin"), 65536);
                Assert.Equal("data file.bin", info.Name);
                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc), info.LastWriteTime.ToUniversalTime());

                var actions = new List<WebFileInfo.Actions>();
                var progress = new List<int>();
                info.ProgressChanged += (s, e) => { actions.Add(e.Action); progress.Add(e.Progress); };
                // The down folder does not exist yet, so the checks below hold only if DownloadTo
                // creates it.
                var target = new FileInfo(Path.Combine(CoreLibraryTests.TempDir().FullName, "down", "data.bin"));
                var file = info.DownloadTo(target);

                Assert.Equal(content, File.ReadAllBytes(file.FullName));
                // The last event must be Completed at 100 percent, with at least one Downloading
                // event before it.
                Assert.Equal(WebFileInfo.Actions.Completed, actions[actions.Count - 1]);
                Assert.Contains(WebFileInfo.Actions.Downloading, actions);
                Assert.Equal(100, progress[progress.Count - 1]);

                // Without the overwrite flag an existing target throws WebFileInfoException;
                // passing true replaces the file.
                Assert.Throws<WebFileInfoException>(() => info.DownloadTo(target)); // exists, no overwrite
                info.DownloadTo(target, true);
                // The server's 404 for an unknown file is expected to surface as
                // FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => new WebFileInfo(new Uri(server.BaseUrl + "missing.bin")).DownloadTo(target, true));
            }
        }

        [Fact]
        public void MediaItem_XmlRoundTrip()
        {
            var items = new List<MediaItem>
            {
                new MediaItem(MediaTypes.Image, "http://example.invalid/a.png", "Tom &amp; Jerry&nbsp;", "10", "20"),
                new MediaItem { URL = "http://example.invalid/v\\", Title = "&lt;clip&gt;" }
            };
            // HTML entities in titles are decoded, the first item's at construction, and a
            // trailing backslash is dropped from URL.
            Assert.Equal("Tom & Jerry ", items[0].Title);
            Assert.Equal("http://example.invalid/v", items[1].URL);
            // An empty list serializes to null rather than to an empty document.
            Assert.Null(MediaItem.Serialize(new List<MediaItem>()));

            // Serialize output is read back with a plain XmlSerializer for List<MediaItem>, so the
            // two formats must agree.
            var back = (List<MediaItem>)new XmlSerializer(typeof(List<MediaItem>)).Deserialize(new MemoryStream(MediaItem.Serialize(items)));
            Assert.Equal(2, back.Count);
            Assert.Equal(MediaTypes.Image, back[0].MediaType);
            Assert.Equal("<clip>", back[1].Title);
            // ToString joins bracketed labels with their values in a fixed order: type, title,
            // width, height, URL.
            Assert.Equal("[Type] Image [Title] Tom & Jerry [Width] 10 [Height] 20 [URL] http://example.invalid/a.png", back[0].ToString());
        }
    }
}
