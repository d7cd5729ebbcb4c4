/*
 * Holds a device's type, remote location, port, id, owning client name and state as settable
 * properties, and renders most of them as one comma-separated key=value line.
 */
using LORRIVEX.Comms.AccessEngine.Data.Enums;
using System.Linq;
using System.Text;

namespace LORRIVEX.JsonAdapter.Helpers
{
    public class DeviceDescription
    {
        public LORRIVEXDeviceType DeviceType { get; set; }
        public string RemoteLocation { get; set; }
        public int Port { get; set; }
        public string DeviceId { get; set; }
        public string OwnerClientName { get; set; }
        public DeviceState State { get; set; }
        public string CustomStateDescription { get; set; }

        public bool SendNotificationsToAllAdapters { get; set; }

        public DeviceDescription()
        {
        }

        /// <summary>
        /// CustomStateDescription and SendNotificationsToAllAdapters are left out. A null location,
        /// id or owner name shows as nothing after its '=', e.g. ', DeviceId=, OwnerClientName='.
        /// </summary>
        public string ToDescriptionString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("DeviceType=" + this.DeviceType.ToString());
            builder.Append(", RemoteLocation=" + this.RemoteLocation);
            builder.Append(", Port=" + this.Port);
            builder.Append(", DeviceId=" + this.DeviceId);
            builder.Append(", OwnerClientName=" + this.OwnerClientName);
            builder.Append(", State=" + this.State);
            return builder.ToString();
        }
    }
}
