// Stand-in for the LORRIVEX access engine host, so that the adapter can run here: it loads adapters
// and keeps devices in memory. It drives no real device and sends nothing over a network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using LORRIVEX.Comms.AccessEngine.Configuration;
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.AccessEngine.Data.Enums;
using LORRIVEX.Comms.AccessEngine.Data.SpecificInterfaces;
using LORRIVEX.Logging;

namespace LORRIVEX.Comms.AccessEngine
{
    public class AccessEngine : IAccessEngine
    {
        private readonly List<IAccessEngineAdapter> _adapters = new List<IAccessEngineAdapter>();
        private readonly List<ManagedDevice> _devices = new List<ManagedDevice>();

        public AccessEngine()
        {
            this.FunlineCommandsSection = new FunlineCommandsSection(this);
            this.CardReaderCommandsSection = new CardReaderCommandsSection(this);
            this.NetWriterCommandsSection = new NetWriterCommandsSection(this);
            this.AccessCommandsSection = new AccessCommandsSection(this);
            this.GATIO055CommandsSection = new GATIO055CommandsSection(this);
            this.ConfigurationCommandsSection = new ConfigurationCommandsSection(this);
        }

        /// <summary>
        /// The one engine of the process.
        /// </summary>
        public static AccessEngine Instance { get; } = new AccessEngine();

        public IFunlineCommandsSection FunlineCommandsSection { get; private set; }
        public ICardReaderCommandsSection CardReaderCommandsSection { get; private set; }
        public INetWriterCommandsSection NetWriterCommandsSection { get; private set; }
        public IAccessCommandsSection AccessCommandsSection { get; private set; }
        public IGATIO055CommandsSection GATIO055CommandsSection { get; private set; }
        public IConfigurationCommandsSection ConfigurationCommandsSection { get; private set; }

        internal IEnumerable<IAccessEngineAdapter> Adapters
        {
            get { lock (this._adapters) { return this._adapters.ToList(); } }
        }

        public IEnumerable<IDeviceInformation> ManagedDevices
        {
            get { lock (this._devices) { return this._devices.ToList(); } }
        }

        /// <summary>
        /// Initializes and starts the adapter; an adapter that does not support interface version
        /// 3.0.0.0 is refused.
        /// </summary>
        public bool LoadAdapter(IAccessEngineAdapter adapter)
        {
            adapter.Initialize(Guid.NewGuid(), this);
            if (!adapter.SupportsInterfaceVersion(new Version(3, 0, 0, 0)))
            {
                ApplicationLogger.LogError("The adapter " + adapter.GetType().Name + " does not support interface version 3.0.0.0 and is not loaded.");
                return false;
            }
            adapter.Start();
            lock (this._adapters)
            {
                this._adapters.Add(adapter);
            }
            return true;
        }

        public IDeviceInformation CreateFunlineDevice(Enum deviceType, string ownerClientName, string remoteLocation, int tcpPort, byte address, bool isOnline)
        {
            var device = new ManagedDevice(ManagedDeviceType.Funline, deviceType, ownerClientName, remoteLocation, tcpPort);
            device.FunlineDeviceExtension = new FunlineDeviceExtension { RemoteLocation = remoteLocation, TcpPort = tcpPort };
            device.FunlinePropertiesSection = new FunlinePropertiesSection();
            return device;
        }

        public IDeviceInformation CreateAccessDevice(Enum deviceType, string ownerClientName, string remoteLocation, int tcpPort, byte address, bool useFIUIdentification)
        {
            var device = new ManagedDevice(ManagedDeviceType.Access, deviceType, ownerClientName, remoteLocation, tcpPort);
            device.AccessDeviceExtension = new AccessDeviceExtension { IpAddress = IPAddress.Parse(remoteLocation), TcpPort = tcpPort };
            device.AccessPropertiesSection = new AccessPropertiesSection();
            return device;
        }

        public IDeviceInformation CreateCardReaderDevice(Enum deviceType, string ownerClientName, byte comPort, string serialNumber, bool autoScan, string masterKey, byte lockerSegmentBlock)
        {
            var device = new ManagedDevice(ManagedDeviceType.CardReaderGADC, deviceType, ownerClientName, null, comPort);
            device.CardReaderPropertiesSection = new CardReaderPropertiesSection(serialNumber) { LockerSegmentBlock = lockerSegmentBlock };
            return device;
        }

        public IDeviceInformation CreateNetWriterDevice(Enum deviceType, string ownerClientName, string remoteLocation, uint tcpPort, string serialNumber)
        {
            var device = new ManagedDevice(ManagedDeviceType.NetWriter, deviceType, ownerClientName, remoteLocation, (int)tcpPort);
            device.NetWriterDeviceExtension = new NetWriterDeviceExtension { RemoteLocation = remoteLocation, RemotePort = tcpPort };
            device.NetWriterPropertiesSection = new NetWriterPropertiesSection(serialNumber);
            return device;
        }

