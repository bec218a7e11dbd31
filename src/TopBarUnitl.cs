/*
 * Shows three item counts from the shared item manager and redraws on each GameInfo dataUpdated
 * while enabled. Because it unsubscribes when disabled, StorePage calls refresh itself when it
 * opens.
 */
using UnityEngine;
using UnityEngine.UI;

// 顶部货币栏：金币、筹码、奖券
public class TopBarUnitl : MonoBehaviour
{
    public Text textGold;
    public Text textChip;
    public Text textTicket;

    // 跟着角色数据的变化刷新
    void OnEnable()
    {
        StuffObject<GameInfo>.Stuff.dataUpdated += refresh;
    }

    void OnDisable()
    {
        StuffObject<GameInfo>.Stuff.dataUpdated -= refresh;
    }

    public void refresh()
    {
        var items = StuffObject<GameInfo>.Stuff.itemManager;
        textGold.text = items.GetItemCount(11001).ToString();
        textChip.text = items.GetItemCount(11002).ToString();
        textTicket.text = items.GetItemCount(11003).ToString();
    }
}
