/*
 * Forwards NetWriter card and connection events to ServerEventProcessor as notifications. A
 * card-detected event is forwarded only once per sending device until a card-lost event for that
 * device arrives; lost and connection events are always forwarded.
 */
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.Devices.G7.Helpers.LorrivexWriter_Helpers;
using System;
using System.Reflection;

namespace LORRIVEX.JsonAdapter.SpecificDeviceHandling
{
    public class NetWriterEventsSection : INetWriterEventsSection
    {
        /// <summary>
        /// Holds the UniqueId of each sender whose detection was forwarded and has not yet been
        /// followed by a card-lost event; further detections from those senders are not forwarded.
        /// </summary>
        private System.Collections.Generic.HashSet<string> _cardsAlreadyDetected = new System.Collections.Generic.HashSet<string>();
        public void CardDetectedNotification(IDeviceInformation sender, CardDetectedEventArgs args)
        {
            if (!_cardsAlreadyDetected.Contains(sender.UniqueId))
            {
                ServerEventProcessor.ProcessServerNotification(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(INetWriterEventsSection).Name, sender, args);
                // The id is added only after forwarding, so if forwarding throws, the next
                // detection is tried again.
                _cardsAlreadyDetected.Add(sender.UniqueId);
            }
        }

        public void CardLostNotification(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(INetWriterEventsSection).Name, sender);
            // Clearing the id lets the next detection from this device be forwarded again; a lost
            // event with no earlier detection is still forwarded.
            if (_cardsAlreadyDetected.Contains(sender.UniqueId))
            {
                _cardsAlreadyDetected.Remove(sender.UniqueId);
            }
        }

        public void ConnectionLostNotification(IDeviceInformation sender)
        {
            // Connection events don't touch the detected set.
            ServerEventProcessor.ProcessServerNotification(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(INetWriterEventsSection).Name, sender);
        }

        public void ConnectionReopenedNotification(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(INetWriterEventsSection).Name, sender);
        }
    }
}
