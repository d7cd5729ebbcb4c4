/*
 * Connects the access engine host to a JSON service. The host calls Initialize to hand over the
 * engine and an id, then Start, which passes this adapter to JsonService. General configuration is
 * read and written through JsonConfiguration, and a successful update re-initializes the service.
 * Internal device callbacks keep a per-device state list that GetDeviceStates exposes to the host.
 * Terminal-level configuration is not supported, so its members return fixed empty values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.AccessEngine.Data.Enums;
using LORRIVEX.Logging;
using LORRIVEX.JsonAdapter.SpecificDeviceHandling;
using System.Configuration;

namespace LORRIVEX.JsonAdapter
{

    /// <summary>
    /// Json provider without any devices types
    /// </summary>
    public class JsonAdapter : IAccessEngineAdapter, IDisposable
    {
        /// <summary>
        /// Set by Initialize and null until then.
        /// </summary>
        public IAccessEngine AccessEngine { get; private set; }

        public IAccessEventsSection AccessEventSection { get; private set; }

        /// <summary>
        /// Set by Initialize; it stays Guid.Empty until then.
        /// </summary>
        public Guid AdapterId { get; private set; }
        public bool AllowsGeneralConfiguration { get { return true; } }
        public bool AllowsTerminalConfiguration { get { return false; } }

        public ICardReaderEventsSection CardReaderEventSection { get; private set; }

        public INetWriterEventsSection NetWriterEventSection { get; private set; }

        public IFunlineEventsSection FunlineEventSection { get; private set; }

        public IConfigurationEventsSection ConfigurationEventsSection { get; private set; }

        public IMobileEventsSection MobileEventsSection { get; private set; }

        public IGATIO055EventsSection GATIO055EventsSection { get; private set; }

        /// <summary>
        /// Returns the stored configuration XML with its password in plain text, and
        /// UpdateGeneralConfiguration expects it back in that form and re-encrypts it.
        /// </summary>
        public string GeneralConfiguration { get { return JsonConfiguration.GeneralConfigurationXml; } }

        public string GeneralConfigurationHelpText { get; private set; }
        public string TerminalConfiguration { get { return string.Empty; } }
        public string TerminalConfigurationHelpText { get { return string.Empty; } }
        /// <summary>
        /// No terminal prototypes are offered, and callers receive null, not an empty dictionary.
        /// </summary>
        public Dictionary<string, string> TerminalPrototypes { get { return null; } }
        protected ApplicationSettingsBase ApplicationSettings { get; private set; }
        /// <summary>
        /// Holds one entry per device UniqueId. OnDeviceAdding refuses duplicates, which lets the
        /// other callbacks use SingleOrDefault without it throwing on a second match.
        /// </summary>
        private LinkedList<DeviceStateInformation> _deviceStates = new LinkedList<DeviceStateInformation>();

        /// <summary>
        /// Each event section is created once here, so its getter returns the same object for the
        /// adapter's whole life.
        /// </summary>
        public JsonAdapter()
        {
            AccessEventSection = new AccessEventsSection();
            FunlineEventSection = new FunlineEventsSection();
            CardReaderEventSection = new CardReaderEventsSection();
            MobileEventsSection = new MobileEventsSection();
            ConfigurationEventsSection = new ConfigurationEventsSection();
            NetWriterEventSection = new NetWriterEventsSection();
            GATIO055EventsSection = new GATIO055EventsSection();
            GeneralConfigurationHelpText = "This is a general configuration for JsonAdapter";
        }

        public void CommunicationDebug(IDeviceInformation device, bool incoming, string data)
        {
            //
            // Do nothing but implement the interface since we do not need
            // to read otherwise inaccessible data
            //
        }


        /// <summary>
        /// Left empty: a closed connection does not change the device's entry in _deviceStates.
        /// </summary>
        public void ConnectionClosed(IDeviceInformation device)
        {

        }

        /// <summary>
        /// Only records the engine and id and always reports success with code 0. The service is
        /// not started until Start.
        /// </summary>
        public AdapterResult Initialize(Guid uniqueId, IAccessEngine accessEngine)
        {
            AccessEngine = accessEngine;
            AdapterId = uniqueId;

            return new AdapterResult(true, 0, "");           
        }

        public void Start()
        {
            // Call after Initialize, so AccessEngine and AdapterId are already set when the
            // adapter is handed over.
            JsonService.Initialize(this);
        }

        public bool SupportsInterfaceVersion(Version interfaceVersion)
        {
            bool result = false;

            if (interfaceVersion == new Version(3, 0, 0, 0))
            {
                result = true;
            }

            if (interfaceVersion < new Version(3, 0, 0, 0))
            {
                ApplicationLogger.LogCritical("This version of the adapter is not compatible to AccessEngine versions before 3.0.0. Please use the appropriate version of the adapter. The interface version is: " + interfaceVersion.ToString());
            }

            return result;
        }

        public AdapterResult UpdateGeneralConfiguration(string updatedConfiguration)
        {
            // The branches below fill in Success and the description; the code stays 0 either way.
            AdapterResult result = new AdapterResult(false, 0, "Not performed");
            if (JsonConfiguration.UpdateConfiguration(updatedConfiguration))
            {
                // The service is re-initialized only after the new values are saved and reloaded,
                // so it sees them.
                JsonService.ReInitialize(this);
                result.Success = true;
                result.ResultDescription = string.Empty;
            }
            else
            {
                result.ResultDescription = "Could not update configuration";
            }
            return result;
        }

        /// <summary>
        /// Terminal configuration is not supported, so any update is reported as successful and
        /// ignored.
        /// </summary>
        public AdapterResult UpdateTerminalConfiguration(string updatedConfiguration)
        {
            return new AdapterResult(true, 0, "");
        }

        public IEnumerable<DeviceStateInformation> GetDeviceStates()
        {
            // Returns the live list, not a snapshot, so later callbacks change what a caller
            // holding it sees.
            return _deviceStates;
        }

        /// <summary>
        /// Only logs; the device list and the event sections are left as they are.
        /// </summary>
        public void Dispose()
        {
            ApplicationLogger.LogDebug("JSON adapter disposed");
        }

        internal void OnDeviceAdding(IDeviceInformation device, string remoteLocation, int port)
        {
            // New devices start Offline with an empty description. A second add for the same
            // UniqueId leaves the existing entry and its state unchanged.
            var deviceState = new DeviceStateInformation() { DeviceUniqueId = device.UniqueId, State = DeviceState.Offline, CustomStateDescription = string.Empty };
            if (!_deviceStates.Any(x => x.DeviceUniqueId == device.UniqueId))
            {
                _deviceStates.AddLast(deviceState);
            }
        }

        internal void OnDeviceRemoving(IDeviceInformation device)
        {
            DeviceStateInformation deviceState;
            // A device that was never added is ignored.
            if ((deviceState = _deviceStates.SingleOrDefault(x => x.DeviceUniqueId == device.UniqueId)) != null)
            {
                _deviceStates.Remove(deviceState);
            }
        }

        /// <summary>
        /// Marks the device Online. A start for a device that was never added is ignored and does
        /// not create an entry.
        /// </summary>
        internal void OnDeviceStarted(IDeviceInformation device)
        {
            DeviceStateInformation deviceState;
            if ((deviceState = _deviceStates.SingleOrDefault(x => x.DeviceUniqueId == device.UniqueId)) != null)
            {
                deviceState.State = DeviceState.Online;
            }
        }

        /// <summary>
        /// Marks the device Offline but keeps its entry; only OnDeviceRemoving deletes it.
        /// </summary>
        internal void OnDeviceStopped(IDeviceInformation device)
        {
            DeviceStateInformation deviceState;
            if ((deviceState = _deviceStates.SingleOrDefault(x => x.DeviceUniqueId == device.UniqueId)) != null)
            {
                deviceState.State = DeviceState.Offline;
            }
        }
    }
}
