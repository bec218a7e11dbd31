using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J32-J35: store, exchange, exchange tip and guide, pre-exchange binding and exchange log, against the servers stand-in
public class StoreTests
{
    // new guest with a role on the main page, the first-run guide done (126 to GuideStepTable.Count, as its last step sends);
    // the store then opens ExchengeGuidePage, whose close sends step Count+1 (126) and leaves it for good
    static string NewRoleAfterGuide(GameRun run)
    {
        string name = run.CreateGuestRole("St");
        Assert.True(run.RunUntil(() => run.UI.FindPage<MainPage>() != null));
        int count = StaticData.Stuff.GuideStepTable.Count;
        Assert.True(run.Request(126, new Dictionary<string, string> { ["step"] = count.ToString() }).IsCompletedSuccessfully);
        GuideCtr.CheckGuide("MainPage");
        run.WaitForPage<AnnounceBoardPage>();   // the day's first main page after the guide
        run.Click("AnnounceBoardPage/btnClose");
        run.WaitForPage<MainPage>();
        run.Click("MainPage/btnStore");
        run.WaitForPage<ExchengeGuidePage>();
        run.Click("ExchengeGuidePage/btnClose");
        run.WaitForPage<StorePage>();
        Assert.Equal(count + 1, GameInfo.Stuff.roleData.step);
        Assert.Null(run.UI.FindPage<ExchengeGuidePage>());
        run.Click("StorePage/btnClose");
        run.WaitForPage<MainPage>();
        return name;
    }

    // test setup (server route /test/give), then the game's own item fetch (103) brings the new counts
    static void GiveTickets(GameRun run, string name, int num)
    {
        using (var http = new HttpClient())
            http.GetStringAsync($"http://127.0.0.1:{GameRun.PlatformPort}/test/give?name={name}&id=11003&num={num}").Wait();
        Assert.True(run.Request(103).IsCompletedSuccessfully);
    }

    static void PickItem(GameRun run, int index) => run.Click("StorePage/itemList/content/item" + index + "/btnClick");

    [Fact]
    public void StoreTabsFromMainPageAndTipAndTheTip()
    {
        using var run = new GameRun();
        string name = NewRoleAfterGuide(run);

        // J34: tickets rise 0 -> 120: the tip slides in, names the next target (sorted by price 50,100,300) and fills
        GiveTickets(run, name, 120);
        var tip = run.Get<ExchangeTipsMgr>("MainPage/etmgr");
        Assert.Equal("Collect tickets to get Smart watch", run.Text("MainPage/etmgr/textTips"));
        Assert.True(run.RunUntil(() => run.Get<Slider>("MainPage/etmgr/proc").value >= 0.75f, 5));
        Assert.Equal(-2f, tip.transform.localPosition.x);

        // J32: a click on the tip opens the store on the ticket tab, three exchange items with price and tags
        run.Click("MainPage/etmgr/btnClick");
        run.WaitForPage<StorePage>();
        Assert.Equal("120", run.Text("StorePage/topBar/textTicket"));
        Assert.Equal("Earphones", run.Text("StorePage/itemList/content/item0/textName"));
        Assert.Equal("300", run.Text("StorePage/itemList/content/item1/textPrice"));
        Assert.True(run.Find("StorePage/itemList/content/item0/goHot").activeSelf);
        Assert.True(run.Find("StorePage/itemList/content/item1/goNew").activeSelf);

        // gold tab: ShopSimpleTable rows priced in INR; no real-money purchase, a click only tells so
        run.Get<Toggle>("StorePage/toggleGold").isOn = true;
        Assert.False(run.Get<Toggle>("StorePage/toggleTicket").isOn);   // one tab group
        run.Wait(0.1f);
        Assert.Equal("INR", run.Text("StorePage/itemList/content/item2/textMoney"));
        Assert.Equal("10", run.Text("StorePage/itemList/content/item2/textPrice"));
        Assert.False(run.Find("StorePage/itemList/content/item2/imgTicke").activeSelf);
        PickItem(run, 0);
        Assert.Equal("Not available in this version.", run.WaitForPage<Dialog>().textInfo.text);
        run.Click("Dialog/btnOk");
        run.WaitForPage<StorePage>();

        // from the main page, twice in a row: one StorePage, back on the ticket tab
        run.Click("StorePage/btnClose");
        run.WaitForPage<MainPage>();
        for (int i = 0; i < 2; i++)
        {
            run.Click("MainPage/btnStore");
            run.WaitForPage<StorePage>();
            Assert.Equal("Earphones", run.Text("StorePage/itemList/content/item0/textName"));
            run.Click("StorePage/btnClose");
            run.WaitForPage<MainPage>();
        }
        Assert.Null(run.UI.FindPage<StorePage>());

        // beyond the dearest item (520 > 300): it names the dearest, the bar stops full and the tip slides out
        GiveTickets(run, name, 400);
        Assert.Equal("Collect tickets to get Smart watch", run.Text("MainPage/etmgr/textTips"));
        Assert.True(run.RunUntil(() => !tip.gameObject.activeSelf, 8));
        Assert.Equal(1f, run.Get<Slider>("MainPage/etmgr/proc").value);
        Assert.Empty(run.Exceptions);
    }

