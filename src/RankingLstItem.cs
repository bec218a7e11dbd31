/*
 * Fills one ranking list row from the SortInfo passed to Data, setting the background color, a
 * rank icon or rank number, the name, the value and the head icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RankingLstItem : UILoopItem
{
    public Image bk;
    public Image rankIcon;
    public Text textRank;
    public Image headIcon;
    public Text textName;
    public Text textWinTimes;
    private SortInfo info;
	public override void Data(object data)
	{
        base.Data(data);
        info = (SortInfo)data;
        // sort is a zero-based rank. Row 0 gets its own color. Any other row is highlighted when
        // its _id matches the current player's role data.
        if(info.sort > 0) {
            if(info._id == StuffObject<GameInfo>.Stuff.roleData._id) {
                bk.color = new Color(104f/255, 39f/255, 201f/255);
            }else {
                bk.color = new Color(66f/255, 72f/255, 134f/255);
            }
        }else {
            bk.color = new Color(251f/255, 142f/255, 23f/255);
        }
        // Ranks 0 to 2 show an atlas sprite and an empty rank text, so sort 1 loads JBN2. Later
        // ranks hide the icon and show sort+1, so sort 4 shows 5.
        if(info.sort <= 2) {
            rankIcon.gameObject.SetActive(true);
            textRank.text = "";
            rankIcon.sprite = Single<ResLoader>.Instance.loadSprite("RankAtlase", "JBN" + (info.sort+1));
        }else {
            rankIcon.gameObject.SetActive(false);
            textRank.text = (info.sort+1).ToString();
        }
        textName.text = info.name;
        textWinTimes.text = info.val.ToString();
        Util.setHeadIcon(headIcon, info.icon);
    }
 
}
