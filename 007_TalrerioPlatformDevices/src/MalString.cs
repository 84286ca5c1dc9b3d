/// <summary>
/// Shared lowercase text forms of the boolean values.
/// </summary>
public class MalString
{
    public static string StringTrue = "true";
    public static string StringFalse = "false";
}
