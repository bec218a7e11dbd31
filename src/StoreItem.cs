/*
 * Fills a store cell from a StoreItemData, branching on store type. Ticket store entries take
 * name, price, count, icons, background, tags and effect from the exchange table; gold entries
 * take only the price from the shop table. Network icons load asynchronously, and a result is
 * dropped if the cell was given new data meanwhile.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoreItem : UILoopItem
{
    public Button btnClick;
    public Text textPrice;
    public Text textNum;
    public Text textName;
    public GameObject goHot;
    public GameObject goNew;
    public Image icon;

    public Image imgTicke;
    public Text textMoney;
    public Image bk;
    public Image exIcon;

    public GameObject goFx;

    public override void Data(object data)
    {
        base.Data(data);

        // The effect is hidden before every update; only a ticket store row with useFx 1 shows it
        // again.
        if (goFx != null)
        {
            goFx.SetActive(false);
        }

        StoreItemData itemData = data as StoreItemData;
        // The ticket image shows only for ticket store prices; gold and chip entries hide it and
        // label the price "INR".
        if (itemData.storeType == StoreType.TicketStore)
        {
            updateAsExchange(itemData.id);
            imgTicke.gameObject.SetActive(true);
            textMoney.text = "";
        }
        else if (itemData.storeType == StoreType.GoldStore)
        {
            updateAsGold(itemData.id);
            imgTicke.gameObject.SetActive(false);

            textMoney.text = "INR";
        }
        else if (itemData.storeType == StoreType.ChipStore)
        {
            updateAsChip(itemData.id);
            imgTicke.gameObject.SetActive(false);

           textMoney.text = "INR";
        }
    }

    private async void LoadSpriteWapper(string path, Action<object> callback)
    {
        // The current data is captured before the await so it can be compared by reference
        // afterwards.
        object itemData = GetData();
        Texture2D tex = await StuffObject<RemoteRes>.Stuff.LoadAsTexture2DAsync(path);
        // 等待期间单元已换给别的商品时，不再用这张图
        if (itemData != GetData())
        {
            return;
        }
        // The sprite covers the whole texture with its pivot at the centre.
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        callback(sprite);
    }

    private void updateAsExchange(int id)
    {
        ExchangeItemsRow exData = StuffObject<StaticData>.Stuff.ExchangeItemsTable[id];
        textName.text = exData.name[Localization.mLanguageIndex];
        textPrice.text = exData.sub[0].num.ToString();

        // A count of 0 or 1 is hidden; 3 shows "x 3".
        if (exData.num <= 1)
        {
            textNum.text = "";
        }
        else
        {
            textNum.text = "x " + exData.num;
        }


        // A local icon wins, then a network icon loaded through LoadSpriteWapper; with neither,
        // the icon is hidden.
        if (!string.IsNullOrEmpty(exData.localIcon))
        {
            icon.gameObject.SetActive(true);
            icon.sprite = Single<ResLoader>.Instance.loadSprite("", exData.localIcon);
        }
        else if (!string.IsNullOrEmpty(exData.netIcon))
        {
            icon.gameObject.SetActive(true);
            LoadSpriteWapper(exData.netIcon, loadImgBk);
        }
        else
        {
            this.icon.gameObject.SetActive(false);
        }

        bk.sprite = Single<ResLoader>.Instance.loadSprite("StoreAtlase", exData.bk);

        goHot.SetActive(exData.hotTag == 1);
        goNew.SetActive(exData.newTag == 1);

        // exIcon may be unassigned on some cells, so it is touched only when present.
        if (exIcon != null)
        {
            if (!string.IsNullOrEmpty(exData.exIcon))
            {
                exIcon.gameObject.SetActive(true);
                LoadSpriteWapper(exData.exIcon, loadExIconBk);
            }
            else
            {
                exIcon.gameObject.SetActive(false);
            }
        }

        if (exData.useFx == 1 && goFx != null)
        {
            goFx.SetActive(true);
        }
    }

    private void updateAsGold(int id)
    {
        ShopSimpleRow shopData = StuffObject<StaticData>.Stuff.ShopSimpleTable[id];
        // Only price, count and tags are set here, so name, icon and background keep what an
        // earlier update set.
        textPrice.text = shopData.sub[0].num.ToString();
        // The count label is always "x 1".
        textNum.text = "x 1";

        goHot.SetActive(false);
        goNew.SetActive(false);
    }

    private void updateAsChip(int id)
    {
    }

    void loadImgBk(object obj)
    {
        Sprite sp = (Sprite)obj;
        this.icon.sprite = sp;
    }

    void loadExIconBk(object obj)
    {
        Sprite sp = (Sprite)obj;
        exIcon.sprite = sp;
    }

}
