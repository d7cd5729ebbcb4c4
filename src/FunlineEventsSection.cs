/*
 * Receives Funline device callbacks and hands each one to ServerEventProcessor. Each call
 * identifies its event by the calling method's own name, obtained through reflection, together
 * with the interface name IFunlineEventsSection. Methods ending in Notification forward the sender
 * and arguments and return nothing. Request methods return the typed result that
 * ServerEventProcessor.ProcessServerRequest produces. Two requests do more: the access card
 * identification request pads and validates the returned display text and relay flags, and the
 * vending reader status request may answer from per-device state in
 * JsonService.LastReceivedReaderState and records each reported status there for the next call.
 */
using System;
using System.Linq;
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Comms.Devices.FunLine.EventArguments;
using LORRIVEX.Comms.Devices.FunLine.Results;
using System.Reflection;
using LORRIVEX.Comms.Devices.FunLine;
using LORRIVEX.JsonAdapter.LORRIVEXVendoSpecifics;

namespace LORRIVEX.JsonAdapter
{
    /// <summary>
    /// Holds no fields of its own; the only state it reads or writes is the LastReceivedReaderState
    /// dictionary reached through the JsonService type. Because the event name sent onward comes
    /// from MethodBase.GetCurrentMethod().Name, renaming any method here changes the name
    /// ServerEventProcessor receives for that event.
    /// </summary>
    public class FunlineEventsSection : IFunlineEventsSection
    {
        #region IFunlineEventsSection Members

        /// <summary>
        /// Events that carry no arguments object, such as this one and the connection events
        /// further down, use the ProcessServerNotification overload that takes only the sender.
        /// </summary>
        public void ActionCancelledNotification(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender);
        }

