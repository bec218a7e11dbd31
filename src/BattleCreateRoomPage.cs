/*
 * Runs the waiting room for an online battle, whether the local user creates a room or joins one
 * by number. OnNavigatedTo reads the navigation parameter, rotates the color list so the chosen
 * color comes first, seats the user in slot 0, and then opens the room through BattleManager,
 * registering this page's callbacks. Later roster changes arrive through RefreshPlayerInfo and
 * RemovePlayer. Both keep savePlayerInfo in seat order and redraw every slot from it. Only the
 * room owner sees the start button, and it is enabled once at least two players are seated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BattleCreateRoomPage : Page {
	public Text coinText;
	public Text cardText;
	public Text chouText;
	public Text RoomNumber;
	public GameObject btnStarObj;
	public Image btnStartImage;
	public Text warningStart;

	/// <summary>
	/// Seat slots in display order. Slot i is drawn with colorList[i], so colorList must hold at
	/// least as many entries as this list.
	/// </summary>
	public List<PlayerIconUnit> playerList = new List<PlayerIconUnit> ();

	/// <summary>
	/// Known players in seat order, with the local user first. An entry's index here is the slot it
	/// is drawn in.
	/// </summary>
	List<PlayerInfo> savePlayerInfo = new List<PlayerInfo>();

	private List<int> colorList = new List<int>();

	private int selectColorID;

	/// <summary>
	/// True for the room owner, who alone sees and can use the start button. RemovePlayer can
	/// promote a guest to owner.
	/// </summary>
	private bool isRoomUser;
	private bool isCanStart;

	private string roomID;

	private System.Action<string> delegateCreateRoomSuccess;

	public override void OnNavigatedTo() {
		this.savePlayerInfo.Clear ();
		if (this.param != null) {
			// The parameter is "color" when creating a room or "color&roomID" when joining, as
			// BattleJoinPage builds it. A room id marks the user as a guest.
			string[] arry = this.param.ToString ().Split ('&');
			if (arry.Length > 1) {
				this.selectColorID = int.Parse (arry [0]);
				this.roomID = arry[1];
				this.isRoomUser = false;
				this.RoomNumber.text = roomID;
			} else {
				this.selectColorID = int.Parse (arry [0]);
				this.roomID = "";
				this.isRoomUser = true;
				this.RoomNumber.text = "";
			}
		}
		this.RefreshTop ();
		this.RefreshListBKG ();
		// Must follow RefreshListBKG, which replaces colorList with a new list. Assigning it
		// earlier would leave BattleManager holding the old list.
		Singleton<BattleManager>.ins.colorList = this.colorList;
		if (isRoomUser) {
			this.btnStarObj.SetActive (true);
			this.warningStart.enabled = false;
			this.btnStartImage.color = Color.grey;
			this.isCanStart = false;
		} else {
			this.btnStarObj.SetActive (false);
			this.warningStart.enabled = true;
		}
		// Blanks every slot first so nobody from a previous visit stays drawn. Slot 0 is then
		// refilled with the local user.
		for (int i = 0; i < this.playerList.Count; i++) {
			this.playerList [i].RefreshPlayerInfo (null, 1);
		}
		PlayerInfo info = new PlayerInfo ();
		info.uid = StuffObject<GameInfo>.Stuff.roleData._id;
		info.name = StuffObject<GameInfo>.Stuff.roleData.name;
		// After the rotation colorList[0] is the chosen color, so the user's own seat shows it.
		info.Color = this.colorList[0];
		info.icon = StuffObject<GameInfo>.Stuff.roleData.Icon;
		info.union = StuffObject<GameInfo>.Stuff.roleData.union;
		this.playerList[0].RefreshPlayerInfo(info, info.Color);
		this.savePlayerInfo.Add(info);
		Singleton<BattleManager>.ins.selfPlayer = info;
		// Connects only after the local user is in savePlayerInfo and set as selfPlayer, so slot 0
		// is already taken by self when roster callbacks run.
		this.ConnectRoom ();


	}

	public void RefreshTop (){
		this.coinText.text = StuffObject<GameInfo>.Stuff.itemManager.Coin.ToString ();
		this.cardText.text = StuffObject<GameInfo>.Stuff.itemManager.Card.ToString ();
		this.chouText.text = StuffObject<GameInfo>.Stuff.itemManager.SCoin.ToString ();

	}

	/// <summary>
	/// Builds colors 1-4 and rotates them to start at selectColorID; for example, 3 gives
	/// [3,4,1,2]. If the id is not in 1-4, FindIndex returns -1 and GetRange throws before the list
	/// is touched, so the list stays [1,2,3,4].
	/// </summary>
	public void RefreshListBKG(){
		this.colorList = new List<int>();
		this.colorList.Add(1);
		this.colorList.Add(2);
		this.colorList.Add(3);
		this.colorList.Add(4);
		try{
			int selfIndex =  this.colorList.FindIndex(it => it == this.selectColorID);
			var fromSelf = this.colorList.GetRange(selfIndex, this.colorList.Count - selfIndex);
			var beforeSelf = this.colorList.GetRange (0, selfIndex);
			fromSelf.AddRange(beforeSelf);
			this.colorList.Clear();
			colorList.AddRange(fromSelf);
		} catch {
			Debug.Log ("cant find the selectColorID " + this.selectColorID);
		}

	
	}


	/// <summary>
	/// Shows the blocking overlay that RefreshRoomID hides once the room id is reported. An empty
	/// roomID is passed when creating a room.
	/// </summary>
	public void ConnectRoom (){
		StuffObject<UIEngine>.Stuff.ShowFloating<NetworkBlockFloating> ();
		Singleton<BattleManager>.ins.RoomConnect (this.roomID);
		Singleton<BattleManager>.ins.delegateOnlinePlayer = this.RefreshPlayerInfo;
		Singleton<BattleManager>.ins.delegateStartGame = this.StartGame;
		Singleton<BattleManager> .ins.delegateCreateJoinRoom = RefreshRoomID;
		Singleton<BattleManager> .ins.delegateLeaveRoomReady = RemovePlayer;
	}

	/// <summary>
	/// Ignores the local user, replaces the entry with the same uid or appends a new one, then
	/// redraws all slots. Slots past the roster get null but keep their seat color.
	/// </summary>
	public void RefreshPlayerInfo(PlayerInfo info){
		if (info.uid == StuffObject<GameInfo>.Stuff.roleData._id) {
			return;
		}
		bool isCanChange = true;
		for (int i = 0; i < this.savePlayerInfo.Count; i++) {
			if (this.savePlayerInfo [i].uid == info.uid) {
				this.savePlayerInfo [i] = info;
				isCanChange = false;
				break;
			}
		}
		if (isCanChange) {
			this.savePlayerInfo.Add(info);
		}
		for (int i = 0; i < this.playerList.Count; i++) {
			if (i < this.savePlayerInfo.Count) {
				this.playerList [i].RefreshPlayerInfo (this.savePlayerInfo [i], this.colorList[i]);
			} else {
				this.playerList [i].RefreshPlayerInfo (null, this.colorList[i]);
			}
		}
		// Start state is tracked only for the owner, since guests never see the button.
		if (isRoomUser) {
			if (this.savePlayerInfo.Count > 1) {
				this.isCanStart = true;
				this.btnStartImage.color = Color.white;
			} else {
				this.isCanStart = false;
				this.btnStartImage.color = Color.grey;
			}
		}
	}

	/// <summary>
	/// Removing a player shifts everyone after them up one seat, so their drawn color changes with
	/// the new slot index.
	/// </summary>
	public void RemovePlayer (LeaveMsg msg){
		for (int i = 0; i < this.savePlayerInfo.Count; i++) {
			if (this.savePlayerInfo[i].uid == msg.uid) {
				this.savePlayerInfo.RemoveAt (i);
				break;
			}
		}
		for (int i = 0; i < this.playerList.Count; i++) {
			if (i < this.savePlayerInfo.Count) {
				this.playerList [i].RefreshPlayerInfo (this.savePlayerInfo [i], this.colorList[i]);
			} else {
				this.playerList [i].RefreshPlayerInfo (null, this.colorList[i]);
			}
		}
		// If the leave message names the local user as master, ownership has passed here and the
		// start button is shown.
		if (msg.master == Singleton<BattleManager>.ins.selfPlayer.uid) {
			this.btnStarObj.SetActive (true);
			this.isRoomUser = true;
			this.warningStart.enabled = false;
		}
		// Starting needs at least two seated players, counting the local user.
		if (this.savePlayerInfo.Count > 1) {
			this.isCanStart = true;
			this.btnStartImage.color = Color.white;
		} else {
			this.isCanStart = false;
			this.btnStartImage.color = Color.grey;
		}
	}

	/// <summary>
	/// Callback for the room id once the room is created or joined. It ends the overlay shown in
	/// ConnectRoom or BattleJoinPage.
	/// </summary>
	public void RefreshRoomID(string roomid){
		this.RoomNumber.text = roomid;
		this.roomID = roomid;
		StuffObject<UIEngine>.Stuff.HideFlaoting<NetworkBlockFloating> ();
	}

	public void StartGame(){
		StuffObject<UIEngine>.Stuff.ForwardOrBackTo<BattlePage>();
	}

	public void BtnShareRoom (){
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		// The share text is the localized title followed by the room id, so others can type that
		// id on the join page.
		SystemShare.Share (Localization.Get("PI_SHARE_ROOM_NAME"), Localization.Get("PI_SHARE_ROOM_TITLE") + this.roomID, "");
	}

	public void BtnStart (){
		// The grey color only signals the state; this flag is what blocks starting.
		if (!this.isCanStart) {
			return;
		}
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		Singleton<BattleManager>.ins.BattleRoomStartRequest ();
	}

	/// <summary>
	/// Leaves the room and clears the battle state. It then returns to the room list page if that
	/// page is still open, otherwise to the main page.
	/// </summary>
	public void BtnClose (){
		StuffObject<VideoMgr>.Stuff.PlaySE ("close");
		Singleton<BattleManager>.ins.LeaveRoomRequest ();
		Singleton<BattleManager>.ins.Clear ();
		if (StuffObject<UIEngine>.Stuff.FindPage<BattleRoomPage>() != null) {
			StuffObject<UIEngine>.Stuff.BackTo<BattleRoomPage>();
		} else {
			StuffObject<UIEngine>.Stuff.BackTo<MainPage>();
		}
	}
}
