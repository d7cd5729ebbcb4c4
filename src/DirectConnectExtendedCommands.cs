namespace LORRIVEX.JsonAdapter
{
    using Comms.AccessEngine.Data;
    using Comms.Devices.FunLine.Results;
    using LORRIVEX.Comms.DeviceScanner;
    using global::Globals.F;
    using Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Utils.Attributes;
    using Utils.Enums;
    using Comms.AccessEngine;

    /// <summary>
    /// Implements commands on DIRECT.Connect API level
    /// </summary>
    public class DirectConnectExtendedCommands : IDirectConnectExtendedCommands
    {
        /// <summary>
        /// Host providing the functionality associated with the adapter.
        /// </summary>
        private JsonAdapter _adapter;

        /// --------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="DirectConnectExtendedCommands" /> class.
        /// </summary>
        /// <param name="adapter">The parent adapter.</param>
        /// --------------------------------------------------------------------
        public DirectConnectExtendedCommands(JsonAdapter adapter)
        {
            // Every command reaches the engine and raises notifications through this adapter. A
            // null adapter is accepted here and fails only on first use.
            _adapter = adapter;
        }

        /// <summary>
        /// Starts the specified devices.
        /// </summary>
        /// <param name="deviceIds">The device ids.</param>
        /// <returns>List of not started devices.</returns>
        /// <exception cref="System.Exception">Thread in which method ExecuteJsonCommand is executed is not associated with command execution context</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Start devices", "General / Commands", LORRIVEXApiType.Request, "DC_StartDevicesRequest", null, "DC_StartDevicesResponse")]
        public List<string> StartDevices([LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Unique identifiers of the devices to be started", "", false)]List<string> deviceIds)
        {
            // If the caller's client name is null, only devices whose owner is also null pass the
            // ownership test below.
            string ownerClientName = null;
            List<string> notStartedDevices = new List<string>();

            // Guards startedDevices and notStartedDevices, which the Parallel.ForEach body writes
            // from several threads. List<T> does not support concurrent writers.
            Object thisLock = new Object();
            List<IDeviceInformation> startedDevices = new List<IDeviceInformation>();

            // Serializes this call with every other command on this instance. Monitor locks are
            // reentrant for the owning thread, so the nested calls made while it is held do not
            // deadlock.
            lock (this)
            {

                // The execution context lives in a per-thread data slot, so only the thread
                // running the JSON command can see it. It must be read here, before
                // Parallel.ForEach, because the pool threads running the loop body would get null
                // from the same slot.
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");
                ownerClientName = JsonService.ClientNameManager.GetClientName(commandContext.SendingCommandClientId);
                // This is a lazy query. It runs again on every enumeration (the Any below, the
                // card writer filter and the parallel list), each time scanning ManagedDevices.
                // SingleOrDefault throws if two managed devices have ids that differ only in case.
                var connectedDevices = deviceIds
                    .Select((deviceId) => LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.ManagedDevices.SingleOrDefault((x) => string.Compare(x.UniqueId, deviceId, true) == 0))
                    .Where((x) => x != null);
                // An id of no managed device is not started.
                notStartedDevices.AddRange(deviceIds.Where((deviceId) => !connectedDevices.Any((x) => string.Compare(x.UniqueId, deviceId, true) == 0)));
                // Card reader types are taken out of the parallel pass and started one at a time
                // on this thread after all other devices are done. Example: for a Funline A, an
                // Access B and a reader C, A and B start concurrently, then C starts.
                var cardWriters = connectedDevices.Where(x => x.DeviceType == ManagedDeviceType.CardReaderGADC ||
                        x.DeviceType == ManagedDeviceType.CardReaderGADC_MH ||
                        x.DeviceType == ManagedDeviceType.CardReaderGADC_MH_AR12_w_conf ||
                        x.DeviceType == ManagedDeviceType.CardReaderGADC_MH_MOD_SEC ||
                        x.DeviceType == ManagedDeviceType.LORRIVEX_NFC ||
                        x.DeviceType == ManagedDeviceType.CardReaderGADC_MH_AR12_no_conf ||
                        x.DeviceType == ManagedDeviceType.CardReaderGADC_MH_MOD_SEC_w_conf)
                    .ToList();

                // ToList fixes the set before the parallel run, so the lazy query is not evaluated
                // on worker threads. Contains uses the device's equality, so a reader listed twice
                // is excluded both times. Parallel.ForEach returns only after every body has
                // finished.
                Parallel.ForEach(connectedDevices.Where(x => !cardWriters.Contains(x)).ToList(), (device) =>
                    {
                        // Ownership is compared with ordinal, case-sensitive ==, while device ids
                        // were matched ignoring case. Devices of another client are reported as
                        // not started rather than rejected with an error.
                        if (device.OwnerClientName == ownerClientName)
                        {
                            // StartDevice catches every exception and returns false, so one
                            // failing device neither aborts the loop nor stops the other starts.
                            if (this.StartDevice(device))
                            {
                                lock (thisLock)
                                {
                                    startedDevices.Add(device);
                                }
                            }
                            else
                            {
                                lock (thisLock)
                                {
                                    notStartedDevices.Add(device.UniqueId);
                                }
                            }
                        }
                        else
                        {
                            lock (thisLock)
                            {
                                notStartedDevices.Add(device.UniqueId);
                            }
                        }

                    });

                // Runs sequentially on the calling thread, after the parallel pass has completed.
                // A request that names the same reader twice opens it twice.
                cardWriters.ForEach((device) =>
                {
                    if (device.OwnerClientName == ownerClientName)
                    {
                        if (this.StartDevice(device))
                        {
                            lock (thisLock)
                            {
                                startedDevices.Add(device);
                            }
                        }
                        else
                        {
                            lock (thisLock)
                            {
                                notStartedDevices.Add(device.UniqueId);
                            }
                        }
                    }
                    else
                    {
                        lock (thisLock)
                        {
                            notStartedDevices.Add(device.UniqueId);
                        }
                    }

                });

                // Started notifications are raised only after all starts have finished, on the
                // calling thread and still under lock(this). Parallel starts come first, in
                // completion order, then card readers in request order.
                foreach (var successfullStartedDevice in startedDevices)
                {
                    this._adapter.OnDeviceStarted(successfullStartedDevice);
                }
            }
            // Unknown ids come first, spelled as the caller sent them, followed by ids of failed
            // or foreign devices in the managed device's own spelling. The list is empty when
            // everything started, and an empty request gives an empty list.
            return notStartedDevices;
        }

        /// <summary>
        /// Sends command AddFunlineDevice to AccessEngine.
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="remoteLocation"></param>
        /// <param name="tcpPort">Port of the device</param>
        /// <returns>If the device has been successfully created then this method returns the managed device unique Id else null.</returns>
        /// <exception cref="System.Exception">Thread in which method ExecuteJsonCommand is executed is not associated with command execution context
        /// or
        /// Error occurred while adding the device
        /// or
        /// A device with a different type and the same unique Id was already added and could not be removed.</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Add device", "General / Device modification", LORRIVEXApiType.Request, "DC_AddFunlineDeviceRequest", null, "DC_AddFunlineDeviceResponse")]
        public string AddFunlineDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Type of the device (Funline Device)", "", false)]LORRIVEXDeviceType deviceType,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "DNS name or IP address of the station  (e.g. Funline device, card writer, module (DIRECT.Analyze))", "", false)]string remoteLocation,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Unique identification of the device", "", true)]NewDeviceIdentification newDeviceId = null,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Remote port of the device", "8000", false)] int tcpPort = 8000,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Unique identifier of given device on RS485 / RS232 network", "255", false)] byte address = 255,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Defines weather the device is driven to offline state on start", "true", false)] bool isOnline = true,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "Defines weather the device status notifications are received independent of adapter", "true", false)] bool sendNotificationsToAllAdapters = true)
        {
            string uniqueId = null;
            // A null identification and a null or whitespace DeviceId both lead to a generated
            // GUID below.
            string deviceId = newDeviceId != null ? newDeviceId.DeviceId : null;
            //DIRECT.Connect allow adding only one device on one control panel at the time

            lock (this)
            {
                // Read before anything changes, so a call from a thread without context fails
                // without side effects.
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");

                // May remove an existing device of the same type with this id through
                // QuickRemoveDevice. That call re-enters lock(this) and raises stopped and
                // removing notifications for the old device before the new one is created.
                if (this.GuaranteeDeviceIdUnique(deviceId, deviceType))
                {
                    // The device is owned by the caller's client name. StartDevices and
                    // TerminateAllDevices later act only on devices whose owner equals this name
                    // exactly.
                    var ownerClientName = JsonService.ClientNameManager.GetClientName(commandContext.SendingCommandClientId);

                    // Created before the final id is known. If registration fails, this object is
                    // never added to the engine.
                    var device = this._adapter.AccessEngine.CreateFunlineDevice(deviceType, ownerClientName, remoteLocation, tcpPort,
                        address, isOnline);
                    device.SendNotificationsToAllAdapters = sendNotificationsToAllAdapters;

                    bool success = false;

                    // Added to support user defined unique device ID
                    if (string.IsNullOrWhiteSpace(deviceId))
                    {
                        // Format "D" gives 32 hex digits grouped 8-4-4-4-12 with hyphens, 36
                        // characters in all.
                        deviceId = Guid.NewGuid().ToString("D");
                    }

                    // Either the registration succeeds and the id is returned, or an exception is
                    // thrown, so the method does not return null.
                    success = this._adapter.AccessEngine.AddManagedDevice(this._adapter.AdapterId, device, deviceId);

                    if (success)
                        uniqueId = deviceId;
                    else
                        throw new Exception("Error occurred while adding the device");

                    // Raised only after the device is registered. For LORRIVEXTime the
                    // SendingPrice flag is set after this notification, so handlers run before it
                    // is true.
                    _adapter.OnDeviceAdding(device, remoteLocation, tcpPort);

                    // Only LORRIVEXTime devices get SendingPrice enabled on creation; every other
                    // type keeps its default.
                    if (deviceType == LORRIVEXDeviceType.LORRIVEXTime)
                    {
                        device.FunlinePropertiesSection.SendingPrice = true;
                    }
                }
                else
                {
                    // Also reached when a same-type device with this id could not be removed, for
                    // example because it belongs to another client: GuaranteeDeviceIdUnique
                    // returns false in both cases.
                    throw new Exception($"A device with a different type and the same unique Id was already added and could not be removed.");
                }
            }

            return uniqueId;
        }

        /// <summary>
        /// Sends command AddAccessDevice to AccessEngine.
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="remoteLocation"></param>
        /// <param name="tcpPort">Port of the device</param>
        /// <returns>If the device has been successfully created then this method returns the managed device unique Id else null.</returns>
        /// <exception cref="System.Exception">Thread in which method ExecuteJsonCommand is executed is not associated with command execution context</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Add device", "General / Device modification", LORRIVEXApiType.Request, "DC_AddAccessDeviceRequest")]
        public string AddAccessDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Type of the device (Access device)", "", false)]LORRIVEXDeviceType deviceType,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "DNS name or IP address of the station (e.g. Access device, card writer, module (DIRECT.Analyze))", "", false)]string remoteLocation,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Unique identification of the device", "", true)]NewDeviceIdentification newDeviceId = null,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Remote port of the device", "8226", false)] int tcpPort = 8226,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Unique identifier of given device on RS485 / RS232 network", "255", false)] byte address = 255,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Set true if device should be identified by Funline serial number (default is Access serial number)", "false", false)] bool useFIUIdentification = false,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "Defines weather the device status notifications are received independent of adapter", "true", false)] bool sendNotificationsToAllAdapters = true)
        {
            string uniqueId = null;
            string deviceId = newDeviceId != null ? newDeviceId.DeviceId : null;
            //DIRECT.Connect allow adding only one device on one control panel at the time
            lock (this)
            {
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");
                if (GuaranteeDeviceIdUnique(deviceId, deviceType))
                {
                    var ownerClientName = JsonService.ClientNameManager.GetClientName(commandContext.SendingCommandClientId);

                    var device = this._adapter.AccessEngine.CreateAccessDevice(deviceType, ownerClientName, remoteLocation, tcpPort,
                        address, useFIUIdentification);
                    device.SendNotificationsToAllAdapters = sendNotificationsToAllAdapters;

                    bool success = false;

                    // Added to support user defined unique device ID
                    if (string.IsNullOrWhiteSpace(deviceId))
                    {
                        deviceId = Guid.NewGuid().ToString("D");
                    }

                    success = this._adapter.AccessEngine.AddManagedDevice(this._adapter.AdapterId, device, deviceId);                        

                    if (success)
                    { 
                        uniqueId = deviceId;
                        // The notification is raised only inside the success branch; a failed
                        // registration throws before any notification.
                        _adapter.OnDeviceAdding(device, remoteLocation, tcpPort);
                    }
                    else
                        throw new Exception("Error occurred while adding the device");
                }
                else
                {
                    throw new Exception($"A device with a different type and the same unique Id was already added and could not be removed.");
                }
            }

            return uniqueId;
        }

        /// <summary>
        /// Sends command AddNetWriterDevice to AccessEngine.
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="remoteLocation"></param>
        /// <param name="tcpPort">The TCP port the device listens on</param>
        /// <returns>If the device has been successfully created then this method returns the managed device unique Id else null.</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Add device", "General / Device modification", LORRIVEXApiType.Request, "DC_AddNetWriterDeviceRequest")]
        public string AddNetWriterDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Type of the device (NetCodeService)", "", false)]LORRIVEXDeviceType deviceType,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "10.10.1.2", "192.168.0.1",
            "The DNS name or IP address of the device", "", false)]string remoteLocation,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "10.10.1.2", "192.168.0.1",
            "The port of the device", "", false)]uint tcpPort,
            NewDeviceIdentification newDeviceId = null,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Unique identifier (serial number) of the written device (used for access)", "", true)]string serialNumber = "",
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "The block used for segment of the lockers.If segment number is 0, then block 2 is used, otherwise", "4", false)]byte lockerSegmentBlock = 4,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "Defines weather the device status notifications are received independent of adapter", "true", false)] bool sendNotificationsToAllAdapters = true)
        {
            string uniqueId = null;
            string deviceId = newDeviceId != null ? newDeviceId.DeviceId : null;
            lock (this)
            {
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");

                if (this.GuaranteeDeviceIdUnique(deviceId, deviceType))
                {
                    var ownerClientName = JsonService.ClientNameManager.GetClientName(commandContext.SendingCommandClientId);

                    var device = this._adapter.AccessEngine.CreateNetWriterDevice(deviceType, ownerClientName, remoteLocation, tcpPort,
                        serialNumber);
                    device.SendNotificationsToAllAdapters = sendNotificationsToAllAdapters;
                    bool success = false;
                    // Added to support user defined unique device ID
                    if (string.IsNullOrWhiteSpace(deviceId))
                    {
                        deviceId = Guid.NewGuid().ToString("D");
                    }

                    success = this._adapter.AccessEngine.AddManagedDevice(this._adapter.AdapterId, device, deviceId);


                    if (success)
                        uniqueId = deviceId;
                    else
                        throw new Exception("Error occured while adding the device");
                    // In an unchecked context the uint-to-int cast keeps values up to 2147483647
                    // and wraps larger ones to negative numbers, for example 4294967295 becomes
                    // -1.
                    _adapter.OnDeviceAdding(device, remoteLocation, (int)tcpPort);

                }
                else
                {
                    throw new Exception($"A device with a different type and the same unique Id was already added and couldnot be removed.");
                }
            }

            return uniqueId;
        }

        /// <summary>
        /// Sends command AddCardReaderDevice to AccessEngine.
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="comPort">The COM port of the device</param>
        /// <returns>If the device has been successfully created then this method returns the managed device unique Id else null.</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Add device", "General / Device modification", LORRIVEXApiType.Request, "DC_AddCardReaderDeviceRequest")]
        public string AddCardReaderDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Type of the device (card reader)", "", false)]LORRIVEXDeviceType deviceType,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Unique identification of the device", "", true)]NewDeviceIdentification newDeviceId = null,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "COM port of the device", "0", false)] byte comPort = 0,
            string serialNumber = "",
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Automatically scans for connected readers", "false", false)] bool autoScan = false,
            string masterKey = "",
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "The block used for segment(locker) number", "4", false)]byte lockerSegmentBlock = 4,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "Defines weather the device status notifications are received independent of adapter", "true", false)] bool sendNotificationsToAllAdapters = true)
        {
            string uniqueId = null;
            string deviceId = newDeviceId != null ? newDeviceId.DeviceId : null;
            lock (this)
            {
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");

                if (this.GuaranteeDeviceIdUnique(deviceId, deviceType))
                {
                    var ownerClientName = JsonService.ClientNameManager.GetClientName(commandContext.SendingCommandClientId);

                    var device = this._adapter.AccessEngine.CreateCardReaderDevice(deviceType, ownerClientName, comPort, serialNumber,
                        autoScan, masterKey, lockerSegmentBlock);
                    device.SendNotificationsToAllAdapters = sendNotificationsToAllAdapters;
                    bool success = false;
                    // Added to support user defined unique device ID
                    if (string.IsNullOrWhiteSpace(deviceId))
                    {
                        deviceId = Guid.NewGuid().ToString("D");
                    }

                    success = this._adapter.AccessEngine.AddManagedDevice(this._adapter.AdapterId, device, deviceId);


                    if (success)
                        uniqueId = deviceId;
                    else
                        throw new Exception("Error occured while adding the device");
                    // Card readers are addressed by COM port, so the notification carries an empty
                    // location and port 0.
                    _adapter.OnDeviceAdding(device, string.Empty, 0);

                }
                else
                {
                    throw new Exception($"A device with a different type and the same unique Id was already added and couldnot be removed.");
                }
            }

            return uniqueId;
        }

        /// <summary>
        /// Sends command AddMobileDevices for SEO emulator device
        /// </summary>
        /// <returns></returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Add device", "General / Device modification", LORRIVEXApiType.Request, "DC_AddMobileDeviceRequest")]
        public string AddMobileDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Type of the device (Mobile Device)", "", false)]
            LORRIVEXDeviceType deviceType,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Unique identification of the device", "", true)]NewDeviceIdentification newDeviceId = null,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Defines weather the device status notifications are received independent of adapter", "true", false)] bool sendNotificationsToAllAdapters = true)
        {
            string uniqueId = null;
            string deviceId = newDeviceId != null ? newDeviceId.DeviceId : null;
            //DIRECT.Connect allow adding only one device on one control panel at the time

            lock (this)
            {
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");

                if (this.GuaranteeDeviceIdUnique(deviceId, deviceType))
                {
                    var ownerClientName = JsonService.ClientNameManager.GetClientName(commandContext.SendingCommandClientId);
                    var device = this._adapter.AccessEngine.CreateMobileDevice(ownerClientName);
                    // CreateMobileDevice receives only the owner, so the requested type is stored
                    // on the device here.
                    device.Model = deviceType;
                    device.SendNotificationsToAllAdapters = sendNotificationsToAllAdapters;

                    // Mobile devices never get a generated id. Without an explicit id the created
                    // device is discarded before registration. For an empty id the uniqueness
                    // check above did nothing.
                    if (string.IsNullOrWhiteSpace(deviceId))
                        throw new Exception("Mobile device must have a device id");

                    bool success = this._adapter.AccessEngine.AddManagedDevice(this._adapter.AdapterId, device, deviceId);


                    if (success)
                        uniqueId = deviceId;
                    else
                        throw new Exception("Error occured while adding the device");
                    // Mobile devices have no network endpoint, so a null location and port 0 are
                    // reported.
                    _adapter.OnDeviceAdding(device, null, 0);

                }
                else
                {
                    throw new Exception($"A device with a different type and the same unique Id was already added and couldnot be removed.");
                }
            }

            return uniqueId;
        }

        /// <summary>
        /// Removes the device.
        /// </summary>
        /// <param name="device">System.ValueType.</param>
        /// <returns>System.Boolean.</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Remove device", "General / Device modification", LORRIVEXApiType.Request, "DC_RemoveDeviceRequest")]
        public bool RemoveDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique id or device object of the device", "dcdevicecommand", true)]IDeviceInformation device)
        {
            bool success = false;
            lock (this)
            {
                // A null device returns false without touching the engine.
                if (device != null)
                {
                    success = this._adapter.AccessEngine.RemoveManagedDevice(device);
                    if (success)
                    {
                        // The removal notification is raised only after the engine confirms the
                        // removal. Ownership is not checked in this method; QuickRemoveDevice
                        // checks it before calling in.
                        _adapter.OnDeviceRemoving(device);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Gets the devices.
        /// </summary>
        /// <returns>System.Collections.Generic.List&lt;DC.Adapters.JsonAdapter.Helpers.DeviceDescription&gt;.</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Get devices", "General / Commands", LORRIVEXApiType.Request, "DC_GetDevicesRequest", new[] { "Devices" }, "DC_GetDevicesResponse")]
        public List<Helpers.DeviceDescription> GetDevices()
        {
            lock (this)
            {
                List<Helpers.DeviceDescription> devices = new List<Helpers.DeviceDescription>();
                // GetDevicesOfAllClients takes lock(this) again, which the reentrant monitor
                // allows.
                foreach (var description in GetDevicesOfAllClients())
                {
                    var ownerClientId = JsonService.ClientNameManager.GetInterfaceClientId(description.OwnerClientName);
                    // The context is fetched once per device. With no managed devices the loop
                    // body never runs, so a missing context then yields an empty list instead of
                    // an exception.
                    CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                    if (commandContext == null)
                        throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");
                    
                    // Devices whose owner name maps to no client id are visible to every caller.
                    // All other devices are visible only to the client with that id.
                    if (ownerClientId == null || ownerClientId == commandContext.SendingCommandClientId)
                        devices.Add(description);
                }
                return devices;
            }
        }

        /// <summary>
        /// Gets the devices of all clients.
        /// </summary>
        /// <returns>System.Collections.Generic.List&lt;DC.Adapters.JsonAdapter.Helpers.DeviceDescription&gt;.</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Get devices", "Director / Commands", LORRIVEXApiType.Request, "DC_GetDevicesOfAllClientsRequest", new[] { "Devices" }, "DC_GetDevicesOfAllClientsResponse")]
        public List<Helpers.DeviceDescription> GetDevicesOfAllClients()
        {
            lock (this)
            {
                List<Helpers.DeviceDescription> devices = new List<Helpers.DeviceDescription>();

                // A null collection yields an empty list.
                if (this._adapter.AccessEngine.ManagedDevices != null)
                {
                    // Fetched once and searched for each device.
                    var deviceStates = this._adapter.GetDeviceStates();
                    foreach (var device in this._adapter.AccessEngine.ManagedDevices)
                    {
                        var description = new Helpers.DeviceDescription();
                        description.DeviceId = device.UniqueId;
                        // The cast carries the numeric value of Model over to LORRIVEXDeviceType.
                        description.DeviceType = (LORRIVEXDeviceType)device.Model;
                        description.OwnerClientName = device.OwnerClientName;
                        description.SendNotificationsToAllAdapters = device.SendNotificationsToAllAdapters;

                        // Matched ignoring case. SingleOrDefault throws if the state list holds
                        // two entries for one id, and a device without an entry is reported as
                        // Offline below.
                        var deviceState = deviceStates.SingleOrDefault((x) => x.DeviceUniqueId.Equals(device.UniqueId,  StringComparison.OrdinalIgnoreCase));
                        if (deviceState != null)
                        {
                            description.State = deviceState.State;
                            description.CustomStateDescription = deviceState.CustomStateDescription;
                        }
                        else
                        {
                            description.State = Comms.AccessEngine.Data.Enums.DeviceState.Offline;
                            description.CustomStateDescription = string.Empty;
                        }

                        // Types not listed keep RemoteLocation null and the default Port. Card
                        // readers get an empty location and the default Port.
                        switch (device.DeviceType)
                        {
                            case ManagedDeviceType.Funline:
                            case ManagedDeviceType.FunlineMultiplexer:
                            case ManagedDeviceType.FunlineMultiplexerHTTP:
                            case ManagedDeviceType.FunlineMultiplexerWebsocket:
                            case ManagedDeviceType.FunlineVirtual:
                            case ManagedDeviceType.Funline485_4W:
                            case ManagedDeviceType.Guard3CommController:
                            case ManagedDeviceType.Guard3CommControllerWebsocket:
                            case ManagedDeviceType.FunlineDirectAnalyze:
                                description.RemoteLocation = device.FunlineDeviceExtension.RemoteLocation;
                                description.Port = device.FunlineDeviceExtension.TcpPort;
                                break;
                            case ManagedDeviceType.Access:
                                // The stored address is converted to its text form for the
                                // description.
                                description.RemoteLocation = device.AccessDeviceExtension.IpAddress.ToString();
                                description.Port = device.AccessDeviceExtension.TcpPort;
                                break;
                            case ManagedDeviceType.CardReaderGADC:
                            case ManagedDeviceType.CardReaderGADC_MH:
                            case ManagedDeviceType.CardReaderGADC_MH_AR12_no_conf:
                            case ManagedDeviceType.CardReaderGADC_MH_AR12_w_conf:
                            case ManagedDeviceType.CardReaderGADC_MH_MOD_SEC:
                            case ManagedDeviceType.CardReaderGADC_MH_MOD_SEC_w_conf:
                            case ManagedDeviceType.LORRIVEX_NFC:
                                description.RemoteLocation = string.Empty;
                                break;
                            case ManagedDeviceType.NetWriter:
                                description.RemoteLocation = device.NetWriterDeviceExtension.RemoteLocation;
                                // RemotePort is unsigned, and the cast wraps values above
                                // 2147483647 the same way as in AddNetWriterDevice.
                                description.Port = (int)device.NetWriterDeviceExtension.RemotePort;
                                break;

                        };

                        devices.Add(description);
                    }
                }

                return devices;
            }
        }

        /// <summary>
        /// Terminates all devices controlled by the current client.
        /// </summary>
        /// <exception cref="System.Exception">Thread in which method ExecuteJsonCommand is executed is not associated with command execution context;Unable to determine the client sending the request</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Terminate all devices", "General / Device modification", LORRIVEXApiType.Request, "DC_TerminateRequest")]
        public void TerminateAllDevices()
        {
            string ownerClientName = null;
            lock (this)
            {
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");
                ownerClientName = JsonService.ClientNameManager.GetClientName(commandContext.SendingCommandClientId);
                // A client without a name cannot be matched to any owner, so the request is
                // refused with an exception.
                if (ownerClientName != null && !string.IsNullOrEmpty(ownerClientName))
                {
                    // Stopped and removing notifications are raised for every owned device before
                    // TerminateAll runs, whatever the outcome of that call.
                    foreach (var device in this._adapter.AccessEngine.ManagedDevices.Where((x) => x.OwnerClientName == ownerClientName))
                    {
                        this._adapter.OnDeviceStopped(device);
                        this._adapter.OnDeviceRemoving(device);

                    }
                    // The engine call receives the owner name. The notifications above have
                    // already been sent for every device with that owner.
                    this._adapter.AccessEngine.TerminateAll(true, ownerClientName);
                }
                else
                    throw new Exception("Unable to determine the client sending the request");
            }
        }

        /// <summary>
        /// Initializes the funline device. This method adds the device to DIRECT.Connect and the TerminalSampleApp and starts the device.
        /// When the device cannot be started during this operation, the device is deleted from DIRECT.Connect and from the TerminalSampleApp.
        /// </summary>
        /// <param name="deviceType">Device type</param>
        /// <param name="remoteLocation">DNS name or IP address of the station</param>
        /// <param name="tcpPort">Port of the device</param>
        /// <param name="address">Station address</param>
        /// <returns>DIRECT.Connect device ID  (Unique identifier for each device connected to the DIRECT.Connect).</returns>
        /// <exception cref="System.Exception">Thread in which method ExecuteJsonCommand is executed is not associated with command execution context
        /// or
        /// Device could not be created
        /// or
        /// Invalid device
        /// or
        /// StartReconnectLoop parameter was specified so DIRECT.Connect will continously try to start the device in the background.
        /// or
        /// Unable to start the device</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Wizard: Init device", "General / Commands", LORRIVEXApiType.Request, "DC_InitFunlineDeviceRequest", new[] { "DeviceId" }, "DC_InitFunlineDeviceResponse")]
        public string QuickInitFunlineDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Type of the device (Funline device)", "", false)]
            LORRIVEXDeviceType deviceType,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "DNS name or IP address of the station (e.g. Funline device, card writer, module (DIRECT.Analyze))", "", false)]string remoteLocation,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Unique identification of the device", "", true)]NewDeviceIdentification newDeviceId = null,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Remote port of the device", "8000", false)] int tcpPort = 8000,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Unique identifier of given device on RS485 / RS232 network", "255", false)] byte address = 255,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Defines weather the device is driven to offline state on start", "true", false)] bool isOnline = true,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "Defines weather the device status notifications are received independent of adapter", "true", false)] bool sendNotificationsToAllAdapters = true,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "If set to true the adapter will continously try to start the device if it wasn't started the first time", "false", false)] bool startReconnectLoop = false)
        {
            string deviceUniqueId = null;
            // Checked up front so that a call without context fails before any device is added.
            CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
            if (commandContext == null)
                throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");

            // AddFunlineDevice and StartFunlineDevice each take lock(this) on their own, and this
            // method holds no lock in between. Another command on this instance can act on the new
            // device after it is added and before it is started.
            deviceUniqueId = this.AddFunlineDevice(deviceType, remoteLocation, newDeviceId, tcpPort,
                address, isOnline, sendNotificationsToAllAdapters);
            if (deviceUniqueId == null)
                throw new Exception("Device could not be created");

            IDeviceInformation device = this._adapter.AccessEngine.GetDeviceInformationByUniqueId(deviceUniqueId);
            if (device == null)
                throw new Exception("Invalid device");
            // Passing false keeps StartFunlineDevice from throwing, so the failure can be handled
            // here. On success it has already raised OnDeviceStarted.
            if (!StartFunlineDevice(device, false))
            {
                if (startReconnectLoop)
                {
                    // The reconnect path keeps the device registered and starts background
                    // retries, yet the client receives an exception instead of the device id.
                    LogDevicesForAllUsers();
                    _adapter.AccessEngine.FunlineCommandsSection.StartReconnecting(device);
                    _adapter.OnDeviceAdding(device, remoteLocation, tcpPort);

                    throw new Exception("StartReconnectLoop parameter was specified so DIRECT.Connect will continously try to start the device in the background.");
                }
                else
                {
                    // Without the reconnect loop the device is unregistered again, so a failed
                    // init does not leave it in the engine.
                    this._adapter.AccessEngine.RemoveManagedDevice(device);

                    throw new Exception("Unable to start the device");
                }
            }

            // On success, subscribers see this order: adding (raised inside AddFunlineDevice),
            // started (raised inside StartFunlineDevice), then adding and started again here.
            _adapter.OnDeviceAdding(device, remoteLocation, tcpPort);
            _adapter.OnDeviceStarted(device);
            return deviceUniqueId;
        }

        /// <summary>
        /// Logs all devices added to DIRECT.Connect for all clients as a debug message.
        /// </summary>
        private void LogDevicesForAllUsers()
        {
            // Takes lock(this) again through GetDevicesOfAllClients. Callers here already hold it,
            // which the reentrant monitor allows.
            List<Helpers.DeviceDescription> allDevices = GetDevicesOfAllClients();
            StringBuilder sb = new StringBuilder();
            sb.Append("GetDevicesOfAllClients: ");
            if (allDevices != null)
            {
                bool first = true;
                foreach (var device in allDevices)
                {
                    if (!first)
                    {
                        // The separator goes before every entry except the first, so none trails.
                        // For two devices A and B the text is "GetDevicesOfAllClients: A;", a line
                        // break, then "B".
                        sb.Append(";" + Environment.NewLine);
                    }
                    sb.Append(device.ToDescriptionString());
                    first = false;
                }
            }
            LORRIVEX.Logging.ApplicationLogger.LogDebug(sb.ToString());
        }

        /// <summary>
        /// Initializes the card writer device. This method adds the device to DIRECT.Connect and TerminalSampleApp and opens the device.
        /// </summary>
        /// <param name="deviceType">Device type</param>
        /// <param name="comPort">Port of the device</param>
        /// <param name="autoScan">if set to <c>true</c> the device will be automatically scanned.</param>
        /// <param name="masterKey">Device's master key</param>
        /// <param name="lockerSegmentBlock"></param>
        /// <returns>DIRECT.Connect device ID  (Unique identifier for each device connected to the DIRECT.Connect).</returns>
        /// <exception cref="System.Exception">Device could not be created
        /// or
        /// Invalid device
        /// or
        /// Can't open the device
        /// or
        /// StartReconnectLoop parameter was specified so DIRECT.Connect will continously try to start the device in the background.</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Wizard, "Wizard: Init device", "General / Commands", LORRIVEXApiType.Request, "DC_InitCardWriterDeviceInfoRequest", new[] { "DeviceId" }, "DC_InitCardWriterDeviceResponse")]
        public string QuickInitCardWriterDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "Type of the device (card writer)", "", false)]LORRIVEXDeviceType deviceType,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "Unique identification of the device", "", true)]NewDeviceIdentification newDeviceId = null,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "COM port of the device", "0", false)] byte comPort = 0,
            string serialNumber = "",
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Automatically scans for connected readers", "false", false)] bool autoScan = false,
            string masterKey = "",
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "The block used for segment(locker) number", "4", false)]byte lockerSegmentBlock = 4,
            string remoteLocation = null,
            uint tcpPort = 0,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "Defines weather the device status notifications are received independent of adapter", "true", false)] bool sendNotificationsToAllAdapters = true,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "If set to true the adapter will continously try to start the device if it wasn't started the first time", "false", false)]bool startReconnectLoop = false)
        {
            string deviceUniqueId = null;
            // Unlike QuickInitFunlineDevice, the whole add-and-open sequence runs under one
            // lock(this), so no other command on this instance can interleave.
            lock (this)
            {
                // Only LORRIVEXNetWriter uses remoteLocation and tcpPort. Every other type is
                // added as a COM-port card reader.
                if (deviceType == LORRIVEXDeviceType.LORRIVEXNetWriter)
                {
                    deviceUniqueId = this.AddNetWriterDevice(deviceType, remoteLocation, tcpPort, newDeviceId, serialNumber, lockerSegmentBlock, sendNotificationsToAllAdapters);
                }
                else
                {
                    deviceUniqueId = this.AddCardReaderDevice(deviceType, newDeviceId, comPort, serialNumber, autoScan, masterKey, lockerSegmentBlock, sendNotificationsToAllAdapters);
                }
                if (deviceUniqueId == null)
                    throw new Exception("Device could not be created");

                IDeviceInformation device = this._adapter.AccessEngine.GetDeviceInformationByUniqueId(deviceUniqueId);
                if (device == null)
                    throw new Exception("Invalid device");
                if (deviceType != LORRIVEXDeviceType.LORRIVEXNetWriter)
                {
                    // startReconnectLoop has no effect for card readers: a failed open always
                    // removes the device and throws.
                    if (!this._adapter.AccessEngine.CardReaderCommandsSection.OpenDevice(device))
                    {
                        this._adapter.AccessEngine.RemoveManagedDevice(device);

                        throw new Exception("Can't open the device");
                    }
                    // Card readers report the caller's remoteLocation and tcpPort, which default
                    // to null and 0.
                    _adapter.OnDeviceAdding(device, remoteLocation, (int)tcpPort);
                    _adapter.OnDeviceStarted(device);
                }
                else
                {
                    // Passing false keeps OpenNetWriterDevice from throwing, so the failure is
                    // handled here. On success it has already raised OnDeviceStarted, so
                    // subscribers see started twice.
                    bool opened = this.OpenNetWriterDevice(device, false);
                    if (!opened)
                    {
                        if (startReconnectLoop)
                        {
                            LogDevicesForAllUsers();
                            //tell NetWriterAdaptersection to always try to instantiate the device
                            this._adapter.AccessEngine.NetWriterCommandsSection.OpenDevice(device, true);

                            // The device stays registered with background retries active. The
                            // boolean result of the OpenDevice call above is not examined.
                            _adapter.OnDeviceAdding(device, string.Empty, 0);

                            throw new Exception("StartReconnectLoop parameter was specified so DIRECT.Connect will continously try to start the device in the background.");
                        }
                        else
                        {
                            // Without the reconnect loop the device is unregistered, so a failed
                            // init does not leave it in the engine.
                            this._adapter.AccessEngine.RemoveManagedDevice(device);
                            throw new Exception("Can't open the device");
                        }
                    }
                    else
                    {

                        _adapter.OnDeviceAdding(device, string.Empty, 0);
                        _adapter.OnDeviceStarted(device);
                    }
                }
            }

            return deviceUniqueId;
        }

        /// <summary>
        /// Quickly removes a device that was added with Quick Init command. Funline devices are stopped, card readers and
        /// net writers are closed, and then the device is removed. If stopping fails the error is logged and the device is removed anyway.
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        /// <returns>Was the device removed</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Wizard, "Wizard: Remove device", "General / Commands", LORRIVEXApiType.Request, "DC_QuickRemoveDeviceRequest")]
        public bool QuickRemoveDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "", "Unique identifier of the device", "", false)]IDeviceInformation device)
        {
            bool isDeviceRemoved = false;
            lock (this)
            {
                // A null device throws NullReferenceException here, before the context check.
                Guid? ownerClientId = JsonService.ClientNameManager.GetInterfaceClientId(device.OwnerClientName);
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");
                
                // Same visibility rule as GetDevices: a device whose owner maps to no client id
                // can be removed by any caller, otherwise only by the owning client. Every other
                // caller gets false and nothing changes.
                if (ownerClientId == null || ownerClientId == commandContext.SendingCommandClientId)
                {
                    // Notifications are raised before the device is actually stopped, so
                    // subscribers treat it as gone even if stopping fails below.
                    this._adapter.OnDeviceStopped(device);
                    this._adapter.OnDeviceRemoving(device);

                    try
                    {
                        // Access devices and any type not listed are not stopped here and go
                        // straight to removal.
                        switch (device.DeviceType)
                        {
                            case ManagedDeviceType.Funline:
                            case ManagedDeviceType.FunlineMultiplexer:
                            case ManagedDeviceType.FunlineMultiplexerHTTP:
                            case ManagedDeviceType.FunlineMultiplexerWebsocket:
                            case ManagedDeviceType.FunlineVirtual:
                            case ManagedDeviceType.Funline485_4W:
                            case ManagedDeviceType.Guard3CommController:
                            case ManagedDeviceType.Guard3CommControllerWebsocket:
                            case ManagedDeviceType.FunlineDirectAnalyze:
                                this._adapter.AccessEngine.FunlineCommandsSection.Stop(device);
                                break;
                            case ManagedDeviceType.CardReaderGADC:
                            case ManagedDeviceType.CardReaderGADC_MH:
                            case ManagedDeviceType.CardReaderGADC_MH_AR12_no_conf:
                            case ManagedDeviceType.CardReaderGADC_MH_AR12_w_conf:
                            case ManagedDeviceType.CardReaderGADC_MH_MOD_SEC:
                            case ManagedDeviceType.CardReaderGADC_MH_MOD_SEC_w_conf:                            
                            case ManagedDeviceType.LORRIVEX_NFC:
                                if(!this._adapter.AccessEngine.CardReaderCommandsSection.CloseDevice(device))
                                {
                                    throw new Exception("Unable to stop the device");
                                }
                                break;
                            case ManagedDeviceType.NetWriter:
                                if (!this._adapter.AccessEngine.NetWriterCommandsSection.CloseDevice(device))
                                {
                                    throw new Exception("Unable to stop the device");
                                }

                                break;
                        };
                    }
                    catch (Exception ex)
                    {
                        // A stop failure, whether a false result or a thrown exception, is only
                        // logged, so removal still happens.
                        LORRIVEX.Logging.ApplicationLogger.LogError("The device could not be stopped but it will be removed anyways.", ex);
                    }
                    // RemoveDevice re-enters lock(this) and raises OnDeviceRemoving a second time
                    // when the engine removal succeeds.
                    isDeviceRemoved = this.RemoveDevice(device);
                }
            }
            return isDeviceRemoved;
        }

        /// <summary>
        /// Gets the adapter version.
        /// </summary>
        /// <returns>System.String.</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Get local DIRECT.Connect version", "General / Commands", LORRIVEXApiType.Request, "DC_GetHostVersionRequest", new[] { "AdapterVersion" }, "DC_GetHostVersionResponse")]
        public string GetAdapterVersion()
        {
            lock (this)
            {
                return this.GetType().Assembly.GetName().Version.ToString(3);
            }
        }

        /// <summary>
        /// Returns the state information for all the managed devices.
        /// </summary>
        /// <returns> Enumeration of states</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Get state information for all the managed devices", "General / Commands", LORRIVEXApiType.Request, "DC_GetDevicesStateRequest", new[] { "DevicesState" }, "DC_GetDevicesStateResponse")]
        public IEnumerable<Comms.AccessEngine.Data.DeviceStateInformation> GetDeviceStates()
        {
            lock (this)
            {
                // The lock covers only obtaining the sequence. If the sequence is evaluated
                // lazily, enumeration happens after the lock is released.
                return this._adapter.GetDeviceStates();
            }
        }

        /// <summary>
        /// Sets the name of the client since every client that connects to Terminal Sample App is unnamed by default.
        /// This command allows our partners to set the name to their clients so that they usually do in the Initialize method.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <exception cref="System.Exception">
        /// Thread in which method ExecuteJsonCommand is executed is not associated with command execution context</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Set the name of the client", "General / Commands", LORRIVEXApiType.Request, "DC_SetNameRequest")]
        public void SetClientName([LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "The name of the client", "", false)]string name)
        {
            lock (this)
            {
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");

                Guid clientId = commandContext.SendingCommandClientId;

                // Names are unique across clients: another client that already holds this name is
                // disconnected before the name moves to the caller.
                Guid? foundClientId = JsonService.ClientNameManager.GetInterfaceClientId(name);

                if (foundClientId != null)
                {
                    // Assigning the caller's own name again disconnects nobody.
                    if (foundClientId != clientId)
                        JsonService.ForceDisconnectClient(foundClientId.Value);
                }

                // Assigned even for a null or empty name; only the restart below requires a
                // non-empty name.
                JsonService.ClientNameManager.AssignNameToClient(commandContext.SendingCommandClientId, name);

                if (!string.IsNullOrEmpty(name))
                {
                    // The restart runs on the thread pool and is not awaited. It may still be
                    // running after this command returns, outside lock(this) and without a command
                    // context on its thread. Its exceptions never reach the caller.
                    Task.Run(() => { LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.RestartOwnedDevices(name); });
                }
            }
        }

        /// <summary>
        /// Gets the name of the client.
        /// </summary>
        /// <returns>System.String.</returns>
        /// <exception cref="System.Exception">Thread in which method ExecuteJsonCommand is executed is not associated with command execution context</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Get the name of the client", "General / Commands", LORRIVEXApiType.Request, "DC_GetNameRequest", new[] { "Name" }, "DC_GetNameResponse")]
        public string GetClientName()
        {
            string name = null;
            lock (this)
            {
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");
                // The returned name is whatever the manager maps to the sending client, and the
                // same lookup decides device ownership elsewhere.
                name = JsonService.ClientNameManager.GetClientName(commandContext.SendingCommandClientId);
            }

            return name;
        }

        /// <summary>
        /// Can be used to test the connection with the JSON API.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Check connection", "General / Commands", LORRIVEXApiType.Request, "DC_KeepAliveRequest")]
        public void KeepAlive()
        {
            //This is called all the time and it must be empty because if the connection to adapter is broken then timeout error is thrown for any direct connect command.
        }

        /// <summary>
        /// Turn on the device.
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        /// <param name="startReconnectLoop">if set to <c>true</c> and the device could not be started normally then the device will be tried to be started in the background.</param>
        /// <returns>true if staring the device was  succeeded, otherwise false</returns>
        /// <exception cref="System.Exception">StartReconnectLoop parameter was specified so DIRECT.Connect will continously try to start the device in the background.</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.System, "Start device", "General / Funline", LORRIVEXApiType.Request, "DC_StartFunlineDeviceRequest")]
        public bool StartFunlineDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "", "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "If set to true the adapter will continously try to start the device if it wasn't started the first time", "false", false)]bool startReconnectLoop = false)
        {
            bool started = false;
            lock (this)
            {
                // Uses the engine singleton rather than the adapter's AccessEngine property.
                started = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.FunlineCommandsSection.Start(device);
                if (started)
                {
                    this._adapter.OnDeviceStarted(device);
                }
                else if (startReconnectLoop)
                {
                    // The device is left to the engine's background retries. The exception below
                    // still tells the caller the start did not complete now.
                    LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.FunlineCommandsSection.StartReconnecting(device);
                }
                else
                {
                    // A failed start without the reconnect loop writes the full device list to the
                    // debug log.
                    LogDevicesForAllUsers();
                }
                // With startReconnectLoop true this method always ends in an exception, even after
                // a successful start. Callers that need the boolean result must pass false.
                if (startReconnectLoop)
                {
                    throw new Exception("StartReconnectLoop parameter was specified so DIRECT.Connect will continously try to start the device in the background.");
                }
            }
            return started;
        }

        /// <summary>
        /// Turn off the device.
        /// No operation can be done with device while the device is turned off.
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.System, "Stop device", "Devices / Funline", LORRIVEXApiType.Request, "DC_StopFunlineDeviceRequest")]
        public void StopFunlineDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device)
        {
            lock (this)
            {
                LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.FunlineCommandsSection.Stop(device);
                // Raised whether or not the stop succeeded, because the result of Stop is not
                // examined.
                this._adapter.OnDeviceStopped(device);
            }
        }

        /// <summary>
        /// Gets the Funline device properties.
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        /// <returns>The object with Funline device configuration</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.System, "Get device properties", "Devices / Funline", LORRIVEXApiType.Request, "GetPropertiesRequest", new[] { "Properties" }, "GetPropertiesResponse")]
        public IFunlinePropertiesSection GetFunlineDeviceProperties([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device)
        {
            lock (this)
            {
                return device.FunlinePropertiesSection;
            }
        }

        /// <summary>
        /// Sets the Funline device properties.
        /// Please see the additional parameters documentation where the properties and their types are listed.
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        /// <param name="propertyName">Name of the property to set</param>
        /// <param name="value">Value of the property to set</param>
        /// <exception cref="System.Exception">Property doesn't exist;Property is read-only</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.System, "Set device properties", "Devices / Funline", LORRIVEXApiType.Request, "DC_SetFunlinePropertiesRequest",
            new[] { "Properties" }, "",
            new[] { typeof(BoundsF), typeof(BorderF), typeof(PageMarginsF), typeof(SizeF) })]
        public void SetFunlineDeviceProperty([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Property name", "", false)]string propertyName,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Value of the property to be set", "", false)]object value)
        {
            lock (this)
            {
                //find the property with the name specified
                PropertyInfo prop = device.FunlinePropertiesSection.GetType().GetProperty(propertyName);
                // The lookup uses the runtime type of the section, so public properties of the
                // concrete class can be set even where the interface does not expose them. The
                // name match is case-sensitive, and a null name throws ArgumentNullException from
                // GetProperty.
                if (prop == null) throw new Exception("Property doesn't exist");
                // CanWrite is true for any set accessor, including a non-public one, so only
                // properties without a setter are refused here.
                if (!prop.CanWrite) throw new Exception("Property is read-only");

                // Only types the converter reports as convertible are rebuilt here. All other
                // values go straight to ConvertValue.
                if (Globals.CustomJsonConverter.CanConvert(prop.PropertyType))
                {
                    //we need to convert from json presentation to .NET, because when all types are serialized when adding as additional parameter the types are lost
                    value = Globals.CustomJsonConverter.ConvertFromJsonValue(value, prop.PropertyType);
                }

                // ConvertValue runs on every value, including ones rebuilt above. SetValue throws
                // if the result does not fit the property type.
                object val = value.ConvertValue(prop.PropertyType);
                prop.SetValue(device.FunlinePropertiesSection, val, null);
            }
        }

        /// <summary>
        /// DIRECT.Connect received a Get Command from Funline device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="controlType">Type of the control.</param>
        /// <returns></returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "LORRIVEX vending - Send command", "Devices / LORRIVEX Vending", LORRIVEXApiType.Request, "DC_LORRIVEXVendingSendCommandRequest")]
        public bool LORRIVEXVendingSendCommand([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)] IDeviceInformation device,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "The type of transaction LORRIVEX Vendo Program expects from the user", "", false)]ReaderStatusLORRIVEXVendoResult.ControlType controlType)
        {
            lock (this)
            {
                //LORRIVEX Vendo Program sends Funline Get Command to DIRECT.Connect and DIRECT.Connect raises adapter event Send Command with one of the parameters which is one of Cash, Card, ManualCard, RemoveMoney.
                //When LORRIVEX vendo program receives the info it prepares a withdraw transaction and calls Transaction method. DIRECT.Connect passes the transaction data to Funline device
                //and the second LORRIVEX Vendo program work iteration is done and Next Get Command or additional Send or Get Command can be received by DIRECT.Connect.
                if (!JsonService.LastReceivedReaderState.ContainsKey(device))
                {
                    // The entry is created on first use and keyed by the device object, so the
                    // equality of IDeviceInformation decides whether two selectors reach the same
                    // entry.
                    JsonService.LastReceivedReaderState.Add(device, new LORRIVEX.JsonAdapter.LORRIVEXVendoSpecifics.LORRIVEXVendoReaderStatusInfo());
                }
                JsonService.LastReceivedReaderState[device].LastReceivedClientCommand = LORRIVEX.JsonAdapter.LORRIVEXVendoSpecifics.LORRIVEXVendoCommandType.SendCommand;
                JsonService.LastReceivedReaderState[device].LastReceivedClientControlType = controlType;
            }
            // Always returns true. The method only records the command and control type for later
            // processing.
            return true;
        }

        /// <summary>
        /// DIRECT.Connect received an Info Request from Funline device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="infoType">Type of the information.</param>
        /// <returns></returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "LORRIVEX vending - Info request", "Devices / LORRIVEX Vending", LORRIVEXApiType.Request, "DC_LORRIVEXVendingInfoRequestRequest")]
        public bool LORRIVEXVendingInfoRequest([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)] IDeviceInformation device,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "",
            "Type of information list", "", false)]ReaderStatusLORRIVEXVendoResult.InfoType infoType)
        {
            lock (this)
            {
                //LORRIVEX Vendo Program sends Funline Get Command to DIRECT.Connect and DIRECT.Connect raises adapter event Send Command with InfoType parameter etc. and LORRIVEX vendo program responds by calling Info Request command.
                JsonService.LastReceivedReaderState[device].LastReceivedClientCommand = LORRIVEX.JsonAdapter.LORRIVEXVendoSpecifics.LORRIVEXVendoCommandType.GetInfo;
                // This method does not create the entry. It relies on LORRIVEXVendingSendCommand
                // having run for the same device first; otherwise the lookup above fails for a
                // missing key.
                JsonService.LastReceivedReaderState[device].LastReceivedClientInfoTypeParam = infoType;
            }
            // Always returns true once the info type is recorded.
            return true;
        }

        /// <summary>
        /// Turns on the specified Access device.
        /// <para>
        /// Once the device is started, the device's status notification is sent which indicates the device changed to state turned-off. For
        /// details on how to get the device status notification, see command GetDevices.
        /// </para>
        /// <para>Once the device is turned on and works properly (e.g. device returns version of its firmware which is the first Access device inquiry sent after turning device on)
        /// the device's status notification is sent with state turned-on. For details on how to get the device status notification, see command GetDevices.
        /// </para>
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        /// <returns>True on success, false otherwise</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.System, "Start device", "General / Access", LORRIVEXApiType.Request, "DC_StartAccessDeviceRequest")]
        public bool StartAccessDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device)
        {
            bool started = false;
            lock (this)
            {
                started = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.AccessCommandsSection.Start(device);
                if (started)
                {
                    // The started notification is raised only on success; a false result raises
                    // nothing.
                    this._adapter.OnDeviceStarted(device);
                }
            }
            return started;
        }

        /// <summary>
        /// Turns off the specified Access device.
        /// Once the device is stopped, the device's status notification is sent which indicates that state of the device changed to off (Finished).
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        /// <returns>true if the device was stopped;otherwise false(for example, the device is not started because devices' Start method was not called).</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.System, "Stop device", "General / Access", LORRIVEXApiType.Request, "DC_StopAccessDeviceRequest")]
        public bool StopAccessDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "", "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device)
        {
            bool stopped = false;
            lock (this)
            {
                stopped = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.AccessCommandsSection.Stop(device);
                if (stopped)
                {
                    // The stopped notification is raised only when the engine reports the device
                    // as stopped.
                    this._adapter.OnDeviceStopped(device);
                }
            }
            return stopped;
        }

        /// <summary>
        /// Gets the Access device properties.
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        /// <returns></returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.System, "Get device properties", "General / Access", LORRIVEXApiType.Request, "DC_GetAccessDevicePropertiesRequest", new[] { "Properties" }, "DC_GetAccessDevicePropertiesResponse")]
        public IAccessPropertiesSection GetAccessDeviceProperties([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device)
        {
            lock (this)
            {
                return device.AccessPropertiesSection;
            }
        }

        /// <summary>
        /// Sets the Access device properties.
        /// Please see the additional parameters documentation where the properties and their types are listed.
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        /// <param name="propertyName">Name of the property to set</param>
        /// <param name="value">Value of the property to be set</param>
        /// <exception cref="System.Exception">Property doesn't exist;Property is read-only</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.System, "Set device properties", "General / Access", LORRIVEXApiType.Request, "DC_SetAccessPropertiesRequest",
            new[] { "Properties" }, "",
            new[] { typeof(BoundsF), typeof(BorderF), typeof(PageMarginsF), typeof(SizeF) })]
        public void SetAccessDeviceProperty([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Property name", "", false)]string propertyName,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Value of the property to be set", "", false)]object value)
        {
            lock (this)
            {
                //find the property with the name specified
                PropertyInfo prop = device.AccessPropertiesSection.GetType().GetProperty(propertyName);
                // Same lookup rules as SetFunlineDeviceProperty: runtime type of the section,
                // case-sensitive name.
                if (prop == null) throw new Exception("Property doesn't exist");
                if (!prop.CanWrite) throw new Exception("Property is read-only");

                if (Globals.CustomJsonConverter.CanConvert(prop.PropertyType))
                {
                    //we need to convert from json presentation to .NET, because when all types are serialized when adding as additional parameter the types are lost
                    value = Globals.CustomJsonConverter.ConvertFromJsonValue(value, prop.PropertyType);
                }

                // Same two-stage conversion as SetFunlineDeviceProperty before the value is
                // assigned.
                object val = value.ConvertValue(prop.PropertyType);
                prop.SetValue(device.AccessPropertiesSection, val, null);
            }
        }

        #region Writer Device

        /// <summary>
        /// Gets the NetWriter properties.
        /// </summary>
        /// <param name="device">Device information</param>
        /// <returns>Current device properties.</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Get device properties", "General / Card Writer", LORRIVEXApiType.Request, "DC_GetNetWriterPropertiesRequest", new[] { "Properties" }, "DC_GetNetWriterPropertiesResponse")]
        public INetWriterPropertiesSection GetNetWriterProperties([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device)
        {
            lock (this)
            {
                return device.NetWriterPropertiesSection;
            }
        }

        /// <summary>
        /// Sets the NetWriter device property.
        /// </summary>
        /// <param name="device">Device information</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">Value of the property.</param>
        /// <exception cref="System.Exception">Property doesn't exist;Property is read-only</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Set device properties", "General / Card Writer", LORRIVEXApiType.Request, "DC_SetNetWriterPropertiesRequest",
            new[] { "Properties" }, "",
            new[] { typeof(BoundsF), typeof(BorderF), typeof(PageMarginsF), typeof(SizeF) })]
        public void SetNetWriterProperty([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Property name", "", false)]string propertyName,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Property value to be set", "", false)]object value)
        {
            lock (this)
            {
                PropertyInfo prop = device.NetWriterPropertiesSection.GetType().GetProperty(propertyName);
                // Same lookup rules as SetFunlineDeviceProperty: runtime type of the section,
                // case-sensitive name.
                if (prop == null) throw new Exception("Property doesn't exist");
                if (!prop.CanWrite) throw new Exception("Property is read-only");

                if (Globals.CustomJsonConverter.CanConvert(prop.PropertyType))
                {
                    //we need to convert from json presentation to .NET, because when all types are serialized when adding as additional parameter the types are lost
                    value = Globals.CustomJsonConverter.ConvertFromJsonValue(value, prop.PropertyType);
                }

                // Same two-stage conversion as SetFunlineDeviceProperty before the value is
                // assigned.
                object val = value.ConvertValue(prop.PropertyType);
                prop.SetValue(device.NetWriterPropertiesSection, val, null);
            }
        }

        /// <summary>
        /// Opens the NetWriter device.
        /// </summary>
        /// <param name="device">Device information</param>
        /// <param name="startReconnectLoop">if set to <c>true</c> and the device could not be started normally then the device will be tried to be started in the background.</param>
        /// <returns></returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Start device", "General / Card Writer", LORRIVEXApiType.Request, "DC_NetWriterOpenDeviceRequest")]
        public bool OpenNetWriterDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "If set to true the adapter will continously try to start the device if it wasn't started the first time", "false", false)]bool startReconnectLoop = false)
        {
            bool started;
            lock (this)
            {
                // The flag is passed to the engine too, so with true the engine keeps retrying in
                // the background after a failed open.
                started = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.NetWriterCommandsSection.OpenDevice(device, startReconnectLoop);
                if (started)
                {
                    this._adapter.OnDeviceStarted(device);
                }
                else
                {
                    // A failed open writes the full device list to the debug log, with or without
                    // the reconnect loop.
                    LogDevicesForAllUsers();
                }
                // With startReconnectLoop true this always throws, even when the open succeeded,
                // so the boolean is only returned for false.
                if (startReconnectLoop)
                {
                    throw new Exception("StartReconnectLoop parameter was specified so DIRECT.Connect will continously try to start the device in the background.");
                }
            }
            return started;
        }

        /// <summary>
        /// Closes the Net Writer device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Close device", "General / Card Writer", LORRIVEXApiType.Request, "DC_NetWriterCloseDeviceRequest")]
        public bool CloseNetWriterDevice(IDeviceInformation device)
        {
            lock (this)
            {
                bool stopped = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.NetWriterCommandsSection.CloseDevice(device);
                if (stopped)
                {
                    // The stopped notification is raised only when the close succeeded.
                    this._adapter.OnDeviceStopped(device);
                }
                return stopped;
            }
        }

        #endregion Writer Device

        #region LORRIVEX-IO055

        /// <summary>
        /// Adds the LORRIVEX-IO055 device.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="remoteLocation">The remote location.</param>
        /// <param name="tcpPort">The TCP port.</param>
        /// <param name="newDeviceId">The new device id.</param>
        /// <param name="sendNotificationsToAllAdapters">Defines weather the device status notifications are received independent of adapter</param>
        /// <returns></returns>
        public string AddGATIO055Device(LORRIVEXDeviceType deviceType, string remoteLocation, uint tcpPort, NewDeviceIdentification newDeviceId = null, bool sendNotificationsToAllAdapters = true)
        {
            string uniqueId = null;
            string deviceId = newDeviceId != null ? newDeviceId.DeviceId : null;
            lock (this)
            {
                CommandExecutionContext commandContext = Thread.GetData(JsonService.ThreadDataSlot) as CommandExecutionContext;
                if (commandContext == null)
                    throw new Exception("Thread in which method ExecuteJsonCommand is executed is not associated with command execution context");

                if (this.GuaranteeDeviceIdUnique(deviceId, deviceType))
                {
                    var ownerClientName = JsonService.ClientNameManager.GetClientName(commandContext.SendingCommandClientId);

                    var device = this._adapter.AccessEngine.CreateGATIO055Device(deviceType, ownerClientName, remoteLocation, tcpPort);
                    device.SendNotificationsToAllAdapters = sendNotificationsToAllAdapters;
                    bool success = false;

                    // Added to support user defined unique device ID
                    if (string.IsNullOrWhiteSpace(deviceId))
                    {
                        deviceId = Guid.NewGuid().ToString("D");
                    }

                    success = this._adapter.AccessEngine.AddManagedDevice(this._adapter.AdapterId, device, deviceId);

                    if (success)
                        uniqueId = deviceId;
                    else
                        throw new Exception("Error occured while adding the device");
                    // In an unchecked context the cast wraps ports above 2147483647 to negative
                    // numbers, as in AddNetWriterDevice.
                    _adapter.OnDeviceAdding(device, remoteLocation, (int)tcpPort);
                }
                else
                {
                    throw new Exception($"A device with a different type and the same unique Id was already added and couldnot be removed.");
                }
            }

            return uniqueId;
        }

        /// <summary>
        /// Quick initialization of GATIO055 device.
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="newDeviceId"></param>
        /// <param name="remoteLocation"></param>
        /// <param name="tcpPort"></param>
        /// <param name="startReconnectLoop"></param>
        /// <param name="sendNotificationsToAllAdapters"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception">
        /// Device could not be created
        /// or
        /// Invalid device
        /// or
        /// Can't open the device
        /// or
        /// StartReconnectLoop parameter was specified so DIRECT.Connect will continously try to start the device in the background.
        /// </exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Wizard, "Wizard: Init device", "General / Commands", LORRIVEXApiType.Request, "DC_InitGATIO055DeviceInfoRequest")]
        public string QuickInitGATIO055Device(LORRIVEXDeviceType deviceType, NewDeviceIdentification newDeviceId = null, string remoteLocation = null, uint tcpPort = 0, bool startReconnectLoop = false, bool sendNotificationsToAllAdapters = true)
        {
            string deviceUniqueId = null;
            lock (this)
            {
                // Any other type leaves the id null and ends in the exception below, so this
                // wizard only creates GATIO055 devices.
                if (deviceType == LORRIVEXDeviceType.GATIO055)
                {
                    deviceUniqueId = AddGATIO055Device(deviceType, remoteLocation, tcpPort, newDeviceId, sendNotificationsToAllAdapters);
                }

                if (deviceUniqueId == null)
                    throw new Exception("Device could not be created");

                IDeviceInformation device = this._adapter.AccessEngine.GetDeviceInformationByUniqueId(deviceUniqueId);
                if (device == null)
                    throw new Exception("Invalid device");
                if (deviceType != LORRIVEXDeviceType.GATIO055)
                {
                    if (!this._adapter.AccessEngine.GATIO055CommandsSection.StartDevice(device, false))
                    {
                        this._adapter.AccessEngine.RemoveManagedDevice(device);

                        throw new Exception("Can't open the device");
                    }
                    _adapter.OnDeviceAdding(device, remoteLocation, (int)tcpPort);
                    _adapter.OnDeviceStarted(device);
                }
                else
                {
                    // Passing false keeps OpenGATIO055Device from throwing, so the failure is
                    // handled here. On success it has already raised OnDeviceStarted.
                    bool opened = this.OpenGATIO055Device(device, false);
                    if (!opened)
                    {
                        if (startReconnectLoop)
                        {
                            LogDevicesForAllUsers();
                            //tell the GATIO055 commands section to always try to instantiate the device
                            this._adapter.AccessEngine.GATIO055CommandsSection.StartDevice(device, true);

                            // The device stays registered with background retries active. The
                            // result of the StartDevice call above is not examined.
                            _adapter.OnDeviceAdding(device, string.Empty, 0);

                            throw new Exception("StartReconnectLoop parameter was specified so DIRECT.Connect will continously try to start the device in the background.");
                        }
                        else
                        {
                            // Without the reconnect loop the device is unregistered, so a failed
                            // init does not leave it in the engine.
                            this._adapter.AccessEngine.RemoveManagedDevice(device);
                            throw new Exception("Can't open the device");
                        }
                    }
                    else
                    {

                        _adapter.OnDeviceAdding(device, string.Empty, 0);
                        _adapter.OnDeviceStarted(device);
                    }
                }
            }

            return deviceUniqueId;
        }

        /// <summary>
        /// Starts the GATIO055 device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="startReconnectLoop">if set to <c>true</c> and the device could not be started normally then the device will be tried to be started in the background.</param>
        /// <returns></returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Start device", "General / LORRIVEX-IO055", LORRIVEXApiType.Request, "DC_GATIO055OpenDeviceRequest")]
        public bool OpenGATIO055Device([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.Any, "", "", "If set to true the adapter will continously try to start the device if it wasn't started the first time", "false", false)]bool startReconnectLoop = false)
        {
            bool started;
            lock (this)
            {
                // With startReconnectLoop true the engine keeps retrying in the background after a
                // failed start.
                started = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.GATIO055CommandsSection.StartDevice(device, startReconnectLoop);
                if (started)
                {
                    this._adapter.OnDeviceStarted(device);
                }
                else
                {
                    LogDevicesForAllUsers();
                }
                // With startReconnectLoop true this always throws, even when the start succeeded,
                // so the boolean is only returned for false.
                if (startReconnectLoop)
                {
                    throw new Exception("StartReconnectLoop parameter was specified so DIRECT.Connect will continously try to start the device in the background.");
                }
            }
            return started;
        }

        /// <summary>
        /// Sets the GATIO055 device property.
        /// </summary>
        /// <param name="device">Device information</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">Value of the property.</param>
        /// <exception cref="System.Exception">Property doesn't exist;Property is read-only</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Set device properties", "General / LORRIVEX-IO055", LORRIVEXApiType.Request, "DC_SetGATIO055PropertiesRequest",
            new[] { "Properties" }, "",
            new[] { typeof(BoundsF), typeof(BorderF), typeof(PageMarginsF), typeof(SizeF) })]
        public void SetGATIO055Property([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Property name", "", false)]string propertyName,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Property value to be set", "", false)]object value)
        {
            lock (this)
            {
                PropertyInfo prop = device.GATIO055PropertiesSection.GetType().GetProperty(propertyName);
                // Same lookup rules as SetFunlineDeviceProperty: runtime type of the section,
                // case-sensitive name.
                if (prop == null) throw new Exception("Property doesn't exist");
                if (!prop.CanWrite) throw new Exception("Property is read-only");

                if (Globals.CustomJsonConverter.CanConvert(prop.PropertyType))
                {
                    //we need to convert from json presentation to .NET, because when all types are serialized when adding as additional parameter the types are lost
                    value = Globals.CustomJsonConverter.ConvertFromJsonValue(value, prop.PropertyType);
                }

                // Same two-stage conversion as SetFunlineDeviceProperty before the value is
                // assigned.
                object val = value.ConvertValue(prop.PropertyType);
                prop.SetValue(device.GATIO055PropertiesSection, val, null);
            }
        }

        #endregion LORRIVEX-IO055

        #region Reader Card Device

        /// <summary>
        /// Turns on the card reader device.
        /// <para>
        /// Once the run card reader is started, the DIRECT.Connect application starts searching for any card. In this state, users can present
        /// the magnetic card or RFID card (Mifare, ISO 15693, NFC) to the card reader. Users can authorize themselves with the PIN if the card
        /// reader is integrated with Funline Management and Control System, or with the ADD OPTION.
        /// </para>
        /// <para>
        /// Once the device is started, the device's status notification is sent which indicates that the device state changed to turned-off.
        /// </para>
        /// <para>
        /// Once the device is turned on and works properly (e.g. device returns version of its firmware), the second device's status notification is sent
        /// with state there-reader-can-accept-any-card-on-it.
        /// </para>
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        /// <returns>True on success, false otherwise</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.System, "Start device", "General / Card Reader", LORRIVEXApiType.Request, "DC_CardReaderOpenDeviceRequest")]
        public bool OpenCardReaderDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device)
        {
            bool started = false;
            lock (this)
            {
                started = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.CardReaderCommandsSection.OpenDevice(device);
                if (started)
                {
                    // The started notification is raised only when the open succeeded.
                    this._adapter.OnDeviceStarted(device);
                }
            }
            return started;
        }

        /// <summary>
        /// Turns off the card reader device.
        /// Once the card reader is stopped, the device's status notification is sent which indicates that state of the device changed to turned-off.
        /// </summary>
        /// <param name="device">Unique identifier of the device</param>
        /// <returns></returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.System, "Stop device", "General / Card Reader", LORRIVEXApiType.Request, "DC_CardReaderCloseDeviceRequest")]
        public bool CloseCardReaderDevice([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device)
        {
            bool stopped = false;
            lock (this)
            {
                stopped = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.CardReaderCommandsSection.CloseDevice(device);
                if (stopped)
                {
                    // The stopped notification is raised only when the close succeeded.
                    this._adapter.OnDeviceStopped(device);
                }
            }
            return stopped;
        }

        /// <summary>
        /// Gets the card reader properties.
        /// </summary>
        /// <param name="device">Device information</param>
        /// <returns>Current device properties.</returns>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Get device properties", "General / Card Reader", LORRIVEXApiType.Request, "DC_GetCardReaderPropertiesRequest", new[] { "Properties" }, "DC_GetCardReaderPropertiesResponse")]
        public ICardReaderPropertiesSection GetCardReaderProperties([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device)
        {
            lock (this)
            {
                return device.CardReaderPropertiesSection;
            }
        }

        /// <summary>
        /// Sets the card reader property.
        /// </summary>
        /// <param name="device">Device information</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">Value of the property.</param>
        /// <exception cref="System.Exception">Property doesn't exist;Property is read-only</exception>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.NoOpType, "Set device properties", "General / Card Reader", LORRIVEXApiType.Request, "DC_SetCardReaderPropertiesRequest",
            new[] { "Properties" }, "",
            new[] { typeof(BoundsF), typeof(BorderF), typeof(PageMarginsF), typeof(SizeF) })]
        public void SetCardReaderProperty([LORRIVEXApiParameter(LORRIVEXApiRestLocation.JsonBodyObject, "JsonPropertyDeviceSelector", "",
            "Unique identifier of the device", "dcdevicecommand", false)]IDeviceInformation device,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Property name", "", false)]string propertyName,
            [LORRIVEXApiParameter(LORRIVEXApiRestLocation.AdditionalParameters, "", "",
            "Property value to be set", "", false)]object value)
        {
            lock (this)
            {
                PropertyInfo prop = device.CardReaderPropertiesSection.GetType().GetProperty(propertyName);
                // Same lookup rules as SetFunlineDeviceProperty: runtime type of the section,
                // case-sensitive name.
                if (prop == null) throw new Exception("Property doesn't exist");
                if (!prop.CanWrite) throw new Exception("Property is read-only");

                if (Globals.CustomJsonConverter.CanConvert(prop.PropertyType))
                {
                    //we need to convert from json presentation to .NET, because when all types are serialized when adding as additional parameter the types are lost
                    value = Globals.CustomJsonConverter.ConvertFromJsonValue(value, prop.PropertyType);
                }

                // Same two-stage conversion as SetFunlineDeviceProperty before the value is
                // assigned.
                object val = value.ConvertValue(prop.PropertyType);
                prop.SetValue(device.CardReaderPropertiesSection, val, null);
            }
        }

        #endregion Reader Card Device

        #region Configuration related methods
        /// <summary>
        /// Examines the devices connected to this local newtork segment and sends "MacConnected" AdapterEvents
        /// for each device that was found.
        /// Please check the XML documentation of AdapterEvents for more information about this AdapterEvent.
        /// </summary>
        /// <param name="networkScanTimeout">Timeout in milliseconds on waiting for network pings.</param>
        /// <param name="subnetMask">The subnet (wildcarded) for 'mask-addressing' (`255.255.0.0` in case of '192.168.*.*')</param>
        /// <param name="useAllNetworkInterfaces">Should the scan search be performed on all network interfaces,
        /// including Wi-Fi (if present). It can be very slow.</param>		
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Scan for Funline devices", "General / Commands", LORRIVEXApiType.Request, "DC_ScanDevicesRequest")]
        public void ScanDevices(
                    int networkScanTimeout,
                    string subnetMask,
                    bool useAllNetworkInterfaces)
        {
            lock (this)
            {
                // Without a configuration section the call returns silently and scans nothing. The
                // scan runs while lock(this) is held, so every other command on this instance
                // waits until it returns.
                if (LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.ConfigurationCommandsSection != null)
                    LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.ConfigurationCommandsSection.ScanDevices(networkScanTimeout, subnetMask, useAllNetworkInterfaces);
            }
        }

        /// <summary>
        /// The asynchronous version of ScanDevices.
        /// Examines the devices connected to this local newtork segment and sends "MacConnected" AdapterEvents
        /// for each device that was found.
        /// Please check the XML documentation of AdapterEvents for more information about this AdapterEvent.
        /// </summary>
        /// <param name="networkScanTimeout">Timeout in milliseconds on waiting for network pings.</param>
        /// <param name="subnetMask">The subnet (wildcarded) for 'mask-addressing' (`255.255.0.0` in case of '192.168.*.*')</param>
        /// <param name="useAllNetworkInterfaces">Should the scan search be performed on all network interfaces,
        /// including Wi-Fi (if present). It can be very slow.</param>		
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Configuration, "Scan for Funline devices ASYNC", "General / Commands", LORRIVEXApiType.Request, "DC_ScanDevicesASYNCRequest")]
        public void ScanDevicesAsync(
            int networkScanTimeout,
            string subnetMask,
            bool useAllNetworkInterfaces)
        {
            lock (this)
            {
                // Without a configuration section the call returns silently and scans nothing.
                if (LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.ConfigurationCommandsSection != null)
                    LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.ConfigurationCommandsSection.ScanDevicesAsync(networkScanTimeout, subnetMask, useAllNetworkInterfaces);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Starts the device specified.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>true if was succesfully started, otherwise false</returns>
        private bool StartDevice(IDeviceInformation device)
        {
            bool started = false;
            try
            {
                switch (device.DeviceType)
                {
                    case ManagedDeviceType.Funline:
                    case ManagedDeviceType.FunlineMultiplexer:
                    case ManagedDeviceType.FunlineMultiplexerHTTP:
                    case ManagedDeviceType.FunlineMultiplexerWebsocket:
                    case ManagedDeviceType.FunlineVirtual:
                    case ManagedDeviceType.Funline485_4W:
                    case ManagedDeviceType.Guard3CommController:
                    case ManagedDeviceType.Guard3CommControllerWebsocket:
                    case ManagedDeviceType.FunlineDirectAnalyze:
                        started = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.FunlineCommandsSection.Start(device);
                        break;
                    case ManagedDeviceType.Access:
                        started = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.AccessCommandsSection.Start(device);
                        break;
                    case ManagedDeviceType.CardReaderGADC:
                    case ManagedDeviceType.CardReaderGADC_MH:
                    case ManagedDeviceType.CardReaderGADC_MH_AR12_no_conf:
                    case ManagedDeviceType.CardReaderGADC_MH_AR12_w_conf:
                    case ManagedDeviceType.CardReaderGADC_MH_MOD_SEC:
                    case ManagedDeviceType.CardReaderGADC_MH_MOD_SEC_w_conf:
                    case ManagedDeviceType.LORRIVEX_NFC:
                        started = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.CardReaderCommandsSection.OpenDevice(device);
                        break;
                    case ManagedDeviceType.NetWriter:
                        started = LORRIVEX.Comms.AccessEngine.AccessEngine.Instance.NetWriterCommandsSection.OpenDevice(device, false);
                        break;
                    // Any type not listed throws here. The exception is caught below, so in
                    // StartDevices the device ends up in the not-started list.
                    default:
                        throw new NotImplementedException("Unknown device type: " + device.DeviceType);
                };
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the device id and turned into false, so StartDevices'
                // parallel loop never sees them.
                LORRIVEX.Logging.ApplicationLogger.LogError("StartDevices: unable to start one of the devices: " + device.UniqueId, ex);
                started = false;
            }
            return started;
        }

        /// <summary>
        /// Uses reflection to get property information about given type. Only properties that can be written to are returned.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private List<PropertyInfo> GetWritableProperties(Type type)
        {
            return type.GetProperties().Where((x) => x.CanWrite).ToList();
        }

        /// <summary>
        /// DIRECT.Connect guarantees that each managed device has unique Id. When a device is added with an explicit id that is already used
        /// by a device of the same type, the existing device is removed. When the existing device has a different type,
        /// the new device is not added and the existing device stays in DIRECT.Connect to maintain consistency.
        /// </summary>
        /// <param name="deviceId">The identifier to be checked for uniquness.</param>
        /// <param name="deviceType">Type of the device existing devices need to be removed.</param>
        /// <returns></returns>
        private bool GuaranteeDeviceIdUnique(string deviceId, LORRIVEXDeviceType deviceType)
        {
            // Stays true for an empty id and for an id nobody uses yet.
            bool result = true;
            try
            {
                // A null or empty id skips the check entirely, and the callers then generate a
                // GUID. A whitespace-only id is still looked up here, although the callers replace
                // it by a GUID afterwards.
                if (!string.IsNullOrEmpty(deviceId))
                {
                    //first check if the device with the same id is already added
                    IDeviceInformation existingDevice = this._adapter.AccessEngine.ManagedDevices.FirstOrDefault((x) => x.UniqueId.Equals(deviceId, StringComparison.OrdinalIgnoreCase));
                    if (existingDevice != null)
                    {
                        //if the ID is the same and it has the same type, the existing device is removed
                        if (deviceType.ToString().ToLowerInvariant() == existingDevice.Model.ToString().ToLowerInvariant())
                        {
                            LORRIVEX.Logging.ApplicationLogger.LogCritical($"The existing device with Id {deviceId} was terminated and removed because another device of the same type was added with the same unique Id");
                            // QuickRemoveDevice returns false without removing anything when the
                            // existing device belongs to another named client. That false makes
                            // every caller throw the "different type" message, although the types
                            // are equal here.
                            result = this.QuickRemoveDevice(existingDevice);
                            // if you remove and then add again the device id is still on client during next ping we can get duplicate key
                            // error if the time between removing and adding is too small
                            System.Threading.Thread.Sleep(200);
                            // The 200 ms pause above runs while the caller still holds lock(this).
                            // Every other command on this instance therefore waits at least that
                            // long whenever a same-type device is replaced.
                            return result;
                        }
                    }

                    // Reached with a non-null device only when the types differ, because the
                    // same-type branch has already returned.
                    if (existingDevice != null)
                    {
                        LORRIVEX.Logging.ApplicationLogger.LogCritical($" It was tried to replace the existing device with Id {deviceId} with a device of a different type and the same unique Id. This is not allowed and caused an error response to the client.");
                        result = false;
                    }
                }
            }
            catch
            {
                /* Ignore all errors that may be thrown during from Adapter Service */
            }

            // Exceptions thrown during the check are swallowed, and result keeps its last value.
            // That value is true unless the different-type branch already set false, so a failure
            // during the lookup or the removal lets the caller go on and add the device.
            return result;
        }
        #endregion
    }
}
