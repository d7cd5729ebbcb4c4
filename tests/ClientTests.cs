/*
 * Tests the adapter's TCP side over real loopback sockets. The first three tests talk to the
 * running adapter through TestClient. They check client naming, then push hand-made frames with
 * Frame and SendRaw to check compressed payloads, malformed frames, and frames joined or split
 * across socket reads. For the malformed frames they search the adapter's error log through a
 * redirected Console.Error. The last two build their own JsonInterface on a port from FreePort.
 * They check that a frame sent at once after connecting is delivered, and that Stop closes clients
 * and a later Start accepts again.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using LORRIVEX.JsonAdapter.Interface;
using Xunit;

namespace LORRIVEX.JsonAdapter.Tests
{
    /// <summary>
    /// Client names, compressed and invalid frames, and the framing of the adapter's TCP clients.
    /// </summary>
    public class ClientTests
    {
        [Fact]
        public void ClientsAreNamedAndTakingAConnectedNameDisconnectsItsHolder()
        {
            using (var first = new TestClient())
            using (var second = new TestClient())
            {
                // A new connection starts with a generated name that begins with "Client".
                Assert.StartsWith("Client", (string)first.Request("DC_GetNameRequest")["Parameters"]["Result"]);
                Assert.True(first.Request("DC_SetNameRequest", null, new { name = "Desk" })["Result"].Value<bool>("Successful"));
                Assert.Equal("Desk", (string)first.Request("DC_GetNameRequest")["Parameters"]["Result"]);

                // "desk" differs from "Desk" only in case, yet claiming it succeeds and the first
                // connection is closed within 5 seconds, so names are compared without regard to
                // case and the new claimant keeps the name.
                Assert.True(second.Request("DC_SetNameRequest", null, new { name = "desk" })["Result"].Value<bool>("Successful"));
                Assert.Equal("desk", (string)second.Request("DC_GetNameRequest")["Parameters"]["Result"]);
                Assert.True(SpinWait.SpinUntil(() => first.IsClosed, 5000));
            }
        }

        [Fact]
        public void CompressedFrameIsReadAndABadFrameIsLoggedWithoutClosingTheConnection()
        {
            using (var client = new TestClient())
            {
                // The request is written by hand with a fixed Id so that its reply can be picked
                // out by RequestId.
                var json = "{\"Caption\":\"DC_GetAdapterVersionRequest\",\"Id\":\"" + Guid.Empty + "\"}";
                // A compressed frame is the text "*ziped*" followed by the Base64 of the gzip
                // bytes that Compress produces.
                client.SendRaw(TestClient.Frame("*ziped*" + Compress(json)));
                Assert.Equal(Constants.Version, (string)client.WaitFor(x => (string)x["RequestId"] == Guid.Empty.ToString())["Parameters"]["Result"]);

                var log = new StringWriter();
                var standardError = Console.Error;
                // The log is written on other threads: it is read under the writer's own lock.
                var synchronizedLog = TextWriter.Synchronized(log);
                // Console.Error is swapped so the adapter's error log can be searched, and the
                // finally block puts the original writer back even when an assertion fails.
                Console.SetError(synchronizedLog);
                Func<string, bool> logged = (text) => { lock (synchronizedLog) { return log.ToString().Contains(text); } };
                try
                {
                    // Each bad frame below is only logged: the same connection still answers the
                    // keep-alive further down, so the adapter did not close it.
                    client.SendRaw(TestClient.Frame("this is not JSON"));
                    Assert.True(SpinWait.SpinUntil(() => logged("JsonInterfaceClient.DataReceivedCallback"), 5000));
                    client.SendRaw(TestClient.Frame("*ziped*not base64"));
                    Assert.True(SpinWait.SpinUntil(() => logged("Invalid data received"), 5000));
                    // A frame that expands beyond 16 MiB is refused.
                    client.SendRaw(TestClient.Frame("*ziped*" + Compress(json + new string(' ', 17 * 1024 * 1024))));
                    // 17 × 1,048,576 = 17,825,792 spaces exceed the 16,777,216-byte limit once
                    // expanded, while gzip shrinks the run of spaces to a small frame, so only the
                    // expanded size triggers the refusal.
                    Assert.True(SpinWait.SpinUntil(() => logged("A compressed frame expands to more than"), 5000));
                    // Notifications and unknown captions leave the queue too.
                    client.Send(new Newtonsoft.Json.Linq.JObject { ["Caption"] = "UnknownNotification" });
                    client.Send(new Newtonsoft.Json.Linq.JObject { ["Caption"] = "Unknown" });
                    Assert.True(client.Request("DC_KeepAliveRequest")["Result"].Value<bool>("Successful"));
                    // Reads JsonService's private static field by its exact name through
                    // reflection, so renaming the field breaks this test; the queue must drain to
                    // zero, so no frame stays stuck in it.
                    var queue = (System.Collections.ICollection)typeof(JsonService).GetField("_incommingCommandQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    Assert.True(SpinWait.SpinUntil(() => queue.Count == 0, 5000));
                }
                finally
                {
                    Console.SetError(standardError);
                }
            }
        }

        private static string Compress(string json)
        {
            var compressed = new MemoryStream();
            // The GZipStream is disposed before ToArray so its last block and trailer are flushed
            // into the MemoryStream; ToArray still works after the stream is closed.
            using (var gzip = new GZipStream(compressed, CompressionMode.Compress))
            {
                gzip.Write(Encoding.UTF8.GetBytes(json));
            }
            return Convert.ToBase64String(compressed.ToArray());
        }

        [Fact]
        public void TwoFramesInOneReadAndAFrameSplitOverTwoReadsAreAnswered()
        {
            using (var client = new TestClient())
            {
                var first = TestClient.Frame("{\"Caption\":\"DC_KeepAliveRequest\",\"Id\":\"00000000-0000-0000-0000-000000000001\"}");
                var second = TestClient.Frame("{\"Caption\":\"DC_KeepAliveRequest\",\"Id\":\"00000000-0000-0000-0000-000000000002\"}");
                // Both frames go out in one write, so one server read can hold two frames, and
                // each must get its own reply.
                client.SendRaw(first.Concat(second).ToArray());
                Assert.NotNull(client.WaitFor(x => (string)x["RequestId"] == "00000000-0000-0000-0000-000000000001"));
                Assert.NotNull(client.WaitFor(x => (string)x["RequestId"] == "00000000-0000-0000-0000-000000000002"));

                // The first frame is split after 10 bytes with a 200 ms pause, so the server first
                // sees an incomplete frame and must keep it until the rest arrives.
                client.SendRaw(first.Take(10).ToArray());
                Thread.Sleep(200);
                client.SendRaw(first.Skip(10).ToArray());
                Assert.NotNull(client.WaitFor(x => (string)x["RequestId"] == "00000000-0000-0000-0000-000000000001"));
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system pick a free port; the listener is stopped at once
            // so the test's own server can bind to it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void FrameSentRightAfterConnectingIsRead()
        {
            int port = FreePort();
            var server = new JsonInterface(port, 2, 3, Encoding.UTF8);
            var received = new ManualResetEventSlim();
            // A slow set-up lets the first read finish before the message handler is attached.
            server.ClientConnecting += (sender, e) => Thread.Sleep(300);
            server.MessageReceived += (sender, e) => received.Set();
            server.Start();
            using (var client = new TcpClient("127.0.0.1", port))
            {
                client.GetStream().Write(TestClient.Frame("{\"Caption\":\"DC_KeepAliveRequest\"}"));
                // A frame read before the message handler was attached must still raise
                // MessageReceived within 5 seconds.
                Assert.True(received.Wait(5000));
            }
        }

        [Fact]
        public void StopClosesTheClientsAndStartAcceptsAgain()
        {
            int port = FreePort();
            var server = new JsonInterface(port, 2, 3, Encoding.UTF8);
            server.Start();
            using (var client = new TcpClient("127.0.0.1", port))
            {
                Assert.True(SpinWait.SpinUntil(() => server.ConnectedClients.Any(), 5000));
                server.Stop();
                // The receive timeout turns a connection left open into an exception after 5
                // seconds instead of a hang; a Read that returns 0 means the server closed the
                // connection.
                client.ReceiveTimeout = 5000;
                Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
            }
            // The accept that was pending at the stop ends without taking the process down.
            Thread.Sleep(300);
            // The second client must show up in ConnectedClients on the same port, so accepting
            // resumed after Stop.
            server.Start();
            using (var client = new TcpClient("127.0.0.1", port))
            {
                Assert.True(SpinWait.SpinUntil(() => server.ConnectedClients.Any(), 5000));
            }
            server.Stop();
        }
    }
}
