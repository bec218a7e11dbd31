/*
 * Renders one treasure record row in a looping list and lets the player claim a refund from it.
 * Data casts the row to CTRecordSubData, looks up its TreasureRow by the time string, hides every
 * optional widget, then turns on the ones that match the val code. onBtnGetClick sends time and
 * key with the refund request, then sets val to 4 and calls Data again so the row redraws in its
 * refunded state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrazyTreasureRecordItem : UILoopItem

{
	public Text textCTNum;
	public Text textDateTime;
	public Text textDEsc;
	public Text textDEscLong;
	public Text textTicket;
	public GameObject goState4;
	public GameObject getTicket;
	public Button btnGet;
	public GameObject win;
	public GameObject lose;

	private CTRecordSubData ctdata;
	private TreasureRow curCT;

	public override void Data (object data)
	{
		base.Data (data);

		ctdata = data as CTRecordSubData;

		System.String time = ctdata.time.ToString ();

		curCT = StuffObject<StaticData>.Stuff.TreasureTable [time];

		// time is multiplied by 100 so that a key below 100 fills the last two digits; for
		// example, key 7 appends 07 to the digits of time.
		int ctnum = ctdata.time * 100 + ctdata.key;
		textCTNum.text = "NO." + ctnum;

		// This assumes time has at least eight digits in yyyyMMdd form, because a shorter string
		// makes Substring throw.
		textDateTime.text = time.Substring(0,4)+"-" + time.Substring(4,2)+"-"+time.Substring(6,2);
		// Everything optional is hidden first so nothing from an earlier call stays visible;
		// onBtnGetClick relies on this when it calls Data again.
		getTicket.SetActive (false);
		btnGet.gameObject.SetActive (false);
		win.SetActive (false);
		lose.SetActive (false);
		goState4.SetActive (false);
		if (ctdata.val == 1) {
			// Integer division splits time into year, month and day, seven days are added, and the
			// resulting date is shown as the claim time.
			DateTime dttime = new DateTime (ctdata.time / 10000,ctdata.time % 10000 /100 ,ctdata.time % 100,0,0,0);
			dttime = dttime.AddSeconds (7*24*3600);
			DateTime gettime = new DateTime (dttime.Year,dttime.Month,dttime.Day,0,0,0);
			textDEscLong.text = Localization.Format ("PI_TREASURE_record_3", gettime.ToString());
			textDEsc.text = "";
			getTicket.SetActive (true);
			// val 1 shows the count in red with a minus sign, and 3, 4 and 8 show it in green; 2
			// and 9 leave textTicket as it was.
			textTicket.text = "<color=#ff0000>-" + curCT.item.num + "</color>";

		} else if (ctdata.val == 2) {
			textDEscLong.text = Localization.Get ("PI_TREASURE_record_7");

			textDEsc.text = "";
			lose.SetActive (true);

		} else if (ctdata.val == 3) {
			textDEsc.text = Localization.Get ("PI_TREASURE_record_1");
			textDEscLong.text =  "";
			getTicket.SetActive (true);
			// Only val 3 shows the refund button.
			btnGet.gameObject.SetActive (true);
			textTicket.text = "<color=#00ff00>" + curCT.item.num + "</color>";
		} else if (ctdata.val == 4) {
			textDEsc.text = Localization.Get ("PI_TREASURE_record_1");
			textDEscLong.text =  "";
			getTicket.SetActive (true);
			textTicket.text = "<color=#00ff00>" + curCT.item.num + "</color>";
			goState4.SetActive (true);
		} else if (ctdata.val == 8) {
			textDEscLong.text = Localization.Format ("PI_TREASURE_record_5", curCT.name[Localization.mLanguageIndex]);
			textDEsc.text = "";
			win.SetActive (true);
			textTicket.text = "<color=#00ff00>" + curCT.item.num + "</color>/";
		} else if (ctdata.val == 9) {
			textDEscLong.text = Localization.Format ("PI_TREASURE_record_5", curCT.name[Localization.mLanguageIndex]);
			textDEsc.text = "";
			win.SetActive (true);
		}
	}

	async public void onBtnGetClick ()
	{
		StuffObject<VideoMgr>.Stuff.PlaySE ("click");
		Dictionary<string, string> lst = new Dictionary<string, string >() ;
		lst ["time"] = ctdata.time.ToString ();
		lst ["key"] = ctdata.key.ToString ();
		await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<System.Object> ((int)(NetworkManager.msgTypes.CrazyTreasureReFund), lst);

		// val changes only after the request completes, so the redraw as state 4 hides the button
		// once the refund is done.
		ctdata.val = 4;
		Data (ctdata);
		Util.SinglePromptItem (Localization.Get ("PI_REFUND"), 11003, curCT.item.num);
	}
}
