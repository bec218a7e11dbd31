/*
 * Rejoins a battle. It parses the navigation parameter into a room flag, a color and either a mode
 * id or a friend room key, and stores the local player and room choice on BattleManager. After one
 * second it connects using the battle URL and battle id saved in PlayerPrefs under this role's id.
 * When the manager calls back through delegateStartGame, it waits two seconds and opens the battle
 * page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattleReconnectPage : Page {
	int selectModeID = -1;
	string friendRoomKey = "";
	int selectColorID = -1;
	List<int> colorList = new List<int> ();
	public Text winnerCoinText;
	public GameObject topObj;

	int isRoom = 0;
	public override void OnNavigatedTo () {
		if (param != null) {
			// The expected forms are "0&color&modeID" for a matched room and "1&color&roomKey" for
			// a friend room; for example, "0&3&2" selects color 3 and mode 2.
			string[] playParam = param.ToString ().Split ('&');
			isRoom = int.Parse (playParam [0]);
			if (isRoom == 0) {
				selectColorID = int.Parse (playParam [1]);
				selectModeID = int.Parse (playParam [2]);
			} else {
				selectColorID = int.Parse (playParam [1]);
				friendRoomKey = playParam [2];
			}
		}
		InitPage ();
		topObj.SetActive (isRoom == 0);
	}

	public override bool OnGlobleBack() {
		return true;
	}

	//设置默认数据并且开始链接
	public void InitPage () {
		PlayerInfo player = new PlayerInfo ();
		player.hp = 5;
		player.name = StuffObject<GameInfo>.Stuff.roleData.name;
		player.uid = StuffObject<GameInfo>.Stuff.roleData._id;
		player.Color = selectColorID;
		player.icon = StuffObject<GameInfo>.Stuff.roleData.Icon;

		Singleton<BattleManager>.ins.selfPlayer = player;

		if (isRoom == 0) {
			Singleton<BattleManager> .ins.roomID = selectModeID;
		} else {
			Singleton<BattleManager> .ins.friendRoomID = friendRoomKey;
		}
		RefreshListBKG ();
		// This is assigned after RefreshListBKG because that method replaces colorList with a new
		// list, so the manager receives the rotated one.
		Singleton<BattleManager>.ins.colorList = colorList;

		StartCoroutine (waitConnect ());
		if (isRoom == 0) {
			BattleTypesRow battleData = StuffObject<StaticData> .Stuff.BattleTypesTable [selectModeID];
			winnerCoinText.text = battleData.coin [1].ToString ();
		}
	}

	System.Collections.IEnumerator waitConnect(){
		yield return new WaitForSeconds (1);
		string url = PlayerPrefs.GetString (StuffObject <GameInfo> .Stuff.roleData._id + "_BattleURL") ;
		Singleton<BattleManager>.ins.BattleID = PlayerPrefs.GetString (StuffObject <GameInfo> .Stuff.roleData._id + "_BattleID");
		Singleton<BattleManager>.ins.EnterBattleServer(url);
		Singleton<BattleManager>.ins.delegateStartGame = StartGame;
	}

	//刷新颜色排序
	public void RefreshListBKG(){
		// Rotates colors 1 to 4 so the selected one comes first while keeping the cyclic order:
		// selecting 3 yields 3, 4, 1, 2.
		colorList = new List<int>();
		colorList.Add (1);
		colorList.Add (2);
		colorList.Add (3); 
		colorList.Add (4);
		int selectIndex = colorList.FindIndex(it => it == selectColorID);
		List<int> fromSelf = colorList.GetRange (selectIndex, colorList.Count - selectIndex);
		List<int> beforeSelf = colorList.GetRange (0, selectIndex);
		fromSelf.AddRange (beforeSelf);
		colorList.Clear ();
		colorList.AddRange (fromSelf);
	}

	public void StartGame(){
		Debug.Log ("StartGame");
		StartCoroutine (waitStart ());
	}

	System.Collections.IEnumerator waitStart(){
		yield return new WaitForSeconds (2);
		StuffObject<UIEngine>.Stuff.Forward("BattlePage");
	}

}
