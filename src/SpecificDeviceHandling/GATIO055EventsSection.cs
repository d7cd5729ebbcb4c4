/*
 * Forwards the connection-lost and connection-reopened events for this device interface to
 * ServerEventProcessor as notifications. The calling method's name is the event name, the
 * interface's type name is the section, and the sender is passed as the device.
 */
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.AccessEngine.Data.SpecificInterfaces;
using System.Reflection;

namespace LORRIVEX.JsonAdapter.SpecificDeviceHandling
{
    class GATIO055EventsSection : IGATIO055EventsSection
    {
        public void ConnectionLostNotification(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(IGATIO055EventsSection).Name, sender);
        }

        public void ConnectionReopenedNotification(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(IGATIO055EventsSection).Name, sender);
        }
    }
}
