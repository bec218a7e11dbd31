/*
 * Holds one account binding; sdk "fb" marks a Facebook binding for BindService.
 */
using System;

[Serializable]
public class BindInfo
{
	public string _id;
	public string sdk;
	public string guid;
}
