/*
 * Checks the rules under the commands: how JsonParameterConverter and ConvertValue turn JSON
 * values into typed parameters and back, and how responses name themselves and fill result
 * objects. It also covers how the command list is grouped and linked, how ClientNameManager
 * numbers and moves names, and how the configuration reader treats bad values. Most tests build
 * their own objects; the command list, the connected client in the name test and the configuration
 * test use the shared loaded adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using LORRIVEX.Comms.Devices.DataCarriers;
using LORRIVEX.Comms.Devices.FunLine.Results;
using LORRIVEX.JsonAdapter.Helpers;
using LORRIVEX.JsonAdapter.Managers;
using LORRIVEX.Utils.Attributes;
using LORRIVEX.Utils.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRIVEX.JsonAdapter.Tests
{
    /// <summary>
    /// The rules and branches the commands rest on: conversions, command metadata, client names and
    /// the reading of the configuration.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Lists a compatibility that names no device type, so CreateFromMethod must refuse it.
        /// </summary>
        public interface IUnknownCompatibility
        {
            [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "", "", LORRIVEXApiType.Implementation, "XX_Request", new[] { "NoSuchDevice" })]
            void Command();
        }

        /// <summary>
        /// A null command name makes CreateFromMethod fall back to the method name with an empty
        /// group.
        /// </summary>
        public interface ICommandWithoutName
        {
            [LORRIVEXApiMethod(LORRIVEXApiOperationType.Action, "", "", LORRIVEXApiType.Implementation, null)]
            void Unnamed();
        }

        /// <summary>
        /// A struct with two int properties, to show GetObject filling a value type from
        /// differently cased keys.
        /// </summary>
        public struct Point
        {
            public int X { get; set; }
            public int Y { get; set; }
        }

        [Fact]
        public void ParameterConverterReadsEncodingsEnumsHexAndAddresses()
        {
            var converter = new JsonParameterConverter();
            // UTF-16 and UTF-32 map to the shared instances, a number is read as a code page, and
            // a lowercase utf-8 is refused.
            Assert.Same(Encoding.Unicode, converter.ConvertFromJsonValue("UTF-16", typeof(Encoding)));
            Assert.Same(Encoding.UTF32, converter.ConvertFromJsonValue("UTF-32", typeof(Encoding)));
            Assert.Equal(28591, ((Encoding)converter.ConvertFromJsonValue("28591", typeof(Encoding))).CodePage);
            Assert.Equal("Invalid encoding specified", Assert.Throws<Exception>(() => converter.ConvertFromJsonValue("utf-8", typeof(Encoding))).Message);

            // Enum values are read by name regardless of case, or by their number.
            Assert.Equal(LORRIVEXDeviceType.GATIO055, converter.ConvertFromJsonValue("gatio055", typeof(LORRIVEXDeviceType)));
            Assert.Equal(LORRIVEXDeviceType.LORRIVEXCash, converter.ConvertFromJsonValue("1", typeof(LORRIVEXDeviceType)));

            // Hex needs a 0x or 0X prefix; an odd digit count is padded on the left, so 0xABC
            // gives 0x0A, 0xBC; 0x alone is an empty array, while an empty string is null.
            Assert.Equal(new byte[] { 0x0A, 0xBC }, converter.ConvertFromJsonValue("0xABC", typeof(byte[])));
            Assert.Equal(new byte[] { 0x12, 0xEF }, converter.ConvertFromJsonValue("0X12ef", typeof(byte[])));
            Assert.Empty((byte[])converter.ConvertFromJsonValue("0x", typeof(byte[])));
            Assert.Null(converter.ConvertFromJsonValue(string.Empty, typeof(byte[])));
            Assert.Equal("Hex string must start with '0x'", Assert.Throws<Exception>(() => converter.ConvertFromJsonValue("ABCD", typeof(byte[]))).Message);

            Assert.Equal(IPAddress.Parse("10.1.2.3"), converter.ConvertFromJsonValue("10.1.2.3", typeof(IPAddress)));
        }

        [Fact]
        public void ParameterConverterWritesWhatItReadsBack()
        {
            var converter = new JsonParameterConverter();
            var values = new object[] { Encoding.UTF8, Encoding.Latin1, Encoding.ASCII, LORRIVEXDeviceType.LORRIVEXNetWriter, new byte[] { 0x0A, 0xBC }, IPAddress.Parse("127.0.0.1") };
            // UTF-8 is written by name, while Latin1 and ASCII come out as code pages 28591 and
            // 20127; bytes come out as uppercase hex after 0x with the padding nibble kept.
            var json = JsonConvert.SerializeObject(values, converter);
            Assert.Equal("[\"UTF-8\",\"28591\",\"20127\",\"LORRIVEXNetWriter\",\"0x0ABC\",\"127.0.0.1\"]", json);

            var texts = JArray.Parse(json);
            for (int i = 0; i < values.Length; i++)
            {
                // The encodings are subclasses at run time, so the declared Encoding type is asked
                // for to reach the converter's encoding case.
                var type = values[i] is Encoding ? typeof(Encoding) : values[i].GetType();
                Assert.Equal(values[i], JsonConvert.DeserializeObject(texts[i].ToString(Formatting.None), type, converter));
            }
        }

        [Fact]
        public void ConvertValueTurnsJsonValuesIntoTheTargetType()
        {
            // Null gives null even for a value type, strings are parsed, and whole numbers are
            // narrowed with a range check, so 300 into byte throws OverflowException.
            Assert.Null(((object)null).ConvertValue(typeof(int)));
            Assert.Equal(3, "3".ConvertValue(typeof(int)));
            // A nullable target is filled as its underlying type: 5L becomes byte 5.
            Assert.Equal((byte)5, 5L.ConvertValue(typeof(byte?)));
            Assert.Throws<OverflowException>(() => 300L.ConvertValue(typeof(byte)));
            Assert.Equal(ReaderStatusLORRIVEXVendoResult.ControlType.ManualCard, "manualcard".ConvertValue(typeof(ReaderStatusLORRIVEXVendoResult.ControlType)));
            Assert.Equal(true, "True".ConvertValue(typeof(bool)));
            Assert.Equal(Guid.Empty, Guid.Empty.ToString().ConvertValue(typeof(Guid)));
            // Each array element is turned into the element type, so the number 1 becomes the text
            // 1; a non-array value for an array type is refused.
            Assert.Equal(new[] { "a", "1" }, new JArray("a", 1).ConvertValue(typeof(string[])));
            Assert.Equal("Unknown array type", Assert.Throws<Exception>(() => 5L.ConvertValue(typeof(string[]))).Message);
            Assert.Equal(LORRIVEXDeviceType.LORRIVEXVendo, "LORRIVEXVendo".ConvertValue(typeof(LORRIVEXDeviceType)));
        }

        [Fact]
        public void ConvertValueChoosesTheLockerInfoByTypeName()
        {
            // TypeName picks the LockerInfo subclass regardless of case.
            Assert.IsType<MifareLockerInfo>(JObject.Parse("{\"TypeName\":\"mifarelockerinfo\"}").ConvertValue(typeof(LockerInfo)));
            Assert.IsType<LegicLockerInfo>(JObject.Parse("{\"TypeName\":\"LegicLockerInfo\"}").ConvertValue(typeof(LockerInfo)));
            Assert.IsType<LegicAdvantLockerInfo>(JObject.Parse("{\"TypeName\":\"LegicAdvantLockerInfo\"}").ConvertValue(typeof(LockerInfo)));
            Assert.IsType<ISOLockerInfo>(JObject.Parse("{\"TypeName\":\"ISOLockerInfo\"}").ConvertValue(typeof(LockerInfo)));

            // An unknown or missing TypeName and a value that is not an object each fail with
            // their own message.
            Assert.StartsWith("TypeName field in LockerSegment contains invalid value 'Other'", Assert.Throws<Exception>(() => JObject.Parse("{\"TypeName\":\"Other\"}").ConvertValue(typeof(LockerInfo))).Message);
            Assert.StartsWith("LockerSegment does not contain TypeName field", Assert.Throws<Exception>(() => new JObject().ConvertValue(typeof(LockerInfo))).Message);
            Assert.Equal("LockerSegment field does not contain an object.", Assert.Throws<Exception>(() => "Mifare".ConvertValue(typeof(LockerInfo))).Message);
        }

        [Fact]
        public void ResponseGivesItsResultOrFillsAnObjectIgnoringCase()
        {
            var response = new AccessEngineResponse { Parameters = new Dictionary<string, object> { ["result"] = "ok" } };
            // A single result key, in any case, is returned as the whole answer.
            Assert.Equal("ok", response.GetObject<string>());

            response.Parameters = new Dictionary<string, object> { ["texts"] = "A;B;", ["UseSpecialActions"] = "true" };
            // Otherwise the keys fill properties by name regardless of case, converting text such
            // as true to the property type.
            var result = response.GetObject<CardIdentificationLORRIVEXAccessResult>();
            Assert.Equal("A;B;", result.Texts);
            Assert.True(result.UseSpecialActions);

            response.Parameters = new Dictionary<string, object> { ["x"] = 3L, ["Y"] = "4" };
            // The long 3 and the text 4 both land in the struct's int properties.
            var point = response.GetObject<Point>();
            Assert.Equal((3, 4), (point.X, point.Y));
        }

        [Fact]
        public void ResponseNamesFollowTheRequestName()
        {
            Func<string, string, LORRIVEXApiOperationType, CommandEntity> respond = (name, responseName, type) =>
                CommandEntity.CreateResponse(new CommandEntity { Name = name, ResponseName = responseName, OperationType = type });

            // Request in the name becomes Response, matched regardless of case, also mid-name, so
            // XX_ReadRequestA gives XX_ReadResponseA; a name without it gets Response appended.
            Assert.Equal("XX_ReadResponse", respond("XX_ReadRequest", "", LORRIVEXApiOperationType.Action).Name);
            Assert.Equal("XX_readResponse", respond("XX_readrequest", "", LORRIVEXApiOperationType.Function).Name);
            Assert.Equal("XX_ReadResponseA", respond("XX_ReadRequestA", "", LORRIVEXApiOperationType.Action).Name);
            Assert.Equal("XX_SaveResponse", respond("XX_Save", "", LORRIVEXApiOperationType.Action).Name);
            // A ResponseName that is set wins over the derived one.
            Assert.Equal("XX_Answer", respond("XX_ReadRequest", "XX_Answer", LORRIVEXApiOperationType.Action).Name);

            // Action maps to ActionResponse and BackgroundAction to FunctionResponse; an event has
            // no response, and neither has a null command.
            Assert.Equal(LORRIVEXApiOperationType.ActionResponse, respond("XX_ReadRequest", "", LORRIVEXApiOperationType.Action).OperationType);
            Assert.Equal(LORRIVEXApiOperationType.FunctionResponse, respond("XX_ReadRequest", "", LORRIVEXApiOperationType.BackgroundAction).OperationType);
            Assert.Null(respond("XX_ReadNotification", "", LORRIVEXApiOperationType.Event));
            Assert.Null(CommandEntity.CreateResponse(null));
        }

        [Fact]
        public void CommandListGroupsCommandsByPrefixAndKind()
        {
            Assert.True(Engine.Loaded);
            // The static command list is read only after the adapter has loaded; Single also
            // checks each name occurs once.
            Func<string, CommandEntity> command = name => JsonService.Commands.Single(x => x.Name == name);

            Assert.Equal("IGATIO055EventsSection", command("IO_ConnectionLostNotification").Group);
            Assert.Equal("DirectConnectExtendedCommands", command("DC_DevicesFoundNotification").Group);
            Assert.Equal("IFunlineCommandsSection", command("FL_EngineStartRequest").Group);
            // A request carries a link to its response command.
            Assert.Equal("FL_EngineStartResponse", command("FL_EngineStartRequest").ResponseCommand.Name);

            var request = command("FL_LORRIVEXAccessCardIdentificationRequest");
            Assert.Equal("IFunlineEventsSection", request.Group);
            Assert.True(request.IsRequest);
            // This request is grouped among events yet is a request of the BackgroundFunction
            // kind, while its response is not a request.
            Assert.Equal(LORRIVEXApiOperationType.BackgroundFunction, request.OperationType);
            Assert.False(command("FL_LORRIVEXAccessCardIdentificationResponse").IsRequest);

            Assert.Equal(string.Empty, command("DC_KeepAliveRequest").Group);
            // FL_StartRequest names nine supported devices, while DC_GetDevicesRequest supports
            // every value of the device type enum.
            Assert.Equal(9, command("FL_StartRequest").SupportedDevices.Count);
            Assert.Equal(Enum.GetValues(typeof(LORRIVEXDeviceType)).Length, command("DC_GetDevicesRequest").SupportedDevices.Count);

            var unknown = Assert.Throws<Exception>(() => CommandEntity.CreateFromMethod(typeof(IUnknownCompatibility).GetMethod("Command")));
            Assert.Equal("Could not create the command for type 'Command' as the compatibility 'NoSuchDevice' is not a valid supported device.", unknown.Message);

            var unnamed = CommandEntity.CreateFromMethod(typeof(ICommandWithoutName).GetMethod("Unnamed"));
            Assert.Equal(("Unnamed", string.Empty), (unnamed.Name, unnamed.Group));
        }

        [Fact]
        public void ClientNamesAreNumberedAndAConnectedNameIsNotTaken()
        {
            var manager = new ClientNameManager();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid(), third = Guid.NewGuid();
            manager.AddClient(first);
            manager.AddClient(second);
            // Adding a known id again keeps its name and takes no new number.
            manager.AddClient(first);
            Assert.Equal("Client1", manager.GetClientName(first));
            Assert.Equal("Client2", manager.GetClientName(second));
            manager.RemoveClient(first);
            // After first leaves, third gets the freed name Client1.
            manager.AddClient(third);
            Assert.Equal("Client1", manager.GetClientName(third));

            // The holder of the name is not connected, so the name moves.
            manager.AssignNameToClient(second, "client1");
            // The name matches regardless of case, and third, which held it, is left without a
            // name.
            Assert.Null(manager.GetClientName(third));
            Assert.True(manager.Exists(second, "CLIENT1"));
            Assert.Equal(second, manager.GetInterfaceClientId("Client1"));

            using (var client = new TestClient())
            {
                // The connected client's id is found through the adapter's own manager from the
                // name DC_GetNameRequest reports.
                var connected = JsonService.ClientNameManager.GetInterfaceClientId((string)client.Request("DC_GetNameRequest")["Parameters"]["Result"]).Value;
                manager.AddClient(connected);
                var name = manager.GetClientName(connected);
                // A name whose holder is connected to the adapter is not moved: assigning it
                // throws and the holder keeps it.
                Assert.Equal("Client with same name is already logged in", Assert.Throws<Exception>(() => manager.AssignNameToClient(second, name)).Message);
                Assert.Equal(connected, manager.GetInterfaceClientId(name));
            }
        }

        [Fact]
        public void ConfigurationKeepsDefaultsForBadValuesAndStopsAtABadFrameByte()
        {
            Assert.True(Engine.Loaded);
            string original = Engine.Adapter.GeneralConfiguration;
            try
            {
                // Bad values keep the defaults: soon is no timeout, so 30000 stays, and the
                // unknown colour element is ignored without failing the update.
                Assert.True(Engine.Adapter.UpdateGeneralConfiguration("<configuration><password>LORRIVEX</password><RESPONSETIMEOUT>soon</RESPONSETIMEOUT>"
                    + "<encoding>Unicode</encoding><colour>blue</colour><startOfFrame>x</startOfFrame><notificationsToAllClients>false</notificationsToAllClients></configuration>").Success);
                Assert.Equal(30000, JsonConfiguration.ResponseTimeout);
                Assert.Same(Encoding.Unicode, JsonConfiguration.Encoding);
                // The startOfFrame x is no byte, so 2 stays and reading stops there;
                // notificationsToAllClients after it stays true, while the encoding before it took
                // effect.
                Assert.Equal(2, JsonConfiguration.StartOfFrame);
                Assert.True(JsonConfiguration.NotificationsToAllClients);

                // Without a bad frame byte every element is read: utf8 names UTF-8, an empty
                // password is accepted and notifications go off.
                Assert.True(Engine.Adapter.UpdateGeneralConfiguration("<configuration><password></password><encoding>utf8</encoding><notificationsToAllClients>false</notificationsToAllClients></configuration>").Success);
                Assert.Same(Encoding.UTF8, JsonConfiguration.Encoding);
                Assert.Equal(string.Empty, JsonConfiguration.Password);
                Assert.False(JsonConfiguration.NotificationsToAllClients);
            }
            finally
            {
                Engine.Adapter.UpdateGeneralConfiguration(original);
            }
        }
    }
}
