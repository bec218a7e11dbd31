/*
 * Fills one player slot. A null info swaps in the empty placeholder. Otherwise the slot gets the
 * head icon, the name and the background sprite "userbg-"+color, and for union values of 0 or
 * more, a logo looked up in AllianceTable by the union's id string.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerIconUnit : MonoBehaviour
{
    public GameObject player;
    public GameObject playerEmpty;
    public Image playerHeadImage;
    public Image playerUnionImage;
    public Text playerNameText;
    public Image playerBKGImage;

    public void RefreshPlayerInfo(PlayerInfo info, int color)
    {
        if (info == null)
        {
            // Returning early leaves the old head, name and union images as they were, hidden
            // under the inactive player object.
            player.SetActive(false);
            playerEmpty.SetActive(true);
            return;
        }
        player.SetActive(true);
        playerEmpty.SetActive(false);
        Util.setHeadIcon(playerHeadImage, info.icon);
        playerNameText.text = info.name;
        playerBKGImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", "userbg-" + color);
        // 没有联盟（union 为 -1）时不显示联盟图标，同 PlayerInfoPanel
        if (info.union >= 0)
        {
            var unionRow = StaticData.Stuff.AllianceTable[info.union.ToString()];
            playerUnionImage.sprite = Single<ResLoader>.Instance.loadSprite("UnionIconAtlase", unionRow.logo);
        }
        playerHeadImage.enabled = true;
        // Hiding the image when there is no union stops a logo left from an earlier call from
        // showing.
        playerUnionImage.enabled = info.union >= 0;
    }

}
