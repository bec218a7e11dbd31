/*
 * Friend-room lobby. The player picks one of four colors with toggles and sees item counts and a
 * banner ad. Creating or joining a room opens the matching page with the chosen color id as its
 * parameter.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.Events;
using UnityEngine.UI;

public class BattleRoomPage : Page
{
	public Text coinText;
	public Text cardText;
	public Text chouText;

	public Toggle yelllowToggle;
	public Toggle blueToggle;
	public Toggle redToggle;
	public Toggle greenToggle;
	int selectColorID;

	public int SelectColorID {
		get {
			return selectColorID;
		}
	}

	public Image bannerImage;
	public RectTransform bannerRectTransform;

	public AFPBannerView afpBannerView;
	public override void OnNavigatedTo(){
		// Each visit resets the choice to color 1 and the yellow toggle.
		selectColorID = 1;
		yelllowToggle.isOn = true;
		blueToggle.isOn = false;
		redToggle.isOn = false;
		greenToggle.isOn = false;
		
		RefreshTop();
		bannerImage.enabled = true;
		afpBannerView.gameObject.SetActive(false);
		LoadAD ();

	}

	public override void OnNavigatedFrom()
	{
		BannerAdService.TryDispose();
	}
	public async void LoadAD(){
		// The banner replaces the placeholder image only if the page is still Active when loading
		// finishes; leaving the page disposes it.
		if (await BannerAdService.Preload() && Active) {
			BannerAdService.Show (bannerRectTransform, afpBannerView );
			bannerImage.enabled = false;
		}
	}
	public void ChangeToogle(bool change){
		// The first toggle that is on decides the color, and the click plays only when change is
		// true.
		if(yelllowToggle.isOn){
			selectColorID = 1;
		} else if(blueToggle.isOn){
			selectColorID = 2;
		} else if(redToggle.isOn){
			selectColorID = 3;
		} else if(greenToggle.isOn){
			selectColorID = 4;
		}
		if (change) {
			StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		}
	}

	public void RefreshTop(){
		coinText.text = StuffObject<GameInfo>.Stuff.itemManager.Coin.ToString ();
		cardText.text = StuffObject<GameInfo>.Stuff.itemManager.Card.ToString ();
		chouText.text = StuffObject<GameInfo>.Stuff.itemManager.SCoin.ToString ();
	}

	public void BtnCreateRoom(){
		// The next page receives the color id as text, for example "3" for red.
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		//创建战斗
		StuffObject<UIEngine>.Stuff.ForwardOrBackTo<BattleCreateRoomPage>(selectColorID.ToString());
	}
	public void BtnJoinRoom(){
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		//加入战斗
		StuffObject<UIEngine>.Stuff.ForwardOrBackTo<BattleJoinPage>(selectColorID.ToString());
	}

	public void BtnClose(){
		StuffObject<VideoMgr>.Stuff.PlaySE ("close");
		StuffObject<UIEngine> .Stuff.BackTo<MainPage>();
	}
}
