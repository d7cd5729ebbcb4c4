/*
 * Value key made of a command name and a device type; Equals and GetHashCode both use the two
 * fields, so it works as a dictionary or set key.
 */
using LORRIVEX.JsonAdapter.Helpers;

namespace LORRIVEX.JsonAdapter
{
    public class CommandIdentification
    {
        public string Name { get; set; }
        public LORRIVEXDeviceType Device { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as CommandIdentification;
            return other != null && other.Name == this.Name && other.Device == this.Device;
        }

        public override int GetHashCode()
        {
            // A null Name hashes like an empty string, so hashing never throws on a missing name.
            return (this.Name ?? string.Empty).GetHashCode() ^ this.Device.GetHashCode();
        }
    }
}
