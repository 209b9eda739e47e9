/// <summary>
/// Enumerates two values, Cicle as 0 and Rect as 1.
/// </summary>
public enum GUIDETYPE
{
    Cicle,
    Rect,
}
