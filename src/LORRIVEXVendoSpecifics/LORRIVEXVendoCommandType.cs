/*
 * Names the kinds of command a vendo request can carry.
 */
namespace LORRIVEX.JsonAdapter.LORRIVEXVendoSpecifics
{
    public enum LORRIVEXVendoCommandType
    {
        /// <summary>
        /// None is 0, so an unset field of this type reads as None.
        /// </summary>
        None,
        SendCommand,
        GetInfo,
    }
}
