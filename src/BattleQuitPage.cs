/*
 * Quit dialog opened during a battle. On open it scales the root up from zero, sets the two mute
 * toggles from the current audio volumes and starts a banner ad load. Confirming either sends a
 * leave request, calls the escape delegate, or for a local battle clears it and returns to the
 * main page; cancelling goes back.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.Events;
using System.Linq;

public class BattleQuitPage : Page
{
	public Toggle btnSE;
	public Toggle btnVolume;
	public AFPBannerView afpBannerView;
	public RectTransform bannerRectTransform;
	public GameObject root;
	public override void OnNavigatedTo(){
		root.transform.localScale = Vector3.zero;
		// A toggle that is on means muted: it mirrors a volume of exactly 0, and ChangeSE and
		// ChangeVolume read it the same way.
		btnSE.isOn = StuffObject<VideoMgr>.Stuff.m_se_source.volume == 0;
		btnVolume.isOn = StuffObject<VideoMgr>.Stuff.m_music_source.volume == 0;
		afpBannerView.gameObject.SetActive(false);
		LoadAD();
		root.transform.DOScale(Vector3.one, 0.2f);
	}

	protected virtual void OnInactive()
	{
		BannerAdService.TryDispose();
	}
	public async void LoadAD(){
		// Active is checked after the await, so an ad that finishes loading once the page is no
		// longer active is not shown.
		if (await BannerAdService.Preload() && Active) {
			BannerAdService.Show (bannerRectTransform, afpBannerView );
		}
	}
	public void BtnConfirmQuitBattle(){
		// For online battles only: a player not yet in gameEndPlayerList sends a leave request,
		// while one already listed calls the escape delegate if set. Neither online branch
		// navigates here.
		if(!Singleton<BattleManager>.ins.IsLocalBattle && !Singleton<BattleManager>.ins.gameEndPlayerList.Contains(StuffObject<GameInfo>.Stuff.roleData._id)){
			Singleton<BattleManager>.ins.GameLeaveRequest ();
		} else if(!Singleton<BattleManager>.ins.IsLocalBattle && Singleton<BattleManager>.ins.gameEndPlayerList.Contains(StuffObject<GameInfo>.Stuff.roleData._id) && Singleton<BattleManager>.ins.delegateBattleEscape != null) {
			Singleton<BattleManager>.ins.delegateBattleEscape(StuffObject<GameInfo>.Stuff.roleData._id);
		}
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		if (Singleton<BattleManager>.ins.IsLocalBattle) {
			Singleton<BattleManager> .ins.Clear ();
			StuffObject<UIEngine>.Stuff.ForwardOrBackTo<MainPage>();
			StuffObject<UIEngine>.Stuff.DestroyFromPool("BattlePage");
		}
	}

	public void BtnCancelQuitBattle(){
		StuffObject<UIEngine>.Stuff.Back();
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
	}

	public void ChangeSE(bool isChange){
		if (btnSE.isOn) {
			StuffObject<VideoMgr>.Stuff.offSe ();
		} else {
			StuffObject<VideoMgr>.Stuff.onSe ();
		}
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
	}
	public void ChangeVolume(bool isChange){
		if (btnVolume.isOn) {
			StuffObject<VideoMgr>.Stuff.offMusic ();
		} else {
			StuffObject<VideoMgr>.Stuff.onMusic ();
		}
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
	}
}