    [Fact]
    public void ExchangeBindsAsksAddressBuysAndShowsSuccess()
    {
        Environment.SetEnvironmentVariable("FB_TEST_USER", "fbst" + Guid.NewGuid().ToString("N"));
        using var run = new GameRun();
        string name = NewRoleAfterGuide(run);
        GiveTickets(run, name, 60);
        run.Click("MainPage/btnStore");
        run.WaitForPage<StorePage>();

        // J35: an unbound guest picking an item gets PreExchangePage; binding (100004) shows the bound mark
        PickItem(run, 0);
        run.WaitForPage<PreExchangePage>();
        Assert.False(run.Find("PreExchangePage/goBindFb").activeSelf);
        run.Click("PreExchangePage/btnBindFb");
        Assert.True(run.RunUntil(() => run.Find("PreExchangePage/goBindFb").activeSelf, 10));
        Assert.True(BindService.IsAlreadyBindFB);
        run.Click("PreExchangePage/btnClose");
        run.WaitForPage<StorePage>();

        // J33: a virtual item (50) needs no address: confirm, buy (114), the "VirtualExchangeSucessPage" prefab, gold at once
        PickItem(run, 2);
        run.WaitForPage<ExchangeConfirmPage>();
        run.Click("ExchangeConfirmPage/btnOk");
        Assert.True(run.RunUntil(() => run.Top != null && run.Top.name == "VirtualExchangeSucessPage"));
        Assert.Equal("5000 gold", run.Text("VirtualExchangeSucessPage/textName"));
        Assert.Equal(10, GameInfo.Stuff.itemManager.GetItemCount(11003));
        Assert.Equal(6000, GameInfo.Stuff.itemManager.GetItemCount(11001));
        run.Click("VirtualExchangeSucessPage/btnOk");
        run.WaitForPage<StorePage>();

        // a physical item asks for the address first (112), then opens the confirm page
        PickItem(run, 0);
        run.WaitForPage<PreExchangeInfoPage>();
        foreach (var f in new[] { "firstName Ana", "lastName Roy", "phoneNumber 9123456789", "email ana@ex.com", "primaryAddress 1 Main St" })
            run.Type("PreExchangeInfoPage/" + f.Split(' ', 2)[0], f.Split(' ', 2)[1]);
        run.Click("PreExchangeInfoPage/btnUpdate");
        run.WaitForPage<Dialog>();
        run.Click("Dialog/btnOk");
        run.WaitForPage<StorePage>();
        PickItem(run, 0);
        run.WaitForPage<ExchangeConfirmPage>();
        Assert.Equal("Earphones", run.Text("ExchangeConfirmPage/textName"));
        Assert.Equal("100", run.Text("ExchangeConfirmPage/textPrice"));

        // 10 < 100 tickets: the dialog, nothing sent
        run.Click("ExchangeConfirmPage/btnOk");
        Assert.Equal("Not enough tickets.", run.WaitForPage<Dialog>().textInfo.text);
        run.Click("Dialog/btnOk");
        run.WaitForPage<ExchangeConfirmPage>();

        // enough: 114 takes 100, the success page shows the item and the address, the store's bar the new count
        GiveTickets(run, name, 100);
        run.Click("ExchangeConfirmPage/btnOk");
        run.WaitForPage<ExchangeSucessPage>();
        Assert.Equal("Earphones", run.Text("ExchangeSucessPage/textName"));
        Assert.Equal("Ana", run.Text("ExchangeSucessPage/textFirstName"));
        Assert.Equal("1 Main St", run.Text("ExchangeSucessPage/textPrimaryAddress"));
        run.Click("ExchangeSucessPage/btnOk");
        run.WaitForPage<StorePage>();
        Assert.Equal("10", run.Text("StorePage/topBar/textTicket"));

        // the exchange log: ten rows, a row opens the detail page, each closes back
        run.Click("StorePage/btnLog");
        var log = run.WaitForPage<ExchangeLogPage>();
        Assert.Equal(10, log.transLstParent.childCount);
        run.Click("ExchangeLogPage/transLstParent/goTeamp(Clone)/btnClick");
        run.WaitForPage<ExchangeLogDetailPage>();
        run.Click("ExchangeLogDetailPage/btnClose");
        run.WaitForPage<ExchangeLogPage>();
        run.Click("ExchangeLogPage/btnClose");
        run.WaitForPage<StorePage>();
        Assert.Empty(run.Exceptions);
    }
}
