/*
 * Lists store goods in two loop lists that are both given the same data, and routes a tapped good
 * through the checks that must pass before an exchange. Opening the page refreshes the currency
 * bar and resets to the ticket tab; the toggles rebuild the lists only when switched on. A tapped
 * ticket-store good is checked first for account binding, then for a delivery address, before its
 * row is handed to the confirmation page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 商店：兑换券、金币、筹码三个标签页，点击兑换商品进入确认页
public class StorePage : Page
{
    public Button btnClose;
    public Button btnLog;
    public Toggle toggleTicket;
    public Toggle toggleGold;
    public Toggle toggleChip;
    public UILoopList itemList;
    public UILoopList bkList;
    public TopBarUnitl topBar;

    void Start()
    {
        btnClose.onClick.AddListener(onCloseClick);
        btnLog.onClick.AddListener(() => StuffObject<UIEngine>.Stuff.Forward<ExchangeLogPage>());
        toggleTicket.onValueChanged.AddListener(on => { if (on) ShowTab(StoreType.TicketStore); });
        toggleGold.onValueChanged.AddListener(on => { if (on) ShowTab(StoreType.GoldStore); });
        toggleChip.onValueChanged.AddListener(on => { if (on) ShowTab(StoreType.ChipStore); });
        // Only itemList reports taps; bkList is given the same data but has no selection handler
        // here.
        itemList.onSelectedEvent = OnItemSelected;
    }

    public override void OnNavigatedTo()
    {
        topBar.refresh();
        // The other toggles are cleared before ticket is set, and ShowTab is still called
        // directly. A Unity Toggle fires onValueChanged only when isOn actually changes, so a
        // ticket toggle that was already on would not rebuild the list; when it was off, the list
        // is built twice.
        toggleGold.isOn = false;
        toggleChip.isOn = false;
        toggleTicket.isOn = true;
        ShowTab(StoreType.TicketStore);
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
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_STORE_CLOSED"), null);
            return;
        }
        // 游客兑换前先绑定账号
        if (BindService.IsGuestBranchLogined && !BindService.IsAlreadyBindFB)
        {
            StuffObject<UIEngine>.Stuff.Forward<PreExchangePage>();
            return;
        }
        // The int indexer turns data.id into its string, so this only finds rows whose JSON key
        // equals their id.
        ExchangeItemsRow row = StuffObject<StaticData>.Stuff.ExchangeItemsTable[data.id];
        // 实物兑换成功页显示收货信息，先要求填写
        if (row.virtualGoods == 0 && StuffObject<GameInfo>.Stuff.roleData.address == null)
        {
            StuffObject<UIEngine>.Stuff.Forward("PreExchangeInfoPage");
            return;
        }
        StuffObject<UIEngine>.Stuff.Forward("ExchangeConfirmPage", row);
    }

    private void onCloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
