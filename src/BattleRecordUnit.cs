/*
 * Shows one player's name and three stats on a scoreboard row, and keeps the uid that
 * BattleRecordPanel.RefreshInfo uses to find the row again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleRecordUnit : MonoBehaviour {
	public Text nameText;
	public Text killText;
	public Text deadText;
	public Text sexText;
	public string uid;

	public void RefreshPlayer(PlayerInfo info){
		nameText.text = info.name;
		killText.text = info.killNumber.ToString ();
		deadText.text = info.killed.ToString ();
		sexText.text = info.maxPoint.ToString ();
		uid = info.uid;
	}
}
