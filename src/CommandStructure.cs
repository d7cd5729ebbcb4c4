/*
 * Defines the three command shapes the adapter exchanges: a notification and a request, each built
 * from a caption, a device id and a parameter dictionary, and a response tied to its request by
 * RequestId. The parameter dictionaries are filled by reflection, which copies every public
 * readable instance property of an event-args or result object under its property name. Those
 * property names therefore become the parameter keys.
 */
using System.Collections.Generic;
using System.Reflection;
using LORRIVEX.Direct.Connect.Commands;
using LORRIVEX.Framework;
using LORRIVEX.Logging;

namespace LORRIVEX.JsonAdapter
{
    public class AccessEngineNotification : NotificationCommandBase
    {
        public string Caption { get; set; }
        public string UniqueDeviceId { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
        public AccessEngineNotification(string notificationType, string uniqueDeviceId)
            : base()
        {
            this.Caption = notificationType;
            this.UniqueDeviceId = uniqueDeviceId;
        }

        /// <summary>
        /// Each call builds a new dictionary, so a second call discards the first set of
        /// parameters; a null argument leaves Parameters untouched, possibly still null.
        /// </summary>
        public void AddParameters(object original)
        {
            if (original != null)
            {
                var properties = original.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                if (properties != null)
                {
                    this.Parameters = new Dictionary<string, object>();
                    foreach (var item in properties)
                    {
                        if (item.CanRead)
                        {
                            // An exception from a property getter propagates out of this method;
                            // ServerEventProcessor catches it, logs it and drops the whole
                            // command.
                            this.Parameters.Add(item.Name, item.GetValue(original, null));
                        }
                    }
                }
            }
        }
    }

    public class AccessEngineResponse : ResponseCommandBase
    {
        public string Caption { get; set; }
        public string UniqueDeviceId { get; set; }
        public Dictionary<string, object> Parameters { get; set; }

        public AccessEngineResponse()
            : base()
        {
        }

        public AccessEngineResponse(string responseType, string uniqueDeviceId, AccessEngineRequest request)
            : base()
        {
            // A new response starts as a failure with an empty message, and RequestId copies the
            // request's Id, which links the reply to its request; request must not be null.
            Result = new ResultInformation(false, string.Empty);
            this.Caption = responseType;
            UniqueDeviceId = uniqueDeviceId;
            this.IsResponse = true;
            this.RequestId = request.Id;
        }

        /// <summary>
        /// Same as the constructor above but takes the device id from the request itself;
        /// CreateResponse uses this form.
        /// </summary>
        public AccessEngineResponse(AccessEngineRequest request, string responseType)
            : base()
        {
            Result = new ResultInformation(false, string.Empty);
            this.Caption = responseType;
            UniqueDeviceId = request.UniqueDeviceId;
            this.IsResponse = true;
            this.RequestId = request.Id;
        }

        public void AddParameters<T>(T original) where T : class
        {
            if (original != null)
            {
                var properties = original.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                if (properties != null)
                {
                    this.Parameters = new Dictionary<string, object>();
                    foreach (var item in properties)
                    {
                        if (item.CanRead)
                        {
                            this.Parameters.Add(item.Name, item.GetValue(original, null));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one value-type entry to an existing dictionary, so Parameters must already have
        /// been created by the class overload, and a name already present makes Dictionary.Add
        /// throw.
        /// </summary>
        public void AddParameters<T>(string name, T original) where T : struct
        {
            Parameters.Add(name, original);
        }
    }

    public class AccessEngineRequest : RequestCommandBase
    {
        public string Caption { get; set; }
        public string UniqueDeviceId { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
        public AccessEngineRequest(string requestType, string uniqueDeviceId)
            : base ()
        {
            this.Caption = requestType;
            this.UniqueDeviceId = uniqueDeviceId;
        }
        public void AddParameters(object original)
        {
            if (original != null)
            {
                var properties = original.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                if (properties != null)
                {
                    this.Parameters = new Dictionary<string, object>();
                    foreach (var item in properties)
                    {
                        if (item.CanRead)
                        {
                            this.Parameters.Add(item.Name, item.GetValue(original, null));
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The response reuses the request's Caption, so request and reply share one command name.
        /// </summary>
        public ResponseCommandBase CreateResponse()
        {
            return new AccessEngineResponse(this, this.Caption);
        }
    }
}
