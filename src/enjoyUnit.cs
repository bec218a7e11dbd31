/*
 * Stores a face id, shows its sprite and a coin amount, and on click plays a sound and passes the
 * id to delegateClick when one is set.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class enjoyUnit : MonoBehaviour
{
    public Image image;
    public Text coinTex;

    int faceid;

    public Action<int> delegateClick;

    public void SetUnit(int faceID, int coin)
    {
        faceid = faceID;
        image.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", "e" + faceID);
        coinTex.text = "" + coin;
    }

    public void BtnClick()
    {
        VideoMgr.Stuff.PlaySE("click");
        if (delegateClick != null)
        {
            delegateClick(this.faceid);
        }
    }
}
