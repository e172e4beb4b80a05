/// <summary>
/// Target categories, numbered consecutively from zero to seven.
/// </summary>
public enum TargetType
{
    Civilian = 0,
    Gangster = 1,
    Cop = 2,
    Biker = 3,
    Mercenary = 4,
    Drifter = 5,
    Professional = 6,
    Executive = 7,
}
