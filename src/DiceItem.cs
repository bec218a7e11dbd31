/*
 * Fills one board square from a WcRewardRow. It takes the item icon from ItemTable, shows the
 * amount and square number, and sets a background sprite chosen by the special flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DiceItem : MonoBehaviour
{
	public Image bk;
	public Image icon;
	public Text textNum;
	public Text textIndex;

	public int index;

	public void data(WcRewardRow data)
	{
		var itemRow = StuffObject<StaticData>.Stuff.ItemTable[data.item.ToString()];

		icon.sprite = Single<ResLoader>.Instance.loadSprite(itemRow.atlas, itemRow.icon);
		textNum.text = data.num.ToString();
		textIndex.text = data.id.ToString();

		// A special value of 1 selects the gezi4 background; any other value gets gezi2.
		if (data.special == 1)
		{
			bk.sprite = Single<ResLoader>.Instance.loadSprite("DiceAtlase", "gezi4");
		}
		else
		{
			bk.sprite = Single<ResLoader>.Instance.loadSprite("DiceAtlase", "gezi2");
		}

	}
}
