/// <summary>
/// One record row; time is read elsewhere as a yyyyMMdd number, and val selects its display state.
/// </summary>
public class CTRecordSubData
{
	public string _id;
	public int val;
	public string uid;
	public int key;
	public int time;
}
