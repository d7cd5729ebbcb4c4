/*
 * Tests the device commands a client sends, and checks their effect on the engine side through
 * Engine.Device and Engine.Adapter.GetDeviceStates rather than through replies alone. Each test
 * uses its own device ids, so tests that share the one engine do not meet each other's devices.
 * Succeeded and Error read the reply's Result object; Error first asserts that the request failed,
 * so an unexpected success fails right there. Where a second TestClient takes part, it stands for
 * another owner, which is how the ownership rules are tested.
 */
using System;
using System.Linq;
using System.Threading;
using LORRIVEX.Comms.AccessEngine;
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.AccessEngine.Data.Enums;
using LORRIVEX.JsonAdapter.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRIVEX.JsonAdapter.Tests
{
    /// <summary>
    /// Clients add, start, configure, list and remove devices, call the engine's commands and
    /// disconnect.
    /// </summary>
    public class DeviceTests
    {
        private static bool Succeeded(JObject reply)
        {
            return reply["Result"].Value<bool>("Successful");
        }

        private static string Error(JObject reply)
        {
            Assert.False(Succeeded(reply));
            return (string)reply["Result"]["ResultText"];
        }

        private static DeviceState State(string uniqueId)
        {
            // Single throws when the id is missing or listed twice, so every call also checks that
            // the device appears exactly once.
            return Engine.Adapter.GetDeviceStates().Single(x => x.DeviceUniqueId == uniqueId).State;
        }

        [Fact]
        public void ClientsAddDevicesOfEveryFamily()
        {
            using (var client = new TestClient())
            {
                // The second argument of Request is passed as the device's unique id; one device
                // is added per family, each with that family's own add command.
                client.Request("DC_AddFunlineDeviceRequest", "c4fl", new { deviceType = "LORRIVEXCash", remoteLocation = "127.0.0.1" });
                client.Request("DC_AddCardReaderDeviceRequest", "c4cr", new { deviceType = "LORRIVEXWriter5310", serialNumber = "S-42", masterKey = (string)null });
                client.Request("DC_AddNetWriterDeviceRequest", "c4nw", new { deviceType = "LORRIVEXNetWriter", remoteLocation = "127.0.0.1", tcpPort = 9001 });
                client.Request("DC_AddGATIO055DeviceRequest", "c4io", new { deviceType = "GATIO055", remoteLocation = "127.0.0.1", tcpPort = 502 });
                client.Request("DC_AddAccessDeviceRequest", "c4ac", new { deviceType = "GATecoTime", remoteLocation = "127.0.0.1" });
                // A mobile device without an id is refused with this exact text, while the Funline
                // add further down accepts a missing id.
                Assert.Equal("Mobile device must have a device id", Error(client.Request("DC_AddMobileDeviceRequest", null, new { deviceType = "LORRIVEXMobile" })));
                client.Request("DC_AddMobileDeviceRequest", "c4md", new { deviceType = "LORRIVEXMobile" });

                Assert.Equal(ManagedDeviceType.Funline, Engine.Device("c4fl").DeviceType);
                Assert.Equal(LORRIVEXDeviceType.LORRIVEXCash, Engine.Device("c4fl").Model);
                Assert.Equal(LORRIVEXDeviceType.LORRIVEXWriter5310, Engine.Device("c4cr").Model);
                // RemotePort is unsigned, hence the 9001u literal; the tcpPort given when adding
                // is stored there.
                Assert.Equal(9001u, Engine.Device("c4nw").NetWriterDeviceExtension.RemotePort);
                Assert.Equal(ManagedDeviceType.GATIO055, Engine.Device("c4io").DeviceType);
                // No tcpPort was given for this access device, and the test expects the port 8226
                // to be filled in.
                Assert.Equal(8226, Engine.Device("c4ac").AccessDeviceExtension.TcpPort);
                Assert.Equal(LORRIVEXDeviceType.LORRIVEXMobile, Engine.Device("c4md").Model);
                // Adding alone never starts a device: all six end up Offline.
                Assert.All(new[] { "c4fl", "c4cr", "c4nw", "c4io", "c4ac", "c4md" }, x => Assert.Equal(DeviceState.Offline, State(x)));

                // Without an id the add command still succeeds and returns a new id in
                // Parameters.Result, which must parse as a Guid.
                var withoutId = client.Request("DC_AddFunlineDeviceRequest", null, new { deviceType = "LORRIVEXTime", remoteLocation = "127.0.0.1" });
                var newId = (string)withoutId["Parameters"]["Result"];
                Assert.True(Guid.TryParse(newId, out _));
                // The test expects SendingPrice switched on for the LORRIVEXTime model added here.
                Assert.True(Engine.Device(newId).FunlinePropertiesSection.SendingPrice);
            }
        }

        [Fact]
        public void SameIdReplacesADeviceOfTheSameTypeAndIsRefusedForAnother()
        {
            using (var client = new TestClient())
            {
                client.Request("DC_AddFunlineDeviceRequest", "c4same", new { deviceType = "LORRIVEXAccess", remoteLocation = "127.0.0.1", tcpPort = 8001 });
                var first = Engine.Device("c4same");
                // Adding the same id again with the same type and a new port succeeds and puts a
                // new device object in place of the old one, with port 8002 instead of 8001.
                Assert.True(Succeeded(client.Request("DC_AddFunlineDeviceRequest", "c4same", new { deviceType = "LORRIVEXAccess", remoteLocation = "127.0.0.1", tcpPort = 8002 })));
                Assert.NotSame(first, Engine.Device("c4same"));
                Assert.Equal(8002, Engine.Device("c4same").FunlineDeviceExtension.TcpPort);

                // The same id with another model of the same family is refused with a specific
                // message; through another family's add command the refusal is the generic
                // "Command does not exist or unique device Id is already in use".
                Assert.StartsWith("A device with a different type and the same unique Id", Error(client.Request("DC_AddFunlineDeviceRequest", "c4same", new { deviceType = "LORRIVEXCash", remoteLocation = "127.0.0.1" })));
                Assert.StartsWith("Command does not exist or unique device Id is already in use", Error(client.Request("DC_AddCardReaderDeviceRequest", "c4same", new { deviceType = "LORRIVEXWriter5200" })));
                // After both refusals the stored device is still the LORRIVEXAccess one.
                Assert.Equal(LORRIVEXDeviceType.LORRIVEXAccess, Engine.Device("c4same").Model);
            }
        }

        [Fact]
        public void QuickInitStartsDevicesAndQuickRemoveRemovesThem()
        {
            using (var client = new TestClient())
            {
                // Each QuickInit command adds and starts in one step, so all four devices are
                // Online right after.
                client.Request("DC_QuickInitFunlineDeviceRequest", "c5fl", new { deviceType = "LORRIVEXInfo", remoteLocation = "127.0.0.1" });
                client.Request("DC_QuickInitCardWriterDeviceRequest", "c5cr", new { deviceType = "LORRIVEXWriter6000F" });
                // The NetWriter is set up through the card-writer QuickInit command, given a
                // remote location and port.
                client.Request("DC_QuickInitCardWriterDeviceRequest", "c5nw", new { deviceType = "LORRIVEXNetWriter", remoteLocation = "127.0.0.1", tcpPort = 9002 });
                client.Request("DC_QuickInitGATIO055DeviceRequest", "c5io", new { deviceType = "GATIO055", remoteLocation = "127.0.0.1", tcpPort = 503 });
                var ids = new[] { "c5fl", "c5cr", "c5nw", "c5io" };
                Assert.All(ids, x => Assert.Equal(DeviceState.Online, State(x)));

                foreach (var id in ids)
                {
                    // QuickRemove answers true in Parameters.Result, and the device is gone from
                    // both the engine and the state list.
                    Assert.True((bool)client.Request("DC_QuickRemoveDeviceRequest", id)["Parameters"]["Result"]);
                    Assert.Null(Engine.Device(id));
                    Assert.DoesNotContain(Engine.Adapter.GetDeviceStates(), x => x.DeviceUniqueId == id);
                }
            }
        }

        [Fact]
        public void DevicesStartAndStopThroughTheirFamilysCommands()
        {
            using (var client = new TestClient())
            using (var other = new TestClient())
            {
                client.Request("DC_AddFunlineDeviceRequest", "c6fl", new { deviceType = "LORRIVEXAccess", remoteLocation = "127.0.0.1" });
                client.Request("DC_AddAccessDeviceRequest", "c6ac", new { deviceType = "GATecoTime", remoteLocation = "127.0.0.1" });
                client.Request("DC_AddNetWriterDeviceRequest", "c6nw", new { deviceType = "LORRIVEXNetWriter", remoteLocation = "127.0.0.1", tcpPort = 9003 });
                client.Request("DC_AddCardReaderDeviceRequest", "c6cr", new { deviceType = "LORRIVEXWriter5200" });
                other.Request("DC_AddFunlineDeviceRequest", "c6other", new { deviceType = "LORRIVEXAccess", remoteLocation = "127.0.0.1" });

                // c6other belongs to the other connection and c6unknown does not exist, so both
                // are reported back as not started, while the two own devices go Online.
                var notStarted = client.Request("DC_StartDevicesRequest", null, new { devices = new[] { "c6fl", "c6cr", "c6other", "c6unknown" } });
                // The ids are the values of the Parameters properties; they are sorted because
                // only the set is checked, not its order.
                Assert.Equal(new[] { "c6other", "c6unknown" }, ((JObject)notStarted["Parameters"]).Properties().Select(x => (string)x.Value).OrderBy(x => x));
                Assert.Equal(DeviceState.Online, State("c6fl"));
                Assert.Equal(DeviceState.Online, State("c6cr"));
                Assert.Equal(DeviceState.Offline, State("c6other"));

                // Each family is stopped and started with its own pair of commands; stop is
                // expected to succeed even for c6ac and c6nw, which were never started.
                foreach (var (start, stop, id) in new[] { ("FL_StartRequest", "FL_StopRequest", "c6fl"), ("AC_StartRequest", "AC_StopRequest", "c6ac"), ("NW_OpenDeviceRequest", "NW_CloseDeviceRequest", "c6nw"), ("CR_OpenDeviceRequest", "CR_CloseDeviceRequest", "c6cr") })
                {
                    Assert.True(Succeeded(client.Request(stop, id)));
                    Assert.Equal(DeviceState.Offline, State(id));
                    Assert.True(Succeeded(client.Request(start, id)));
                    Assert.Equal(DeviceState.Online, State(id));
                }

                // A family's command sent to a device of another family is refused as if the
                // command did not exist.
                Assert.StartsWith("Command does not exist", Error(client.Request("FL_StartRequest", "c6cr")));
                Assert.StartsWith("Command does not exist", Error(client.Request("AC_StopRequest", "c6fl")));
            }
        }

        [Fact]
        public void PropertiesAreReadAndSetWithConversion()
        {
            using (var client = new TestClient())
            {
                client.Request("DC_AddFunlineDeviceRequest", "c7fl", new { deviceType = "LORRIVEXAccess", remoteLocation = "127.0.0.1" });
                client.Request("DC_AddAccessDeviceRequest", "c7ac", new { deviceType = "GATecoTime", remoteLocation = "127.0.0.1" });
                client.Request("DC_AddNetWriterDeviceRequest", "c7nw", new { deviceType = "LORRIVEXNetWriter", remoteLocation = "127.0.0.1", tcpPort = 9004, serialNumber = "NW-1" });
                client.Request("DC_AddCardReaderDeviceRequest", "c7cr", new { deviceType = "LORRIVEXWriter5250" });

                // Each value is sent as a string and read back as an int, so the set command
                // converts text to the property's type; for example "9" becomes 9 for DisplayTime.
                foreach (var (family, get, set, id, property, value) in new[]
                {
                    ("FL", "FL_GetFunlineDevicePropertiesRequest", "FL_SetFunlineDevicePropertyRequest", "c7fl", "DisplayTime", "9"),
                    ("AC", "AC_GetAccessDevicePropertiesRequest", "AC_SetAccessDevicePropertyRequest", "c7ac", "DoorOpenTime", "8"),
                    ("NW", "NW_GetNetWriterPropertiesRequest", "NW_SetNetWriterPropertyRequest", "c7nw", "ReadInterval", "700"),
                    ("CR", "CR_GetCardReaderPropertiesRequest", "CR_SetCardReaderPropertyRequest", "c7cr", "LockerSegmentBlock", "6"),
                })
                {
                    Assert.True(Succeeded(client.Request(set, id, new { propertyName = property, value })), family);
                    Assert.Equal(int.Parse(value), (int)client.Request(get, id)["Parameters"][property]);
                    Assert.Equal("Property doesn't exist", Error(client.Request(set, id, new { propertyName = "Missing", value })));
                }
                // The serialNumber given when the NetWriter was added shows up as its SerialNumber
                // property.
                Assert.Equal("NW-1", (string)client.Request("NW_GetNetWriterPropertiesRequest", "c7nw")["Parameters"]["SerialNumber"]);
                Assert.Equal("Property is read-only", Error(client.Request("NW_SetNetWriterPropertyRequest", "c7nw", new { propertyName = "SerialNumber", value = "x" })));
                Assert.Equal("Property is read-only", Error(client.Request("FL_SetFunlineDevicePropertyRequest", "c7fl", new { propertyName = "FirmwareVersion", value = "2" })));

                // A JSON object whose TypeName names a class makes the set command store an
                // instance of that class, here LegicLockerInfo.
                Assert.True(Succeeded(client.Request("CR_SetCardReaderPropertyRequest", "c7cr", new { propertyName = "LockerSegment", value = new { TypeName = "LegicLockerInfo" } })));
                Assert.IsType<LORRIVEX.Comms.Devices.DataCarriers.LegicLockerInfo>(Engine.Device("c7cr").CardReaderPropertiesSection.LockerSegment);
            }
        }

        [Fact]
        public void ListsShowOwnAndUnownedDevicesAndRemovalTakesThemAway()
        {
            using (var client = new TestClient())
            {
                using (var other = new TestClient())
                {
                    other.Request("DC_AddFunlineDeviceRequest", "c8gone", new { deviceType = "LORRIVEXCentral", remoteLocation = "127.0.0.1" });
                    other.Request("DC_AddFunlineDeviceRequest", "c8other", new { deviceType = "LORRIVEXCentral", remoteLocation = "127.0.0.1" });
                    client.Request("DC_AddNetWriterDeviceRequest", "c8own", new { deviceType = "LORRIVEXNetWriter", remoteLocation = "127.0.0.1", tcpPort = 9005 });

                    // DC_GetDevicesOfAllClientsRequest includes devices of other connected
                    // clients; DC_GetDevicesRequest leaves out a device that another connected
                    // client owns.
                    var all = client.Request("DC_GetDevicesOfAllClientsRequest")["Parameters"].Values().ToList();
                    Assert.Contains(all, x => (string)x["DeviceId"] == "c8other");
                    var own = client.Request("DC_GetDevicesRequest")["Parameters"].Values().ToList();
                    Assert.DoesNotContain(own, x => (string)x["DeviceId"] == "c8other");
                    // A device description carries the add parameters (DeviceType, RemoteLocation,
                    // tcpPort as Port), the owner's current name and the state as text.
                    var description = own.Single(x => (string)x["DeviceId"] == "c8own");
                    Assert.Equal("LORRIVEXNetWriter", (string)description["DeviceType"]);
                    Assert.Equal("127.0.0.1", (string)description["RemoteLocation"]);
                    Assert.Equal(9005, (int)description["Port"]);
                    Assert.Equal((string)client.Request("DC_GetNameRequest")["Parameters"]["Result"], (string)description["OwnerClientName"]);
                    Assert.Equal("Offline", (string)description["State"]);

                    var states = client.Request("DC_GetDeviceStatesRequest")["Parameters"].Values().ToList();
                    Assert.Contains(states, x => (string)x["DeviceUniqueId"] == "c8own" && (string)x["State"] == "Offline");

                    // The owner can remove its own device; the reply's Parameters.Result is true.
                    Assert.True((bool)other.Request("DC_RemoveDeviceRequest", "c8gone")["Parameters"]["Result"]);
                    Assert.Null(Engine.Device("c8gone"));

                    // Terminating takes only the client's own devices away.
                    Assert.True(Succeeded(other.Request("FL_StartRequest", "c8other")));
                    // c8own is removed from the engine, while c8other, started just before by its
                    // owner, stays Online.
                    Assert.True(Succeeded(client.Request("DC_TerminateAllDevicesRequest")));
                    Assert.Null(Engine.Device("c8own"));
                    Assert.Equal(DeviceState.Online, State("c8other"));
                }
                // A device whose owner is gone is listed as unowned.
                Assert.True(SpinWait.SpinUntil(() => client.Request("DC_GetDevicesRequest")["Parameters"].Values().Any(x => (string)x["DeviceId"] == "c8other"), 5000));
                // The owner's disconnect does not remove its device from the engine.
                Assert.NotNull(Engine.Device("c8other"));
            }
        }

        [Fact]
        public void DeviceCommandsNeedAKnownOwnDevice()
        {
            using (var client = new TestClient())
            using (var owner = new TestClient())
            {
                owner.Request("DC_AddFunlineDeviceRequest", "c9door", new { deviceType = "LORRIVEXAccess", remoteLocation = "127.0.0.1" });
                var ownerName = (string)owner.Request("DC_GetNameRequest")["Parameters"]["Result"];
                // The refusal names the owner by its current name, read from the owner just
                // before.
                Assert.Equal("Device with specified Id is not owned by this client. It is owned by a client with name '" + ownerName + "'", Error(client.Request("FL_StartRequest", "c9door")));
                // An id the engine does not know gets a different message from an id owned by
                // another client.
                Assert.Equal("Invalid device Id specified", Error(client.Request("FL_StartRequest", "c9unknown")));
            }
        }

        [Fact]
        public void EngineCommandIsRoutedToItsSection()
        {
            using (var client = new TestClient())
            {
                client.Request("DC_AddAccessDeviceRequest", "c12ac", new { deviceType = "GATecoTime", remoteLocation = "127.0.0.1" });
                // The reply's caption is the request's caption ending in Response, and the engine
                // call's boolean is in Parameters.Result.
                var reply = client.Request("AC_EngineStartRequest", "c12ac");
                Assert.True((bool)reply["Parameters"]["Result"]);
                Assert.Equal("AC_EngineStartResponse", (string)reply["Caption"]);
                // Stopping through the engine's own AccessCommandsSection returns true, which
                // shows the client's request really started the device.
                Assert.True(AccessEngine.Instance.AccessCommandsSection.Stop(Engine.Device("c12ac")));
            }
        }

        [Fact]
        public void DisconnectFreesTheNameAndStopsTheClientsDevices()
        {
            string name;
            using (var client = new TestClient())
            {
                Assert.True(Succeeded(client.Request("DC_SetNameRequest", null, new { name = "Leaving" })));
                client.Request("DC_AddAccessDeviceRequest", "c13ac", new { deviceType = "GATecoTime", remoteLocation = "127.0.0.1" });
                Assert.True(Succeeded(client.Request("AC_StartRequest", "c13ac")));
                name = (string)client.Request("DC_GetNameRequest")["Parameters"]["Result"];
            }
            // Once the connection closes, ClientNameManager must return null for the freed name
            // within 5 seconds.
            Assert.True(SpinWait.SpinUntil(() => JsonService.ClientNameManager.GetInterfaceClientId(name) == null, 5000));
            // The engine stops the devices on a background task; Stop answers false for a stopped device.
            Thread.Sleep(500);
            // False here means the device had already been stopped after the disconnect.
            Assert.False(AccessEngine.Instance.AccessCommandsSection.Stop(Engine.Device("c13ac")));
        }
    }
}
