/// <summary>
/// UI is 1 and UNITY is 2, two distinct bits whose OR is 3.
/// </summary>
public enum NetType
{
    UI = 0x01,
    UNITY = 0x02,
}
