/*
 * Turns an access-engine event into a JSON command and passes it to JsonService. The caller's
 * method name and group select a registered command, whose Name becomes the caption, and the event
 * args are flattened into parameters. Requests return the service's reply converted to the
 * caller's result type; notifications return nothing. Building a command is wrapped in a catch, so
 * a failure there is logged and a null command is passed on.
 */
using System.Collections.Generic;
using System.Linq;
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.Devices.Access.Results;
using LORRIVEX.JsonAdapter.Helpers;
using LORRIVEX.Logging;

namespace LORRIVEX.JsonAdapter
{
    /// <summary>
    /// Handles requests and notifications from the server. Forwards to the client
    /// </summary>
    public static class ServerEventProcessor
    {
        public static TResult ProcessServerRequest<TResult>(string methodName, string group, IDeviceInformation device, object argsHolder) where TResult : class
        {
            TResult ret = null;
            // Method names match ignoring case, and only commands flagged IsRequest count; a
            // missing match makes .Name throw, and two matches make SingleOrDefault throw.
            var request = CreateRequest(JsonService.Commands.SingleOrDefault(x => x.MemberInfo.Name.Equals(methodName, System.StringComparison.InvariantCultureIgnoreCase) && x.Group.Equals(group, System.StringComparison.InvariantCultureIgnoreCase) && x.IsRequest).Name, device.UniqueId, argsHolder);
            var response = JsonService.HandleServerRequest(request, device);
            if (response != null)
            {
                ret = response.GetObject<TResult>();
            }
            return ret;
        }

        public static void ProcessServerNotification(string methodName, string group, IDeviceInformation device, object argsHolder = null, Dictionary<string, object> additionalParameters = null)
        {
            // Unlike the request lookup, this one compares method names case-sensitively and does
            // not filter on IsRequest, and a null device sends a null device id.
            JsonService.HandleServerNotification(CreateNotification(JsonService.Commands.SingleOrDefault(x => x.MemberInfo.Name == methodName && x.Group.Equals(group, System.StringComparison.InvariantCultureIgnoreCase)).Name, device == null ? null : device.UniqueId, argsHolder, additionalParameters), device);
        }

        private static AccessEngineRequest CreateRequest(string requestType, string uniqueDeviceId, object argsHolder=null)
        {
            AccessEngineRequest ret = null;
            try
            {
                ret = new AccessEngineRequest(requestType, uniqueDeviceId);
                if(argsHolder != null)
                {
                    ret.AddParameters(argsHolder);
                }
            }
            catch(System.Exception ex)
            {
                ret = null;

                ApplicationLogger.LogError("Could not create request command.", ex);
            }
            return ret;
        }

        private static AccessEngineNotification CreateNotification(string notificationType, string uniqueDeviceId, object argsHolder=null, Dictionary<string, object> additionalArguments = null)
        {
            AccessEngineNotification ret = null;
            try
            {
                ret = new AccessEngineNotification(notificationType, uniqueDeviceId);
                if(argsHolder != null)
                {
                    ret.AddParameters(argsHolder);
                }
                if(additionalArguments != null)
                {
                    // Created here when argsHolder was null, as in
                    // DeviceInformationReceivedNotification, so the extra arguments still have a
                    // dictionary to go into.
                    if(ret.Parameters == null)
                    {
                        ret.Parameters = new Dictionary<string, object>();
                    }
                    foreach(var item in additionalArguments)
                    {
                        // The indexer overwrites rather than throwing, so an extra argument with
                        // the same name as an args property replaces that property's value.
                        ret.Parameters[item.Key] = item.Value;
                    }
                }
            }
            catch(System.Exception ex)
            {
                // Any failure, such as a throwing property getter, is logged, and the resulting
                // null notification is still handed to HandleServerNotification.
                ret = null;
                ApplicationLogger.LogError("Could not create notification command.", ex);
            }
            return ret;
        }
    }
}
