/// <summary>
/// Request kinds; HttpManager appends the name to the server url as the request path.
/// </summary>
public enum HTTPTYPE
{
    FlushPlayer,
}
