/*
 * Display languages, numbered from zero in declaration order.
 */
namespace MG_Liquidator
{
    public enum Language
    {
        English = 0,
        Russian = 1,
        Italian = 2,
        French = 3,
        Korean = 4,
    }
}
