/*
 * Sets the background of a store cell and toggles its effect object from the StoreItemData passed
 * to Data. Ticket store entries load their background and effect from the exchange table.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreBkItem : UILoopItem
{
    public Image bk;
    public GameObject goFx;

    public override void Data(object data)
    {
        // The effect is switched off first so a state from an earlier Data call does not carry
        // over; only a ticket store row with useFx 1 turns it back on.
        base.Data(data);
        if (goFx != null)
        {
            goFx.SetActive(false);
        }

        StoreItemData itemData = data as StoreItemData;
        if (itemData.storeType == StoreType.TicketStore)
        {
            updateAsExchange(itemData.id);
        }
        else if (itemData.storeType == StoreType.GoldStore)
        {
            updateAsGold(itemData.id);
        }
        else if (itemData.storeType == StoreType.ChipStore)
        {
            updateAsChip(itemData.id);
        }
    }

    private void updateAsExchange(int id)
    {
        // The id must be a key of the exchange table; the background sprite is loaded from the
        // StoreAtlase atlas.
        ExchangeItemsRow exData = StuffObject<StaticData>.Stuff.ExchangeItemsTable[id];
        bk.sprite = Single<ResLoader>.Instance.loadSprite("StoreAtlase", exData.bk);
        if (exData.useFx == 1 && goFx != null)
        {
            goFx.SetActive(true);
        }
    }

    private void updateAsGold(int id)
    {
        ShopSimpleRow shopData = StuffObject<StaticData>.Stuff.ShopSimpleTable[id];
    }

    private void updateAsChip(int id)
    {

    }
}
