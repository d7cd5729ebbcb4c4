namespace LORRIVEX.JsonAdapter.Helpers
{
    /// <summary>
    /// Values are implicit and positional: LORRIVEXAccess is 0 and GATIO055 is 20. Inserting or
    /// reordering members shifts every later number, so add new kinds at the end.
    /// </summary>
    public enum LORRIVEXDeviceType
    {
        LORRIVEXAccess,
        LORRIVEXCash,
        LORRIVEXCentral,
        LORRIVEXInfo,
        LORRIVEXReturn,
        LORRIVEXTime,
        LORRIVEXVendo,
        GATecoTime,
        LORRIVEXWriter5200,
        LORRIVEXWriter5250,
        LORRIVEXWriter5300,
        LORRIVEXWriter5310,
        LORRIVEXWriter6000F,
        LORRIVEXWriter6000ISO,
        LORRIVEXWriter5350,
        LORRIVEXNetWriter,
        LORRIVEXMobile,
        LORRIVEXVending6100,
        LORRIVEXVending6100Trugge,
        DoorController,
        GATIO055
    }
}
