/// <summary>
/// Three escape modes numbered from zero, with Default as zero.
/// </summary>
public enum EscapeMode
{
    Default = 0,
    Random = 1,
    Manual = 2,
}
