/*
 * End-of-battle result dialog. SetPage decides win or loss by whether the local role id is in
 * winList, and picks the reward and layout by battle kind: matched room, friend room or offline.
 * It fills one pooled row per non-null player, remembers the page to return to, scales the dialog
 * in and starts a delayed effect. BtnClose clears BattleManager, returns to the remembered page
 * and destroys the pooled battle page.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class BattleResultPage : Page
{
	List<BattleResultTemplate> playerResultList = new List<BattleResultTemplate>();
	public GameObject SuccessObj;
	public Image FailImage;
	public GridLayoutGroup grid;
	public BattleResultTemplate playerTemplate;
	public Image rewardImage;
	public Text rewardText;
	public Text offlineMaxText;
	public Image BKGImage;
	public GameObject rewardObj;
	string backPage;

	public UIFxSimple SuccessFx;
	public GameObject root;
	public override void OnNavigatedTo(){

	}

	System.Collections.IEnumerator waitPlayFx(float time, bool IsWin){
		yield return new WaitForSeconds (time);
		// Only a loss in a matched room (roomID above 0, no friend room) can open the ad page. It
		// does so only while today's gladTime is below adNocoinNum and coins are below adNocoin. A
		// win plays the success effect instead.
		if (!IsWin && string.IsNullOrEmpty (Singleton<BattleManager>.ins.friendRoomID) && Singleton<BattleManager>.ins.roomID > 0) {
			int adNoCoinNum = (int)StuffObject<StaticData> .Stuff.BaseTable ["adNocoinNum"];
			int maxNoCoinNum = (int)StuffObject<StaticData> .Stuff.BaseTable ["adNocoin"];
			if (StuffObject<GameInfo> .Stuff.dailyManager.Today.gladTime < adNoCoinNum  && StuffObject<GameInfo> .Stuff.itemManager.Coin < maxNoCoinNum) {
				StuffObject<UIEngine> .Stuff.Forward ("ExADWatchPage");
			} 
		} else if (IsWin) {
			SuccessFx.Play (true);
		}
	}

	public void SetPage (List<string> winList, List<PlayerInfo> playerList ,int roomID, string freindRoom) {
		root.transform.localScale = Vector3.zero;
		bool IsWin = false;
		if (winList.Contains(StuffObject<GameInfo> .Stuff.roleData._id)) {
			SuccessObj.SetActive (true);
			FailImage.enabled = false;
			IsWin = true;
		} else {
			SuccessObj.SetActive (false);
			FailImage.enabled = true;
			IsWin = false;
		}
		offlineMaxText.enabled = false;
		int rewardNum = 0;
		if (roomID > 0 || !string.IsNullOrEmpty (freindRoom)) {
			// A reward is shown only for two-player matches whose roomID is in the table.
			// rewardNum becomes that mode's coin[1], which winning rows display.
			if (roomID != -1 && playerList.Count == 2 && StuffObject<StaticData>.Stuff.BattleTypesTable.ContainsKey (roomID)) {
				BattleTypesRow battleData = StuffObject<StaticData>.Stuff.BattleTypesTable [roomID];
				ItemRow itemData = StuffObject<StaticData>.Stuff.ItemTable[battleData.reward[0].id];
				rewardImage.enabled = true;
				rewardImage.sprite = Single<ResLoader> .Instance.loadSprite (itemData.atlas, itemData.icon);
				rewardText.text = battleData.reward [0].num.ToString ();
				rewardNum = battleData.coin [1];
			} else {
				rewardImage.enabled = false;
				rewardText.text = "";
			}
			// More than two players need a taller background (650 instead of 500) and the reward
			// block placed lower (-380 instead of -210).
			if (playerList.Count > 2) {
				rewardObj.transform.localPosition = new Vector3 (0, -380, 0);
				BKGImage.rectTransform.sizeDelta = new Vector2 (560, 650);
			} else {
				rewardObj.transform.localPosition = new Vector3 (0, -210, 0);
				BKGImage.rectTransform.sizeDelta = new Vector2 (560, 500);
			}
			// Friend rooms never show the reward block.
			rewardObj.SetActive (string.IsNullOrEmpty (freindRoom));
		} else {
			rewardObj.SetActive (false);
			BKGImage.rectTransform.sizeDelta = new Vector2 (560, 370);
			int maxBattleNum = (int)StuffObject<StaticData> .Stuff.BaseTable ["offlineRewardNum"];
			// Offline battles pay offlineRewardItemNum while today's count is at or below
			// offlineRewardNum. With a limit of 5, the fifth battle still pays, and the sixth
			// shows offlineMaxText with a rewardNum of 0.
			if (StuffObject<GameInfo> .Stuff.dailyManager.Today.offlineBattle <= maxBattleNum) {
				rewardNum = (int)StuffObject<StaticData> .Stuff.BaseTable ["offlineRewardItemNum"];
			} else {
				offlineMaxText.enabled = true;
			}
		}

		playerTemplate.gameObject.SetActive (false);
		int realIndex = 0;
		for (int i = 0; i < playerList.Count; i++) {
			if (playerList [i] != null) { 
				// Rows are pooled and cloned only when needed; rows beyond this result's player
				// count are hidden by the loop below.
				if (realIndex >= playerResultList.Count) {
					GameObject go = GameObject.Instantiate(playerTemplate.gameObject);
					ToolFunc.InitTransformInfo (ref go, grid.transform);
					BattleResultTemplate template = go.GetComponent<BattleResultTemplate>();
					playerResultList.Add (template);
				}
				playerResultList [realIndex].gameObject.SetActive (true);
				playerResultList [realIndex].SetValue (playerList[i], rewardNum, winList.Contains (playerList[i].uid));
				realIndex++;
			}
		}
		for (int i = realIndex; i < playerResultList.Count; i++) {
			playerResultList [i].gameObject.SetActive (false);
		}
		grid.CalculateLayoutInputVertical ();
		//返回页面
		if (!string.IsNullOrEmpty (freindRoom)) {
			backPage = "BattleRoomPage";
		} else if (roomID > 0) {
			backPage = "BattleReadyPage";
		} else {
			backPage = "MainPage";
		}

		StuffObject<VideoMgr> .Stuff.PlaySE ("battleresult");
		StuffObject<VideoMgr>.Stuff.StopMusic ();
		SuccessFx.CachObj.SetActive (false);
		root.transform.DOScale (Vector3.one, 0.2f);
		// The delay matches the 0.2-second scale tween, so the effect or ad page follows the
		// dialog reaching full size.
		StartCoroutine (waitPlayFx (0.2f, IsWin));
	}

	public void BtnClose(){
		Singleton<BattleManager>.ins.Clear ();
		StuffObject<VideoMgr> .Stuff.PlaySE ("close");
		if (backPage == "BattleRoomPage") {
			StuffObject<UIEngine> .Stuff.ForwardOrBackTo<BattleRoomPage> ();
		} else if (backPage == "BattleReadyPage") {
			StuffObject<UIEngine> .Stuff.ForwardOrBackTo<BattleReadyPage> ();
		} else {
			StuffObject<UIEngine> .Stuff.ForwardOrBackTo<MainPage> ();
		}
		StuffObject<UIEngine>.Stuff.DestroyFromPool ("BattlePage");
	}
}
