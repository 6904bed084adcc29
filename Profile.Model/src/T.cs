namespace Profile.Model;

/// <summary>
/// Resource class of the profile texts: T.resx beside it is embedded under this class's full
/// name, the base name its translator reads.
/// </summary>
public class T
{
}
