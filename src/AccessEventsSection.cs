/*
 * Adapts access-engine device events to the JSON service. Every handler passes its own method name
 * and the IAccessEventsSection name to ServerEventProcessor, which uses that pair to find the
 * registered command and send it. Notification handlers return nothing. Each *Request handler
 * returns the typed result its reply converts into, or null when no reply comes. Because the
 * method name itself is the lookup key, renaming a handler or moving it to another interface
 * changes which command is chosen, and exactly one command must match or the lookup throws.
 */
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.Devices.Access.EventArguments;
using LORRIVEX.Comms.Devices.Access.Results;
using LORRIVEX.JsonAdapter.Helpers;
using System.Collections.Generic;
using LORRIVEX.Comms.Devices.CardReadersHelper;
using System.Reflection;

namespace LORRIVEX.JsonAdapter
{
    public class AccessEventsSection : IAccessEventsSection
    {
        /// <summary>
        /// The raw data string has no event-args object to reflect over, so it travels as an extra
        /// "Data" parameter instead; args is passed as null and the notification's Parameters hold
        /// only that entry.
        /// </summary>
        public void DeviceInformationReceivedNotification(IDeviceInformation sender, string data)
        {
            var addParams = new Dictionary<string, object>();
            addParams.Add("Data", data);
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, null, addParams);
        }

        /// <summary>
        /// This notification and the request handler below carry the same event args, and all of
        /// their public readable properties become the command's parameters.
        /// </summary>
        public void GATSTX70BalancesRequestNotification(IDeviceInformation sender, BalancesRequestGATSTX70EventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Returns null when HandleServerRequest gives no response; otherwise the reply is
        /// converted with GetObject into BalancesRequestGATSTX70Result, and every other *Request
        /// handler here follows the same pattern.
        /// </summary>
        public BalancesRequestGATSTX70Result GATSTX70BalancesRequestRequest(LORRIVEX.Comms.AccessEngine.Data.IDeviceInformation sender, BalancesRequestGATSTX70EventArgs args)
        {
            return ServerEventProcessor.ProcessServerRequest<BalancesRequestGATSTX70Result>(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        public void GATSTX70BookingNotification(LORRIVEX.Comms.AccessEngine.Data.IDeviceInformation sender, BookingGATSTX70EventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        public BookingGATSTX70Result GATSTX70BookingRequest(IDeviceInformation sender, BookingGATSTX70EventArgs args)
        {
            return ServerEventProcessor.ProcessServerRequest<BookingGATSTX70Result>(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Although the name contains "Request", this goes down the notification path, where the
        /// lookup matches the exact, case-sensitive name within this group; the *Request handlers'
        /// lookup ignores case and also requires IsRequest.
        /// </summary>
        public void GATSTX70BookingRequestNotification(IDeviceInformation sender, BookingRequestGATSTX70EventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        public BookingRequestGATSTX70Result GATSTX70BookingRequestRequest(IDeviceInformation sender, BookingRequestGATSTX70EventArgs args)
        {
            return ServerEventProcessor.ProcessServerRequest<BookingRequestGATSTX70Result>(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        public void GATSTX70FingerprintEnrollmentNotification(IDeviceInformation sender, FingerprintEnrollmentGATSTX70EventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        public FingerprintEnrollmentGATSTX70Result GATSTX70FingerprintEnrollmentRequest(IDeviceInformation sender, FingerprintEnrollmentGATSTX70EventArgs args)
        {
            return ServerEventProcessor.ProcessServerRequest<FingerprintEnrollmentGATSTX70Result>(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        public void GATSTX70FingerprintRequestNotification(IDeviceInformation sender, FingerprintRequestGATSTX70EventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        public FingerprintRequestGATSTX70Result GATSTX70FingerprintRequestRequest(IDeviceInformation sender, FingerprintRequestGATSTX70EventArgs args)
        {
            return ServerEventProcessor.ProcessServerRequest<FingerprintRequestGATSTX70Result>(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        public void GATSTX70VerifyInfoNotification(IDeviceInformation sender, VerifyInfoGATSTX70EventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        public VerifyInfoGATSTX70Result GATSTX70VerifyInfoRequest(IDeviceInformation sender, VerifyInfoGATSTX70EventArgs args)
        {
            return ServerEventProcessor.ProcessServerRequest<VerifyInfoGATSTX70Result>(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, args);
        }

        /// <summary>
        /// With no event args, the notification carries only the caption and the sender's UniqueId,
        /// and its Parameters stay null.
        /// </summary>
        public void TerminalConnectionLostNotification(LORRIVEX.Comms.AccessEngine.Data.IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, null);
        }

        public void TerminalConnectionReopenedNotification(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(MethodInfo.GetCurrentMethod().Name, typeof(IAccessEventsSection).Name, sender, null);
        }
    }
}
