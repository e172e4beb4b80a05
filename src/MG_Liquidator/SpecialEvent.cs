/*
 * Names three special events plus None, which is zero and the default value.
 */
namespace MG_Liquidator
{
    public enum SpecialEvent
    {
        None,
        BabaYaga,
        Ambush,
        Millionaire
    }
}
