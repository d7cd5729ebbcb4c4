/*
 * Bridges JSON clients on a socket listener with the AccessEngine. Incoming frames are typed by
 * their Caption, deserialized and queued. A background dispatcher thread hands each queued item to
 * a pool task, where HandleClientRequest answers authentication, runs an AccessEngine member found
 * by reflection, or stores a client response. Requests in the other direction are serialized to
 * the owning client and answered by polling _clientResponses, which the dispatcher fills and a
 * timer prunes. The command catalogue is built once in the static constructor, and Initialize must
 * run before any traffic because it creates the listener that the other methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using LORRIVEX.Comms.AccessEngine;
using LORRIVEX.JsonAdapter.Interface;
using LORRIVEX.JsonAdapter.Helpers;
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.AccessEngine.Data.SpecificInterfaces;
using LORRIVEX.Framework.CommunicationInterfaces;
using LORRIVEX.Direct.Connect.Commands;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using LORRIVEX.Logging;
using System.Threading;
using System.Text.RegularExpressions;
using System.Text;
using System.ComponentModel;
using LORRIVEX.JsonAdapter.LORRIVEXVendoSpecifics;
using LORRIVEX.JsonAdapter.Managers;
using System.Threading.Tasks;
using LORRIVEX.JsonAdapter.Commands;
using System.Linq.Expressions;
using LORRIVEX.Framework;
using LORRIVEX.Utils.Attributes;

namespace LORRIVEX.JsonAdapter
{
    /// <summary>
    /// All state is static, so one listener, one queue and one dispatcher thread serve the whole
    /// process; the static constructor runs once, before first use.
    /// </summary>
    public static class JsonService
    {
        #region CONSTRUCT

        /// <summary>
        /// Field initializers have already run at this point, so _jsonSerializerSettings,
        /// _commandTypes and the queues exist. If CreateCommandList throws on a duplicate or a
        /// device-less command, type initialization fails and every later use of the class throws
        /// TypeInitializationException.
        /// </summary>
        static JsonService()
        {
            // Built first, so a catalogue error stops initialization before the dispatcher thread
            // or the timer is started.
            Commands = CreateCommandList();
            LastReceivedReaderState = new Dictionary<Comms.AccessEngine.Data.IDeviceInformation, LORRIVEXVendoSpecifics.LORRIVEXVendoReaderStatusInfo>();
            // These settings are shared by every serialize and deserialize call in this class:
            // nulls are left out of the output, no type names are written or read, and reference
            // loops are dropped instead of throwing.
            _jsonSerializerSettings.Converters.Add(new JsonParameterConverter());
            _jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            _jsonSerializerSettings.TypeNameHandling = TypeNameHandling.None;
            _jsonSerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
          

            #region CACHE COMMAND TYPES

            // Collects every exported type of the adapter's assembly that implements
            // IInterfaceCommand, matched by interface name. GetTypeFromCommand later looks
            // captions up in this list by exact type name.
            foreach (var type in typeof(JsonAdapter).Assembly.GetExportedTypes())
                if (type.GetInterface(typeof(IInterfaceCommand).Name) != null)
                    _commandTypes.Add(type);

            #endregion

            #region START THREAD FOR DISPATCHING COMMANDS

            // Marked as a background thread so it does not keep the process alive; it loops
            // forever over _incommingCommandQueue.
            _commandDispatcherThread = new Thread(CommandDispatcherThreadMethod);
            _commandDispatcherThread.IsBackground = true;
            _commandDispatcherThread.Start();

            #endregion

            //Timer for cleaning up _clientResponses list.
            _clientResponsesCleanupTimer = new Timer(OnClientResponsesCleanupTimer, null, 30000, 30000);
        }

        #endregion

        #region INTERNAL (MEMBERS ACCESSIBLE ONLY FROM AccessEngine

      

        /// <summary>
        /// The slot is allocated once and each thread sees its own value in it. The dispatcher task
        /// stores a CommandExecutionContext there before HandleClientRequest and ExecuteJsonCommand
        /// read it.
        /// </summary>
        internal static LocalDataStoreSlot ThreadDataSlot { get { return _threadDataSlot; } }
        #endregion

        #region PUBLIC

        /// <summary>
        /// The catalogue from CreateCommandList is set once in the static constructor and
        /// afterwards only read, under _lockObject, in FindCommand.
        /// </summary>
        public static IEnumerable<CommandEntity> Commands { get; private set; }
        /// <summary>
        /// Gets client name manager that maps client names (defined in AccessEngine) and JsonAdapter client
        /// Ids. Names are mapped to Ids automatically when client connects and sends a command that
        /// references one of its devices.
        /// </summary>
        public static ClientNameManager ClientNameManager { get { return _clientNameManager; } }
        /// <summary>
        /// Created empty in the static constructor; this class only exposes it.
        /// </summary>
        public static Dictionary<IDeviceInformation, LORRIVEXVendoReaderStatusInfo> LastReceivedReaderState { get; private set; }
        #endregion

        #region PUBLIC STATIC METHODS

        /// <summary>
        /// Must be called once before traffic. It stores the adapter, builds the parameter
        /// converter and the extended command helper, then creates the listener from
        /// JsonConfiguration, wires its three events and starts it. The handlers are attached
        /// before Start, so no connection or message can arrive unhandled.
        /// </summary>
        public static void Initialize(JsonAdapter adapter)
        {
            _adapter = adapter;
            _parameterConverter = new JsonParameterConverter();
            _directConnectExtendedCommands = new DirectConnectExtendedCommands(adapter);

            // The port, the frame start and end markers and the text encoding all come from
            // JsonConfiguration and are fixed for the life of this listener.
            _jsonInterface = new JsonInterface(JsonConfiguration.PortNumber, JsonConfiguration.StartOfFrame, JsonConfiguration.EndOfFrame, JsonConfiguration.Encoding);
            _jsonInterface.ClientConnected += JsonInterface_ClientConnected;
            _jsonInterface.ClientDisconnected += JsonInterface_ClientDisconnected;
            _jsonInterface.MessageReceived += JsonInterface_MessageReceived;
            _jsonInterface.Start();
        }

        /// <summary>
        /// Swaps the adapter and its dependent helpers without touching the listener, connected
        /// clients, queue or authentication state, so connected clients keep working against the
        /// new adapter.
        /// </summary>
        public static void ReInitialize(JsonAdapter adapter)
        {
            _adapter = adapter;
            _parameterConverter = new JsonParameterConverter();
            _directConnectExtendedCommands = new DirectConnectExtendedCommands(adapter);
        }

        /// <summary>
        /// Handles requests from AccessEngine that should be sent to client
        /// </summary>
        public static AccessEngineResponse HandleServerRequest(AccessEngineRequest request, IDeviceInformation device)
        {
            // Stays null on every failure path. Callers therefore get null for a null request, an
            // unknown or disconnected owner, a timeout or an exception.
            AccessEngineResponse result = null;

            try
            {
                if (request != null)
                {
                    // The device's owner name is mapped to a JSON client id through
                    // ClientNameManager. A null device throws here, and the catch below logs the
                    // exception.
                    var clientId = ClientNameManager.GetInterfaceClientId(device.OwnerClientName);

                    if (clientId != null)
                    {
                        JsonInterfaceClient client = null;
                        // Locks on the listener object, as the other client lookups in this class
                        // do. SingleOrDefault throws if two connected clients share the id.
                        lock (_jsonInterface)
                        {
                            client = _jsonInterface.ConnectedClients.SingleOrDefault(x => x.ClientId == clientId.Value);
                        }

                        if (client != null && client.IsConnected)
                        {
                            // The whole request goes out, including its Id. The matching
                            // AccessEngineResponse must carry that Id as RequestId;
                            // HandleClientRequest files such responses into _clientResponses.
                            string jsonCommand = JsonConvert.SerializeObject(request, _jsonSerializerSettings);
                            client.Send(jsonCommand);

                            //Wait for response
                            var startTime = DateTime.Now;

                            // Polls every 50 ms until a response with a matching RequestId appears
                            // or JsonConfiguration.ResponseTimeout milliseconds pass. With a
                            // timeout of 5000 that is about 100 checks, and the calling thread is
                            // blocked the whole time.
                            while (result == null && (DateTime.Now - startTime).TotalMilliseconds < JsonConfiguration.ResponseTimeout)
                            {
                                lock (_clientResponses)
                                {
                                    var tmpResult = _clientResponses.SingleOrDefault(x => x.Response.RequestId == request.Id);
                                    if (tmpResult != null)
                                    {
                                        result = tmpResult.Response;
                                        // Removed on a match, so the list only holds unclaimed
                                        // responses. OnClientResponsesCleanupTimer drops unclaimed
                                        // ones after 10 seconds.
                                        _clientResponses.Remove(tmpResult);
                                    }
                                }

                                if (result == null) Thread.Sleep(50);
                            }

                            if (result == null)
                            {
                                ApplicationLogger.LogError("JsonAdapter did not receive response from the client to which it sent the request.");
                            }
                        }
                        else
                        {
                            ApplicationLogger.LogWarning("Unable to locate client to which the request should be sent.");
                        }
                    }
                    else
                    {
                        ApplicationLogger.LogWarning("Unable to locate client to which the request should be sent.");
                    }
                }
                else
                {
                    ApplicationLogger.LogWarning("Could not send command to client as the request is null.");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null device, is logged with an empty
                // message, and null is returned.
                ApplicationLogger.LogError("", ex);
            }

            return result;
        }

        /// <summary>
        /// Serializes the notification once and sends the same text out. It goes to every client
        /// when NotificationsToAllClients is set, otherwise to the device's owner, and to everyone
        /// when no device is given.
        /// </summary>
        public static void HandleServerNotification(AccessEngineNotification notification, IDeviceInformation device)
        {
            string jsonCommand = JsonConvert.SerializeObject(notification, _jsonSerializerSettings);

            if (JsonConfiguration.NotificationsToAllClients)
            {
                // Sends over a snapshot taken by ToArray, so clients that connect or leave do not
                // change the set being looped over.
                foreach (var client in _jsonInterface.ConnectedClients.ToArray())
                {
                    client.Send(jsonCommand);
                }
            }
            else
            {
                // A null device means the notification cannot be tied to an owner, so the else
                // branch broadcasts it instead of dropping it.
                if (device != null)
                {
                    var clientId = ClientNameManager.GetInterfaceClientId(device.OwnerClientName);

                    if (clientId != null)
                    {
                        JsonInterfaceClient client = null;
                        lock (_jsonInterface)
                        {
                            client = _jsonInterface.ConnectedClients.SingleOrDefault(x => x.ClientId == clientId.Value);
                        }

                        if (client != null)
                        {
                            client.Send(jsonCommand);
                        }
                        else
                        {
                            ApplicationLogger.LogWarning("Unable to locate client to which the notification should be sent.");
                        }
                    }
                    else
                    {
                        ApplicationLogger.LogWarning("Unable to locate client to which the notification should be sent.");
                    }
                }
                else
                {
                    ApplicationLogger.LogWarning("A notification is sent to all clients as the device that raised it could not be identified. This usually happens if a device is not yet assigned to a client.");

                    foreach (var client in _jsonInterface.ConnectedClients)
                    {
                        client.Send(jsonCommand);
                    }
                }
            }
        }

        /// <summary>
        /// Requires Initialize to have created the listener.
        /// </summary>
        public static void ForceDisconnectClient(Guid clientId)
        {
            _jsonInterface.ForceDisconnectClient(clientId);
        }

        /// <summary>
        /// Returns the listener's collection as it stands, without taking the _jsonInterface lock
        /// used by the lookups elsewhere.
        /// </summary>
        public static IEnumerable<JsonInterfaceClient> GetConnectedClients()
        {
            return _jsonInterface.ConnectedClients;
        }

        #endregion

        #region PRIVATE STATIC METHODS

        /// <summary>
        /// Processes requests from a client device (another software that uses JSON communication)
        /// </summary>
        private static IInterfaceCommand HandleClientRequest(IInterfaceCommand command)
        {
            // A null result means nothing is sent back. This happens for client responses, for
            // commands of no known type, and when no adapter or AccessEngine is set.
            IInterfaceCommand result = null;
            string authenticationString;
            // Authentication applies only when JsonConfiguration.Password is non-empty. Otherwise
            // AuthenticationRequestA logs the client in at once and requests are never checked.
            bool authenticationRequired = (!string.IsNullOrEmpty(JsonConfiguration.Password));

            // Set by the dispatcher task. It gives the id of the client that sent this command,
            // which is the key for all login state.
            var commandExecutionContext = Thread.GetData(_threadDataSlot) as CommandExecutionContext;

            if (commandExecutionContext == null)
                throw new Exception("Thread in which method HandleClientRequest is executed is not associated with command execution context");

            if (_adapter != null && _adapter.AccessEngine != null)
            {
                // First step of the challenge. With a password set, a 32-character random string
                // is stored for this client and sent back encrypted with the password. The client
                // must decrypt it and return the plain text in AuthenticationRequestB.
                if (command is AuthenticationRequestA)
                {
                    AuthenticationResponseA authenticationResponse = new AuthenticationResponseA((AuthenticationRequestA)command);

                    if (authenticationRequired)
                    {
                        authenticationString = CreateRandomString(32);
                        // The indexer assignment replaces any pending string, so a second
                        // AuthenticationRequestA from the same client invalidates the first
                        // challenge.
                        _loginCommandKeys[commandExecutionContext.SendingCommandClientId] = authenticationString;
                        authenticationResponse.AuthenticationString = EncryptString(authenticationString, JsonConfiguration.Password);
                    }
                    else
                    {
                        authenticationResponse.LoggedIn = true;
                    }

                    // Here Successful only means the challenge was issued. LoggedIn is set only in
                    // the no-password branch.
                    authenticationResponse.Result.Successful = true;

                    result = authenticationResponse;
                }
                else if (command is AuthenticationRequestB)
                {
                    AuthenticationResponseB authenticationResponse = new AuthenticationResponseB((AuthenticationRequestB)command);

                    // Without an earlier AuthenticationRequestA from this same client id there is
                    // no stored string to compare with, so the login fails.
                    if (_loginCommandKeys.ContainsKey(commandExecutionContext.SendingCommandClientId))
                    {
                        authenticationString = _loginCommandKeys[commandExecutionContext.SendingCommandClientId];
                        // The string == operator compares ordinally and is case-sensitive, so the
                        // client must return exactly the 32 characters it decrypted.
                        if (authenticationString == (command as AuthenticationRequestB).AuthenticationString)
                        {
                            authenticationResponse.LoggedIn = true;
                            authenticationResponse.Result.Successful = true;
                            // HashSet.Add ignores a repeat, so logging in twice leaves one entry.
                            // JsonInterface_ClientDisconnected removes the entry.
                            _authenticatedClients.Add(commandExecutionContext.SendingCommandClientId);
                        }
                        else
                        {
                            authenticationResponse.Result.Successful = false;
                            authenticationResponse.Result.ResultText = "Incorrect authentication string";
                        }
                    }
                    else
                    {
                        authenticationResponse.Result.Successful = false;
                        authenticationResponse.Result.ResultText = "Could not locate matching AuthenticationRequestA request";
                    }

                    result = authenticationResponse;
                }
                else if (command is AccessEngineRequest)
                {
                    // A request passes when no password is configured or when this client
                    // completed AuthenticationRequestB. The device is looked up by UniqueDeviceId
                    // and may be null.
                    if (!authenticationRequired || _authenticatedClients.Contains(commandExecutionContext.SendingCommandClientId))
                    {
                        var device = _adapter.AccessEngine.GetDeviceInformationByUniqueId((command as AccessEngineRequest).UniqueDeviceId);
                        result = HandleGenericClientRequest(command as AccessEngineRequest, device);
                    }
                    else
                    {
                        // A rejected request still gets a response built from the request, so the
                        // client can match the refusal to it.
                        var response = new AccessEngineResponse((command as AccessEngineRequest), string.Empty);
                        response.Result.Successful = false;
                        response.Result.ResultText = "Client is not authenticated. Please send authentication request first.";

                        var accessEngineRequest = command as AccessEngineRequest;
                        // Derives the response caption: for example, OpenDoorRequest becomes
                        // OpenDoorResponse. String.Replace changes every occurrence of Request.
                        if (accessEngineRequest != null)
                            response.Caption = accessEngineRequest.Caption.Replace("Request", "Response");

                        result = response;
                    }
                }
                else if (command is AccessEngineResponse)
                {
                    // Client responses are answers to HandleServerRequest. They are stored for its
                    // polling loop, aged by their Timestamp in OnClientResponsesCleanupTimer, and
                    // nothing is sent back.
                    var response = command as AccessEngineResponse;

                    lock (_clientResponses)
                    {
                        _clientResponses.AddLast(new ClientResponseInfo(response));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the catalogue by reflection in three passes: collect entries from the types, link
        /// each request to a notification by name, then check every name and device pair. Any
        /// broken rule throws, which fails the static constructor.
        /// </summary>
        private static IEnumerable<CommandEntity> CreateCommandList()
        {
            CommandEntity responseInformation; string namePrefix;
            var result = new List<CommandEntity>();

            // Takes the exported types of the interface assembly and the engine assembly. Union
            // drops types that appear in both, and IDirectConnectExtendedCommands is added by
            // hand.
            List<Type> types = typeof(IAccessEngine).Assembly.GetExportedTypes().ToList();
            types = typeof(Comms.AccessEngine.AccessEngine).Assembly.GetExportedTypes().Union(types).ToList();
            types.Add(typeof(IDirectConnectExtendedCommands));

            var allCommands = new HashSet<CommandIdentification>();

            #region Commands Type

            foreach (Type classType in types)
            {
                // Only classes and interfaces are scanned; structs and enums are skipped.
                if (!classType.IsInterface && !classType.IsClass)
                    continue;

                // inspired from funline/access/readercommandssections and respective interfaces
                if (classType.GetCustomAttributes(typeof(LORRIVEXApiAttribute), true).Any())
                {
                    // A type marked with LORRIVEXApiAttribute, inherited attributes included,
                    // becomes one entry built from the whole class, and its members are not
                    // scanned.
                    var cmdEntity = CommandEntity.CreateFromClass(classType);
                    result.Add(cmdEntity);
                }
                else
                {
                    var members = new List<MemberInfo>();
                    // Public properties and public methods, including inherited ones and property
                    // accessors, go to CreateFromMethod. It returns null for the members it does
                    // not turn into commands.
                    members.AddRange(classType.GetProperties());
                    members.AddRange(classType.GetMethods());
 

                    #region foreach class property and method

                    foreach (var member in members)
                    {
                        var cmd = CommandEntity.CreateFromMethod(member);

                        #region has a command entity
                        if (cmd != null)
                        {
                            result.Add(cmd);

                            if (member.MemberType == MemberTypes.Method)
                            {
                                #region has a parameter going to code below
                            
                                // Only methods get a paired response entry; properties are added
                                // alone.
                                responseInformation = CommandEntity.CreateResponse(cmd);

                                if (responseInformation != null)
                                {
                                    #region is create response info.
                                    // check wether we have a duplicate entry for a new command.
                                    if (responseInformation.Group == typeof(IAccessCommandsSection).Name ||
                                        responseInformation.Group == typeof(ICardReaderCommandsSection).Name ||
                                        responseInformation.Group == typeof(IFunlineCommandsSection).Name)
                                    {
                                        // A response whose name matches any entry collected so far
                                        // means two methods map to the same command name, which
                                        // the catalogue cannot tell apart.
                                        if (result.Any(x=>x.Name.Equals(responseInformation.Name)))
                                        {
                                            // exception throw (command overloading is not supported)
                                            throw new Exception("Two commands have the same name. Command overloading is not supported.");
                                        }
                                    }

                                    result.Add(responseInformation);
                                    #endregion
                                }

                                #endregion
                            }
                        }
                        #endregion
                    }

                    #endregion
                }
            }

            #endregion

            #region Commands Pair

            // Links each request to a notification. For DoorOpenRequest the prefix DoorOpen
            // selects the first entry whose name starts with it and ends with Notification, such
            // as DoorOpenNotification. Matching ignores case, and a request without such an entry
            // gets null.
            foreach (var cmd in result)
            {
                if (cmd.Name.EndsWith("Request", StringComparison.InvariantCultureIgnoreCase))
                {
                    namePrefix = cmd.Name.Substring(0, cmd.Name.Length - "Request".Length);
                    cmd.NotificationCommand = result.FirstOrDefault(x => x.Name.StartsWith(namePrefix, StringComparison.InvariantCultureIgnoreCase) && x.Name.EndsWith("Notification", StringComparison.InvariantCultureIgnoreCase));
                }
            }

            #endregion

            #region Command Duplicate Check


            // Every entry needs a non-null SupportedDevices list, and each name and device pair
            // may appear only once. For example, two ReadCard entries that both list the same
            // device type throw. FindCommand treats an empty list as support for every device.
            foreach (var cmd in result)
            {
                if (cmd.SupportedDevices != null)
                {
                    foreach (LORRIVEXDeviceType device in cmd.SupportedDevices)
                    {
                        var cmdIdentification = new CommandIdentification() { Name = cmd.Name, Device = device };
                        if (allCommands.Contains(cmdIdentification))
                        {
                            throw new Exception(string.Format("Duplicate command ({0}) for device ({1})", cmd.Name, device));
                        }
                        allCommands.Add(cmdIdentification);
                    }
                }
                else
                {
                    throw new Exception(string.Format("Command ({0}) doesn't have supported devices", cmd.Name));
                }
            }

            #endregion

            return result;
        }


        /// <summary>
        /// Tries to find command by name and (optionally) device type.
        /// It first tries to find a command that has specified device type in its supported device list.
        /// If command is not found and device type is not null, this method will try to find command that has no device type in its supported device list.
        /// If command is found, by device type does not match, compatible flag is set to false.
        /// </summary>
        /// <param name="commandName">Name of command to try and find</param>
        /// <param name="deviceType">Expected device type that must support command</param>
        /// <param name="compatible">Output flag that indicates whether command can actually be used with provided device type.</param>
        private static CommandEntity FindCommand(string commandName, LORRIVEXDeviceType? deviceType, out bool compatible)
        {
            // Starts true, so a plain name lookup, or a lookup that finds nothing at all, reports
            // compatible. Only the fallback below clears it.
            compatible = true;
            CommandEntity command;

        
            lock (_lockObject)
            {
                if (deviceType != null)
                {
                    // First pass: a name match, ignoring case, whose entry lists the device type
                    // or lists no devices at all. SingleOrDefault throws if two entries qualify.
                    command = Commands.Where(x => x.Name.Equals(commandName, StringComparison.InvariantCultureIgnoreCase))
                                      .Where(x => x.SupportedDevices.Contains(deviceType.Value) || x.SupportedDevices.Count == 0).SingleOrDefault();


                    if (command == null)
                    {
                        // The second pass ignores devices. Finding the name here means the command
                        // exists but not for this device, so compatible becomes false. It throws
                        // if the name is catalogued for several device types.
                        command = Commands.Where(x => x.Name.Equals(commandName, StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
                        if (command != null)
                        {
                            compatible = false;
                        }
                    }
                }
                else
                {
                    command = Commands.Where(x => x.Name.Equals(commandName, StringComparison.InvariantCultureIgnoreCase)).SingleOrDefault();
                }
            }


            return command;
        }

        /// <summary>
        /// Each character uses four random bytes, read as an unsigned integer and reduced modulo
        /// the 62 allowed characters. For example, a value of 130 gives 130 % 62 = 6, which selects
        /// G.
        /// </summary>
        private static string CreateRandomString(int length)
        {
            string allowedChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var result = new StringBuilder();

            using (var rng = new RNGCryptoServiceProvider())
            {
                var randomBytes = new byte[4];

                for (int i = 0; i < length; i++)
                {
                    rng.GetBytes(randomBytes);
                    result.Append(allowedChars[(int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)allowedChars.Length)]);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Encrypts the UTF-16 bytes of content with Rijndael and returns Base64. Rijndael.Create
        /// defaults to CBC mode with a 128-bit block, and the 32-byte key makes the key 256-bit. A
        /// client must derive the same key and IV from the password to decrypt the challenge.
        /// </summary>
        private static string EncryptString(string content, string password)
        {
            Rijndael cryptographyAlgorithm;
            byte[] encryptedData = null;

            try
            {
                // Encoding.Unicode is UTF-16LE, so a 32-character challenge becomes 64 bytes.
                // PKCS7 then adds a full 16-byte block, making 80 bytes, and the Base64 result is
                // 108 characters.
                var clearBytes = Encoding.Unicode.GetBytes(content);
                var key = new byte[32];
                var iv = new byte[16];
                // The key is the password's first 32 bytes, padded with zeros.
                Array.Copy(Encoding.Unicode.GetBytes(password), key, Math.Min(Encoding.Unicode.GetBytes(password).Length, key.Length));
                // The IV is the first 16 bytes of that key. For example, the password abc gives
                // the bytes 61 00 62 00 63 00 followed by zeros in both the key and the IV.
                Array.Copy(key, iv, iv.Length);

                using (cryptographyAlgorithm = Rijndael.Create())
                {
                    cryptographyAlgorithm.Key = key;
                    cryptographyAlgorithm.IV = iv;
                    cryptographyAlgorithm.Padding = PaddingMode.PKCS7;
                    encryptedData = cryptographyAlgorithm.CreateEncryptor().TransformFinalBlock(clearBytes, 0, clearBytes.Length);
                }
            }
            catch
            {
            }

            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// Handle requesto from software that communicated by using JSON command
        /// </summary>
        private static AccessEngineResponse HandleGenericClientRequest(AccessEngineRequest request, IDeviceInformation device)
        {
            // The command is looked up here only to name the response after its ResponseCommand.
            // ExecuteJsonCommand looks it up again for execution.
            AccessEngineResponse result = null;

            var name = request.Caption;
            bool foundSupportedCommand;

            // The device model is cast to LORRIVEXDeviceType. With no device, the lookup is by
            // name only.
            var command = FindCommand(name, device == null ? default(LORRIVEXDeviceType?) : (LORRIVEXDeviceType)device.Model, out foundSupportedCommand);
            var accessEngineResponseName = command != null ? command.ResponseCommand : null;

            // The response is created before execution, so every outcome, including an exception,
            // returns a response tied to the request. An unknown command gives an empty response
            // name.
            result = new AccessEngineResponse(
                request,
                accessEngineResponseName == null ? string.Empty : accessEngineResponseName.Name);
            result.Parameters = new Dictionary<string, object>();
            
            try
            {
                var executionResult = ExecuteJsonCommand(request, device == null ? default(LORRIVEXDeviceType?) : (LORRIVEXDeviceType)device.Model);

                // Failure is the default, and only a successful execution changes it.
                result.Result.Successful = false;
                if (executionResult != null && executionResult.Successful)
                {
                    result.Result.Successful = true;

                    // Flattens the returned object into Parameters using the first rule that fits.
                    // Simple values go under Result, dictionaries go by key, and byte arrays go
                    // under Result. DeviceDescription sequences become Device 0, Device 1 and so
                    // on, other sequences become [0], [1] and so on, and any other object gives
                    // one entry per public property.
                    if (executionResult.ResultObject != null)
                    {
                        var resultType = executionResult.ResultObject.GetType();
                        var resultDictionary = executionResult.ResultObject as IDictionary;
                        var resultEnumerable = executionResult.ResultObject as IEnumerable;
                        var resultDeviceDescriptionEnumerable = executionResult.ResultObject as IEnumerable<DeviceDescription>;

                        // Strings are caught here, before the IEnumerable tests below, which would
                        // otherwise treat them as sequences of characters.
                        if (resultType.IsPrimitive || resultType.Equals(typeof(string)) || resultType.IsEnum || resultType.Equals(typeof(decimal)))
                        {
                            result.Parameters.Add("Result", executionResult.ResultObject);
                        }
                        else if (resultDictionary != null)
                        {
                            // Each key is turned into a string. Two keys with the same text make
                            // Add throw, and the catch below turns that into a failed response.
                            foreach (DictionaryEntry entry in resultDictionary)
                            {
                                result.Parameters.Add(entry.Key.ToString(), entry.Value);
                            }
                        }
                        else if (resultType == typeof(byte[]))
                        {
                            // byte[] is also IEnumerable, so this test must stay before the
                            // sequence branches to keep the array as one value.
                            result.Parameters.Add("Result", executionResult.ResultObject);
                        }
                        else if (resultDeviceDescriptionEnumerable != null)
                        {
                            // For example, three device descriptions give the keys Device 0,
                            // Device 1 and Device 2.
                            int counter = 0;
                            foreach (var element in resultEnumerable)
                            {
                                result.Parameters.Add("Device " + counter.ToString(), element);
                                counter++;
                            }
                        }
                        else if (resultEnumerable != null)
                        {
                            // Other sequences are indexed in brackets; for example, a list of two
                            // ints gives [0] and [1].
                            int counter = 0;
                            foreach (var element in resultEnumerable)
                            {
                                result.Parameters.Add("[" + counter.ToString() + "]", element);
                                counter++;
                            }
                        }
                        else if (resultType.IsValueType || resultType.IsClass)
                        {
                            // Any other object is flattened one level into its public properties.
                            // A getter that throws, or an indexer, which needs index arguments,
                            // yields null instead of failing the response. ContainsKey skips a
                            // second property with the same name, such as one hidden by new in a
                            // derived type.
                            foreach (var propertyInfo in resultType.GetProperties())
                            {
                                if (!result.Parameters.ContainsKey(propertyInfo.Name))
                                {
                                    object value = null;
                                    try
                                    {
                                        value = propertyInfo.GetValue(executionResult.ResultObject, null);
                                    }
                                    catch
                                    {
                                        value = null;
                                    }
                                    result.Parameters.Add(propertyInfo.Name, value);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // On failure only the text is copied, and Parameters stays empty.
                    result.Result.ResultText = executionResult.ResultText;
                }
            }
            catch (Exception ex)
            {
                // Also catches errors while flattening the result. The response is still returned,
                // marked failed, with the exception message.
                result.Result.Successful = false;
                result.Result.ResultText = ex.Message;
                
                ApplicationLogger.LogError("", ex);
            }
            

            if (result == null)
            {
                result = new AccessEngineResponse("", device.UniqueId, request);
                result.Result.Successful = false;
                result.Result.ResultText = "Request could not be processed.";
            }

            return result;
        }

        /// <summary>
        /// Runs a catalogued command against the live engine. It resolves the command, picks the
        /// target object from the member's declaring type, checks that the device belongs to the
        /// calling client, then invokes the method or reads the property. Failures are reported
        /// through the returned ResultInformation rather than thrown.
        /// </summary>
        private static ResultInformation ExecuteJsonCommand(AccessEngineRequest request, LORRIVEXDeviceType? deviceType)
        {
            var result = new ResultInformation(false, string.Empty);

            try
            {
                object objectToCall = null;
                object commandResult = null;

                IDeviceInformation device;

                bool foundSupportedCommand;

                var command = FindCommand(request.Caption, deviceType, out foundSupportedCommand);
                // Also rejects a name that exists only for other device types, which FindCommand
                // signals by setting compatible to false.
                if (command == null || !foundSupportedCommand)
                {
                    result.ResultText = "Command does not exist or unique device Id is already in use by another device with a different device type";
                }
                else
                {
                    // The target is chosen by comparing the declaring type's name with both the
                    // section interface and its implementing class, since catalogue entries can
                    // come from either. A declaring type that matches none of them leaves
                    // objectToCall null.
                    if (command.MemberInfo.DeclaringType.Name == typeof(IFunlineCommandsSection).Name || command.MemberInfo.DeclaringType.Name == typeof(FunlineCommandsSection).Name)
                    {
                        objectToCall = _adapter.AccessEngine.FunlineCommandsSection;
                    }
                    else if (command.MemberInfo.DeclaringType.Name == typeof(ICardReaderCommandsSection).Name || command.MemberInfo.DeclaringType.Name == typeof(CardReaderCommandsSection).Name)
                    {
                        objectToCall = _adapter.AccessEngine.CardReaderCommandsSection;
                    }
                    else if(command.MemberInfo.DeclaringType.Name == typeof(INetWriterCommandsSection).Name || command.MemberInfo.DeclaringType.Name == typeof(NetWriterCommandsSection).Name)
                    {
                        objectToCall = _adapter.AccessEngine.NetWriterCommandsSection;
                    }
                    else if (command.MemberInfo.DeclaringType.Name == typeof(IGATIO055CommandsSection).Name || command.MemberInfo.DeclaringType.Name == typeof(SpecificDeviceHandling.GATIO055EventsSection).Name)
                    {
                        objectToCall = _adapter.AccessEngine.GATIO055CommandsSection;
                    }
                    else if (command.MemberInfo.DeclaringType.Name == typeof(IAccessCommandsSection).Name || command.MemberInfo.DeclaringType.Name == typeof(AccessCommandsSection).Name)
                    {
                        objectToCall = _adapter.AccessEngine.AccessCommandsSection;
                    }
                    else if (command.MemberInfo.DeclaringType.Name == typeof(IAccessEngine).Name || command.MemberInfo.DeclaringType.Name == typeof(Comms.AccessEngine.AccessEngine).Name)
                    {
                        objectToCall = _adapter.AccessEngine;
                    }
                    else if (command.MemberInfo.DeclaringType.Name == typeof(IConfigurationCommandsSection).Name || command.MemberInfo.DeclaringType.Name == typeof(Comms.AccessEngine.Configuration.ConfigurationCommandsSection).Name)
                    {
                        objectToCall = _adapter.AccessEngine.ConfigurationCommandsSection;
                    }
                    else if (command.MemberInfo.DeclaringType.Name == typeof(IDirectConnectExtendedCommands).Name)
                    {
                        // Extended commands run on the helper created in Initialize or
                        // ReInitialize, not on the engine.
                        objectToCall = _directConnectExtendedCommands;
                    }

                    if (objectToCall != null)
                    {
                        // Only methods go through the ownership check and argument building;
                        // properties are read straight from the target.
                        if (command.MemberInfo.MemberType == MemberTypes.Method)
                        {
                            // Uses the request's own device id, independent of the deviceType
                            // passed in.
                            device = _adapter.AccessEngine.GetDeviceInformationByUniqueId(request.UniqueDeviceId);

                            bool clientAllowed = true;
                            // An unknown or missing device id skips the ownership check. Methods
                            // that take an IDeviceInformation then fail in
                            // TryCreateListOfParameterValues.
                            if(device != null)
                            {
                                var ownerClientId = ClientNameManager.GetInterfaceClientId(device.OwnerClientName);
                                var commandExecutionContext = Thread.GetData(_threadDataSlot) as CommandExecutionContext;

                                if (commandExecutionContext == null)
                                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");

                                // The command runs only when the device owner's name maps to the
                                // id of the client that sent the request; any other id refuses it.
                                if (ownerClientId != commandExecutionContext.SendingCommandClientId)
                                {
                                    clientAllowed = false;
                                }
                            }
                           
                            if (clientAllowed)
                            {
                                object[] commandArguments;
                                // Builds the arguments in parameter order from the request,
                                // converting each value to its parameter's type.
                                TryCreateListOfParameterValues(command.MemberInfo as MethodInfo, request, out commandArguments);

                                // Exceptions thrown inside the invoked method arrive wrapped in
                                // TargetInvocationException; the catch below reports the inner
                                // message.
                                commandResult = (command.MemberInfo as MethodInfo).Invoke(objectToCall, commandArguments);
                            }
                            else
                            {
                                if (device != null)
                                {
                                    throw new Exception("Device with specified Id is not owned by this client. It is owned by a client with name '"+device.OwnerClientName+"'");
                                }
                                else
                                {
                                    throw new Exception("Device with specified Id is not owned by this client.");
                                }
                                
                            }

                        }
                        else
                        {
                            // Property getters are read without index arguments.
                            commandResult = (command.MemberInfo as PropertyInfo).GetValue(objectToCall, null);
                        }

                        // A null or void return still counts as success, and
                        // HandleGenericClientRequest then adds no parameters.
                        result.ResultObject = commandResult;
                        result.Successful = true;
                    }
                    else
                    {
                        result.ResultText = "Unable to determine the target for this command.";
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("Error in ExecuteJsonCommand()", ex);

                result.ResultObject = null;
                result.Successful = false;
                // The exact type check unwraps only TargetInvocationException itself. The client
                // then sees the message from the engine method instead of the reflection wrapper.
                if (ex.GetType() == typeof(TargetInvocationException) && ex.InnerException != null)
                {
                    result.ResultText = ex.InnerException.Message;
                }
                else
                {
                    result.ResultText = ex.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Retreives parameter values from a JSON command
        /// </summary>
        /// <returns>This is true if all parameters could get value from the JSON command. Note that some parameter types
        /// are filled automatically by the program and there is no need that they are disclsed in JSON command.</returns>
        private static bool TryCreateListOfParameterValues(MethodInfo methodInfo, AccessEngineRequest request, out object[] methodArguments)
        {
            if (methodInfo == null) throw new ArgumentNullException("methodInfo");

            bool allParametersArePresent = true;

            List<object> methodArgumentList = new List<object>();
            object commandParameterValue = null;
            // Reused across iterations; each pass overwrites it with the converter's target type.
            Type jsonParameterType = typeof(string);
            bool parameterValueIsPresent = false;

            var parameters = methodInfo.GetParameters();
            // Fills arguments in parameter order from the first source that applies: a request
            // value named like the parameter (ignoring case), then the request's device for
            // IDeviceInformation, then a NewDeviceIdentification from the device id. After that
            // come the declared default, null for nullable and reference types, and a default
            // instance for other value types.
            for (int i = 0; i < parameters.Length; i++)
            {
                var methodParameter = parameters[i];
                // Out parameters get no entry in the argument list.
                if (!methodParameter.IsOut)
                {
                    if (_parameterConverter != null)
                    {
                        // The converter may map the parameter type to the type used on the JSON
                        // side, and its output decides the conversion target below.
                        _parameterConverter.ConvertParameterTypeToJsonType(methodParameter.ParameterType, out jsonParameterType);
                    }
                    else
                    {
                        jsonParameterType = methodParameter.ParameterType;
                    }

                    parameterValueIsPresent = false;
                    // When Parameters is null or lacks the name, the parameter falls through to
                    // the fallback branches.
                    if (request.Parameters != null && request.Parameters.Keys.Any(x => x.Equals(methodParameter.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        parameterValueIsPresent = true;
                        // Single throws if the request holds two keys that differ only in case.
                        commandParameterValue = request.Parameters.Single(x => x.Key.Equals(methodParameter.Name, StringComparison.InvariantCultureIgnoreCase)).Value;
                    }

                    if (parameterValueIsPresent)
                    {
                        // Conversion has two stages: ConvertJsonObjectToRealObject first, then
                        // ConvertValue if the result still has a different runtime type.
                        commandParameterValue = ConvertJsonObjectToRealObject(commandParameterValue, methodParameter.Name, jsonParameterType);

                        if (commandParameterValue != null && !commandParameterValue.GetType().Equals(jsonParameterType))
                        {
                            commandParameterValue = commandParameterValue.ConvertValue(jsonParameterType);
                        }
                        methodArgumentList.Add(commandParameterValue);
                    }
                    else if (methodParameter.ParameterType == typeof(IDeviceInformation))
                    {
                        // A request value named like the parameter takes precedence over this
                        // branch. Only without one is the device resolved from UniqueDeviceId, and
                        // a missing or unknown id throws.
                        var device = _adapter.AccessEngine.GetDeviceInformationByUniqueId(request.UniqueDeviceId);
                        if (request.UniqueDeviceId == null)
                            throw new Exception("Device not specified");
                        if (device == null)
                            throw new Exception("Invalid device Id specified");

                        methodArgumentList.Add(device);
                    }
                    else if (methodParameter.ParameterType == typeof(NewDeviceIdentification))
                    {
                        // Built from the raw id without calling GetDeviceInformationByUniqueId.
                        methodArgumentList.Add(new NewDeviceIdentification(request.UniqueDeviceId));
                    }
                    else if (methodParameter.IsOptional)
                    {
                        // RawDefaultValue is the default declared in metadata; for example, 5 for
                        // int timeout = 5.
                        methodArgumentList.Add(methodParameter.RawDefaultValue);
                    }
                    else if (Nullable.GetUnderlyingType( methodParameter.ParameterType)!= null)
                    {
                        methodArgumentList.Add(null);
                    }
                    else if (methodParameter.ParameterType.IsClass)
                    {
                        methodArgumentList.Add(null);
                    }
                    else if (methodParameter.ParameterType.IsValueType)
                    {
                        // Non-nullable value types get their zero value, for example 0 for int or
                        // false for bool.
                        methodArgumentList.Add(Activator.CreateInstance(methodParameter.ParameterType));
                    }
                    else
                    {
                        // Reached for a type that is neither a class nor a value type, such as an
                        // interface other than IDeviceInformation with no request value. No entry
                        // is added and the method returns false.
                        allParametersArePresent = false;
                    }
                }
            }

            methodArguments = methodArgumentList.ToArray();
            return allParametersArePresent;
        }

        /// <summary>
        /// Converts a value from the deserialized request to methodParameterType. JSON tokens go
        /// through Json.NET with JsonParameterConverter, enum targets through a case-insensitive
        /// parse, and other mismatches through the source type's TypeConverter, with a decimal
        /// parse as the last resort. Otherwise the value is returned unchanged.
        /// </summary>
        private static object ConvertJsonObjectToRealObject(object jsonValue, string methodParameterName, Type methodParameterType)
        {
            object realValue = jsonValue;

            if (jsonValue is JToken)
            {
                JsonSerializer serializer = new JsonSerializer();
                // This fresh serializer carries only this converter, not the class's
                // _jsonSerializerSettings.
                serializer.Converters.Add(new JsonParameterConverter());

                realValue = (jsonValue as JToken).ToObject(methodParameterType, serializer);
            }
            else if (methodParameterType.IsEnum)
            {
                // For an enum with the member Open = 1, both open and 1 parse to Open; an unknown
                // name throws.
                realValue = Enum.Parse(methodParameterType, jsonValue.ToString(), true);
            }
            else if (jsonValue != null && !jsonValue.GetType().Equals(methodParameterType))
            {
                // Asks the TypeConverter of the value's own type. If it cannot convert and the
                // target is decimal, the value's text form is parsed instead.
                var typeConverter = TypeDescriptor.GetConverter(jsonValue.GetType());

                if (typeConverter.CanConvertTo(methodParameterType))
                {
                    realValue = typeConverter.ConvertTo(jsonValue, methodParameterType);
                }
                else if (methodParameterType == typeof(decimal))
                {
                    decimal d;
                    // decimal.TryParse uses the current culture's separators. On failure the
                    // original value is kept.
                    if (decimal.TryParse(jsonValue.ToString(), out d))
                    {
                        realValue = d;
                    }
                }
            }

            return realValue;
        }

        /// <summary>
        /// Examines JSON string and tries to identify "Caption" parameter in the root node - this value identifies command type.
        /// </summary>
        /// <param name="rawCommand">Raw command received from devices.</param>
        /// <returns>Found type of the command or null if command type could not be found.</returns>
        private static Type GetTypeFromCommand(string rawCommand)
        {
            string commandTypeName;
            Type commandType = null;

            // Lazy match on the raw text before deserializing: the first Caption key followed by
            // the nearest quoted string. For example, {"Caption": "OpenDoorRequest"} yields
            // OpenDoorRequest. Singleline lets the match span line breaks; it is case-sensitive
            // and takes the first occurrence anywhere in the message.
            var captionMatch = Regex.Match(rawCommand, "Caption\".*?\"(.*?)\"", RegexOptions.Singleline);

            if (captionMatch.Success)
            {
                commandTypeName = captionMatch.Groups[1].Value.Trim();

                // Exact, case-sensitive match against the exported command classes.
                // SingleOrDefault throws if two exported types share the name.
                commandType = _commandTypes.SingleOrDefault(x => x.Name == commandTypeName);

                if (commandType == null)
                {
                    // Falls back on the caption's wording, tested in this order, so
                    // XRequestResponse counts as a response. A caption with none of the three
                    // words gives null, and the command queued by JsonInterface_MessageReceived is
                    // then null.
                    if (commandTypeName.ToLower().Contains("response"))
                        commandType = typeof(AccessEngineResponse);
                    else if (commandTypeName.ToLower().Contains("notification"))
                        commandType = typeof(AccessEngineNotification);
                    else if (commandTypeName.ToLower().Contains("request"))
                        commandType = typeof(AccessEngineRequest);
                    else
                        commandType = null;
                }
            }

            return commandType;
        }

        /// <summary>
        /// This thread method takes incoming commands and dispatches them for execution.
        /// </summary>
        private static void CommandDispatcherThreadMethod()
        {
            while (true)
            {
                IncommingCommandQueueItem commandQueueItem = null;

                try
                {
                    lock (_commandDispatcherLock)
                    {
                        // Tracks the largest queue length seen. Every 60 seconds it is logged
                        // together with the pass counter, and both are reset.
                        _maxQueueSize = Math.Max(_incommingCommandQueue.Count, _maxQueueSize);

                        if ((DateTime.Now - _lastQueueLogging).TotalSeconds > 60)
                        {
                            ApplicationLogger.LogDebug(string.Format("Max queue size: {0}, MessagesReceived: {1}", _maxQueueSize, _messagesReceived));

                            _lastQueueLogging = DateTime.Now;
                            _maxQueueSize = 0;
                            _messagesReceived = 0;
                        }

                        //Get first request/notification in queue that will be processed
                        if (_incommingCommandQueue.Count > 0)
                        {
                            // Counts passes that find the queue non-empty, whether or not an item
                            // is taken.
                            _messagesReceived++;

                            // Responses, and what is no request (notifications, unknown captions), go first.
                            commandQueueItem = _incommingCommandQueue.FirstOrDefault(x => !(x.Command is AccessEngineRequest));

                            if (commandQueueItem != null)
                            {
                                _incommingCommandQueue.Remove(commandQueueItem);
                            }
                            else
                            {
                                for (var listNode = _incommingCommandQueue.First; listNode != null; listNode = listNode.Next)
                                {
                                    // Requests for a busy device stay queued in order until the
                                    // task's finally block frees the device. Requests with no
                                    // device id share the null key in the HashSet, so they run one
                                    // at a time.
                                    if (listNode.Value.Command is AccessEngineRequest && !_busyDevices.Contains(listNode.Value.UniqueDeviceId))
                                    {
                                        _busyDevices.Add(listNode.Value.UniqueDeviceId);
                                        commandQueueItem = listNode.Value;
                                        _incommingCommandQueue.Remove(listNode);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLogger.LogError("Error occured in CommandDispatcherThreadMethod. Thread is stopping.", ex);
                    // Rethrowing ends the loop and the thread, after which no queued command is
                    // dispatched.
                    throw;
                }

                //Start processing a request/notification in a separate thread.
                if (commandQueueItem != null)
                {
                    // Runs on a thread-pool thread. The item is passed as the task's state rather
                    // than captured by the lambda.
                    Task.Factory.StartNew(parameter =>
                    {
                        IncommingCommandQueueItem tmpQueueItem = (IncommingCommandQueueItem)parameter;
                        try
                        {
                            // Must come before HandleClientRequest, which throws without a
                            // context. The slot value belongs to this pool thread.
                            Thread.SetData(_threadDataSlot, new CommandExecutionContext(tmpQueueItem.ClientId));

                            // A null command and a client response both return null here, so
                            // nothing is sent back.
                            IInterfaceCommand response = HandleClientRequest(tmpQueueItem.Command);
                            if (response != null)
                            {
                                string responseString = JsonConvert.SerializeObject(response, _jsonSerializerSettings);

                                lock (_jsonInterface)
                                {
                                    JsonInterfaceClient client;
                                    lock (_jsonInterface)
                                    {
                                        // The reply goes to the connection that currently has the
                                        // sender's id. If that client has left in the meantime,
                                        // the response is dropped and logged.
                                        client = _jsonInterface.ConnectedClients.SingleOrDefault(x => x.ClientId == tmpQueueItem.ClientId);
                                    }
                                    if (client != null)
                                    {
                                        client.Send(responseString);
                                    }
                                    else
                                    {
                                        ApplicationLogger.LogError(string.Format("Response could not be sent back to client '{0}' because client was not found (probably disconnected).", tmpQueueItem.ClientId));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ApplicationLogger.LogError("Error processing command", ex);
                        }
                        finally
                        {
                            lock (_commandDispatcherLock)
                            {
                                // Always frees the device, even when handling threw, so the
                                // dispatcher can start the next request for it.
                                _busyDevices.Remove(tmpQueueItem.UniqueDeviceId);
                            }
                        }
                    }, commandQueueItem);
                }
                else
                {
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread every 30 seconds, starting 30 seconds after startup. It drops
        /// responses older than 10 seconds that no HandleServerRequest call claimed. ToList copies
        /// the matches, so the linked list can be changed while looping.
        /// </summary>
        private static void OnClientResponsesCleanupTimer(object state)
        {
            lock (_clientResponses)
            {
                foreach (var clientResponse in _clientResponses.Where(x => (DateTime.Now - x.Timestamp).TotalSeconds > 10).ToList())
                {
                    _clientResponses.Remove(clientResponse);
                }
            }
        }

        #endregion

        #region EVENT HANDLERS

        /// <summary>
        /// Runs on the listener's thread for each frame. It finds the type from the caption,
        /// deserializes with the shared settings and appends the command to the queue, leaving
        /// execution to the dispatcher.
        /// </summary>
        private static void JsonInterface_MessageReceived(object sender, ServerMessageReceivedEventArgs e)
        {
            Type commandType = GetTypeFromCommand(e.JsonMessage);

            // A type that does not derive from InterfaceCommandBase, or a null type, leaves
            // command null, and the null is still queued.
            IInterfaceCommand command =
                JsonConvert.DeserializeObject(e.JsonMessage, commandType, _jsonSerializerSettings)
                as InterfaceCommandBase;

            lock (_commandDispatcherLock)
            {
                string uniqueDeviceId = null;

                var request = command as AccessEngineRequest;
                if (request != null)
                {
                    // Empty ids become null, so they share the busy key used for requests without
                    // a device. Non-request commands also get null.
                    uniqueDeviceId = !string.IsNullOrEmpty(request.UniqueDeviceId) ? request.UniqueDeviceId : null;
                }

                _incommingCommandQueue.AddLast(new IncommingCommandQueueItem()
                                               {
                                                   ClientId = e.Client.ClientId,
                                                   Command = command,
                                                   UniqueDeviceId = uniqueDeviceId
                                               });
            }
        }

        /// <summary>
        /// Reads the client name before removing the mapping, because the name is needed afterwards
        /// to stop that client's devices. The stop runs on a pool task so the listener thread is
        /// not held up.
        /// </summary>
        private static void JsonInterface_ClientDisconnected(object sender, Interface.ClientConnectedEventArgs e)
        {
            ApplicationLogger.LogDebug(string.Format("Disconnected client with Id {0}", e.Client.ClientId));
            var clientName = _clientNameManager.GetClientName(e.Client.ClientId);
            _clientNameManager.RemoveClient(e.Client.ClientId);

            if (_authenticatedClients.Contains(e.Client.ClientId))
            {
                _authenticatedClients.Remove(e.Client.ClientId);
            }

            if (!string.IsNullOrEmpty(clientName))
            {
                Task.Run(() => { LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.StopOwnedDevices(clientName); });
            }
        }

        /// <summary>
        /// Registers only the id; no authentication state exists until the client sends
        /// AuthenticationRequestA.
        /// </summary>
        private static void JsonInterface_ClientConnected(object sender, Interface.ClientConnectedEventArgs e)
        {
            ApplicationLogger.LogDebug(string.Format("Connected client with Id {0}", e.Client.ClientId));
            _clientNameManager.AddClient(e.Client.ClientId);
        }

        #endregion

        #region FIELDS

        /// <summary>
        /// Guards the reads of Commands in FindCommand.
        /// </summary>
        private static object _lockObject = new object();

        private static JsonAdapter _adapter;
        private static JsonParameterConverter _parameterConverter = null;
        private static IDirectConnectExtendedCommands _directConnectExtendedCommands;

        private static ClientNameManager _clientNameManager = new ClientNameManager();

        /// <summary>
        /// Holds the pending challenge string per client id. AuthenticationRequestA sets it and
        /// AuthenticationRequestB compares against it.
        /// </summary>
        private static Dictionary<Guid, string> _loginCommandKeys = new Dictionary<Guid, string>();
        /// <summary>
        /// Holds the ids of clients that passed AuthenticationRequestB. It is checked for every
        /// AccessEngineRequest when a password is set and is cleared on disconnect.
        /// </summary>
        private static HashSet<Guid> _authenticatedClients = new HashSet<Guid>();
        private static JsonInterface _jsonInterface;
        private static JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings();

        /// <summary>
        /// Filled once in the static constructor and read by GetTypeFromCommand.
        /// </summary>
        private static List<Type> _commandTypes = new List<Type>();
        /// <summary>
        /// Holds client responses waiting for HandleServerRequest. It is guarded by locking the
        /// list itself and pruned by the cleanup timer.
        /// </summary>
        private static LinkedList<ClientResponseInfo> _clientResponses = new LinkedList<ClientResponseInfo>();
        private static LocalDataStoreSlot _threadDataSlot = Thread.AllocateDataSlot();

        /// <summary>
        /// Holds the device ids with a request currently running. It is guarded by
        /// _commandDispatcherLock together with the queue.
        /// </summary>
        private static HashSet<string> _busyDevices = new HashSet<string>();
        /// <summary>
        /// Filled by JsonInterface_MessageReceived and drained by the dispatcher, both under
        /// _commandDispatcherLock. It is a linked list so items can be removed from the middle.
        /// </summary>
        private static LinkedList<IncommingCommandQueueItem> _incommingCommandQueue = new LinkedList<IncommingCommandQueueItem>();
        private static Thread _commandDispatcherThread;
        /// <summary>
        /// Shared by the queue, _busyDevices and the statistics fields below.
        /// </summary>
        private static object _commandDispatcherLock = new object();

        private static Timer _clientResponsesCleanupTimer;

        /// <summary>
        /// Statistics for the dispatcher's once-a-minute debug log; they are changed only under
        /// _commandDispatcherLock.
        /// </summary>
        private static DateTime _lastQueueLogging = DateTime.Now;
        private static int _maxQueueSize = 0;
        private static int _messagesReceived = 0;

        #endregion
    }
}
