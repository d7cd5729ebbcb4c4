/*
 * Declares the command set that an adapter exposes for managing and driving devices, as one
 * interface whose methods each carry LORRIVEXApiMethod metadata. That metadata describes every
 * method as a POST operation with a display name, a category path, request and response type
 * names, an optional list of the device types it applies to, and a final flag. Parameters sent in
 * a request body are tagged with LORRIVEXApiParameterAttribute, which gives a label, a required
 * flag and a default string; where a parameter also has a C# default, the attribute's default
 * string repeats it. Commands that create a device take a NewDeviceIdentification tagged
 * "dcdeviceadd". Commands that act on an existing device take a required IDeviceInformation tagged
 * "dcdevicecommand". After the general commands come groups for Funline, Access, NetWriter and
 * card reader devices, and each group has a start or open, a stop or close, and a get and a set of
 * properties.
 */
using System;
using System.Collections.Generic;
using LORRIVEX.Utils.Attributes;
using LORRIVEX.Comms.Devices;
using LORRIVEX.Utils.Enums;
using LORRIVEX.Direct.Connect.Commands;
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.Devices.FunLine.Results;
using LORRIVEX.JsonAdapter.Helpers;

namespace LORRIVEX.JsonAdapter
{
    /// <summary>
    /// The interface holds no state and fixes no call order; the category string in each attribute,
    /// not the declaration order, groups the commands. Request and response names carry the
    /// prefixes DC_, FL_, AC_, NW_ and CR_, which follow those groups with one exception:
    /// LORRIVEXVendingSendCommand, in the Funline advanced group, uses DC_. Clients must use every
    /// request name exactly as written.
    /// </summary>
    public interface IDirectConnectExtendedCommands
    {
        /// <summary>
        /// Takes and returns a list of strings, and the list parameter has no
        /// LORRIVEXApiParameterAttribute, so the metadata gives it no label, default or required
        /// flag. The device-type argument is null, so the command is not narrowed to any device
        /// type. The signature does not exclude an empty list, and it leaves the meaning of the
        /// returned strings to the implementation.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Start devices", "General / Commands", LORRIVEXApiType.Implementation, "DC_StartDevicesRequest", null, "DC_StartDevicesResponse", false)]
        List<string> StartDevices( List<string> devices );

        /// <summary>
        /// Accepts the nine Funline device types listed here, the same nine used by
        /// QuickInitFunlineDevice and by the Funline start, stop and property commands. Only
        /// deviceType and remoteLocation are marked required. remoteLocation has a default string
        /// in its attribute but none in C#, so direct callers must pass it. tcpPort is an int with
        /// the metadata span "0" to "65535" and a default of 8000; the int type itself allows
        /// values outside that span, which only the metadata bounds. address defaults to 255, the
        /// top of the byte range.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Add Funline device", "General / Commands", LORRIVEXApiType.Implementation, "DC_AddFunlineDeviceRequest", new[] { "LORRIVEXAccess", "LORRIVEXCash", "LORRIVEXCentral", "LORRIVEXInfo", "LORRIVEXReturn", "LORRIVEXTime", "LORRIVEXVendo", "LORRIVEXVending6100", "LORRIVEXVending6100Trugge" }, "DC_AddFunlineDeviceResponse", false)]
        string AddFunlineDevice(
                                                                    [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device Type", isRequiredParameter : true)]
                                                                    LORRIVEXDeviceType deviceType, 
                                                                    [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Clients data address", isRequiredParameter : true, defaultValue : "192.168.100.255")]
                                                                    string remoteLocation, 
                                                                    [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "New device name/identification", "", "", "", false, "dcdeviceadd")]
                                                                    NewDeviceIdentification newDeviceId = null, 
                                                                    [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "TCP port", "0", "65535", "8000")]
                                                                    int tcpPort = 8000/* the client listening port */,
                                                                    [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device address", "", "", "255")]
                                                                    byte address = 255, 
                                                                    [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Is online check", "", "", "true")]
                                                                    bool isOnline = true,
                                                                    [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Notify to all adapters", "", "", "true")]
                                                                    bool sendNotificationsToAllAdapters = true);


        /// <summary>
        /// Same layout as AddFunlineDevice, except that the port default is 8226 instead of 8000
        /// and useFIUIdentification (default false) takes the place of isOnline. Its device-type
        /// list is null, while the Access start, stop and property commands list only "GATecoTime".
        /// The metadata therefore does not tie this add command to that type. The required
        /// parameters remain deviceType and remoteLocation.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Add Access device", "General / Commands", LORRIVEXApiType.Implementation, "DC_AddAccessDeviceRequest", null, "DC_AddAccessDeviceResponse", false)]
        string AddAccessDevice(
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device Type", isRequiredParameter : true)]
                                                               LORRIVEXDeviceType deviceType, 
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Clients data address", isRequiredParameter: true, defaultValue : "192.168.100.255")]
                                                               string remoteLocation, 
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "New Device name", "", "", "", false, "dcdeviceadd")]
                                                               NewDeviceIdentification newDeviceId = null, 
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "TCP port", "0", "65535", "8226")]
                                                               int tcpPort = 8226/* the client listening port */, 
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device address", "", "", "255")]
                                                               byte address = 255, 
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Use FIU indentification ", "", "", "false")]
                                                               bool useFIUIdentification = false,
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Notify to all adapters", "", "", "true")]
                                                               bool sendNotificationsToAllAdapters = true);

