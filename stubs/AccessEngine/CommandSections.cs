// Stand-in for the engine host's command sections, so that the adapter can run here: starting,
// stopping and scanning only change or read the engine's in-memory devices. The API attributes sit
// on the interfaces, so that each command is found once.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.AccessEngine.Data.SpecificInterfaces;
using LORRIVEX.Comms.DeviceScanner;
using LORRIVEX.Utils.Attributes;
using LORRIVEX.Utils.Enums;

namespace LORRIVEX.Comms.AccessEngine.Data
{
    public interface IFunlineCommandsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Start device", "Engine / Funline", LORRIVEXApiType.Implementation, "FL_EngineStartRequest")]
        bool Start(IDeviceInformation device);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Stop device", "Engine / Funline", LORRIVEXApiType.Implementation, "FL_EngineStopRequest")]
        bool Stop(IDeviceInformation device);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Start reconnecting", "Engine / Funline", LORRIVEXApiType.Implementation, "FL_EngineStartReconnectingRequest")]
        bool StartReconnecting(IDeviceInformation device);
    }

    public interface ICardReaderCommandsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Open device", "Engine / Card reader", LORRIVEXApiType.Implementation, "CR_EngineOpenDeviceRequest")]
        bool OpenDevice(IDeviceInformation device);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Close device", "Engine / Card reader", LORRIVEXApiType.Implementation, "CR_EngineCloseDeviceRequest")]
        bool CloseDevice(IDeviceInformation device);
    }

    public interface INetWriterCommandsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Open device", "Engine / NetWriter", LORRIVEXApiType.Implementation, "NW_EngineOpenDeviceRequest")]
        bool OpenDevice(IDeviceInformation device, bool reconnect);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Close device", "Engine / NetWriter", LORRIVEXApiType.Implementation, "NW_EngineCloseDeviceRequest")]
        bool CloseDevice(IDeviceInformation device);
    }

    public interface IAccessCommandsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Start device", "Engine / Access", LORRIVEXApiType.Implementation, "AC_EngineStartRequest")]
        bool Start(IDeviceInformation device);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Stop device", "Engine / Access", LORRIVEXApiType.Implementation, "AC_EngineStopRequest")]
        bool Stop(IDeviceInformation device);
    }

    public interface IConfigurationCommandsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Scan devices", "Engine / Configuration", LORRIVEXApiType.Implementation, "DC_EngineScanDevicesRequest")]
        void ScanDevices(int networkScanTimeout, string subnetMask, bool useAllNetworkInterfaces);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Scan devices in the background", "Engine / Configuration", LORRIVEXApiType.Implementation, "DC_EngineScanDevicesAsyncRequest")]
        void ScanDevicesAsync(int networkScanTimeout, string subnetMask, bool useAllNetworkInterfaces);
    }

    public interface IMobileCommandsSection
    {
    }
}

namespace LORRIVEX.Comms.AccessEngine.Data.SpecificInterfaces
{
    public interface IGATIO055CommandsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "Start device", "Engine / GATIO055", LORRIVEXApiType.Implementation, "IO_EngineStartDeviceRequest")]
        bool StartDevice(IDeviceInformation device, bool reconnect);
    }
}

namespace LORRIVEX.Comms.AccessEngine
{
    public class FunlineCommandsSection : IFunlineCommandsSection
    {
        private readonly AccessEngine _engine;

        internal FunlineCommandsSection(AccessEngine engine) { this._engine = engine; }

        public bool Start(IDeviceInformation device) { return this._engine.SetStarted(device, true); }
        public bool Stop(IDeviceInformation device) { return this._engine.SetStarted(device, false); }
        public bool StartReconnecting(IDeviceInformation device) { return this._engine.SetStarted(device, true); }
    }

    public class CardReaderCommandsSection : ICardReaderCommandsSection
    {
        private readonly AccessEngine _engine;

        internal CardReaderCommandsSection(AccessEngine engine) { this._engine = engine; }

        public bool OpenDevice(IDeviceInformation device) { return this._engine.SetStarted(device, true); }
        public bool CloseDevice(IDeviceInformation device) { return this._engine.SetStarted(device, false); }
    }

    public class NetWriterCommandsSection : INetWriterCommandsSection
    {
        private readonly AccessEngine _engine;

        internal NetWriterCommandsSection(AccessEngine engine) { this._engine = engine; }

        public bool OpenDevice(IDeviceInformation device, bool reconnect) { return this._engine.SetStarted(device, true); }
        public bool CloseDevice(IDeviceInformation device) { return this._engine.SetStarted(device, false); }
    }

    public class AccessCommandsSection : IAccessCommandsSection
    {
        private readonly AccessEngine _engine;

        internal AccessCommandsSection(AccessEngine engine) { this._engine = engine; }

        public bool Start(IDeviceInformation device) { return this._engine.SetStarted(device, true); }
        public bool Stop(IDeviceInformation device) { return this._engine.SetStarted(device, false); }
    }

    public class GATIO055CommandsSection : IGATIO055CommandsSection
    {
        private readonly AccessEngine _engine;

        internal GATIO055CommandsSection(AccessEngine engine) { this._engine = engine; }

        public bool StartDevice(IDeviceInformation device, bool reconnect) { return this._engine.SetStarted(device, true); }
    }
}

namespace LORRIVEX.Comms.AccessEngine.Configuration
{
    /// <summary>
    /// A scan finds the engine's own managed devices that have a network address.
    /// </summary>
    public class ConfigurationCommandsSection : IConfigurationCommandsSection
    {
        private readonly AccessEngine _engine;

        internal ConfigurationCommandsSection(AccessEngine engine) { this._engine = engine; }

        public void ScanDevices(int networkScanTimeout, string subnetMask, bool useAllNetworkInterfaces)
        {
            var foundDevices = this.FindDevices();
            foreach (var adapter in this._engine.Adapters)
            {
                adapter.ConfigurationEventsSection.DevicesFoundNotification(foundDevices);
            }
        }

        public void ScanDevicesAsync(int networkScanTimeout, string subnetMask, bool useAllNetworkInterfaces)
        {
            Task.Run(() =>
            {
                foreach (var foundDevice in this.FindDevices())
                {
                    foreach (var adapter in this._engine.Adapters)
                    {
                        adapter.ConfigurationEventsSection.SingleDeviceFoundNotification(foundDevice);
                    }
                }
            });
        }

        private List<DeviceConfiguration> FindDevices()
        {
            return this._engine.ManagedDevices.Cast<ManagedDevice>()
                .Where(x => !string.IsNullOrEmpty(x.RemoteLocation))
                .Select(x => new DeviceConfiguration { RemoteLocation = x.RemoteLocation, Port = x.Port })
                .ToList();
        }
    }
}

namespace LORRIVEX.Comms.DeviceScanner
{
    public class DeviceConfiguration
    {
        public string RemoteLocation { get; set; }
        public int Port { get; set; }
    }
}
