/*
 * Popup that lists every WcRoundTable row through loopLst, reloaded each time the page is shown;
 * the close button returns to the previous page.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DiceRoundAwardPage : Page
{
	public Button btnClose;

	public UILoopList loopLst;
	// Use this for initialization
	void Start () {
		btnClose.onClick.AddListener(onCloseClick);

	}

	override public void OnNavigatedTo()
	{
		List<WcRoundRow> rowes = StuffObject<StaticData>.Stuff.WcRoundTable.RowList;
		loopLst.Data (rowes);
	}

	public void onCloseClick()
	{
		StuffObject<UIEngine>.Stuff.Back();
	}

}
