/*
 * Wraps a device id string. The constructor compares the runtime type name with a fixed literal,
 * so constructing a subclass, or this class under another name, throws.
 */
using System;

namespace LORRIVEX.JsonAdapter.Helpers
{
    public class NewDeviceIdentification
    {
        public string DeviceId { get; private set; }

        public NewDeviceIdentification(string deviceId)
        {
            if (this.GetType().Name != "NewDeviceIdentification")
            {
                throw new Exception("This class was renamed and it's name is used in namespace in CommandInformationEntity.CreateFromMember. "
                    + "Since type is not defined in namespace type can't be used there. Therefore rename the class used in the namespace also.");
            }
            this.DeviceId = deviceId;
        }
    }
}
