/*
 * Shows invite progress and rewards from the invite gift table and the player's invite count, and
 * routes its buttons to sharing, info pages and chip exchange. OnNavigatedTo recomputes every text
 * and the progress bar each time the page is entered, then refreshes the top bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvitePage : Page
{
    public Button btnClose;
    public Button btnInviteInfo;
    public Button btnInviteFriend;

    public Text textPerInviteTips;
    public Text textInviteNum;
    public Text textLBNum;
    public Image imgProc;
    public Button btnChip2Ticket;
    public Button btnChipInfo;

    public Text[] textProcNum;

    public TopBarUnitl topUtil;

    private void Start()
    {
        btnClose.onClick.AddListener(onCloseClick);
        btnInviteInfo.onClick.AddListener(onInviteInfoClick);
        btnInviteFriend.onClick.AddListener(onInviteClick);
        btnChip2Ticket.onClick.AddListener(onChip2TicketClick);
        btnChipInfo.onClick.AddListener(onChipInfoClick);
    }

    public override void OnNavigatedTo()
    {
        int total = StuffObject<StaticData>.Stuff.InviteGiftTable.Count;
        // A missing inviteFriend record counts as zero invites, and the count is clamped to the
        // number of table rows.
        int factNum = (StuffObject<GameInfo>.Stuff.roleData.inviteFriend == null ? 0 : StuffObject<GameInfo>.Stuff.roleData.inviteFriend.inviteNum);
        factNum = factNum >= total ? total : factNum;

        InviteGiftRow baseRow = StuffObject<StaticData>.Stuff.InviteGiftTable["5"];
        // Shows the reward of the next milestone, keyed by the string of count plus one; once all
        // are reached it stays on the last row. With 5 rows and 2 invites, row "3" is used.
        InviteGiftRow currRow = factNum >= total ? StuffObject<StaticData>.Stuff.InviteGiftTable[total.ToString()] : StuffObject<StaticData>.Stuff.InviteGiftTable[(factNum + 1).ToString()];
        textPerInviteTips.text = Localization.Format("PI_INVITE_12", currRow.item[0].num);
        textInviteNum.text = factNum >= total ? Localization.Format("PI_INVITE_2", total) + Localization.Get("PI_INVITE_3") : Localization.Format("PI_INVITE_2", factNum);

        // The fill always divides by 5, so 2 invites give 0.4.
        imgProc.fillAmount = factNum * 1f / 5f;

        // Sums the amounts of every non-zero-id item in the first factNum rows of RowList; with 2
        // invites and rows granting 10 and 20, the label reads "x30".
        int reachedTotal = 0;
        for (int ii = 0; ii < factNum; ++ii)
        {
            for (int i = 0; i < StuffObject<StaticData>.Stuff.InviteGiftTable.RowList[ii].item.Count; ++i)
            {
                if (StuffObject<StaticData>.Stuff.InviteGiftTable.RowList[ii].item[i].id != 0)
                {
                    reachedTotal += StuffObject<StaticData>.Stuff.InviteGiftTable.RowList[ii].item[i].num;
                }
            }
        }
        textLBNum.text = "x" + reachedTotal.ToString();

        // Each milestone label gets its own row's non-zero-id total; the loop stops at the row
        // count or the label array's length, whichever is smaller.
        for (int j = 0; j < total && j < textProcNum.Length; j++)
        {
            int rowTotal = 0;
            for (int k = 0; k < StuffObject<StaticData>.Stuff.InviteGiftTable.RowList[j].item.Count; ++k)
            {
                if (StuffObject<StaticData>.Stuff.InviteGiftTable.RowList[j].item[k].id != 0)
                {
                    rowTotal += StuffObject<StaticData>.Stuff.InviteGiftTable.RowList[j].item[k].num;
                }
            }
            textProcNum[j].text = "x" + rowTotal;
        }
        topUtil.refresh();
    }

    private void onInviteClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // The share message is the localized description with the player's _id appended.
        string message = Localization.Get("PI_SHARE_DESC") + StuffObject<GameInfo>.Stuff.roleData._id;
        SystemShare.Share(Localization.Get("PI_SHARE_TITLE"), message, Localization.Get("PI_SHARE_NAME"));
        Util.SendStatistics("InvitePageInvite");
    }

    private void onInviteInfoClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<RuleInfoPage>("PI_INVITE_INFO");
    }

    private void onChip2TicketClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<ChipToTicketPage>();
    }

    private void onChipInfoClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<RuleInfoPage>("PI_GL_INFO");
    }

    private void onCloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        // Closing returns all the way to MainPage rather than one step back.
        StuffObject<UIEngine>.Stuff.BackTo<MainPage>();
    }
}
