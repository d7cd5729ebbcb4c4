/*
 * Handles configuration event callbacks. Read, save and time-sync notifications are accepted and
 * ignored. The two device-scan callbacks forward their results to ServerEventProcessor as
 * notifications: each sends its own method name, found by reflection, as the event name and
 * DirectConnectExtendedCommands's type name as the section. The found device or devices are
 * wrapped in a holder class whose single property is the payload.
 */
using System.Collections.Generic;
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.AccessEngine.Data.Configuration;
using System.Xml.Serialization;
using LORRIVEX.Framework.CommunicationInterfaces;
using LORRIVEX.Comms.Devices.FunLine;
using LORRIVEX.Direct.Connect.Commands;
using Newtonsoft.Json;
using System.Reflection;
using LORRIVEX.Framework;
using LORRIVEX.Comms.DeviceScanner;
using LORRIVEX.Comms.Devices;
using LORRIVEX.Comms.Devices.G7;

namespace LORRIVEX.JsonAdapter.SpecificDeviceHandling
{
    public class ConfigurationEventsSection : IConfigurationEventsSection
    {
        /// <summary>
        /// Nothing is forwarded for this or the next two callbacks.
        /// </summary>
        public void ConfigurationReadNotification(IDeviceInformation sender, ConfigurationReadEventArgs args)
        {
            
        }

        public void ConfigurationSavedNotification(IDeviceInformation sender)
        {
        }

        public void TimeSynchronizedNotification(IDeviceInformation sender)
        {
        }

        public void DevicesFoundNotification(List<DeviceConfiguration> foundDevices)
        {
            var data = new ManyDevicesHolder { Devices = foundDevices };
            // The event name sent is "DevicesFoundNotification", so renaming this method changes
            // what is sent. Null is passed where the other sections pass the sending device.
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(DirectConnectExtendedCommands).Name, null, data);
        }

        public void SingleDeviceFoundNotification(DeviceConfiguration foundDevice)
        {
            var data = new OneDeviceHolder { Device = foundDevice };
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(DirectConnectExtendedCommands).Name, null, data);
        }
    }
    /// <summary>
    /// The found list travels under the property name Devices; OneDeviceHolder does the same with
    /// Device for a single result.
    /// </summary>
    public class ManyDevicesHolder
    {
        public List<DeviceConfiguration> Devices { get; set; }
    }
    public class OneDeviceHolder
    {
        public DeviceConfiguration Device { get; set; }
    }
}
