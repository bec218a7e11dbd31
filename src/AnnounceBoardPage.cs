/*
 * Builds one text block from the login announcements by sorting a copy of the list by sort
 * ascending. Each entry is written as its name, a newline, its content and a blank line, and the
 * trailing whitespace is trimmed at the end.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// 公告板：按 sort 顺序显示登录时取得的公告
public class AnnounceBoardPage : Page
{
    public Button btnClose;
    public Text textContent;

    void Start()
    {
        btnClose.onClick.AddListener(onCloseClick);
    }

    public override void OnNavigatedTo()
    {
        // Sorting a copy leaves the order of LoginInfo's own list untouched.
        List<AnnounceData> lst = new List<AnnounceData>(LoginInfo.Stuff.announcesLst);
        lst.Sort((a, b) => a.sort.CompareTo(b.sort));
        StringBuilder sb = new StringBuilder();
        foreach (AnnounceData a in lst)
        {
            sb.Append(a.name).Append('\n').Append(a.content).Append("\n\n");
        }
        textContent.text = sb.ToString().TrimEnd();
    }

    private void onCloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
