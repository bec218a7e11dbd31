/*
 * Per-side battle state; BattleLogic gives each side four planes and hp 5.
 */
using System.Collections.Generic;

public class PlayerData{
	public string uid;
	public int hp = 5;
	public int site;
	public List<BattlePlaneMsg> planeList = new List<BattlePlaneMsg> ();
}
