/*
 * Forwards card-reader events to the JSON service, using each handler's own method name and the
 * ICardReaderEventsSection name as the key that picks the registered notification command.
 */
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.Devices.CardReadersHelper;
using System.Reflection;
namespace LORRIVEX.JsonAdapter
{
    public class CardReaderEventsSection : ICardReaderEventsSection
    {
        public void CardDetectedNotification(IDeviceInformation sender, CardDetectedEventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(ICardReaderEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Card removal and connection changes carry no args, so these notifications contain only
        /// the caption and sender id, with Parameters left null.
        /// </summary>
        public void CardLostNotification(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(ICardReaderEventsSection).Name, sender, null);
        }

        public void ConnectionLostNotification(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(ICardReaderEventsSection).Name, sender, null);
        }

        public void ConnectionRecoveredNotification(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(ICardReaderEventsSection).Name, sender, null);
        }
    }
}
