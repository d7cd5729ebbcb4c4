// Stand-in for the engine host's event sections, so that the adapter can run here: the engine
// raises device events on a loaded adapter through these interfaces. The API attributes give each
// event or request its command name (prefix of the device family, then the method name).
using System.Collections.Generic;
using LORRIVEX.Comms.AccessEngine.Data.Configuration;
using LORRIVEX.Comms.AccessEngine.Data.Mobile;
using LORRIVEX.Comms.DeviceScanner;
using LORRIVEX.Comms.Devices.Access.EventArguments;
using LORRIVEX.Comms.Devices.Access.Results;
using LORRIVEX.Comms.Devices.FunLine.EventArguments;
using LORRIVEX.Comms.Devices.FunLine.Results;
using LORRIVEX.Utils.Attributes;
using LORRIVEX.Utils.Enums;

namespace LORRIVEX.Comms.AccessEngine.Data
{
    public interface IAccessEventsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "AC_DeviceInformationReceivedNotification")]
        void DeviceInformationReceivedNotification(IDeviceInformation sender, string data);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70BalancesRequestNotification")]
        void GATSTX70BalancesRequestNotification(IDeviceInformation sender, BalancesRequestGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70BalancesRequestRequest")]
        BalancesRequestGATSTX70Result GATSTX70BalancesRequestRequest(IDeviceInformation sender, BalancesRequestGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70BookingNotification")]
        void GATSTX70BookingNotification(IDeviceInformation sender, BookingGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70BookingRequest")]
        BookingGATSTX70Result GATSTX70BookingRequest(IDeviceInformation sender, BookingGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70BookingRequestNotification")]
        void GATSTX70BookingRequestNotification(IDeviceInformation sender, BookingRequestGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70BookingRequestRequest")]
        BookingRequestGATSTX70Result GATSTX70BookingRequestRequest(IDeviceInformation sender, BookingRequestGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70FingerprintEnrollmentNotification")]
        void GATSTX70FingerprintEnrollmentNotification(IDeviceInformation sender, FingerprintEnrollmentGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70FingerprintEnrollmentRequest")]
        FingerprintEnrollmentGATSTX70Result GATSTX70FingerprintEnrollmentRequest(IDeviceInformation sender, FingerprintEnrollmentGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70FingerprintRequestNotification")]
        void GATSTX70FingerprintRequestNotification(IDeviceInformation sender, FingerprintRequestGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70FingerprintRequestRequest")]
        FingerprintRequestGATSTX70Result GATSTX70FingerprintRequestRequest(IDeviceInformation sender, FingerprintRequestGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70VerifyInfoNotification")]
        void GATSTX70VerifyInfoNotification(IDeviceInformation sender, VerifyInfoGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "AC_GATSTX70VerifyInfoRequest")]
        VerifyInfoGATSTX70Result GATSTX70VerifyInfoRequest(IDeviceInformation sender, VerifyInfoGATSTX70EventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "AC_TerminalConnectionLostNotification")]
        void TerminalConnectionLostNotification(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "AC_TerminalConnectionReopenedNotification")]
        void TerminalConnectionReopenedNotification(IDeviceInformation sender);
    }

    public interface ICardReaderEventsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "CR_CardDetectedNotification")]
        void CardDetectedNotification(IDeviceInformation sender, LORRIVEX.Comms.Devices.CardReadersHelper.CardDetectedEventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "CR_CardLostNotification")]
        void CardLostNotification(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "CR_ConnectionLostNotification")]
        void ConnectionLostNotification(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "CR_ConnectionRecoveredNotification")]
        void ConnectionRecoveredNotification(IDeviceInformation sender);
    }

    public interface INetWriterEventsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "NW_CardDetectedNotification")]
        void CardDetectedNotification(IDeviceInformation sender, LORRIVEX.Comms.Devices.G7.Helpers.LorrivexWriter_Helpers.CardDetectedEventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "NW_CardLostNotification")]
        void CardLostNotification(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "NW_ConnectionLostNotification")]
        void ConnectionLostNotification(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "NW_ConnectionReopenedNotification")]
        void ConnectionReopenedNotification(IDeviceInformation sender);
    }

    public interface IFunlineEventsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_ActionCancelledNotification")]
        void ActionCancelledNotification(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_DirectAccessControlExecutedNotification")]
        void DirectAccessControlExecutedNotification(IDeviceInformation sender, DirectAccessControlEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXAccessActionStartedNotification")]
        void LORRIVEXAccessActionStartedNotification(IDeviceInformation sender, ActionStartedLORRIVEXAccessEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXAccessButtonPressedNotification")]
        void LORRIVEXAccessButtonPressedNotification(IDeviceInformation sender, ButtonPressedEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXAccessButtonPressedRequest")]
        ButtonPressedLORRIVEXAccessResult LORRIVEXAccessButtonPressedRequest(IDeviceInformation sender, ButtonPressedEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXAccessCardIdentificationNotification")]
        void LORRIVEXAccessCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXAccessEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXAccessCardIdentificationRequest")]
        CardIdentificationLORRIVEXAccessResult LORRIVEXAccessCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXAccessEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCashCardIdentificationNotification")]
        void LORRIVEXCashCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXCashEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCashCardIdentificationRequest")]
        CardIdentificationLORRIVEXCashResult LORRIVEXCashCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXCashEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCashCashCollectedNotification")]
        void LORRIVEXCashCashCollectedNotification(IDeviceInformation sender, CashCollectedEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCashCashInsertNotification")]
        void LORRIVEXCashCashInsertNotification(IDeviceInformation sender, CashInsertedEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCashCashInsertRequest")]
        CashInsertedGeneralResult LORRIVEXCashCashInsertRequest(IDeviceInformation sender, CashInsertedEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCentralActionStartedNotification")]
        void LORRIVEXCentralActionStartedNotification(IDeviceInformation sender, ActionStartedLORRIVEXCentralEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCentralButtonPressedNotification")]
        void LORRIVEXCentralButtonPressedNotification(IDeviceInformation sender, ButtonPressedEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCentralButtonPressedRequest")]
        ButtonPressedLORRIVEXCentralResult LORRIVEXCentralButtonPressedRequest(IDeviceInformation sender, ButtonPressedEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCentralCardIdentificationNotification")]
        void LORRIVEXCentralCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXCentralEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCentralCardIdentificationRequest")]
        CardIdentificationLORRIVEXCentralResult LORRIVEXCentralCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXCentralEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCentralDirectAccessControlExecutedRequest")]
        DirectAccessControlLORRIVEXCentralResult LORRIVEXCentralDirectAccessControlExecutedRequest(IDeviceInformation sender, DirectAccessControlEventArguments eventArgs);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCentralGetPermissionsNotification")]
        void LORRIVEXCentralGetPermissionsNotification(IDeviceInformation sender, GetPermissionsEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXCentralSetPermissionsNotification")]
        void LORRIVEXCentralSetPermissionsNotification(IDeviceInformation sender, SetPermissionsEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXInfoCardIdentificationNotification")]
        void LORRIVEXInfoCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXInfoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXInfoCardIdentificationRequest")]
        CardIdentificationLORRIVEXInfoResult LORRIVEXInfoCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXInfoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXReturnActionStartedNotification")]
        void LORRIVEXReturnActionStartedNotification(IDeviceInformation sender, ActionStartedLORRIVEXReturnEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXReturnAlarmFiredNotification")]
        void LORRIVEXReturnAlarmFiredNotification(IDeviceInformation sender, AlarmFiredEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXReturnCardIdentificationNotification")]
        void LORRIVEXReturnCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXReturnEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXReturnCardIdentificationRequest")]
        CardIdentificationLORRIVEXReturnResult LORRIVEXReturnCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXReturnEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXTimeActionStartedNotification")]
        void LORRIVEXTimeActionStartedNotification(IDeviceInformation sender, ActionStartedLORRIVEXTimeEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXTimeCardIdentificationNotification")]
        void LORRIVEXTimeCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXTimeEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXTimeCardIdentificationRequest")]
        CardIdentificationLORRIVEXTimeResult LORRIVEXTimeCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXTimeEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoCardIdentificationNotification")]
        void LORRIVEXVendoCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoCardIdentificationRequest")]
        CardIdentificationLORRIVEXVendoResult LORRIVEXVendoCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoEventInfoExtendedNotification")]
        void LORRIVEXVendoEventInfoExtendedNotification(IDeviceInformation sender, EventInfoExtendedLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoEventInfoExtendedRequest")]
        EventInfoExtendedLORRIVEXVendoResult LORRIVEXVendoEventInfoExtendedRequest(IDeviceInformation sender, EventInfoExtendedLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoEventInfoNotification")]
        void LORRIVEXVendoEventInfoNotification(IDeviceInformation sender, EventInfoLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoEventInfoRequest")]
        EventInfoLORRIVEXVendoResult LORRIVEXVendoEventInfoRequest(IDeviceInformation sender, EventInfoLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoGetInfoNotification")]
        void LORRIVEXVendoGetInfoNotification(IDeviceInformation sender, GetInfoLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoGetInfoRequest")]
        GetInfoLORRIVEXVendoResult LORRIVEXVendoGetInfoRequest(IDeviceInformation sender, GetInfoLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoReaderInfoNotification")]
        void LORRIVEXVendoReaderInfoNotification(IDeviceInformation sender, ReaderInfoLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoReaderInfoRequest")]
        ReaderInfoLORRIVEXVendoResult LORRIVEXVendoReaderInfoRequest(IDeviceInformation sender, ReaderInfoLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoReaderStatusNotification")]
        void LORRIVEXVendoReaderStatusNotification(IDeviceInformation sender, ReaderStatusLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVendoReaderStatusRequest")]
        ReaderStatusLORRIVEXVendoResult LORRIVEXVendoReaderStatusRequest(IDeviceInformation sender, ReaderStatusLORRIVEXVendoEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_ConnectionLost")]
        void ConnectionLost(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_BookingsAvailable")]
        void BookingsAvailable(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_ConnectionRecovered")]
        void ConnectionRecovered(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_MasterModeTransfered")]
        void MasterModeTransfered(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVending6100CardIdentificationNotification")]
        void LORRIVEXVending6100CardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXVending6100EventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVending6100CardIdentificationRequest")]
        CardIdentificationLORRIVEXVending6100Result LORRIVEXVending6100CardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXVending6100EventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVending6100CashSaleNotification")]
        void LORRIVEXVending6100CashSaleNotification(IDeviceInformation sender, CashSaleLORRIVEXVending6100EventArguments eventArguments);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVending6100EndOfVendRequest")]
        EndOfVendLORRIVEXVending6100Result LORRIVEXVending6100EndOfVendRequest(IDeviceInformation sender, EndOfVendLORRIVEXVending6100EventArguments eventArguments);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVending6100ProductVendingRequest")]
        ProductVendingLORRIVEXVending6100Result LORRIVEXVending6100ProductVendingRequest(IDeviceInformation sender, ProductVendingLORRIVEXVending6100EventArguments eventArguments);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVending6100RevalueRequest")]
        RevalueLORRIVEXVending6100Result LORRIVEXVending6100RevalueRequest(IDeviceInformation sender, RevalueLORRIVEXVending6100EventArguments eventArguments);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVending6100DataReceivedNotification")]
        void LORRIVEXVending6100DataReceivedNotification(IDeviceInformation sender, DataReceivedVending6100EventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVending6100TruggeActionStartedNotification")]
        void LORRIVEXVending6100TruggeActionStartedNotification(IDeviceInformation sender, ActionStartedLORRIVEXVending6100TruggeEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVending6100TruggeCardIdentificationNotification")]
        void LORRIVEXVending6100TruggeCardIdentificationNotification(IDeviceInformation sender, CardIdentificationLORRIVEXVending6100TruggeEventArguments args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "FL_LORRIVEXVending6100TruggeCardIdentificationRequest")]
        CardIdentificationLORRIVEXVending6100TruggeResult LORRIVEXVending6100TruggeCardIdentificationRequest(IDeviceInformation sender, CardIdentificationLORRIVEXVending6100TruggeEventArguments args);
    }

    public interface IMobileEventsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "MD_CardIdentificationRequest")]
        CardIdentificationResponse CardIdentificationRequest(IDeviceInformation sender, MDCardIdentificationEventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "MD_CardIdentificationNotification")]
        void CardIdentificationNotification(IDeviceInformation sender, MDCardIdentificationEventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "MD_ButtonPressedRequest")]
        ButtonPressedResponse ButtonPressedRequest(IDeviceInformation sender, MDButtonPressedEventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "MD_ButtonPressedNotification")]
        void ButtonPressedNotification(IDeviceInformation sender, MDButtonPressedEventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Function, "Device request", "Engine / Events", LORRIVEXApiType.Implementation, "MD_GetModesRequest")]
        GetModesResponse GetModesRequest(IDeviceInformation sender, MDGetModesEventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "MD_LoggedInNotification")]
        void LoggedInNotification(IDeviceInformation sender, MDLoginEventArgs args);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "MD_LoggedOffNotification")]
        void LoggedOffNotification(IDeviceInformation sender, MDLogoffEventArgs args);
    }

    public interface IConfigurationEventsSection
    {
        void ConfigurationReadNotification(IDeviceInformation sender, ConfigurationReadEventArgs args);

        void ConfigurationSavedNotification(IDeviceInformation sender);

        void TimeSynchronizedNotification(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "DC_DevicesFoundNotification")]
        void DevicesFoundNotification(List<DeviceConfiguration> foundDevices);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "DC_SingleDeviceFoundNotification")]
        void SingleDeviceFoundNotification(DeviceConfiguration foundDevice);
    }

    public interface IGATIO055EventsSection
    {
        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "IO_ConnectionLostNotification")]
        void ConnectionLostNotification(IDeviceInformation sender);

        [LORRIVEXApiMethod(LORRIVEXApiOperationType.Event, "Device event", "Engine / Events", LORRIVEXApiType.Implementation, "IO_ConnectionReopenedNotification")]
        void ConnectionReopenedNotification(IDeviceInformation sender);
    }
}
