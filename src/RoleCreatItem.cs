/*
 * Fills one head-icon cell of a loop list. Index 0 loads the player's Facebook picture over the
 * network, and any other index loads sprite "photo_NNN" from the head icon atlas. Selecting the
 * cell toggles a highlight image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class RoleCreatItem : UILoopItem
{
    public Button btnClick;
    public Image icon;
    public Image select;


    public override void Data(object data)
    {
        base.Data(data);
        int desiredIndex = (data as RoleHeadIcon).index;
        if (desiredIndex == 0)
        {
            getFbIcon();
            return;
        }


        // D3 pads the number to three digits, so index 7 becomes "photo_007".
        string photoPath = "photo_" + string.Format("{0:D3}", desiredIndex);
        icon.sprite = Single<ResLoader>.Instance.loadSprite("HeadIconAtlase", photoPath);
    }
    private async void getFbIcon()
    {
         // The picture URL is awaited first; the sprite arrives later through loadHeadIconBk once
         // the loader task finishes.
         NetImgLoaderTask img = new NetImgLoaderTask(await FacebookService.RequestPictureAsync(),loadHeadIconBk);
         GameMain.Ins.RunTask(img);
    }

    private void loadHeadIconBk(object obj)
    {
        Sprite sp = (Sprite)obj;
        icon.sprite = sp;
    }

    public override void SetSelected(bool selected)
    {
        select.gameObject.SetActive(selected);
    }
}
