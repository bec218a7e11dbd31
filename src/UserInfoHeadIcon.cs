/*
 * Sets a head icon either by downloading an image or from a numbered sprite in the head icon
 * atlas.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

//用户信息
public class UserInfoHeadIcon : MonoBehaviour
{
    public Image headIcon;

    public void setHeadIcon(String icon) {
        // Strings longer than five characters are decoded as URLs and loaded by a task.
        // loadHeadIconBk assigns the sprite later.
        if(icon != null && icon.Length>5) {
			string fileUrl = Util.decodeUrl(icon);
			Debug.Log(fileUrl);
			NetImgLoaderTask netLoaderTask = new NetImgLoaderTask(fileUrl, this.loadHeadIconBk);
			GameMain.Ins.RunTask(netLoaderTask);
			return;
		}
        if(string.IsNullOrEmpty(icon)) {
            icon = "1";
        }
        // The number is zero-padded to three digits, so 7 gives photo_007. A short non-numeric
        // string makes int.Parse throw.
        String pic = "photo_" + string.Format("{0:D3}", int.Parse(icon));
        headIcon.sprite = Single<ResLoader>.Instance.loadSprite("HeadIconAtlase", pic);
    }

    private void loadHeadIconBk(System.Object obj)
	{
		Sprite texture = (Sprite)obj;
        headIcon.sprite = texture;
	}
}
