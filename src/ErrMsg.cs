/// <summary>
/// Plain error payload pairing a numeric code with its message text.
/// </summary>
public class ErrMsg
{
    public int code;
    public string msg;
}
