/*
 * A TCP server that splits each connection's byte stream into frames marked by a start byte and an
 * end byte, decodes each frame with the configured encoding, un-gzips frames that carry a marker,
 * and raises the text as an event. JsonInterface owns the listener and the list of accepted
 * clients. Each JsonInterfaceClient owns its socket, a receive buffer and a list of bytes not yet
 * consumed. An async read callback appends bytes and raises the client's MessageReceived when an
 * end byte arrives. The server's handler then calls GetMessage in a loop and raises its own
 * MessageReceived for each frame. A zero-byte read, a send on a dead socket or a one-second timer
 * poll tears the client down, and its Disconnected event removes it from the server's list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LORRIVEX.JsonAdapter.Interface
{
    /// <summary>
    /// One accepted connection. Reading starts inside the constructor, so bytes can arrive, and
    /// MessageReceived can fire, before anyone has subscribed; the server's accept handler makes up
    /// for this by draining frames once after it subscribes.
    /// </summary>
    public class JsonInterfaceClient
    {
        #region Fields

        /// <summary>
        /// OnClientDisconnected sets this to null; its null check keeps a later call from closing
        /// again or raising Disconnected a second time.
        /// </summary>
        TcpClient _client;
        System.Threading.Timer _timer;
        public event EventHandler MessageReceived;
        public event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Reused by every BeginRead. The callback copies the bytes it read out of this buffer
        /// before it starts the next read, so a read never overwrites bytes that are still in use.
        /// </summary>
        byte[] _buffer = new byte[32786];
        byte _startOfFrame;
        byte _endOfFrame;
        Encoding _encoding;

        /// <summary>
        /// Bytes received but not yet taken as a frame. Each read adds to it and GetMessage trims
        /// it. When a frame is removed, any stray bytes before its start byte are removed with it.
        /// </summary>
        System.Collections.Generic.List<byte> _receivedData = new List<byte>();

        // A compressed frame that expands beyond this is refused like any invalid frame.
        const int MaxDecompressedLength = 16 * 1024 * 1024;

        #endregion

        internal JsonInterfaceClient(TcpClient client, byte startOfFrame, byte endOfFrame, Encoding encoding)
        {
            this.ClientId = Guid.NewGuid();
            this._client = client;
            this._encoding = encoding;
            _startOfFrame = startOfFrame;
            _endOfFrame = endOfFrame;
            client.GetStream().BeginRead(_buffer, 0, _buffer.Length, DataReceivedCallback, null);
            // The first poll runs after one second and the poll repeats every second; it only
            // checks Connected.
            _timer = new System.Threading.Timer(TimerCallbackMethod, null, 1000, 1000);
        }

        public Guid ClientId { get; private set; }

        public bool IsConnected
        {
            get { return this._client.Connected; }
        }

        /// <summary>
        /// Sends the message as one frame: the start byte, the encoded text, then the end byte,
        /// written synchronously under the lock. For example, with a start byte of 0x02, an end
        /// byte of 0x03 and UTF-8, "{}" goes out as 02 7B 7D 03. The bytes are not escaped, so text
        /// that encodes to the end byte is sent as is.
        /// </summary>
        public void Send(string message)
        {
            lock (this)
            {
                if (this._client != null && _client.Connected)
                {
                    var data = this._encoding.GetBytes(message);
                    int frameLenth = data.Length + 2;
                    Byte[] toSend = new Byte[frameLenth];
                    toSend[0] = this._startOfFrame;
                    toSend[frameLenth - 1] = this._endOfFrame;
                    Array.Copy(data, 0, toSend, 1, data.Length);
                    var stream = this._client.GetStream();
                    LORRIVEX.Logging.ApplicationLogger.LogDebug("communication", "JsonAdapter: " + message);
                    stream.Write(toSend, 0, toSend.Length);
                } else
                {
                    // On a dead socket nothing is thrown: the message is dropped, the client is
                    // torn down and Disconnected is raised.
                    this.OnClientDisconnected();
                }
                
            }
        }

        /// <summary>
        /// Takes at most one frame per call: the first start byte and the first end byte after it.
        /// message is null when there is no complete frame or when decoding fails. The return value
        /// says whether another complete frame is left. Example: for the bytes [S a E S b E], the
        /// first call yields "a", removes indexes 0 to 2 and then finds S at 0 and E at 2, so it
        /// returns true; the second call yields "b" and returns false.
        /// </summary>
        public bool GetMessage(out String message)
        {
            bool moreMessages;
            lock (this)
            {
                int startOfFrame = this._receivedData.IndexOf(this._startOfFrame);
                int endOfFrame = startOfFrame > -1 ? this._receivedData.IndexOf(this._endOfFrame, startOfFrame) : -1;
                message = null;

                if(startOfFrame > -1 && endOfFrame > -1 && endOfFrame > startOfFrame)
                {
                    Byte[] frame = null;
                    try
                    {
                        frame = this._receivedData.GetRange(startOfFrame + 1, endOfFrame - startOfFrame - 1).ToArray();
                        var temp = this._encoding.GetString(frame);
                        // A frame whose text starts with the 7-character marker carries base64
                        // gzip data after it; Substring(7) drops exactly the marker.
                        if(temp.StartsWith("*ziped*"))
                        {
                            temp = this.DecompressString(temp.Substring(7));
                        }
                        message = temp;
                        LORRIVEX.Logging.ApplicationLogger.LogDebug("communication", "JsonAdapter: " + temp);
                    }
                    catch(Exception ex)
                    {
                        // The raw frame is logged as hex; for example, bytes 7B 7D become
                        // "0x7B7D".
                        var frameBytes = frame != null ? "0x" + BitConverter.ToString(frame).Replace("-", "") : "0x";
                        LORRIVEX.Logging.ApplicationLogger.LogError("Invalid data received: " + frameBytes, ex);

                    }
                }

                // Runs even when decoding failed, so a bad frame is still removed and can't block
                // the frames after it. Without a complete frame nothing is removed, and the bytes
                // wait for more data.
                if (endOfFrame > -1)
                {
                    this._receivedData.RemoveRange(0, endOfFrame + 1);
                    startOfFrame = this._receivedData.IndexOf(this._startOfFrame);
                    endOfFrame = startOfFrame > -1 ? this._receivedData.IndexOf(this._endOfFrame, startOfFrame) : -1;
                    // The check is made again on the trimmed list, and it tells
                    // Client_MessageReceived whether to call again.
                    moreMessages = this._receivedData.IndexOf(this._startOfFrame) > -1 && endOfFrame > -1;
                }
                else
                {
                    moreMessages = false;
                }
            }
            return moreMessages;
        }

        /// <summary>
        /// Closes only the socket; _timer and _client are left as they are.
        /// </summary>
        public void Close()
        {
            this._client.Close();
        }

        /// <summary>
        /// The try/catch keeps an exception from escaping on the timer thread.
        /// </summary>
        private void TimerCallbackMethod(Object state)
        {
            try
            {
                if(_client != null && !_client.Connected)
                {
                    OnClientDisconnected();
                }
            } catch (Exception ex)
            {
                Logging.ApplicationLogger.LogError("", ex);
            }
        }

        /// <summary>
        /// The timer is disposed first so no further polls run. The client is closed and set to
        /// null before Disconnected is raised, so handlers find it already torn down. When this is
        /// called from Send or from the read callback, it runs while this object's lock is held.
        /// </summary>
        private void OnClientDisconnected()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            if (_client != null)
            {
                this._client.Close();
                this._client = null;
                if (Disconnected != null)
                {
                    Disconnected(this, new DisconnectedEventArgs(this));

                }
            }
        }

        /// <summary>
        /// Runs on an I/O thread for each finished read. MessageReceived is raised inside the lock,
        /// and because Monitor locks are reentrant, the handler's GetMessage call on the same
        /// thread can still enter. A frame that is split over several reads raises the event only
        /// for the read that holds its end byte.
        /// </summary>
        private void DataReceivedCallback(IAsyncResult ar)
        {
            try
            {

                lock (this)
                {
                    if (this._client != null && this._client.Connected)
                    {
                        
                        var read = this._client.GetStream().EndRead(ar);
                        // A read of 0 bytes means the peer closed the connection.
                        if (read > 0)
                        {
                            var data = new Byte[read];
                            Array.Copy(this._buffer, data, read);
                            this._receivedData.AddRange(data);
                            if (data.Contains(this._endOfFrame))
                            {
                                //new message is here
                                if (MessageReceived != null)
                                {
                                    MessageReceived.Invoke(this, EventArgs.Empty);
                                }
                            }
                        }
                        else
                        {
                            //client disconnected
                            this.OnClientDisconnected();
                        }
                    }
                    else
                    {
                        this.OnClientDisconnected();
                    }
                }
            }
            catch(Exception ex)
            {
                Logging.ApplicationLogger.LogError("JsonInterfaceClient.DataReceivedCallback", ex);
            }
            // The next read starts only after this chunk has been handled and the lock released.
            // It isn't started once _client is null, which ends the read loop.
            try
            {
                if ( this._client != null && this._client.Connected)
                {
                    //begin receiving next messages (if anny)
                    this._client.GetStream().BeginRead(this._buffer, 0, this._buffer.Length, DataReceivedCallback, null);
                }
            }
            catch (Exception ex)
            {
                Logging.ApplicationLogger.LogError("JsonInterfaceClient.DataReceivedCallback", ex);
            }
        }

        /// <summary>
        /// Decodes the base64, then gunzips it in 80 KiB blocks. The cap is checked before each
        /// write, so the output never grows past 16 MiB. Empty input gives an empty string. Bad
        /// base64, bad gzip data or too much output throw, and GetMessage catches the exception.
        /// </summary>
        private string DecompressString(string inputString)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(inputString))
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (MemoryStream inputStream = new MemoryStream(Convert.FromBase64String(inputString), false))
                    using (System.IO.Compression.GZipStream gZipStream = new System.IO.Compression.GZipStream(inputStream, System.IO.Compression.CompressionMode.Decompress))
                    {
                        var block = new byte[81920];
                        int read;
                        while ((read = gZipStream.Read(block, 0, block.Length)) > 0)
                        {
                            // Example: with 16,760,000 bytes already written, a block of 81,920
                            // bytes would make 16,841,920, which is more than 16,777,216, so the
                            // method throws before writing the block.
                            if (outputStream.Length + read > MaxDecompressedLength)
                            {
                                throw new InvalidDataException("A compressed frame expands to more than " + MaxDecompressedLength + " bytes");
                            }
                            outputStream.Write(block, 0, read);
                        }
                    }

                    result = _encoding.GetString(outputStream.ToArray());
                }
            }
            return result;
        }
    }

    public class DisconnectedEventArgs : EventArgs
    {
        public JsonInterfaceClient Client { get; private set; }

        public DisconnectedEventArgs(JsonInterfaceClient client)
        {
            this.Client = client;
        }
    }

    /// <summary>
    /// Listens on every local address at the given port. It keeps the list of accepted clients,
    /// guarded by lock(this), and passes their frames on as events.
    /// </summary>
    public class JsonInterface
    {
        #region Fields

        TcpListener _server;
        System.Text.Encoding _encoding;

        byte _startOfFrame;
        byte _endOfFrame;

        System.Collections.Generic.LinkedList<JsonInterfaceClient> _connectedClients = new LinkedList<JsonInterfaceClient>();

        #endregion

        #region Events

        public event EventHandler<ServerMessageReceivedEventArgs> MessageReceived;
        public event EventHandler<ClientConnectingEventArgs> ClientConnecting;
        public event EventHandler<ClientConnectedEventArgs> ClientConnected;
        public event EventHandler<ClientConnectedEventArgs> ClientDisconnected;

        #endregion

        #region Constructors

        public JsonInterface(int port, Byte startOfFrame, Byte endOfFrame, System.Text.Encoding encoding)
        {
            this._server = new TcpListener(IPAddress.Any, port);
            this._encoding = encoding;
            this._startOfFrame = startOfFrame;
            this._endOfFrame = endOfFrame;
        }

        #endregion

        #region Properties

        public IEnumerable<JsonInterfaceClient> ConnectedClients
        {
            get
            {
                // Returns a copy, so callers can enumerate it while clients join or leave.
                lock(this)
                {
                    return this._connectedClients.ToList();
                }
            }
        }

        #endregion

        #region Methods

        public void Start()
        {
            // Each accept callback schedules the next one, so a single BeginAcceptTcpClient here
            // keeps accepting going.
            lock(this)
            {
                this._server.Start();
                this._server.BeginAcceptTcpClient(AcceptPendingRequest, _server);
            }
        }

        public void Stop()
        {
            // Stops listening, closes each client and clears the list; Stop itself raises no
            // ClientDisconnected.
            lock(this)
            {
                this._server.Stop();
                foreach (var client in this._connectedClients)
                {
                    client.Close();
                }
                this._connectedClients.Clear();
            }
        }


        public void ForceDisconnectClient(Guid clientId)
        {
            lock(this)
            {
                // Ids come from Guid.NewGuid, so a match is expected to be unique. An unknown id
                // does nothing.
                var client = this._connectedClients.SingleOrDefault(x => x.ClientId == clientId);
                if (client != null)
                {
                    client.Close();
                    this._connectedClients.Remove(client);
                }
            }
        }
        #endregion

        #region EventHandling

        private void AcceptPendingRequest(IAsyncResult ar)
        {
            // Wraps the socket, and that wrapper is already reading. ClientConnecting can veto the
            // client through Allow, which starts as true. An allowed client is subscribed, added
            // to the list and announced, and then its frames are drained; a rejected one has its
            // socket closed.
            lock(this)
            {
                try
                {
                    var server = ar.AsyncState as TcpListener;
                    TcpClient tcpClient = server.EndAcceptTcpClient(ar);
                    var client = new JsonInterfaceClient(tcpClient, this._startOfFrame, this._endOfFrame, this._encoding);

                    var args = new ClientConnectingEventArgs(client);
                    if (ClientConnecting != null)
                    {
                        ClientConnecting(this, args);
                    }

                    if (args.Allow)
                    {
                        client.MessageReceived += this.Client_MessageReceived;
                        client.Disconnected += this.Client_Disconnected;
                        // The same object is already locked by this thread, and reentrant locking
                        // means this does not deadlock.
                        lock(this)
                        {
                            this._connectedClients.AddLast(client);
                        }
                        if (ClientConnected != null)
                        {
                            ClientConnected(this, new ClientConnectedEventArgs(client));
                        }
                        // Frames that arrived before the handler was attached are read now.
                        this.Client_MessageReceived(client, EventArgs.Empty);
                    }
                    else
                    {
                        tcpClient.Close();
                    }

                }
                catch (Exception ex)
                {
                    Logging.ApplicationLogger.LogError("JsonInterface.AcceptPendingRequest", ex);
                }
            }

            // The next accept is scheduled even when the one above failed, so one bad connection
            // does not stop the listener.
            try
            {
                this._server.BeginAcceptTcpClient(AcceptPendingRequest, _server);
            }
            catch (Exception ex)
            {
                // The listener was stopped; Start begins accepting again.
                Logging.ApplicationLogger.LogError("JsonInterface.AcceptPendingRequest", ex);
            }
        }



        private void Client_Disconnected(object sender, DisconnectedEventArgs e)
        {
            // The list is updated under the lock; the event is raised after the lock is released.
            lock (this)
            {
                this._connectedClients.Remove(e.Client);
            }

            if (ClientDisconnected != null)
            {
                ClientDisconnected(this, new ClientConnectedEventArgs(e.Client));
            }
        }

        /// <summary>
        /// Runs on the client's read thread while that client's lock is held. It keeps calling
        /// GetMessage as long as more frames are reported; a null message, from a bad frame, is
        /// skipped without ending the loop.
        /// </summary>
        private void Client_MessageReceived(object sender, EventArgs e)
        {
            var client = sender as JsonInterfaceClient;
            bool moreData = true;
            String message;
            while (moreData)
            {
                moreData = client.GetMessage(out message);
                if (message != null)
                {
                    if (this.MessageReceived != null)
                    {
                        this.MessageReceived(this, new ServerMessageReceivedEventArgs {JsonMessage = message, Client = client });
                    }
                }
            }
        }

        #endregion

    }

    public class ServerMessageReceivedEventArgs : EventArgs
    {
        public String JsonMessage { get; set; }
        public JsonInterfaceClient Client { get; set; }
    }

    public class ClientConnectedEventArgs : EventArgs
    {
        public JsonInterfaceClient Client { get; private set; }

        public ClientConnectedEventArgs(JsonInterfaceClient client)
        {
            this.Client = client;
        }
    }

    public class ClientConnectingEventArgs : EventArgs
    {
        public JsonInterfaceClient Client { get; private set; }

        /// <summary>
        /// Starts as true; a ClientConnecting handler sets it to false to reject the connection.
        /// </summary>
        public Boolean Allow { get; set; }

        public ClientConnectingEventArgs(JsonInterfaceClient client)
        {
            this.Client = client;
            this.Allow = true;
        }
    }
}
