/*
 * Pre-match screen for coin battles. The player steps through eligible battle types with arrows,
 * picks one of four colors and sees each mode's cost and rewards. Each step runs a fade coroutine
 * that refreshes the panel while it is hidden and blocks further steps. Play is allowed only when
 * the player holds enough of the entry item. It then requests role data and, once a result
 * arrives, forwards to the search page with the color and mode.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class BattleReadyPage : Page
{
	/// <summary>
	/// Filled only on the first navigation, with rows whose id is below 10000 and whose type is 1;
	/// modelListIndex indexes into this list.
	/// </summary>
	List<BattleTypesRow> coinBattleList = new List<BattleTypesRow>();

	public Text coinText;
	public Text cardText;
	public Text chouText;

	public Toggle yelllowToggle;
	public Toggle blueToggle;
	public Toggle redToggle;
	public Toggle greenToggle;

	public Text modelNameText;
	public Text GetCoinText;
	public Text rewardText;
	public Image rewardImage;
	public Text consumeText;
	public Image consumeImage;
	int selectModelID;
	int selectColorID;

	public int SelectModelID {
		get {
			return selectModelID;
		}
	}

	public int SelectColorID {
		get {
			return selectColorID;
		}
	}

	public Image bannerImage;
	public RectTransform bannerRectTransform;
	public Image BtnPlayImage;
	bool IsCanPlay;
	bool IsCanChoose = true;
	bool IsEnterBattle; //进入场景流程判断
	public CanvasGroup canvasGroup;

	public GameObject BtnLeft;
	public GameObject BtnRight;
	public AFPBannerView afpBannerView;

	void Awake()
	{
	}
	public override void OnNavigatedTo(){
		if (coinBattleList.Count == 0) {
			for (int i = 0; i < StuffObject<StaticData>.Stuff.BattleTypesTable.RowList.Count; i++) {
				if (StuffObject<StaticData>.Stuff.BattleTypesTable.RowList [i].id < 10000 && StuffObject<StaticData>.Stuff.BattleTypesTable.RowList [i].type == 1) {
					//不签到 且 金币场
					coinBattleList.Add (StuffObject<StaticData>.Stuff.BattleTypesTable.RowList [i]);
				}
			}
		}
		// Every visit resets the choice to color 1 with the yellow toggle, model id 1 and list
		// index 0.
		selectColorID = 1;
		selectModelID = 1;
		yelllowToggle.isOn = true;
		blueToggle.isOn = false;
		redToggle.isOn = false;
		greenToggle.isOn = false;
		modelListIndex = 0;

		IsCanChoose = true;
		RefreshTop();

		RefreshModelPanel ();

		bannerImage.enabled = true;
		afpBannerView.gameObject.SetActive(false);
		LoadAD ();

		IsEnterBattle = false;
	}
	public override void OnNavigatedFrom()
	{
		BannerAdService.TryDispose();
	}
	public async void LoadAD(){
		if (await BannerAdService.Preload() && Active) {
			BannerAdService.Show (bannerRectTransform, afpBannerView );
			bannerImage.enabled = false;
		}
	}
	public void ChangeToogle(bool change){
		// Toggles are checked in a fixed order, so the first one that is on decides; if none is
		// on, selectColorID keeps its old value. The click plays only when change is true.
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

	public void RefreshModelPanel(){
		BattleTypesRow battleData = StuffObject<StaticData>.Stuff.BattleTypesTable [selectModelID];

		modelNameText.text = Localization.Get("PI_CHOOSE_TITLE");
		consumeText.text = battleData.sub.num.ToString ();
		GetCoinText.text = battleData.coin[1].ToString ();
		rewardText.text = battleData.reward[0].num.ToString ();
		ItemRow rewardItem = StuffObject<StaticData>.Stuff.ItemTable [battleData.reward [0].id];
		rewardImage.sprite = Single<ResLoader> .Instance.loadSprite (rewardItem.atlas, rewardItem.icon);
		rewardImage.SetNativeSize ();
		ItemRow consumeItem = StuffObject<StaticData>.Stuff.ItemTable [battleData.sub.id];
		consumeImage.sprite = Single<ResLoader> .Instance.loadSprite (consumeItem.atlas, consumeItem.icon);
		consumeImage.SetNativeSize ();
		// The Play button is greyed out and disabled when the player owns fewer entry items than
		// the mode costs. For example, owning 40 against a cost of 50 does this and turns the cost
		// red.
		if (StuffObject<GameInfo> .Stuff.itemManager.GetItemCount (battleData.sub.id) < battleData.sub.num) {
			BtnPlayImage.color = Color.grey;
			IsCanPlay = false;
			consumeText.color = Color.red;
		} else {
			BtnPlayImage.color = Color.white;
			IsCanPlay = true;
			consumeText.color = Color.white;
		}

		// The arrows hide at the ends of the list: with three entries, index 0 shows only the
		// right arrow and index 2 only the left.
		BtnLeft.SetActive (modelListIndex > 0);
		BtnRight.SetActive (modelListIndex < coinBattleList.Count - 1);
	}

	int modelListIndex;
	public void BtnLeftModel(){
		if (!IsCanChoose) {
			return;
		}
		// The click plays before the bounds check, so a tap at the first entry still clicks but
		// changes nothing.
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		if (modelListIndex == 0) {
			return;
		}
		modelListIndex--;
		BattleTypesRow data = coinBattleList[modelListIndex];
		if (data != null) {
			selectModelID = data.id;
			StartCoroutine (PlayModelPanelEF ());
		}
	}

	public void BtnRightModel(){
		if (!IsCanChoose) {
			return;
		}
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		if (modelListIndex + 1 >= coinBattleList.Count) {
			return;
		}
		modelListIndex++;
		BattleTypesRow data = coinBattleList[modelListIndex];
		if (data != null) {
			selectModelID = data.id;
			StartCoroutine (PlayModelPanelEF ());
		}
	}

	System.Collections.IEnumerator PlayModelPanelEF(){
		IsCanChoose = false;
		// The panel fades out, waits the same 0.2 seconds, refreshes while invisible, then fades
		// back in. IsCanChoose is restored as soon as the fade-in starts, not when it ends.
		canvasGroup.DOFade (0, 0.2f);
		yield return new WaitForSeconds (0.2f);
		RefreshModelPanel ();
		canvasGroup.DOFade (1, 0.2f);
		IsCanChoose = true;
	}

	public void BtnClose(){
		StuffObject<VideoMgr>.Stuff.PlaySE ("close");
		StuffObject<UIEngine>.Stuff.BackTo<MainPage>();
	}

	public void BtnPlay(){
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		if (!IsCanPlay || IsEnterBattle) {
			return;
		}
		IsEnterBattle = true;
		EnterBattle ();
	}

	public async void EnterBattle(){
		//同步数据
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic["uid"] = StuffObject<GameInfo> .Stuff.roleData._id;
		dic["key"] = "_id";

		//向服务端请求角色数据
		var data = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<Dictionary<string, RoleData>>((int)GameHttp.GetRoleSimple, dic);
		// IsEnterBattle was set in BtnPlay to block repeat taps. It is cleared whether or not data
		// arrived, so a null result lets the player press Play again.
		IsEnterBattle = false;
		if (data != null) {
			// The parameter is the color and the model id joined by '&'; for example, blue with
			// model 5 gives "2&5".
			string pageParam = selectColorID + "&" + selectModelID;
			StuffObject<UIEngine>.Stuff.Forward<BattleSearchPage> (pageParam);
		}
	}
}