        public IDeviceInformation CreateGATIO055Device(Enum deviceType, string ownerClientName, string remoteLocation, uint tcpPort)
        {
            var device = new ManagedDevice(ManagedDeviceType.GATIO055, deviceType, ownerClientName, remoteLocation, (int)tcpPort);
            device.GATIO055PropertiesSection = new GATIO055PropertiesSection();
            return device;
        }

        public IDeviceInformation CreateMobileDevice(string ownerClientName)
        {
            return new ManagedDevice(ManagedDeviceType.Mobile, null, ownerClientName, null, 0);
        }

        /// <summary>
        /// Gives the device its id and manages it; false when the id is taken.
        /// </summary>
        public bool AddManagedDevice(Guid adapterId, IDeviceInformation device, string uniqueId)
        {
            lock (this._devices)
            {
                var managedDevice = (ManagedDevice)device;
                if (this.Find(uniqueId) != null)
                {
                    return false;
                }
                managedDevice.UniqueId = uniqueId;
                this._devices.Add(managedDevice);
                return true;
            }
        }

        public bool RemoveManagedDevice(IDeviceInformation device)
        {
            lock (this._devices)
            {
                var managedDevice = (ManagedDevice)device;
                managedDevice.Started = false;
                return this._devices.Remove(managedDevice);
            }
        }

        public IDeviceInformation GetDeviceInformationByUniqueId(string uniqueId)
        {
            lock (this._devices)
            {
                return this.Find(uniqueId);
            }
        }

        /// <summary>
        /// Stops and removes every device of the owner.
        /// </summary>
        public void TerminateAll(bool force, string ownerClientName)
        {
            lock (this._devices)
            {
                foreach (var device in this.OwnedBy(ownerClientName))
                {
                    device.Started = false;
                    this._devices.Remove(device);
                }
            }
        }

        public void StopOwnedDevices(string ownerClientName)
        {
            lock (this._devices)
            {
                this.OwnedBy(ownerClientName).ForEach(x => x.Started = false);
            }
        }

        public void RestartOwnedDevices(string ownerClientName)
        {
            lock (this._devices)
            {
                this.OwnedBy(ownerClientName).ForEach(x => x.Started = true);
            }
        }

        /// <summary>
        /// Marks a managed device started or stopped; returns false for a device that is not
        /// managed, and when stopping a device that was not started.
        /// </summary>
        internal bool SetStarted(IDeviceInformation device, bool started)
        {
            lock (this._devices)
            {
                var managedDevice = device as ManagedDevice;
                if (managedDevice == null || !this._devices.Contains(managedDevice) || (!started && !managedDevice.Started))
                {
                    return false;
                }
                managedDevice.Started = started;
                return true;
            }
        }

        private ManagedDevice Find(string uniqueId)
        {
            return uniqueId == null ? null : this._devices.FirstOrDefault(x => string.Equals(x.UniqueId, uniqueId, StringComparison.OrdinalIgnoreCase));
        }

