using LORRIVEX.JsonAdapter.Helpers;

namespace LORRIVEX.JsonAdapter
{
    public class CommandIdentification
    {
        public string Name { get; set; }
        public LORRIVEXDeviceType Device { get; set; }
    }
}
