// Stand-in for the engine host's event arguments and results, so that the adapter can run here:
// classes with the members the adapter reads or writes; the others are empty.

namespace LORRIVEX.Comms.Devices.Access.EventArguments
{
    public class BalancesRequestGATSTX70EventArgs { }
    public class BookingGATSTX70EventArgs { }
    public class BookingRequestGATSTX70EventArgs { }
    public class FingerprintEnrollmentGATSTX70EventArgs { }
    public class FingerprintRequestGATSTX70EventArgs { }
    public class VerifyInfoGATSTX70EventArgs { }
}

namespace LORRIVEX.Comms.Devices.Access.Results
{
    public class BalancesRequestGATSTX70Result { }
    public class BookingGATSTX70Result { }
    public class BookingRequestGATSTX70Result { }
    public class FingerprintEnrollmentGATSTX70Result { }
    public class FingerprintRequestGATSTX70Result { }
    public class VerifyInfoGATSTX70Result { }
}

namespace LORRIVEX.Comms.Devices.FunLine.EventArguments
{
    public class ActionStartedLORRIVEXAccessEventArguments { }
    public class ActionStartedLORRIVEXCentralEventArguments { }
    public class ActionStartedLORRIVEXReturnEventArguments { }
    public class ActionStartedLORRIVEXTimeEventArguments { }
    public class ActionStartedLORRIVEXVending6100TruggeEventArguments { }
    public class AlarmFiredEventArguments { }
    public class ButtonPressedEventArguments { }
    public class CardIdentificationLORRIVEXAccessEventArguments { }
    public class CardIdentificationLORRIVEXCashEventArguments { }
    public class CardIdentificationLORRIVEXCentralEventArguments { }
    public class CardIdentificationLORRIVEXInfoEventArguments { }
    public class CardIdentificationLORRIVEXReturnEventArguments { }
    public class CardIdentificationLORRIVEXTimeEventArguments { }
    public class CardIdentificationLORRIVEXVending6100EventArguments { }
    public class CardIdentificationLORRIVEXVending6100TruggeEventArguments { }
    public class CardIdentificationLORRIVEXVendoEventArguments { }
    public class CashCollectedEventArguments { }
    public class CashInsertedEventArguments { }
    public class CashSaleLORRIVEXVending6100EventArguments { }
    public class DataReceivedVending6100EventArguments { }
    public class DirectAccessControlEventArguments { }
    public class EndOfVendLORRIVEXVending6100EventArguments { }
    public class EventInfoExtendedLORRIVEXVendoEventArguments { }
    public class EventInfoLORRIVEXVendoEventArguments { }
    public class GetInfoLORRIVEXVendoEventArguments { }
    public class GetPermissionsEventArguments { }
    public class ProductVendingLORRIVEXVending6100EventArguments { }
    public class ReaderInfoLORRIVEXVendoEventArguments { }

    public class ReaderStatusLORRIVEXVendoEventArguments
    {
        public byte ReaderStatus { get; set; }
        public byte MoneySourceStatus { get; set; }
        public byte VMCConnectionStatus { get; set; }
    }

    public class RevalueLORRIVEXVending6100EventArguments { }
    public class SetPermissionsEventArguments { }
}

namespace LORRIVEX.Comms.Devices.FunLine.Results
{
    public class ButtonPressedLORRIVEXAccessResult { }
    public class ButtonPressedLORRIVEXCentralResult { }

    public class CardIdentificationLORRIVEXAccessResult
    {
        public string Texts { get; set; }
        public bool UseOntimeRelayAction { get; set; }
        public bool UseSpecialActions { get; set; }
    }

    public class CardIdentificationLORRIVEXCashResult { }
    public class CardIdentificationLORRIVEXCentralResult { }
    public class CardIdentificationLORRIVEXInfoResult { }
    public class CardIdentificationLORRIVEXReturnResult { }
    public class CardIdentificationLORRIVEXTimeResult { }
    public class CardIdentificationLORRIVEXVending6100Result { }
    public class CardIdentificationLORRIVEXVending6100TruggeResult { }
    public class CardIdentificationLORRIVEXVendoResult { }
    public class CashInsertedGeneralResult { }
    public class DirectAccessControlLORRIVEXCentralResult { }
    public class EndOfVendLORRIVEXVending6100Result { }
    public class EventInfoExtendedLORRIVEXVendoResult { }
    public class EventInfoLORRIVEXVendoResult { }
    public class GetInfoLORRIVEXVendoResult { }
    public class ProductVendingLORRIVEXVending6100Result { }
    public class ReaderInfoLORRIVEXVendoResult { }

    public class ReaderStatusLORRIVEXVendoResult
    {
        public enum ReaderStatusResultState
        {
            None,
            Info,
        }

        /// <summary>
        /// The kind of transaction the vending program expects from the user.
        /// </summary>
        public enum ControlType
        {
            Simple,
            Cash,
            Card,
            ManualCard,
            RemoveMoney,
        }

        /// <summary>
        /// The status answer the driver asks for.
        /// </summary>
        public enum InfoType
        {
            Status,
            ExtendedStatus,
        }

        public ReaderStatusResultState ResultState { get; set; }
        public ControlType Control { get; set; }
        public InfoType Info { get; set; }
    }

    public class RevalueLORRIVEXVending6100Result { }
}

namespace LORRIVEX.Comms.AccessEngine.Data.Mobile
{
    public class ButtonPressedResponse { }
    public class CardIdentificationResponse { }
    public class GetModesResponse { }
    public class MDButtonPressedEventArgs { }
    public class MDCardIdentificationEventArgs { }
    public class MDGetModesEventArgs { }
    public class MDLoginEventArgs { }
    public class MDLogoffEventArgs { }
}

namespace LORRIVEX.Comms.AccessEngine.Data.Configuration
{
    public class ConfigurationReadEventArgs { }
}

namespace LORRIVEX.Comms.Devices.CardReadersHelper
{
    public class CardDetectedEventArgs { }
}

namespace LORRIVEX.Comms.Devices.G7.Helpers.LorrivexWriter_Helpers
{
    public class CardDetectedEventArgs { }
}