        private List<ManagedDevice> OwnedBy(string ownerClientName)
        {
            return this._devices.Where(x => string.Equals(x.OwnerClientName, ownerClientName, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }

    /// <summary>
    /// A device of the engine: it holds what it was created with.
    /// </summary>
    internal class ManagedDevice : IDeviceInformation
    {
        public ManagedDevice(ManagedDeviceType deviceType, Enum model, string ownerClientName, string remoteLocation, int port)
        {
            this.DeviceType = deviceType;
            this.Model = model;
            this.OwnerClientName = ownerClientName;
            this.RemoteLocation = remoteLocation;
            this.Port = port;
        }

        public string UniqueId { get; internal set; }
        public string OwnerClientName { get; private set; }
        public ManagedDeviceType DeviceType { get; private set; }
        public Enum Model { get; set; }
        public bool SendNotificationsToAllAdapters { get; set; }
        public FunlineDeviceExtension FunlineDeviceExtension { get; internal set; }
        public AccessDeviceExtension AccessDeviceExtension { get; internal set; }
        public NetWriterDeviceExtension NetWriterDeviceExtension { get; internal set; }
        public IFunlinePropertiesSection FunlinePropertiesSection { get; internal set; }
        public IAccessPropertiesSection AccessPropertiesSection { get; internal set; }
        public INetWriterPropertiesSection NetWriterPropertiesSection { get; internal set; }
        public ICardReaderPropertiesSection CardReaderPropertiesSection { get; internal set; }
        public IGATIO055PropertiesSection GATIO055PropertiesSection { get; internal set; }

        internal string RemoteLocation { get; private set; }
        internal int Port { get; private set; }
        internal bool Started { get; set; }
    }
}

namespace LORRIVEX.Comms.AccessEngine.Data
{
    public interface IAccessEngine
    {
        IFunlineCommandsSection FunlineCommandsSection { get; }
        ICardReaderCommandsSection CardReaderCommandsSection { get; }
        INetWriterCommandsSection NetWriterCommandsSection { get; }
        IAccessCommandsSection AccessCommandsSection { get; }
        IGATIO055CommandsSection GATIO055CommandsSection { get; }
        IConfigurationCommandsSection ConfigurationCommandsSection { get; }
        IEnumerable<IDeviceInformation> ManagedDevices { get; }

        IDeviceInformation CreateFunlineDevice(Enum deviceType, string ownerClientName, string remoteLocation, int tcpPort, byte address, bool isOnline);
        IDeviceInformation CreateAccessDevice(Enum deviceType, string ownerClientName, string remoteLocation, int tcpPort, byte address, bool useFIUIdentification);
        IDeviceInformation CreateCardReaderDevice(Enum deviceType, string ownerClientName, byte comPort, string serialNumber, bool autoScan, string masterKey, byte lockerSegmentBlock);
        IDeviceInformation CreateNetWriterDevice(Enum deviceType, string ownerClientName, string remoteLocation, uint tcpPort, string serialNumber);
        IDeviceInformation CreateGATIO055Device(Enum deviceType, string ownerClientName, string remoteLocation, uint tcpPort);
        IDeviceInformation CreateMobileDevice(string ownerClientName);
        bool AddManagedDevice(Guid adapterId, IDeviceInformation device, string uniqueId);
        bool RemoveManagedDevice(IDeviceInformation device);
        IDeviceInformation GetDeviceInformationByUniqueId(string uniqueId);
        void TerminateAll(bool force, string ownerClientName);
    }

    /// <summary>
    /// What the engine calls on an adapter that it loads.
    /// </summary>
    public interface IAccessEngineAdapter
    {
        IAccessEventsSection AccessEventSection { get; }
        ICardReaderEventsSection CardReaderEventSection { get; }
        INetWriterEventsSection NetWriterEventSection { get; }
        IFunlineEventsSection FunlineEventSection { get; }
        IConfigurationEventsSection ConfigurationEventsSection { get; }
        IMobileEventsSection MobileEventsSection { get; }
        IGATIO055EventsSection GATIO055EventsSection { get; }
        string GeneralConfiguration { get; }

        AdapterResult Initialize(Guid uniqueId, IAccessEngine accessEngine);
        bool SupportsInterfaceVersion(Version interfaceVersion);
        void Start();
        AdapterResult UpdateGeneralConfiguration(string updatedConfiguration);
        IEnumerable<DeviceStateInformation> GetDeviceStates();
    }

    public interface IDeviceInformation
    {
        string UniqueId { get; }
        string OwnerClientName { get; }
        ManagedDeviceType DeviceType { get; }
        Enum Model { get; set; }
        bool SendNotificationsToAllAdapters { get; set; }
        FunlineDeviceExtension FunlineDeviceExtension { get; }
        AccessDeviceExtension AccessDeviceExtension { get; }
        NetWriterDeviceExtension NetWriterDeviceExtension { get; }
        IFunlinePropertiesSection FunlinePropertiesSection { get; }
        IAccessPropertiesSection AccessPropertiesSection { get; }
        INetWriterPropertiesSection NetWriterPropertiesSection { get; }
        ICardReaderPropertiesSection CardReaderPropertiesSection { get; }
        IGATIO055PropertiesSection GATIO055PropertiesSection { get; }
    }

    public enum ManagedDeviceType
    {
        Funline,
        FunlineMultiplexer,
        FunlineMultiplexerHTTP,
        FunlineMultiplexerWebsocket,
        FunlineVirtual,
        Funline485_4W,
        Guard3CommController,
        Guard3CommControllerWebsocket,
        FunlineDirectAnalyze,
        Access,
        CardReaderGADC,
        CardReaderGADC_MH,
        CardReaderGADC_MH_AR12_no_conf,
        CardReaderGADC_MH_AR12_w_conf,
        CardReaderGADC_MH_MOD_SEC,
        CardReaderGADC_MH_MOD_SEC_w_conf,
        LORRIVEX_NFC,
        NetWriter,
        GATIO055,
        Mobile,
    }

    public class AdapterResult
    {
        public AdapterResult(bool success, int resultCode, string resultDescription)
        {
            this.Success = success;
            this.ResultDescription = resultDescription;
        }

        public bool Success { get; set; }
        public string ResultDescription { get; set; }
    }

    public class DeviceStateInformation
    {
        public string DeviceUniqueId { get; set; }
        public DeviceState State { get; set; }
        public string CustomStateDescription { get; set; }
    }
}

namespace LORRIVEX.Comms.AccessEngine.Data.Enums
{
    public enum DeviceState
    {
        Offline,
        Online,
    }
}
