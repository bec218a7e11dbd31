using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 商店：兑换券、金币、筹码三个标签页，点击兑换商品进入确认页
public class StorePage : Page
{
    public Button btnClose;
    public Toggle toggleTicket;
    public Toggle toggleGold;
    public Toggle toggleChip;
    public UILoopList itemList;
    public UILoopList bkList;
    public TopBarUnitl topBar;

    void Start()
    {
        btnClose.onClick.AddListener(onCloseClick);
        toggleTicket.onValueChanged.AddListener(on => { if (on) ShowTab(StoreType.TicketStore); });
        toggleGold.onValueChanged.AddListener(on => { if (on) ShowTab(StoreType.GoldStore); });
        toggleChip.onValueChanged.AddListener(on => { if (on) ShowTab(StoreType.ChipStore); });
        itemList.onSelectedEvent = OnItemSelected;
    }

    public override void OnNavigatedTo()
    {
        topBar.refresh();
        toggleGold.isOn = false;
        toggleChip.isOn = false;
        toggleTicket.isOn = true;
        ShowTab(StoreType.TicketStore);
    }

    protected override void OnActive()
    {
        StuffObject<GameInfo>.Stuff.dataUpdated += OnGameInfoUpdated;
    }

    protected override void OnInactive()
    {
        StuffObject<GameInfo>.Stuff.dataUpdated -= OnGameInfoUpdated;
    }

    private void OnGameInfoUpdated()
    {
        topBar.refresh();
    }

    private void ShowTab(StoreType type)
    {
        List<StoreItemData> lst = new List<StoreItemData>();
        if (type == StoreType.TicketStore)
        {
            foreach (ExchangeItemsRow row in StuffObject<StaticData>.Stuff.ExchangeItemsTable.RowList)
            {
                lst.Add(new StoreItemData { storeType = type, id = row.id });
            }
        }
        else if (type == StoreType.GoldStore)
        {
            foreach (ShopSimpleRow row in StuffObject<StaticData>.Stuff.ShopSimpleTable.RowList)
            {
                lst.Add(new StoreItemData { storeType = type, id = row.id });
            }
        }
        itemList.Data(lst);
        bkList.Data(lst);
    }

    private void OnItemSelected(UILoopItem item)
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StoreItemData data = item.GetData() as StoreItemData;
        if (data == null)
        {
            return;
        }
        if (data.storeType != StoreType.TicketStore)
        {
            // 金币、筹码为现金购买，本版本不提供
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", "closed", null);
            return;
        }
        // 兑换成功页显示收货信息，先要求填写
        if (StuffObject<GameInfo>.Stuff.roleData.address == null)
        {
            StuffObject<UIEngine>.Stuff.Forward("PreExchangeInfoPage", null);
            return;
        }
        StuffObject<UIEngine>.Stuff.Forward("ExchangeConfirmPage", StuffObject<StaticData>.Stuff.ExchangeItemsTable[data.id]);
    }

    private void onCloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
