/*
 * Tests the engine-to-client direction: the tests call the adapter's event sections directly, as
 * the engine would, and watch what a TestClient receives. The devices are added through that
 * client. Notifications only need to arrive. A device request blocks the calling thread until a
 * client answers or the response timeout passes, so Answered runs such a call on a task and plays
 * the client's part. Some checks run inside Engine.WithConfiguration with a changed
 * notificationsToAllClients or responseTimeout value.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LORRIVEX.Comms.AccessEngine.Data.Mobile;
using LORRIVEX.Comms.Devices.FunLine.EventArguments;
using LORRIVEX.Comms.Devices.FunLine.Results;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRIVEX.JsonAdapter.Tests
{
    /// <summary>
    /// The engine's device events, requests and scan results reach the clients.
    /// </summary>
    public class EventTests
    {
        /// <summary>
        /// Raises a device request on another thread, answers it from the client and gives what
        /// the adapter returned to the engine.
        /// </summary>
        private static T Answered<T>(TestClient client, Func<T> call, string caption, object parameters)
        {
            // The request blocks until answered, so it runs on a pool thread while this thread
            // sends the reply.
            var task = Task.Run(call);
            // NotNull fails the test if the request never reached the client.
            var request = client.WaitForCaption(caption);
            Assert.NotNull(request);
            // Replace changes every "Request" in the caption, so
            // FL_LORRIVEXAccessCardIdentificationRequest becomes
            // FL_LORRIVEXAccessCardIdentificationResponse; RequestId repeats the request's Id so
            // the adapter can match the answer.
            client.Send(new JObject
            {
                ["Caption"] = caption.Replace("Request", "Response"),
                ["RequestId"] = request["Id"],
                ["Result"] = new JObject { ["Successful"] = true },
                ["Parameters"] = JObject.FromObject(parameters),
            });
            // If the adapter rejects the answer the task faults, and Wait rethrows its exception
            // wrapped in an AggregateException, which the text-rule cases catch.
            Assert.True(task.Wait(5000));
            return task.Result;
        }

        [Fact]
        public void NotificationsOfEachSectionReachClients()
        {
            using (var client = new TestClient())
            {
                // One Funline device is the source for every section's notification; each caption
                // starts with its section's prefix.
                client.Request("DC_AddFunlineDeviceRequest", "h4dev", new { deviceType = "LORRIVEXVendo", remoteLocation = "127.0.0.1" });
                var device = Engine.Device("h4dev");

                Engine.Adapter.AccessEventSection.DeviceInformationReceivedNotification(device, "0x01");
                Assert.Equal("0x01", (string)client.WaitForCaption("AC_DeviceInformationReceivedNotification")["Parameters"]["Data"]);
                Engine.Adapter.CardReaderEventSection.CardLostNotification(device);
                // The card-lost notification carries the device id at the top of the message
                // rather than in Parameters.
                Assert.Equal("h4dev", (string)client.WaitForCaption("CR_CardLostNotification")["UniqueDeviceId"]);
                Engine.Adapter.FunlineEventSection.LORRIVEXVendoReaderStatusNotification(device, new ReaderStatusLORRIVEXVendoEventArguments { ReaderStatus = 4, MoneySourceStatus = 5 });
                var status = client.WaitForCaption("FL_LORRIVEXVendoReaderStatusNotification");
                Assert.Equal(4, (int)status["Parameters"]["ReaderStatus"]);
                Assert.Equal(5, (int)status["Parameters"]["MoneySourceStatus"]);
                Engine.Adapter.MobileEventsSection.LoggedInNotification(device, new MDLoginEventArgs());
                Assert.NotNull(client.WaitForCaption("MD_LoggedInNotification"));
                Engine.Adapter.GATIO055EventsSection.ConnectionLostNotification(device);
                Assert.NotNull(client.WaitForCaption("IO_ConnectionLostNotification"));

                // The NetWriter sends a card's detection once until the card is lost.
                var card = new LORRIVEX.Comms.Devices.G7.Helpers.LorrivexWriter_Helpers.CardDetectedEventArgs();
                // Four calls give three notifications: the repeated detection is dropped, and
                // after CardLost a detection is sent again; the last wait returns null after 300
                // ms, so there is no fourth.
                Engine.Adapter.NetWriterEventSection.CardDetectedNotification(device, card);
                Engine.Adapter.NetWriterEventSection.CardDetectedNotification(device, card);
                Engine.Adapter.NetWriterEventSection.CardLostNotification(device);
                Engine.Adapter.NetWriterEventSection.CardDetectedNotification(device, card);
                Assert.NotNull(client.WaitForCaption("NW_CardDetectedNotification"));
                Assert.NotNull(client.WaitForCaption("NW_CardLostNotification"));
                Assert.NotNull(client.WaitForCaption("NW_CardDetectedNotification"));
                Assert.Null(client.WaitForCaption("NW_CardDetectedNotification", 300));
            }
        }

        [Fact]
        public void NotificationGoesOnlyToTheOwnerWhenNotSentToAllClients()
        {
            using (var owner = new TestClient())
            using (var other = new TestClient())
            {
                owner.Request("DC_AddFunlineDeviceRequest", "h4owned", new { deviceType = "LORRIVEXAccess", remoteLocation = "127.0.0.1" });
                Engine.WithConfiguration("notificationsToAllClients", "false", () =>
                {
                    Engine.Adapter.FunlineEventSection.ConnectionLost(Engine.Device("h4owned"));
                    Assert.NotNull(owner.WaitForCaption("FL_ConnectionLost"));
                    // The keep-alive round trip gives the other client time to receive anything
                    // already sent to it, so the check that follows can use no wait.
                    other.Request("DC_KeepAliveRequest");
                    Assert.Null(other.WaitForCaption("FL_ConnectionLost", 0));
                });
            }
        }

        [Fact]
        public void DeviceRequestIsAnsweredByTheOwnerWithFunlineTextRules()
        {
            using (var client = new TestClient())
            {
                client.Request("DC_AddFunlineDeviceRequest", "h5door", new { deviceType = "LORRIVEXAccess", remoteLocation = "127.0.0.1" });
                var device = Engine.Device("h5door");
                Func<CardIdentificationLORRIVEXAccessResult> identify = () => Engine.Adapter.FunlineEventSection.LORRIVEXAccessCardIdentificationRequest(device, new CardIdentificationLORRIVEXAccessEventArguments());
                const string caption = "FL_LORRIVEXAccessCardIdentificationRequest";

                // Texts are padded to three ';'-separated lines: "Welcome" becomes "Welcome;;" and
                // "Hello;World" becomes "Hello;World;".
                var result = Answered(client, identify, caption, new { Texts = "Welcome", UseOntimeRelayAction = true });
                Assert.Equal("Welcome;;", result.Texts);
                Assert.True(result.UseOntimeRelayAction);
                Assert.Equal("Hello;World;", Answered(client, identify, caption, new { Texts = "Hello;World" }).Texts);

                // "a;b;c;d" has three ';', one more than allowed; the refusal is thrown in the
                // adapter while the engine's call waits, so it arrives as the inner exception from
                // Answered.
                var tooManyLines = Assert.Throws<AggregateException>(() => Answered(client, identify, caption, new { Texts = "a;b;c;d" }));
                Assert.StartsWith("Text must not contain more than two ';'", tooManyLines.InnerException.Message);
                var bothActions = Assert.Throws<AggregateException>(() => Answered(client, identify, caption, new { UseOntimeRelayAction = true, UseSpecialActions = true }));
                Assert.StartsWith("UseOntimeRelayAction and UseSpecialActions must not be set at the same time", bothActions.InnerException.Message);

                // With responseTimeout set to 300 and no answer sent, the request returns null,
                // yet it was still sent to the client.
                Engine.WithConfiguration("responseTimeout", "300", () =>
                {
                    Assert.Null(identify());
                    Assert.NotNull(client.WaitForCaption(caption));
                });
            }
        }

        [Fact]
        public void VendingCommandsSteerTheReaderStatusAnswer()
        {
            using (var client = new TestClient())
            {
                client.Request("DC_AddFunlineDeviceRequest", "h6vendo", new { deviceType = "LORRIVEXVendo", remoteLocation = "127.0.0.1" });
                var device = Engine.Device("h6vendo");
                var status = new ReaderStatusLORRIVEXVendoEventArguments { ReaderStatus = 1, MoneySourceStatus = 2, VMCConnectionStatus = 3 };
                Func<ReaderStatusLORRIVEXVendoResult> readerStatus = () => Engine.Adapter.FunlineEventSection.LORRIVEXVendoReaderStatusRequest(device, status);
                const string caption = "FL_LORRIVEXVendoReaderStatusRequest";

                Engine.WithConfiguration("responseTimeout", "2000", () =>
                {
                    // The first status is asked of the client, which answers Card.
                    Assert.Equal(ReaderStatusLORRIVEXVendoResult.ControlType.Card, Answered(client, readerStatus, caption, new { Control = "Card" }).Control);

                    // Unchanged status: answered from the cache, the client is not asked.
                    var cached = readerStatus();
                    // A cached answer has ResultState None and Control Simple, not the client's
                    // earlier Card.
                    Assert.Equal(ReaderStatusLORRIVEXVendoResult.ReaderStatusResultState.None, cached.ResultState);
                    Assert.Equal(ReaderStatusLORRIVEXVendoResult.ControlType.Simple, cached.Control);

                    // A pending vending command answers the next changed status without the
                    // client: ReaderStatus 7 gets Control Cash.
                    var sent = client.Request("DC_LORRIVEXVendingSendCommandRequest", "h6vendo", new { controlType = "Cash" });
                    Assert.True((bool)sent["Parameters"]["Result"]);
                    status.ReaderStatus = 7;
                    Assert.Equal(ReaderStatusLORRIVEXVendoResult.ControlType.Cash, readerStatus().Control);

                    // A pending info request makes the next status call return ResultState Info
                    // with the requested InfoType, and the zero wait below confirms the client was
                    // not asked.
                    Assert.True((bool)client.Request("FL_LORRIVEXVendingInfoRequest", "h6vendo", new { infoType = "ExtendedStatus" })["Parameters"]["Result"]);
                    var info = readerStatus();
                    Assert.Equal(ReaderStatusLORRIVEXVendoResult.ReaderStatusResultState.Info, info.ResultState);
                    Assert.Equal(ReaderStatusLORRIVEXVendoResult.InfoType.ExtendedStatus, info.Info);
                    Assert.Null(client.WaitForCaption(caption, 0));

                    // The pending command was used up: a changed status is asked of the client.
                    status.ReaderStatus = 8;
                    Assert.Equal(ReaderStatusLORRIVEXVendoResult.ControlType.ManualCard, Answered(client, readerStatus, caption, new { Control = "ManualCard" }).Control);
                });
            }
        }

        [Fact]
        public void ScansReachTheClientAsNotifications()
        {
            using (var client = new TestClient())
            {
                client.Request("DC_AddFunlineDeviceRequest", "h7door", new { deviceType = "LORRIVEXAccess", remoteLocation = "127.0.0.1", tcpPort = 8107 });

                Assert.True(client.Request("DC_ScanDevicesRequest")["Result"].Value<bool>("Successful"));
                var found = client.WaitForCaption("DC_DevicesFoundNotification");
                Assert.Contains(found["Parameters"]["Devices"], x => (int)x["Port"] == 8107 && (string)x["RemoteLocation"] == "127.0.0.1");

                // The asynchronous scan instead sends DC_SingleDeviceFoundNotification messages,
                // each with one Device, so the right one is picked out by its port.
                Assert.True(client.Request("DC_ScanDevicesASYNCRequest")["Result"].Value<bool>("Successful"));
                Assert.NotNull(client.WaitFor(x => (string)x["Caption"] == "DC_SingleDeviceFoundNotification" && (int)x["Parameters"]["Device"]["Port"] == 8107));
            }
        }
    }
}
