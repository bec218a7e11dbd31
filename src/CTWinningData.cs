/// <summary>
/// Plain data holder pairing a uid, key, time and display name.
/// </summary>
public class CTWinningData
{
	public string uid;
	public int key;
	public int time;
	public string name;
}
