/*
 * Mutable holder for the last reader state, money and VMC bytes received, plus the last client
 * command, info type and control type; the control type starts as Simple and the rest start at
 * their defaults.
 */
using LORRIVEX.Comms.Devices.FunLine.Results;
using System;

namespace LORRIVEX.JsonAdapter.LORRIVEXVendoSpecifics
{
    public class LORRIVEXVendoReaderStatusInfo
    {
        public Byte LastReceivedRederState { get; set; }
        public Byte LastReceivedMoney { get; set; }
        public Byte LastReceivedVMC { get; set; }
        public LORRIVEXVendoCommandType LastReceivedClientCommand { get; set; }
        public ReaderStatusLORRIVEXVendoResult.InfoType LastReceivedClientInfoTypeParam { get; set; }
        public ReaderStatusLORRIVEXVendoResult.ControlType LastReceivedClientControlType { get; set; } = ReaderStatusLORRIVEXVendoResult.ControlType.Simple;
    }
}
