/// <summary>
/// HRESULT values returned by the device libraries.
/// </summary>
public static class HRes
{
    public static uint S_OK = 0x00000000;
    public static uint S_FALSE = 0x00000001;
    public static uint E_PENDING = 0x8000000A;
    public static uint E_FAIL = 0x80004005;
    public static uint TRUE = 1;
    public static uint FALSE = 0;
}
