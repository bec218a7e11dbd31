/*
 * Shows one WcRoundRow in the round-award list: a round label from its id, the amount, and the
 * item icon loaded from ItemTable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DiceRoundAwardItem : UILoopItem
{
	public Button btnClick;
	public Text textNum;
	public Text textRound;
	public Image icon;

	public override void Data (object data)
	{
		base.Data (data);

		// data must be a WcRoundRow; anything else makes row null, and the next line throws.
		WcRoundRow row = data as WcRoundRow;
		textRound.text = Localization.Format ("PI_EVENT_WC_12", row.id);
		textNum.text = row.num.ToString ();
		ItemRow item = StuffObject<StaticData>.Stuff.ItemTable [row.item.ToString()];
		icon.sprite = Single<ResLoader>.Instance.loadSprite (item.atlas, item.icon);
	}
}
