/// <summary>
/// Roster entry for one room player; BattleCreateRoomPage fills uid, name, Color, icon and union
/// for the local user.
/// </summary>
public class PlayerInfo{
    public string uid = "";
	public string name = "";
	public int hp = 5;
	public int sid = 0;
	public int coin = 0;
	public int site = 0;
	public int Color = 0;
	public string icon = "";
	public int union = -1;
	public int killNumber=0;
	public int maxPoint = 0;
	public int killed = 0;
	public bool isRobot = false;
}