        public void DirectAccessControlExecutedNotification(IDeviceInformation sender, DirectAccessControlEventArguments args)
        {
            // The arguments object is passed through unchanged; this class reads none of its
            // fields for this event.
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXAccessActionStartedNotification(IDeviceInformation sender, ActionStartedLORRIVEXAccessEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXAccessButtonPressedNotification(IDeviceInformation sender, ButtonPressedEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// The generic type argument tells ProcessServerRequest which result type to produce, and
        /// whatever it returns goes straight back to the caller.
        /// </summary>
        public ButtonPressedLORRIVEXAccessResult LORRIVEXAccessButtonPressedRequest(IDeviceInformation sender, ButtonPressedEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<ButtonPressedLORRIVEXAccessResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// The notification shares its arguments type with the request below; only the request's
        /// result is checked before being handed back.
        /// </summary>
        public void LORRIVEXAccessCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXAccessEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Unlike most requests here, the server's answer is checked before it is returned. The
        /// display text is padded to three ';'-separated parts, and conflicting relay options are
        /// rejected by throwing.
        /// </summary>
        public CardIdentificationLORRIVEXAccessResult LORRIVEXAccessCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXAccessEventArguments args)
        {
            var result = ServerEventProcessor.ProcessServerRequest<CardIdentificationLORRIVEXAccessResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);

            // A null result skips all checks and is returned as null.
            if (result != null)
            {
                // Null or empty Texts is left as it is, so no padding is added in that case.
                if (!string.IsNullOrEmpty(result.Texts))
                {
                    // Counts ';' separators to pad the text to exactly two of them. Example:
                    // "Welcome" has 0 and becomes "Welcome;;", while "Welcome;John" has 1 and
                    // becomes "Welcome;John;". With 2 or more the switch changes nothing.
                    switch (result.Texts.Count(x => x == ';'))
                    {
                        case 0:
                            result.Texts += ";;"; //add two lines because the device currently supports access display with two lines only
                            break;
                        case 1:
                            result.Texts += ";";
                            break;
                    }

                    // Runs after padding, so only texts that arrived with three or more ';' reach
                    // the throw, e.g. "a;b;c;d". The exception leaves the caller with no result at
                    // all.
                    if (result.Texts.Count(x => x == ';') > 2)
                        throw new Exception("Text must not contain more than two ';' (line separation) characters because device can only display two lines of text max.");
                }

                // Both flags true is rejected with an exception instead of returning the result;
                // either one alone, or neither, passes.
                if (result.UseOntimeRelayAction && result.UseSpecialActions)
                    throw new Exception("UseOntimeRelayAction and UseSpecialActions must not be set at the same time. When relay time is set, relay will be automatically switched to ON state. Relay time works only for relay 1.");
            }

            // At this point Texts is null, empty or holds exactly two ';' separators.
            return result;
        }

        public void LORRIVEXCashCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXCashEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public CardIdentificationLORRIVEXCashResult LORRIVEXCashCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXCashEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<CardIdentificationLORRIVEXCashResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXCashCashCollectedNotification(IDeviceInformation sender, CashCollectedEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXCashCashInsertNotification(IDeviceInformation sender, CashInsertedEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Cash insertion is answered with a general result type rather than a device-specific one,
        /// but is forwarded the same way as the other requests.
        /// </summary>
        public CashInsertedGeneralResult LORRIVEXCashCashInsertRequest(IDeviceInformation sender, CashInsertedEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<CashInsertedGeneralResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Central events follow the same forwarding pattern; none of them read or change local
        /// state.
        /// </summary>
        public void LORRIVEXCentralActionStartedNotification(IDeviceInformation sender, ActionStartedLORRIVEXCentralEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXCentralButtonPressedNotification(IDeviceInformation sender, ButtonPressedEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public ButtonPressedLORRIVEXCentralResult LORRIVEXCentralButtonPressedRequest(IDeviceInformation sender, ButtonPressedEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<ButtonPressedLORRIVEXCentralResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXCentralCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXCentralEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public CardIdentificationLORRIVEXCentralResult LORRIVEXCentralCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXCentralEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<CardIdentificationLORRIVEXCentralResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// DirectAccessControl has a plain notification near the top and this Central request, both
        /// using DirectAccessControlEventArguments. The parameter name eventArgs does not change
        /// how it is forwarded.
        /// </summary>
        public DirectAccessControlLORRIVEXCentralResult LORRIVEXCentralDirectAccessControlExecutedRequest(IDeviceInformation sender, DirectAccessControlEventArguments eventArgs)
        {
            return ServerEventProcessor.ProcessServerRequest<DirectAccessControlLORRIVEXCentralResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, eventArgs);
        }

        /// <summary>
        /// Permission get and set events are notification-only in this class, so no result is
        /// returned for them.
        /// </summary>
        public void LORRIVEXCentralGetPermissionsNotification(IDeviceInformation sender, GetPermissionsEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXCentralSetPermissionsNotification(IDeviceInformation sender, SetPermissionsEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXInfoCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXInfoEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public CardIdentificationLORRIVEXInfoResult LORRIVEXInfoCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXInfoEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<CardIdentificationLORRIVEXInfoResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXReturnActionStartedNotification(IDeviceInformation sender, ActionStartedLORRIVEXReturnEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Alarm events are notification-only, so the device receives no result for them from this
        /// class.
        /// </summary>
        public void LORRIVEXReturnAlarmFiredNotification(IDeviceInformation sender, AlarmFiredEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXReturnCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXReturnEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public CardIdentificationLORRIVEXReturnResult LORRIVEXReturnCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXReturnEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<CardIdentificationLORRIVEXReturnResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXTimeActionStartedNotification(IDeviceInformation sender, ActionStartedLORRIVEXTimeEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXTimeCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXTimeEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public CardIdentificationLORRIVEXTimeResult LORRIVEXTimeCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXTimeEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<CardIdentificationLORRIVEXTimeResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Vendo events come in notification and request pairs; among them only the reader status
        /// request keeps local state.
        /// </summary>
        public void LORRIVEXVendoCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXVendoEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public CardIdentificationLORRIVEXVendoResult LORRIVEXVendoCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXVendoEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<CardIdentificationLORRIVEXVendoResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXVendoEventInfoExtendedNotification(IDeviceInformation sender, EventInfoExtendedLORRIVEXVendoEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public EventInfoExtendedLORRIVEXVendoResult LORRIVEXVendoEventInfoExtendedRequest(IDeviceInformation sender, EventInfoExtendedLORRIVEXVendoEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<EventInfoExtendedLORRIVEXVendoResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXVendoEventInfoNotification(IDeviceInformation sender, EventInfoLORRIVEXVendoEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public EventInfoLORRIVEXVendoResult LORRIVEXVendoEventInfoRequest(IDeviceInformation sender, EventInfoLORRIVEXVendoEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<EventInfoLORRIVEXVendoResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXVendoGetInfoNotification(IDeviceInformation sender, GetInfoLORRIVEXVendoEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public GetInfoLORRIVEXVendoResult LORRIVEXVendoGetInfoRequest(IDeviceInformation sender, GetInfoLORRIVEXVendoEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<GetInfoLORRIVEXVendoResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXVendoReaderInfoNotification(IDeviceInformation sender, ReaderInfoLORRIVEXVendoEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public ReaderInfoLORRIVEXVendoResult LORRIVEXVendoReaderInfoRequest(IDeviceInformation sender, ReaderInfoLORRIVEXVendoEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<ReaderInfoLORRIVEXVendoResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXVendoReaderStatusNotification(IDeviceInformation sender, ReaderStatusLORRIVEXVendoEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Answers reader status polls from per-device cached state. A pending command stored in
        /// LastReceivedClientCommand is delivered once, an unchanged status is answered locally,
        /// and only otherwise is the server asked. In every path the reported statuses are saved
        /// afterwards, so each call compares against the previous call from the same sender.
        /// </summary>
        public ReaderStatusLORRIVEXVendoResult LORRIVEXVendoReaderStatusRequest(IDeviceInformation sender, ReaderStatusLORRIVEXVendoEventArguments args)
        {
            // Null means no local answer has been built yet; the null check further down uses that
            // to decide whether to call the server.
            ReaderStatusLORRIVEXVendoResult result = null;
            // A sender seen for the first time has no entry, so its first status always goes to
            // the server.
            if (JsonService.LastReceivedReaderState.ContainsKey(sender))
            {
                // None means no client command is pending for this device.
                if (JsonService.LastReceivedReaderState[sender].LastReceivedClientCommand == LORRIVEXVendoCommandType.None)
                {
                    // Compares against the values saved on the previous call, because those are
                    // overwritten only after this decision. Example: reader, money source and VMC
                    // statuses identical to last time give a local result with state None and the
                    // last stored control type, and the server is not called. If any one differs,
                    // result stays null.
                    if (JsonService.LastReceivedReaderState[sender].LastReceivedRederState == args.ReaderStatus &&
                        JsonService.LastReceivedReaderState[sender].LastReceivedMoney == args.MoneySourceStatus &&
                        JsonService.LastReceivedReaderState[sender].LastReceivedVMC == args.VMCConnectionStatus)
                    {
                        result = new ReaderStatusLORRIVEXVendoResult()
                        {
                            ResultState = ReaderStatusLORRIVEXVendoResult.ReaderStatusResultState.None,
                            Control = JsonService.LastReceivedReaderState[sender].LastReceivedClientControlType
                        };
                    }
                }
                else
                {
                    // A pending command always yields a non-null result, so the server is skipped
                    // for this call even if the statuses changed. A command value other than the
                    // two cases below leaves the result as newly constructed.
                    result = new ReaderStatusLORRIVEXVendoResult();
                    switch (JsonService.LastReceivedReaderState[sender].LastReceivedClientCommand)
                    {
                        // SendCommand returns state None carrying the stored control type, the
                        // same shape as the unchanged-status answer.
                        case LORRIVEXVendoCommandType.SendCommand:
                            result.ResultState = ReaderStatusLORRIVEXVendoResult.ReaderStatusResultState.None;
                            result.Control = JsonService.LastReceivedReaderState[sender].LastReceivedClientControlType;
                            break;
                        // GetInfo returns state Info with the stored info parameter instead of a
                        // control value.
                        case LORRIVEXVendoCommandType.GetInfo:
                            result.ResultState = ReaderStatusLORRIVEXVendoResult.ReaderStatusResultState.Info;
                            result.Info = JsonService.LastReceivedReaderState[sender].LastReceivedClientInfoTypeParam;
                            break;
                    }
                    // Clearing the command makes it one-shot: the next poll falls back to the
                    // status comparison or the server. Without this reset the same command would
                    // be returned on every poll.
                    JsonService.LastReceivedReaderState[sender].LastReceivedClientCommand = LORRIVEXVendoCommandType.None;
                }
            }

            // Reached when the sender had no entry, or when no command was pending and at least
            // one status differed from the saved one.
            if (result == null)
            {
                result = ServerEventProcessor.ProcessServerRequest<ReaderStatusLORRIVEXVendoResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
            }

            // The entry is created here, after the decision above, so a sender's first call stores
            // its statuses for the next comparison.
            if (!JsonService.LastReceivedReaderState.ContainsKey(sender))
            {
                JsonService.LastReceivedReaderState.Add(sender, new LORRIVEXVendoReaderStatusInfo());
            }
            // Saved on every call, including ones answered locally or from a pending command, so
            // the next comparison is always against the latest report. The command and control
            // fields are not touched here.
            JsonService.LastReceivedReaderState[sender].LastReceivedRederState = args.ReaderStatus;
            JsonService.LastReceivedReaderState[sender].LastReceivedMoney = args.MoneySourceStatus;
            JsonService.LastReceivedReaderState[sender].LastReceivedVMC = args.VMCConnectionStatus;

            // When the server path was taken and ProcessServerRequest returned null, that null is
            // what the caller receives.
            return result;
        }

        /// <summary>
        /// Connection and mode events carry only the sender. This handler leaves
        /// LastReceivedReaderState as it is, so cached statuses and any pending command for the
        /// device stay in place.
        /// </summary>
        public void ConnectionLost(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender);
        }

        public void BookingsAvailable(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender);
        }

        public void ConnectionRecovered(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender);
        }

        public void MasterModeTransfered(IDeviceInformation sender)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender);
        }

        /// <summary>
        /// The Vending6100 group follows the same pattern; its requests return the processor's
        /// result without caching or validation.
        /// </summary>
        public void LORRIVEXVending6100CardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXVending6100EventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public CardIdentificationLORRIVEXVending6100Result LORRIVEXVending6100CardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXVending6100EventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<CardIdentificationLORRIVEXVending6100Result>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Cash sales arrive only as a notification here; the parameter named eventArguments is
        /// forwarded in the same position as args elsewhere.
        /// </summary>
        public void LORRIVEXVending6100CashSaleNotification(IDeviceInformation sender, CashSaleLORRIVEXVending6100EventArguments eventArguments)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, eventArguments);
        }

        /// <summary>
        /// End of vend, product vending and revalue are request-only in this class, so each is
        /// forwarded once and its typed result is returned directly.
        /// </summary>
        public EndOfVendLORRIVEXVending6100Result LORRIVEXVending6100EndOfVendRequest(IDeviceInformation sender, EndOfVendLORRIVEXVending6100EventArguments eventArguments)
        {
            return ServerEventProcessor.ProcessServerRequest<EndOfVendLORRIVEXVending6100Result>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, eventArguments);
        }

        public ProductVendingLORRIVEXVending6100Result LORRIVEXVending6100ProductVendingRequest(IDeviceInformation sender, ProductVendingLORRIVEXVending6100EventArguments eventArguments)
        {
            return ServerEventProcessor.ProcessServerRequest<ProductVendingLORRIVEXVending6100Result>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, eventArguments);
        }

        public RevalueLORRIVEXVending6100Result LORRIVEXVending6100RevalueRequest(IDeviceInformation sender, RevalueLORRIVEXVending6100EventArguments eventArguments)
        {
            return ServerEventProcessor.ProcessServerRequest<RevalueLORRIVEXVending6100Result>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, eventArguments);
        }

        /// <summary>
        /// Data received events are forwarded like any other notification; this class does not
        /// inspect the payload.
        /// </summary>
        public void LORRIVEXVending6100DataReceivedNotification(IDeviceInformation sender, DataReceivedVending6100EventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// The Trugge variant has the same pairing: a notification for the event and a request
        /// whose typed result comes from the processor.
        /// </summary>
        public void LORRIVEXVending6100TruggeActionStartedNotification(IDeviceInformation sender, ActionStartedLORRIVEXVending6100TruggeEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        public void LORRIVEXVending6100TruggeCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXVending6100TruggeEventArguments args)
        {
            ServerEventProcessor.ProcessServerNotification(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        /// <summary>
        /// Returns the processor's result without the text and relay checks applied to the access
        /// card identification request.
        /// </summary>
        public CardIdentificationLORRIVEXVending6100TruggeResult LORRIVEXVending6100TruggeCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXVending6100TruggeEventArguments args)
        {
            return ServerEventProcessor.ProcessServerRequest<CardIdentificationLORRIVEXVending6100TruggeResult>(MethodBase.GetCurrentMethod().Name, typeof(IFunlineEventsSection).Name, sender, args);
        }

        #endregion
    }
}