        /// <summary>
        /// Has no remoteLocation or tcpPort; the device is reached through comPort, a byte that
        /// defaults to 0. serialNumber and masterKey have no parameter attribute, so the metadata
        /// neither labels them nor marks them as body parameters, although both stay in the C#
        /// signature with empty-string defaults. AddNetWriterDevice, by contrast, tags its
        /// serialNumber and flags it isPasswordType. The seven writer types listed here are the set
        /// used by the card reader open, close and property commands. lockerSegmentBlock defaults
        /// to 4 both in C# and in the metadata.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Add CardReader device", "General / Commands", LORRIVEXApiType.Implementation, "DC_AddCardReaderDeviceRequest", new[] { "LORRIVEXWriter5200", "LORRIVEXWriter5250", "LORRIVEXWriter5300", "LORRIVEXWriter5310", "LORRIVEXWriter5350", "LORRIVEXWriter6000F", "LORRIVEXWriter6000ISO" }, "DC_AddCardReaderDeviceResponse", false)]
        string AddCardReaderDevice(
                                                                       [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device Type", isRequiredParameter : true)]
                                                                       LORRIVEXDeviceType deviceType, 
                                                                       [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "New Device name", "", "", "", false, "dcdeviceadd")]
                                                                       NewDeviceIdentification newDeviceId = null, 
                                                                       [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "COM Port", "", "", "0")]
                                                                       byte comPort = 0, 
                                                                       string serialNumber = "", 
                                                                       [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "auto scan", "", "", "false")]
                                                                       bool autoScan = false, 
                                                                       string masterKey = "", 
                                                                       [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "locker segment block", "", "", "4")]
                                                                       byte lockerSegmentBlock = 4, 
                                                                       [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Notify to all adapters", "", "", "true")]
                                                                       bool sendNotificationsToAllAdapters = true);

        /// <summary>
        /// Here tcpPort is a required uint with no C# default, so, unlike the Funline and Access
        /// add commands, the caller must always supply it. The metadata gives "65535" as the upper
        /// bound and empty strings for the minimum and the default; the uint type already rules out
        /// negative values. Because tcpPort has no default, it comes before the optional
        /// newDeviceId, so positional callers face a different parameter order than in
        /// AddFunlineDevice. serialNumber is flagged isPasswordType in its attribute. Only
        /// "LORRIVEXNetWriter" is accepted.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Add NetWriter device", "General / Commands", LORRIVEXApiType.Implementation, "DC_AddNetWriterDeviceRequest", new[] { "LORRIVEXNetWriter" }, "DC_AddNetWriterDeviceResponse", false)]
        string AddNetWriterDevice(
                                                                      [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device Type", isRequiredParameter : true)]
                                                                      LORRIVEXDeviceType deviceType, 
                                                                      [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Clients data address", isRequiredParameter : true, defaultValue:"192.168.100.255")]
                                                                      string remoteLocation, 
                                                                      [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "TCP port", "", "65535", "", isRequiredParameter : true)]
                                                                      uint tcpPort, 
                                                                      [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "New Device name", "", "", "", false, "dcdeviceadd")]
                                                                      NewDeviceIdentification newDeviceId = null, 
                                                                      [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device Serial Number", isPasswordType : true)]
                                                   string serialNumber = "", 
                                                   [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "locker segment block", "", "", "4")]
                                                                      byte lockerSegmentBlock = 4, 
                                                                      [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Notify to all adapters", "", "", "true")]
                                                                      bool sendNotificationsToAllAdapters = true);


        /// <summary>
        /// Has the same three required parameters as AddNetWriterDevice: deviceType, remoteLocation
        /// and a uint tcpPort with no default. It has no serial number or locker segment block, and
        /// its list allows only "GATIO055". deviceType is still a required argument, so a caller
        /// must pass the GATIO055 value explicitly even though the list allows no other type.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Add GATIO055 device", "General / Commands", LORRIVEXApiType.Implementation, "DC_AddGATIO055DeviceRequest", new[] { "GATIO055" }, "DC_AddGATIO055DeviceResponse", false)]
        string AddGATIO055Device(
                                                                     [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device Type", isRequiredParameter : true)]
                                                                     LORRIVEXDeviceType deviceType, 
                                                                     [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Clients data address", isRequiredParameter : true, defaultValue:"192.168.100.255")]
                                                                     string remoteLocation, 
                                                                     [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "TCP port", "", "65535", "", isRequiredParameter : true)]
                                                                     uint tcpPort, 
                                                                     [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "New Device name", "", "", "", false, "dcdeviceadd")]
                                                                     NewDeviceIdentification newDeviceId = null,
                                                                     [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Notify to all adapters", "", "", "true")]
                                                                     bool sendNotificationsToAllAdapters = true);


        /// <summary>
        /// Takes no address, port, COM port or serial fields; the only inputs are the device type,
        /// the optional identification and the notification flag. Its device-type list is null, as
        /// with AddAccessDevice, so the metadata names no type this command applies to. deviceType
        /// is the only required parameter.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Add Mobile device", "General / Commands", LORRIVEXApiType.Implementation, "DC_AddMobileDeviceRequest", null, "DC_AddMobileDeviceResponse", false)]
        string AddMobileDevice(
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device Type", isRequiredParameter : true)]
                                                               LORRIVEXDeviceType deviceType, 
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "New Device name", "", "", "", false, "dcdeviceadd")]
                                                               NewDeviceIdentification newDeviceId = null,
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Notify to all adapters", "", "", "true")]
                                                               bool sendNotificationsToAllAdapters = true);

        /// <summary>
        /// Takes the existing device as an IDeviceInformation tagged "dcdevicecommand", the
        /// argument shape used by every per-device command below, and reports the outcome as a
        /// bool. Its signature matches QuickRemoveDevice exactly; only the method name, the display
        /// name and the request and response names differ.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Remove device", "General / Commands", LORRIVEXApiType.Implementation, "DC_RemoveDeviceRequest", null, "DC_RemoveDeviceResponse", false)]
        bool RemoveDevice([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// Parameterless, and returns a List of DeviceDescription. No argument filters the result
        /// by device type or state, so any filtering has to be done by the caller on the returned
        /// list.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Get devices", "General / Commands", LORRIVEXApiType.Implementation, "DC_GetDevicesRequest", null, "DC_GetDevicesResponse", false)]
        List<DeviceDescription> GetDevices();

        /// <summary>
        /// Same return type and empty parameter list as GetDevices. The wider scope its name
        /// describes is expressed only in the method and request names, not in any parameter, so
        /// the signature alone does not show how its result differs from GetDevices.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Get devices of all clients", "General / Commands", LORRIVEXApiType.Implementation, "DC_GetDevicesOfAllClientsRequest", null, "DC_GetDevicesOfAllClientsResponse", false)]
        List<DeviceDescription> GetDevicesOfAllClients();

        /// <summary>
        /// Void and parameterless, so the caller gets no count or status back from this call. To
        /// see what remains afterwards, a caller can query GetDevices or GetDeviceStates.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Terminate all devices", "General / Commands", LORRIVEXApiType.Implementation, "DC_TerminateAllDevicesRequest", null, "DC_TerminateAllDevicesResponse", false)]
        void TerminateAllDevices();

        /// <summary>
        /// The parameters and defaults match AddFunlineDevice in the same order (port 8000, address
        /// 255, isOnline true), with one extra trailing startReconnectLoop that defaults to false.
        /// The device-type list is the same nine Funline types. Because startReconnectLoop is
        /// appended last, a positional call written for AddFunlineDevice keeps its meaning when
        /// switched to this method, and it gets startReconnectLoop false unless the caller adds it.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Quick init Funline device", "General / Commands", LORRIVEXApiType.Implementation, "DC_QuickInitFunlineDeviceRequest", new[] { "LORRIVEXAccess", "LORRIVEXCash", "LORRIVEXCentral", "LORRIVEXInfo", "LORRIVEXReturn", "LORRIVEXTime", "LORRIVEXVendo", "LORRIVEXVending6100", "LORRIVEXVending6100Trugge" }, "DC_QuickInitFunlineDeviceResponse", false)]
        string QuickInitFunlineDevice(
                                                                          [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device Type", isRequiredParameter : true)]
                                                                          LORRIVEXDeviceType deviceType, 
                                                                          [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Clients data address", isRequiredParameter: true, defaultValue : "192.168.100.255")]
                                                                          string remoteLocation, 
                                                                          [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "New device name/identification", "", "", "", false, "dcdeviceadd")]
                                                                          NewDeviceIdentification newDeviceId = null, 
                                                                          [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "TCP port", "0", "65535", "8000")]
                                                                          int tcpPort = 8000, 
                                                                          [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device address", "", "", "255")]
                                                                          byte address =  255, 
                                                                          [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Is online check", "", "", "true")]
                                                                          bool isOnline = true, 
                                                                          [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Notify to all adapters", "", "", "true")]
                                                                          bool sendNotificationsToAllAdapters = true,
                                                                          [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Start reconnect loop", "", "", "false")]
                                                                          bool startReconnectLoop = false);
        

        /// <summary>
        /// Quick-init for both card readers and the NetWriter shares one request type, so the
        /// parameter list mixes serial fields (comPort, serialNumber, autoScan, masterKey) with
        /// network fields (remoteLocation, tcpPort). The device-type list in the metadata includes
        /// LORRIVEXNetWriter as well as all writer types accepted by AddCardReaderDevice.
        /// remoteLocation defaults to null and tcpPort to 0, so a caller that passes neither gets
        /// those values, not the port defaults used by the other add commands.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Quick init CardReader or NetWriter device", "General / Commands", LORRIVEXApiType.Implementation, "DC_QuickInitCardWriterDeviceRequest", new[] { "LORRIVEXWriter5200", "LORRIVEXWriter5250", "LORRIVEXWriter5300", "LORRIVEXWriter5310", "LORRIVEXWriter5350", "LORRIVEXWriter6000F", "LORRIVEXWriter6000ISO", "LORRIVEXNetWriter" }, "DC_QuickInitCardWriterDeviceResponse", false)]
        string QuickInitCardWriterDevice(
                                                                            [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device Type", isRequiredParameter: true)]
                                                                          LORRIVEXDeviceType deviceType, 
                                                                            [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "New Device name", "", "", "", false, "dcdeviceadd")]
                                                                            NewDeviceIdentification newDeviceId = null,
                                                                            [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "COM Port", "", "", "0")] byte comPort = 0,
                                                                            string serialNumber ="",
                                                                            [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "auto scan", "", "", "false")] bool autoScan = false, 
                                                                            string masterKey = "", 
                                                                            [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "locker segment block", "", "", "4")]
                                                                            byte lockerSegmentBlock = 4,
                                                                            string remoteLocation = null,
                                                                        uint tcpPort = 0,
                                                                        [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Notify to all adapters", "", "", "true")]
                                                                        bool sendNotificationsToAllAdapters = true,
                                                                        [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Start reconnect loop", "", "", "false")]
                                                                        bool startReconnectLoop = false);

        /// <summary>
        /// Unlike AddGATIO055Device, remoteLocation and tcpPort are optional here (null and 0), and
        /// they carry no parameter attribute, so the metadata does not describe them. The
        /// deviceType attribute is the only Device Type attribute in this interface with a default
        /// string, "GATIO055". The last two parameters come in the reverse order of the other
        /// quick-init commands: startReconnectLoop comes before sendNotificationsToAllAdapters. A
        /// positional call copied from QuickInitFunlineDevice would therefore swap the two bools;
        /// named arguments avoid this.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Quick init GATIO055 device", "General / Commands", LORRIVEXApiType.Implementation, "DC_QuickInitGATIO055DeviceRequest", new[] { "GATIO055" }, "DC_QuickInitGATIO055DeviceResponse", false)]
        string QuickInitGATIO055Device(
                                                                       [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device Type", "", "", "GATIO055", isRequiredParameter: true)]
                                                                       LORRIVEXDeviceType deviceType,
                                                                       [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "New Device name", "", "", "", false, "dcdeviceadd")]
                                                                       NewDeviceIdentification newDeviceId = null,
                                                                       string remoteLocation = null,
                                                                       uint tcpPort = 0,
                                                                       [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Start reconnect loop", "", "", "false")]
                                                                       bool startReconnectLoop = false,
                                                                       [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Notify to all adapters", "", "", "true")]
                                                                       bool sendNotificationsToAllAdapters = true);




        /// <summary>
        /// Its signature is identical to RemoveDevice: the same tagged, required IDeviceInformation
        /// argument and a bool result. Callers choose between the two only by name,
        /// DC_QuickRemoveDeviceRequest against DC_RemoveDeviceRequest.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Quick remove device", "General / Commands", LORRIVEXApiType.Implementation, "DC_QuickRemoveDeviceRequest", null, "DC_QuickRemoveDeviceResponse", false)]
        bool QuickRemoveDevice([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// Parameterless, and returns the version as a plain string, so its format is not fixed by
        /// this contract.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Get adapter version", "General / Commands", LORRIVEXApiType.Implementation, "DC_GetAdapterVersionRequest", null, "DC_GetAdapterVersionResponse", false)]
        string GetAdapterVersion();

        /// <summary>
        /// Returns an IEnumerable rather than a List, so a caller that needs a count or an index
        /// must materialize it first. Its attribute's final flag is true, as on the four property
        /// getters; every other command in this interface passes false there.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Get devices states", "General / Commands", LORRIVEXApiType.Implementation, "DC_GetDeviceStatesRequest", null, "DC_GetDeviceStatesResponse", true)]
        IEnumerable<DeviceStateInformation> GetDeviceStates();

        /// <summary>
        /// The name is marked required in the metadata, but the string type sets no limit on length
        /// or content and does not exclude an empty string. Only a void result comes back, so a
        /// caller can confirm the change through GetClientName.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Set client name", "General / Commands", LORRIVEXApiType.Implementation, "DC_SetNameRequest", null, "DC_SetNameResponse", false)]
        void SetClientName([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Name", isRequiredParameter: true)] string name);

        /// <summary>
        /// Parameterless string query. What it returns before any SetClientName call is left to the
        /// implementation.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Get client name", "General / Commands", LORRIVEXApiType.Implementation, "DC_GetNameRequest", null, "DC_GetNameResponse", false)]
        string GetClientName();

        /// <summary>
        /// Takes no device or other argument and returns nothing, so making the request is all the
        /// call conveys. It uses the same POST metadata shape as the other general commands.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Keep alive", "General / Commands", LORRIVEXApiType.Implementation, "DC_KeepAliveRequest", null, "DC_KeepAliveResponse", false)]
        void KeepAlive();

        /// <summary>
        /// First of the Funline group, in category "Funline Devices / Commands", with the same nine
        /// device types as AddFunlineDevice. It returns a bool while StopFunlineDevice returns
        /// void, so only starting reports its outcome directly. startReconnectLoop defaults to
        /// false, as in the quick-init commands.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Start device", "Funline Devices / Commands", LORRIVEXApiType.Implementation, "FL_StartRequest", new[] { "LORRIVEXAccess", "LORRIVEXCash", "LORRIVEXCentral", "LORRIVEXInfo", "LORRIVEXReturn", "LORRIVEXTime", "LORRIVEXVendo", "LORRIVEXVending6100", "LORRIVEXVending6100Trugge" }, "FL_StartResponse", false)]
        bool StartFunlineDevice(
                                                              [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]
                                                              IDeviceInformation device,
                                                              [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Start reconnect loop", "", "", "false")]
                                                              bool startReconnectLoop = false);

        /// <summary>
        /// The return type is void, unlike StopAccessDevice, which returns bool. A stop that does
        /// not succeed can reach the caller only through an exception or through a later query such
        /// as GetDeviceStates.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Stop device", "Funline Devices / Commands", LORRIVEXApiType.Implementation, "FL_StopRequest", new[] { "LORRIVEXAccess", "LORRIVEXCash", "LORRIVEXCentral", "LORRIVEXInfo", "LORRIVEXReturn", "LORRIVEXTime", "LORRIVEXVendo", "LORRIVEXVending6100", "LORRIVEXVending6100Trugge" }, "FL_StopResponse", false)]
        void StopFunlineDevice([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)] IDeviceInformation device);

        /// <summary>
        /// Returns an IFunlinePropertiesSection for the single device passed in, restricted to the
        /// nine Funline types. Its attribute's final flag is true, as with the other property
        /// getters and GetDeviceStates.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Get device properties", "Funline Devices / Commands", LORRIVEXApiType.Implementation, "FL_GetFunlineDevicePropertiesRequest", new[] { "LORRIVEXAccess", "LORRIVEXCash", "LORRIVEXCentral", "LORRIVEXInfo", "LORRIVEXReturn", "LORRIVEXTime", "LORRIVEXVendo", "LORRIVEXVending6100", "LORRIVEXVending6100Trugge" }, "FL_GetFunlineDevicePropertiesResponse", true)]
        IFunlinePropertiesSection GetFunlineDeviceProperties([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// Takes the property by name as a string and the value as an object, so the signature
        /// accepts a value of any type and leaves matching the name and type to the implementation.
        /// All three parameters are marked required in the metadata. Access, NetWriter and card
        /// reader devices repeat this name-plus-object shape.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Set device properties", "Funline Devices / Commands", LORRIVEXApiType.Implementation, "FL_SetFunlineDevicePropertyRequest", new[] { "LORRIVEXAccess", "LORRIVEXCash", "LORRIVEXCentral", "LORRIVEXInfo", "LORRIVEXReturn", "LORRIVEXTime", "LORRIVEXVendo", "LORRIVEXVending6100", "LORRIVEXVending6100Trugge" }, "FL_SetFunlineDevicePropertyResponse", false)]
        void SetFunlineDeviceProperty(
                                                                   [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]
                                                                   IDeviceInformation device, 
                                                                   [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Property name", isRequiredParameter : true)]
                                                                   string propertyName, 
                                                                   [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Value", isRequiredParameter : true)]
                                                                   object value);
        
        /// <summary>
        /// controlType is a nested enum of ReaderStatusLORRIVEXVendoResult. Values sent in JSON
        /// must therefore match members of that enum.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Send command", "Funline Devices / Advanced commands", LORRIVEXApiType.Implementation, "DC_LORRIVEXVendingSendCommandRequest", new[] { "LORRIVEXVendo" }, "DC_LORRIVEXVendingSendCommandResponse", false)]
        bool LORRIVEXVendingSendCommand(
                                                                  [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]
                                                                  IDeviceInformation device, 
                                                                  [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Control type", isRequiredParameter : true)]
                                                                  ReaderStatusLORRIVEXVendoResult.ControlType controlType);

        /// <summary>
        /// Restricted to "LORRIVEXVendo", like LORRIVEXVendingSendCommand, but its request name
        /// uses the FL_ prefix where that command uses DC_. infoType is a nested enum of
        /// ReaderStatusLORRIVEXVendoResult, so values sent in JSON must name members of that enum.
        /// Both the device and infoType are marked required.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Info request", "Funline Devices / Advanced commands", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendingInfoRequest", new[] { "LORRIVEXVendo" }, "FL_LORRIVEXVendingInfoResponse", false)]
        /// <summary>
        /// Send Info request :<br></br> 
        /// In this case the driver calls for an "Extended Status Response". This response exactly 
        /// contains the status data which have already been sent with an "Status Response", - but with complete ID data.
        /// </summary>
        bool LORRIVEXVendingInfoRequest(
                                                [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]
                                                IDeviceInformation device, 
                                                [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Info type", isRequiredParameter : true)]
                                                ReaderStatusLORRIVEXVendoResult.InfoType infoType);
        
        /// <summary>
        /// The Access commands list only "GATecoTime", a type that appears in no other list in this
        /// interface, and not in AddAccessDevice, whose list is null. Unlike StartFunlineDevice,
        /// this method has no startReconnectLoop parameter; the device is its only argument.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Start device", "Access Devices / Commands", LORRIVEXApiType.Implementation, "AC_StartRequest", new[] { "GATecoTime" }, "AC_StartResponse", false)]
        bool StartAccessDevice([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// Returns a bool, so, unlike StopFunlineDevice, the outcome of stopping comes back
        /// directly. It is restricted to "GATecoTime", like the rest of the Access group.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Stop device", "Access Devices / Commands", LORRIVEXApiType.Implementation, "AC_StopRequest", new[] { "GATecoTime" }, "AC_StopResponse", false)]
        bool StopAccessDevice([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// Returns an IAccessPropertiesSection for one "GATecoTime" device. The final flag is true,
        /// as with the other property getters.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Get device properties", "Access Devices / Commands", LORRIVEXApiType.Implementation, "AC_GetAccessDevicePropertiesRequest", new[] { "GATecoTime" }, "AC_GetAccessDevicePropertiesResponse", true)]
        IAccessPropertiesSection GetAccessDeviceProperties([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// Same name-plus-object shape as SetFunlineDeviceProperty, restricted to "GATecoTime". The
        /// signature does not check the value's type against the named property, and all three
        /// parameters are required.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Set device properties", "Access Devices / Commands", LORRIVEXApiType.Implementation, "AC_SetAccessDevicePropertyRequest", new[] { "GATecoTime" }, "AC_SetAccessDevicePropertyResponse", false)]
        void SetAccessDeviceProperty(
                                                                  [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]
                                                                  IDeviceInformation device, 
                                                                  [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Property name", isRequiredParameter : true)]
                                                                  string propertyName, 
                                                                  [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Value", isRequiredParameter : true)]
                                                                  object value);

        /// <summary>
        /// Returns an INetWriterPropertiesSection and is restricted to "LORRIVEXNetWriter". That
        /// type is the only one AddNetWriterDevice accepts, and it is also the extra type in
        /// QuickInitCardWriterDevice's list.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Get device properties", "NetWriters / Commands", LORRIVEXApiType.Implementation, "NW_GetNetWriterPropertiesRequest", new[] { "LORRIVEXNetWriter" }, "NW_GetNetWriterPropertiesResponse", true)]
        INetWriterPropertiesSection GetNetWriterProperties([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// Same name-plus-object shape as the other property setters, limited to
        /// "LORRIVEXNetWriter". The value is typed as object, so the signature accepts a value of
        /// any type.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Set device properties", "NetWriters / Commands", LORRIVEXApiType.Implementation, "NW_SetNetWriterPropertyRequest", new[] { "LORRIVEXNetWriter" }, "NW_SetNetWriterPropertyResponse", false)]
        void SetNetWriterProperty(
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]
                                                               IDeviceInformation device, 
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Property name", isRequiredParameter : true)]
                                                               string propertyName, 
                                                               [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Value", isRequiredParameter : true)]
                                                               object value);


        /// <summary>
        /// NetWriters use open and close rather than start and stop. Like StartFunlineDevice, this
        /// method takes startReconnectLoop with a default of false, while OpenCardReaderDevice has
        /// no such parameter. It returns a bool.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Open device", "NetWriters / Commands", LORRIVEXApiType.Implementation, "NW_OpenDeviceRequest", new[] { "LORRIVEXNetWriter" }, "NW_OpenDeviceResponse", false)]
        bool OpenNetWriterDevice(
                                                              [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]
                                                              IDeviceInformation device,
                                                              [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Start reconnect loop", "", "", "false")]
                                                              bool startReconnectLoop = false);

        /// <summary>
        /// Mirrors OpenNetWriterDevice, with the device as its only argument and a bool result. It
        /// takes no reconnect flag.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Close device", "NetWriters / Commands", LORRIVEXApiType.Implementation, "NW_CloseDeviceRequest", new[] { "LORRIVEXNetWriter" }, "NW_CloseDeviceResponse", false)]
        bool CloseNetWriterDevice([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// Card reader open and close use the seven writer types that AddCardReaderDevice accepts,
        /// without LORRIVEXNetWriter.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Open device", "Card Readers / Commands", LORRIVEXApiType.Implementation, "CR_OpenDeviceRequest", new[] { "LORRIVEXWriter5200", "LORRIVEXWriter5250", "LORRIVEXWriter5300", "LORRIVEXWriter5310", "LORRIVEXWriter5350", "LORRIVEXWriter6000F", "LORRIVEXWriter6000ISO" }, "CR_OpenDeviceResponse", false)]
        bool OpenCardReaderDevice([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// Uses the same seven writer types as OpenCardReaderDevice and returns a bool. Like the
        /// open command, it takes only the device.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Close device", "Card Readers / Commands", LORRIVEXApiType.Implementation, "CR_CloseDeviceRequest", new[] { "LORRIVEXWriter5200", "LORRIVEXWriter5250", "LORRIVEXWriter5300", "LORRIVEXWriter5310", "LORRIVEXWriter5350", "LORRIVEXWriter6000F", "LORRIVEXWriter6000ISO" }, "CR_CloseDeviceResponse", false)]
        bool CloseCardReaderDevice([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// Returns an ICardReaderPropertiesSection for one of the seven writer types. The final
        /// flag is true, as with the other property getters.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Get device properties", "Card Readers / Commands", LORRIVEXApiType.Implementation, "CR_GetCardReaderPropertiesRequest", new[] { "LORRIVEXWriter5200", "LORRIVEXWriter5250", "LORRIVEXWriter5300", "LORRIVEXWriter5310", "LORRIVEXWriter5350", "LORRIVEXWriter6000F", "LORRIVEXWriter6000ISO" }, "CR_GetCardReaderPropertiesResponse", true)]
        ICardReaderPropertiesSection GetCardReaderProperties([LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]IDeviceInformation device);

        /// <summary>
        /// The display name is singular, "Set device property", while the other groups use "Set
        /// device properties". The parameter shape is the same: the device, a property name and an
        /// object value, all required.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Set device property", "Card Readers / Commands", LORRIVEXApiType.Implementation, "CR_SetCardReaderPropertyRequest", new[] { "LORRIVEXWriter5200", "LORRIVEXWriter5250", "LORRIVEXWriter5300", "LORRIVEXWriter5310", "LORRIVEXWriter5350", "LORRIVEXWriter6000F", "LORRIVEXWriter6000ISO" }, "CR_SetCardReaderPropertyResponse", false)]
        void SetCardReaderProperty(
                                                                [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Device", "", "", "", false, "dcdevicecommand", isRequiredParameter : true)]
                                                                IDeviceInformation device, 
                                                                [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Property name", isRequiredParameter : true)]
                                                                string propertyName, 
                                                                [LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation.BodyParameter, "Value", isRequiredParameter : true)]
                                                                object value);

        /*
         * All devices operations 
         */

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Scan devices", "General / Commands", LORRIVEXApiType.Implementation, "DC_ScanDevicesRequest", null, "DC_ScanDevicesResponse", false)]
        void ScanDevices(int networkScanTimeout, string subnetMask, bool useAllNetworkInterfaces);

        /// <summary>
        /// Takes the same three parameters as ScanDevices and is also void, so the two differ in
        /// this contract only by name and request type. Neither method returns a Task or the
        /// devices it finds, so results do not come back from the call itself. None of the three
        /// parameters carries a parameter attribute, so the metadata gives them no label, default
        /// or required flag. The signature does not state the unit of networkScanTimeout.
        /// </summary>
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Post, "Scan devices ASYNC", "General / Commands", LORRIVEXApiType.Implementation, "DC_ScanDevicesASYNCRequest", null, "DC_ScanDevicesASYNCResponse", false)]
        void ScanDevicesAsync(int networkScanTimeout, string subnetMask, bool useAllNetworkInterfaces);
    }
}
