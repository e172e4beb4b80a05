/// <summary>
/// Ten named map areas, numbered consecutively from zero to nine.
/// </summary>
public enum AreaZone
{
    Downtown = 0,
    Vinewood = 1,
    Airport = 2,
    Docks = 3,
    Beach = 4,
    Desert = 5,
    Mountains = 6,
    SandyShores = 7,
    Paleto = 8,
    Countryside = 9
}
