/// <summary>
/// Shared integer status codes in COM HRESULT form: S_OK is zero, S_FALSE one.
/// </summary>
public class MalConst
{
    public static int S_OK = 0x00000000; /* OK */
    public static int S_FALSE = 0x00000001;
}
