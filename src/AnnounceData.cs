/*
 * Holds one announcement entry, filled from the CONFIG response that LoginService requests.
 */
using System.Collections.Generic;

public class AnnounceData
{
	public string _id;
	public int cid;
	public string sdk;
	public List<int> sid;
	public int sort;
	public string name;
	public int TType;
	public int status;
	public string hot;
	public string img;
	public string content;
}
