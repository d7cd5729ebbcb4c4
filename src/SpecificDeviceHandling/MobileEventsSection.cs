/*
 * Passes mobile device events on to ServerEventProcessor. The Request methods return the typed
 * result of ProcessServerRequest<T>, and the Notification methods forward without a result. Each
 * call uses its own method name, found by reflection, as the event name and IMobileEventsSection's
 * type name as the section, so renaming a method changes the name that is passed on.
 */
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.AccessEngine.Data.Mobile;
using System.Reflection;

namespace LORRIVEX.JsonAdapter.SpecificDeviceHandling
{
    public class MobileEventsSection : IMobileEventsSection
    {
        public CardIdentificationResponse CardIdentificationRequest(IDeviceInformation sender, MDCardIdentificationEventArgs args)
        {
            // The response type given as T is the type this method returns.
            return ServerEventProcessor.ProcessServerRequest<CardIdentificationResponse>(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(IMobileEventsSection).Name, sender, args);
        }

        public void CardIdentificationNotification(IDeviceInformation sender, MDCardIdentificationEventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(IMobileEventsSection).Name, sender, args);
        }

        public ButtonPressedResponse ButtonPressedRequest(IDeviceInformation sender, MDButtonPressedEventArgs args)
        {
            return ServerEventProcessor.ProcessServerRequest<ButtonPressedResponse>(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(IMobileEventsSection).Name, sender, args);
        }

        public void ButtonPressedNotification(IDeviceInformation sender, MDButtonPressedEventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(IMobileEventsSection).Name, sender, args);
        }

        public GetModesResponse GetModesRequest(IDeviceInformation sender, MDGetModesEventArgs args)
        {
            // Null is passed in place of args, so nothing from the GetModes arguments is
            // forwarded.
            return ServerEventProcessor.ProcessServerRequest<GetModesResponse>(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(IMobileEventsSection).Name, sender, null);
        }

        public void LoggedInNotification(IDeviceInformation sender, MDLoginEventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(IMobileEventsSection).Name, sender, args);
        }

        public void LoggedOffNotification(IDeviceInformation sender, MDLogoffEventArgs args)
        {
            ServerEventProcessor.ProcessServerNotification(System.Reflection.MethodBase.GetCurrentMethod().Name, typeof(IMobileEventsSection).Name, sender, args);
        }
    }
}
