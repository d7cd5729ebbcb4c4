/*
 * Gives the tests one shared engine with the adapter loaded, and a TCP client that talks to that
 * adapter. Engine loads the adapter into AccessEngine.Instance once, on first use of its fields,
 * and can swap one configuration element for the length of an action. TestClient connects and
 * starts a background reader that cuts incoming bytes into framed JSON messages and queues them.
 * Unless told not to, it then logs in with the default password. Request stamps each message with
 * a new Id and blocks in WaitFor until the reader has queued the reply carrying that Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using LORRIVEX.Comms.AccessEngine;
using LORRIVEX.Comms.AccessEngine.Data;
using Newtonsoft.Json.Linq;
using Xunit;

// The engine, the adapter and its TCP port are one per process, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LORRIVEX.JsonAdapter.Tests
{
    /// <summary>
    /// The engine's Instance with the adapter loaded, as the host program joins them.
    /// </summary>
    public static class Engine
    {
        public static readonly JsonAdapter Adapter = new JsonAdapter();
        /// <summary>
        /// Static initializers run in text order, so Adapter exists before LoadAdapter is called;
        /// the load happens once per process and its result is kept for the asserts in every
        /// helper.
        /// </summary>
        public static readonly bool Loaded = AccessEngine.Instance.LoadAdapter(Adapter);

        public static IDeviceInformation Device(string uniqueId)
        {
            Assert.True(Loaded);
            return AccessEngine.Instance.GetDeviceInformationByUniqueId(uniqueId);
        }

        /// <summary>
        /// Runs the action with one element of the general configuration changed through the
        /// adapter, and puts the configuration back afterwards.
        /// </summary>
        public static void WithConfiguration(string element, string value, Action action)
        {
            Assert.True(Loaded);
            string original = Adapter.GeneralConfiguration;
            var document = new XmlDocument();
            document.LoadXml(original);
            // The XPath names a direct child of the root, so the element must already be in the
            // configuration; otherwise SelectSingleNode gives null and setting InnerText throws
            // before anything is changed.
            document.SelectSingleNode("/configuration/" + element).InnerText = value;
            Assert.True(Adapter.UpdateGeneralConfiguration(document.OuterXml).Success);
            try
            {
                action();
            }
            finally
            {
                Assert.True(Adapter.UpdateGeneralConfiguration(original).Success);
            }
        }
    }

    /// <summary>
    /// A client program on the adapter's port: frames are byte 2, JSON, byte 3.
    /// </summary>
    public sealed class TestClient : IDisposable
    {
        private readonly TcpClient _tcpClient;
        /// <summary>
        /// Filled by the reader thread and emptied by WaitFor; both lock on this list, which is
        /// also the monitor that wakes waiters.
        /// </summary>
        private readonly List<JObject> _received = new List<JObject>();
        /// <summary>
        /// Bytes read but not yet cut into a whole frame; touched only on the reader thread, so it
        /// needs no lock.
        /// </summary>
        private readonly List<byte> _buffer = new List<byte>();

        public TestClient(bool login = true)
        {
            Assert.True(Engine.Loaded);
            this._tcpClient = new TcpClient("127.0.0.1", JsonConfiguration.PortNumber);
            // The reader starts before any request, so no reply can arrive unseen; as a background
            // thread it does not keep the test process alive.
            new Thread(this.Read) { IsBackground = true }.Start();
            if (login)
            {
                Assert.True(this.Login("LORRIVEX")["Result"].Value<bool>("Successful"));
            }
        }

        public void SendRaw(byte[] data)
        {
            this._tcpClient.GetStream().Write(data, 0, data.Length);
        }

        public void Send(JObject message)
        {
            this.SendRaw(Frame(message.ToString()));
        }

        public static byte[] Frame(string text)
        {
            return new byte[] { 2 }.Concat(Encoding.UTF8.GetBytes(text)).Concat(new byte[] { 3 }).ToArray();
        }

        /// <summary>
        /// Sends a request and waits for the reply that carries its Id as RequestId.
        /// </summary>
        public JObject Request(string caption, string uniqueDeviceId = null, object parameters = null)
        {
            var message = new JObject { ["Caption"] = caption };
            if (uniqueDeviceId != null)
            {
                message["UniqueDeviceId"] = uniqueDeviceId;
            }
            if (parameters != null)
            {
                message["Parameters"] = JObject.FromObject(parameters);
            }
            return this.Request(message);
        }

        public JObject Request(JObject message)
        {
            var id = Guid.NewGuid().ToString();
            message["Id"] = id;
            this.Send(message);
            // Other messages stay queued for later WaitFor calls; null comes back if no reply with
            // this Id arrives within five seconds.
            return this.WaitFor(x => (string)x["RequestId"] == id);
        }

        /// <summary>
        /// Logs in: the answer to AuthenticationRequestA is decrypted with the password and sent
        /// back in AuthenticationRequestB.
        /// </summary>
        public JObject Login(string password)
        {
            var answer = this.Request("AuthenticationRequestA");
            // An answer without a challenge, as with an empty password, is already the login
            // result and is returned unchanged.
            if ((string)answer["AuthenticationString"] == null)
            {
                return answer;
            }
            var key = new byte[32];
            var passwordBytes = Encoding.Unicode.GetBytes(password);
            // The key is the password's UTF-16 bytes, cut at 32 and padded with zeros: an
            // 8-character password fills 16 bytes, a 21-character one gives 42 bytes of which the
            // first 32 are used.
            Array.Copy(passwordBytes, key, Math.Min(passwordBytes.Length, key.Length));
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                // The IV is the first 16 bytes of the key, and DecryptCbc uses PKCS7 padding
                // unless told otherwise.
                var plain = aes.DecryptCbc(Convert.FromBase64String((string)answer["AuthenticationString"]), key.Take(16).ToArray());
                return this.Request(new JObject { ["Caption"] = "AuthenticationRequestB", ["AuthenticationString"] = Encoding.Unicode.GetString(plain) });
            }
        }

        /// <summary>
        /// Waits for a message that matches and takes it out of what was received.
        /// </summary>
        public JObject WaitFor(Func<JObject, bool> match, int timeout = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(timeout);
            lock (this._received)
            {
                while (true)
                {
                    var message = this._received.FirstOrDefault(match);
                    if (message != null)
                    {
                        this._received.Remove(message);
                        return message;
                    }
                    var left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero)
                    {
                        return null;
                    }
                    // Wait gives up the lock until Read pulses after a new message or the
                    // remaining time runs out; then the queue is searched again.
                    Monitor.Wait(this._received, left);
                }
            }
        }

        public JObject WaitForCaption(string caption, int timeout = 5000)
        {
            return this.WaitFor(x => (string)x["Caption"] == caption, timeout);
        }

        /// <summary>
        /// Set when the reader stops, whether the peer closed the connection or reading or parsing
        /// threw.
        /// </summary>
        public bool IsClosed { get; private set; }

        public void Dispose()
        {
            this._tcpClient.Close();
        }

        private void Read()
        {
            var data = new byte[4096];
            try
            {
                int count;
                while ((count = this._tcpClient.GetStream().Read(data, 0, data.Length)) > 0)
                {
                    this._buffer.AddRange(data.Take(count));
                    int end;
                    // Each pass handles the first end byte, so several frames in one read are
                    // handled in turn, and a frame split across reads waits in the buffer for its
                    // end byte.
                    while ((end = this._buffer.IndexOf(3)) >= 0)
                    {
                        int start = this._buffer.IndexOf(2);
                        // The text between the first start byte and the first end byte is parsed;
                        // text that is not JSON throws out to the catch and ends reading.
                        var message = JObject.Parse(Encoding.UTF8.GetString(this._buffer.GetRange(start + 1, end - start - 1).ToArray()));
                        this._buffer.RemoveRange(0, end + 1);
                        lock (this._received)
                        {
                            this._received.Add(message);
                            Monitor.PulseAll(this._received);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            this.IsClosed = true;
        }
    }
}
