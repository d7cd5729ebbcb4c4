// Stand-in for the engine host's device extensions and properties sections, so that the adapter
// can run here: each section has the members the adapter names and at most two plain settings.
using System.Net;
using LORRIVEX.Comms.AccessEngine.Data.SpecificInterfaces;
using LORRIVEX.Comms.Devices.DataCarriers;

namespace LORRIVEX.Comms.AccessEngine.Data
{
    public class FunlineDeviceExtension
    {
        public string RemoteLocation { get; set; }
        public int TcpPort { get; set; }
    }

    public class AccessDeviceExtension
    {
        public IPAddress IpAddress { get; set; }
        public int TcpPort { get; set; }
    }

    public class NetWriterDeviceExtension
    {
        public string RemoteLocation { get; set; }
        public uint RemotePort { get; set; }
    }

    public interface IFunlinePropertiesSection
    {
        bool SendingPrice { get; set; }
    }

    public interface IAccessPropertiesSection
    {
    }

    public interface ICardReaderPropertiesSection
    {
        LockerInfo LockerSegment { get; set; }
    }

    public interface INetWriterPropertiesSection
    {
        LockerInfo LockerSegment { get; set; }
    }

    public class FunlinePropertiesSection : IFunlinePropertiesSection
    {
        public bool SendingPrice { get; set; }
        public int DisplayTime { get; set; } = 5;
        public string FirmwareVersion { get { return "1.0"; } }
    }

    public class AccessPropertiesSection : IAccessPropertiesSection
    {
        public int DoorOpenTime { get; set; } = 3;
        public string FirmwareVersion { get { return "1.0"; } }
    }

    public class CardReaderPropertiesSection : ICardReaderPropertiesSection
    {
        public CardReaderPropertiesSection(string serialNumber) { this.SerialNumber = serialNumber; }

        public LockerInfo LockerSegment { get; set; }
        public byte LockerSegmentBlock { get; set; }
        public string SerialNumber { get; }
    }

    public class NetWriterPropertiesSection : INetWriterPropertiesSection
    {
        public NetWriterPropertiesSection(string serialNumber) { this.SerialNumber = serialNumber; }

        public LockerInfo LockerSegment { get; set; }
        public int ReadInterval { get; set; } = 500;
        public string SerialNumber { get; }
    }
}

namespace LORRIVEX.Comms.AccessEngine.Data.SpecificInterfaces
{
    public interface IGATIO055PropertiesSection
    {
    }

    public class GATIO055PropertiesSection : IGATIO055PropertiesSection
    {
        public int PulseTime { get; set; } = 100;
    }
}

namespace LORRIVEX.Comms.Devices.DataCarriers
{
    public class LockerInfo { }
    public class MifareLockerInfo : LockerInfo { }
    public class LegicLockerInfo : LockerInfo { }
    public class LegicAdvantLockerInfo : LockerInfo { }
    public class ISOLockerInfo : LockerInfo { }
}
