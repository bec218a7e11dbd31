/*
 * Runs a dice board in which a piece advances across reward squares, and running past the last
 * square finishes a round. refreshTargets turns today's task counts and WcNumsTable into available
 * dice, and refreshDice subtracts the dice already used. onRollClick asks the server for a roll,
 * sets newStep and plays the dice animation. moveBall then moves one square per tween, calling
 * itself from each completion until step passes newStep. Its final branch refreshes every counter
 * and shows either the square reward or the round reward. isMoveBall blocks new rolls while this
 * chain runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DicePage : Page
{
	public Text textGoldNum;
	public Text textTicketNum;
	public Text textChipNum;
	public Button btnRoundAward;
	public Text textRound;
	public Button btnBack;

	public Text[] textName;
	public Text[]	textProc;

	public Button btnShare;
	public Button btnWatchAd;

	public Text 	textDiceNum;
	public Button btnRoll;

	//mapinfo
	public GameObject root;
	public GameObject scrollRoot;
	public Scrollbar scroll;
	public GameObject start;
	public GameObject end;
	public GameObject qizi;
	public GameObject qiziParent;
	/// <summary>
	/// Board squares are collected under root in hierarchy order; square n is itemLst[n-1] and uses
	/// WcRewardTable row n.
	/// </summary>
	DiceItem[] itemLst;

	public GameObject dicePlane;
	public GameObject[] diceNums;

	//info
	int step = 0;
	int newStep = 0;
	int startPosy = 0;
	/// <summary>
	/// roundCnt is the round number shown; diceCnt is the number of dice left, rebuilt by
	/// refreshTargets and then reduced by refreshDice.
	/// </summary>
	int roundCnt = 0;
	int diceCnt =0;

	/// <summary>
	/// This is true from a roll until the last tween finishes, and rolls are ignored while it is
	/// set.
	/// </summary>
	bool isMoveBall = false;


	// Use this for initialization
	void Start ()
	{
		btnRoundAward.onClick.AddListener(onRoundAwardClick);
		btnBack.onClick.AddListener(onBackClick);
		btnShare.onClick.AddListener(onShareClick);
		btnWatchAd.onClick.AddListener (onAdwatchClick);
		btnRoll.onClick.AddListener (onRollClick);

		// Endless pulse of the piece's parent, scaling between 1 and 1.2.
		Sequence s = DOTween.Sequence();
		s.Append (qiziParent.transform.DOScale(new Vector3(1.2f,1.2f,1.2f),0.2f));
		s.Append (qiziParent.transform.DOScale(Vector3.one,0.2f));
		s.SetLoops (-1,LoopType.Restart);
		s.Play();

	}

	override public void OnNavigatedTo()
	{
		diceCnt = 0;
		step = 0;
		newStep = 0;
		startPosy = 0;
		roundCnt = 0;
		diceCnt =0;
		// Order matters: refreshAwards fills itemLst, which refreshDice reads, and refreshTargets
		// rebuilds diceCnt before refreshDice subtracts used dice from it.
		refreshAwards ();
		refreshRoundsInfo ();
		refreshTargets ();
		refreshDice ();
		refreshMoney ();

		// Hides the dice faces and dice plane left over from a previous roll.
		for (int i = 0; i < diceNums.Length; i++)
		{
			diceNums[i].SetActive(false);
		}
		dicePlane.SetActive(false);


	}

	void refreshMoney ()
	{
		textChipNum.text = StuffObject<GameInfo>.Stuff.itemManager.GetItemCount (11002).ToString();
		textGoldNum.text = StuffObject<GameInfo>.Stuff.itemManager.GetItemCount (11001).ToString();
		textTicketNum.text = StuffObject<GameInfo>.Stuff.itemManager.GetItemCount (11003).ToString();
	}

	private void refreshAwards()
	{
		itemLst = root.GetComponentsInChildren<DiceItem>();

		for (int i = 0; i < itemLst.Length; i++)
		{
			// Square i takes WcRewardTable row i+1, so the table needs a row for every square.
			itemLst[i].data(StuffObject<StaticData>.Stuff.WcRewardTable[(i + 1).ToString()]);
		}
	}

	private void refreshRoundsInfo()
	{
		if (StuffObject<GameInfo>.Stuff.roleData.wcArr.Count > 1) {
			// The round number wraps by the WcRoundTable row count; with 10 rows, a wcArr[1] of 3
			// gives round 4, and 9 gives 0, which the check below turns into 10.
			roundCnt = (StuffObject<GameInfo>.Stuff.roleData.wcArr [1] + 1) % StuffObject<StaticData>.Stuff.WcRoundTable.RowList.Count;
		} else {
			// With no second wcArr entry, the round shown is 1.
			roundCnt = 1;
		}
		if (roundCnt == 0 && StuffObject<GameInfo>.Stuff.roleData.wcArr.Count>1 && StuffObject<GameInfo>.Stuff.roleData.wcArr[1] > 0) {
			roundCnt = 10;
		}
		textRound.text = Localization.Format("PI_EVENT_WC_2", roundCnt);

	}

	private void refreshTargets()
	{
		diceCnt = 0;
		// Each WcNumsTable row is shown through textName[i] and textProc[i], so both arrays need
		// at least as many entries as there are rows.
		List<WcNumsRow> rowes= StuffObject<StaticData>.Stuff.WcNumsTable.RowList;

		for (int i = 0; i< rowes.Count; i++) {
			int proc=0;
			int doneCount = 0;
			if (rowes [i].key == "login") {
				textName[i].text = Localization.Get (rowes[i].desc);
				proc = StuffObject<GameInfo>.Stuff.dailyManager.Today.login / rowes [i].arg * rowes [i].num;
				doneCount = 1;
			} else if (rowes [i].key == "battle") {
				// Integer division counts whole completions; for example, 7 battles with arg 3 and
				// num 2 give 7/3*2 = 4 dice.
				proc = StuffObject<GameInfo>.Stuff.dailyManager.Today.battle / rowes [i].arg * rowes [i].num;

				// doneCount is the progress toward the next completion (7 % 3 = 1, shown as 1/3);
				// once proc reaches max, it shows arg out of arg.
				doneCount = StuffObject<GameInfo>.Stuff.dailyManager.Today.battle % rowes [i].arg;
				if (proc >= rowes [i].max) {
					doneCount = rowes [i].arg;
				}
				textName[i].text = Localization.Format (rowes[i].desc,doneCount,rowes[i].arg);
			} else if (rowes [i].key == "wcShare") {
				textName[i].text = Localization.Format (rowes[i].desc);
				proc = StuffObject<GameInfo>.Stuff.dailyManager.Today.wcShare / rowes [i].arg * rowes [i].num;
				doneCount = StuffObject<GameInfo>.Stuff.dailyManager.Today.wcShare % rowes [i].arg;
			} else if (rowes [i].key == "wcAd") {
				proc = StuffObject<GameInfo>.Stuff.dailyManager.Today.wcAd / rowes [i].arg * rowes [i].num;

				doneCount = StuffObject<GameInfo>.Stuff.dailyManager.Today.wcAd % rowes [i].arg;
				if (proc >= rowes [i].max) {
					doneCount = rowes [i].arg;
				}
				textName[i].text = Localization.Format (rowes[i].desc,doneCount,rowes[i].arg);
			}
			// Each task's dice are capped at its max before being added to diceCnt; a row with any
			// other key adds 0 but still prints 0/max.
			proc = proc > rowes [i].max ? rowes [i].max : proc;
			textProc[i].text = proc+"/"+rowes [i].max;
			diceCnt += proc;
		}

	}

	private void refreshDice()
	{
		int usedCnt = StuffObject<GameInfo>.Stuff.dailyManager.Today.wcUse;
		// Used dice are subtracted from whatever diceCnt holds, so this needs refreshTargets to
		// have rebuilt it just before; calling refreshDice alone would subtract them twice.
		diceCnt -=  usedCnt;
		textDiceNum.text = Localization.Format("PI_EVENT_WC_4", diceCnt);

		// The first wcArr entry is taken as the piece's square, and 0 is used when the array is
		// empty.
		step = StuffObject<GameInfo>.Stuff.roleData.wcArr.Count > 0 ?StuffObject<GameInfo>.Stuff.roleData.wcArr [0]:0;

		qiziParent.transform.localPosition = itemLst[1].transform.localPosition;
		if (step == 0) {
			qiziParent.transform.localPosition = start.transform.localPosition;
			qizi.transform.localPosition =new Vector3 (0, 55, 0);
		} else {
			// Square n sits at itemLst[n-1].
			qiziParent.transform.localPosition = itemLst [step - 1].transform.localPosition;
			qizi.transform.localPosition =new Vector3 (0, 55, 0);
		}

		// Scroll bands: steps 0 to 5 at y 0, 6 to 11 at 180, 12 to 17 at 450, and 18 upward at
		// 690, since step 17 matches the 450 band first.
		if (step < 6)
		{
			scrollRoot.transform.localPosition = new Vector3(0, 0, 0);
		}
		else if(step >= 6 && step <= 11)
		{
			scrollRoot.transform.localPosition = new Vector3(0, 180, 0);
		}
		else if(step > 11 && step <= 17)
		{
			scrollRoot.transform.localPosition = new Vector3(0, 450, 0);
		}
		else if(step >= 17)
		{
			scrollRoot.transform.localPosition = new Vector3(0, 690, 0);
		}
	}

	/// <summary>
	/// Each call advances step by one, and every tween's OnComplete calls moveBall again; the chain
	/// ends in the else branch once step passes newStep.
	/// </summary>
	private void moveBall()

	{
		isMoveBall = true;

		step++;
		if (step <= newStep)
		{

			// Hop path for the piece: from its current spot up to y 85 and back.
			Vector3[] vec = new Vector3[3];
			vec[0] = qizi.transform.localPosition;
			vec[1] = new Vector3(0f, 85f, 0f);
			vec[2] = qizi.transform.localPosition;

			// Past the last square, the piece flies to the end marker; step is then forced to
			// newStep, so the next call increments past it and lands in the finishing branch.
			if (step > itemLst.Length)
			{

				Sequence s3 = DOTween.Sequence();
				s3.Append(qiziParent.transform.DOLocalMove(end.transform.localPosition, 0.2f).OnComplete(() => {

					StuffObject<VideoMgr>.Stuff.PlaySE ("plane_move");
					qiziParent.transform.localPosition = end.transform.localPosition;
					qizi.transform.localPosition =new Vector3 (0, 55, 0);
					step = newStep;
					moveBall();

				}));
				s3.SetEase (Ease.Linear);
				s3.Play();
				Sequence s4 = DOTween.Sequence();
				s4.Append(qizi.transform.DOLocalPath(vec, 0.2f, PathType.Linear, PathMode.Ignore, 10));
				s4.SetEase (Ease.Linear);
				s4.Play();


				return;
			}

			Sequence s = DOTween.Sequence();
			// The board scrolls only when the square falls in a different band, using the same
			// bands as refreshDice.
			if (step < 6)
			{
				if (scrollRoot.transform.localPosition.y != 0)
				{
					s.Append(scrollRoot.transform.DOLocalMove(new Vector3(0,0,0), 0.3f).OnComplete(() => {

						scrollRoot.transform.localPosition = new Vector3(0, 0, 0);

					}));
				}
			}
			else if (step >= 6 && step <= 11)
			{
				if (scrollRoot.transform.localPosition.y != 180)
				{
					s.Append(scrollRoot.transform.DOLocalMove(new Vector3(0,180,0), 0.3f).OnComplete(() => {

						scrollRoot.transform.localPosition = new Vector3(0, 180, 0);

					}));
				}
			}
			else if (step > 11 && step <= 17)
			{
				if (scrollRoot.transform.localPosition.y != 450)
				{
					s.Append(scrollRoot.transform.DOLocalMove(new Vector3(0,450,0), 0.3f).OnComplete(() => {

						scrollRoot.transform.localPosition = new Vector3(0, 450, 0);

					}));
				}
			}
			else if (step >= 17)
			{
				if (scrollRoot.transform.localPosition.y != 690)
				{
					s.Append(scrollRoot.transform.DOLocalMove(new Vector3(0,690,0), 0.3f).OnComplete(() => {

						scrollRoot.transform.localPosition = new Vector3(0, 690, 0);

					}));
				}
			}
			s.SetEase (Ease.Linear);
			s.Play();
			Sequence s2 = DOTween.Sequence();
			// The completion closure reads the field step, which stays unchanged until the next
			// moveBall call, so it snaps to the same square the tween targeted.
			s2.Append(qiziParent.transform.DOLocalMove(itemLst[step - 1].transform.localPosition, 0.3f).OnComplete(() => {
				StuffObject<VideoMgr>.Stuff.PlaySE ("plane_move");

				qiziParent.transform.localPosition = itemLst[step - 1].transform.localPosition;
				qizi.transform.localPosition =new Vector3 (0, 55, 0);
				moveBall();

			}));
			s2.SetEase (Ease.Linear);
			s2.Play();

			// Hops only on a horizontal move, where x differs and y matches the target square.
			if (qiziParent.transform.localPosition.x != itemLst[step - 1].transform.localPosition.x && qiziParent.transform.localPosition.y == itemLst[step - 1].transform.localPosition.y)
			{

				Sequence s3 = DOTween.Sequence();
				s3.Append(qizi.transform.DOLocalPath(vec, 0.2f, PathType.Linear, PathMode.Ignore, 10));
				s3.SetEase (Ease.Linear);
				s3.Play();

			}
		}
		else
		{
			// A roll that ran past the board sets step to 0, which selects the round reward below.
			step = newStep;

			if (step > itemLst.Length)
			{

				step = 0;
			}
			Sequence s2 = DOTween.Sequence();
			s2.Append(qiziParent.transform.DOScale(new Vector3(1.2f,1.2f,1.2f),0.2f).OnComplete(() => {

			}));
			s2.Append(qiziParent.transform.DOScale(Vector3.one,0.2f).OnComplete(() => {

				// The round is saved before refreshRoundsInfo may recompute roundCnt, so the round
				// reward uses the value from before the refresh.
				int tmpRoundCnt = roundCnt;
				refreshTargets();
				// refreshDice reloads step from wcArr, so the step test below reads the stored
				// position, not the value set above.
				refreshDice();
				refreshRoundsInfo();
				refreshMoney();

				if (step == 0) {
					WcRoundRow rewards = StuffObject<StaticData>.Stuff.WcRoundTable[tmpRoundCnt.ToString()];
					Util.SinglePromptItem (Localization.Format("PI_EVENT_WC_14",tmpRoundCnt), rewards.item, rewards.num);
					qiziParent.transform.localPosition = start.transform.localPosition;
					qizi.transform.localPosition =new Vector3 (0, 55, 0);
				} else {
					WcRewardRow reward = StuffObject<StaticData>.Stuff.WcRewardTable[step.ToString()];
					Util.SinglePromptItem (Localization.Get ("PI_EVENT_WC_15"), reward.item, reward.num);
				}

			}));

			// A one-second hold at scale 1 keeps rolls blocked for a moment after the reward
			// prompt.
			s2.Append(qiziParent.transform.DOScale(Vector3.one,1f).OnComplete(() => {
				isMoveBall = false;
			}));
			s2.SetEase (Ease.Linear);
			s2.Play();


		}
	}

	async private void onRollClick()
	{

		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		// Taps are ignored while the piece moves, and dice are checked locally before asking the
		// server.
		if (isMoveBall) {
			return;
		}
		if (diceCnt <= 0) {
			Util.Dialog (DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_EVENT_WC_16"));
			return;
		}

		// This is set before the request is awaited, so a second tap during the network wait is
		// ignored.
		isMoveBall = true;
		var sendData = new Dictionary<string, string>();
		DiceData data = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<DiceData>((int)(NetworkManager.msgTypes.WcPlay), sendData);
		// For example, standing on square 4 with a roll of 3 gives a newStep of 7.
		newStep =  step + data.random;
		// Stops any earlier dice animation before starting a new one.
		StopAllCoroutines ();
		StartCoroutine (playDiceAnim (data.random));
	}
		
	IEnumerator playDiceAnim(int random)
	{
		dicePlane.SetActive(true);
		dicePlane.GetComponent<Animation>().Play();

		yield return new WaitForSeconds(0.3f);

		// random must lie between 1 and diceNums.Length, because face random is shown at index
		// random-1.
		diceNums[random - 1].SetActive(true);

		yield return new WaitForSeconds(0.2f);

		moveBall();

	}

	private void onBackClick()
	{
		StuffObject<VideoMgr>.Stuff.PlaySE ("close");

		StuffObject<UIEngine>.Stuff.Back();
	}

	private void onRoundAwardClick()
	{
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		StuffObject<UIEngine>.Stuff.Forward<DiceRoundAwardPage>();
		Util.SendStatistics ("DiceRoundAward");

	}
		
	async private void onShareClick()
	{
       
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		// The share sheet is skipped in the editor, but the command is still sent to the server.
		if (!Application.isEditor) {
			string content = Localization.Get ("PI_MAIN_SHARE");
			SystemShare.Share (Localization.Get ("PI_SHARE_TITLE"), content, Localization.Get ("PI_SHARE_NAME"));
		}
		var sendData = new Dictionary<string, string>();
		sendData["id"]= "3";
		await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)(NetworkManager.msgTypes.GameCommand), sendData);
		// Both run in this order so diceCnt is rebuilt before the used dice are subtracted.
		refreshTargets ();
		refreshDice ();
	}

	async private void onAdwatchClick()
	{
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		bool res = true;
		// In the editor the ad counts as watched without playing.
		if (!Application.isEditor) {
			res = await MainPage.PlayAdAsync ();
		}
		if (res) {
			var sendData = new Dictionary<string, string> ();
			sendData ["id"] = "4";
			await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int> ((int)(NetworkManager.msgTypes.GameCommand), sendData);
		
			refreshTargets ();
			refreshDice ();
		}
	}
}
