/*
 * CheckGuide compares the current step's page with the given or top page. On a match it reuses or
 * opens GuidePage with the step row and runs step0, step1 or step2 according to the row's type. On
 * a mismatch, or once the steps run out, it destroys any GuidePage.
 */
using UnityEngine;

// 新手引导：按 roleData.step 取 GuideStepTable 的当前步骤，该步骤所在界面到达栈顶时打开 GuidePage
public static class GuideCtr
{
    // pageName 为空表示继续当前界面的引导（GuidePage 点击后调用）
    public static void CheckGuide(string pageName)
    {
        RoleData role = StuffObject<GameInfo>.Stuff.roleData;
        if (role == null)
        {
            return;
        }

        UIEngine ui = StuffObject<UIEngine>.Stuff;
        var table = StuffObject<StaticData>.Stuff.GuideStepTable;
        // role.step counts completed steps, so a value equal to the row count means the guide has
        // just ended. Only that exact value on StorePage opens the exchange guide.
        if (role.step >= table.Count)
        {
            CloseGuide();
            // 引导结束后的兑换引导：商店页打开兑换引导页
            if (role.step == table.Count && pageName == "StorePage")
            {
                ui.Forward<ExchengeGuidePage>();
            }
            return;
        }

        var row = table.RowList[role.step];
        if (string.IsNullOrEmpty(pageName))
        {
            // When GuidePage itself is on top, the step's own page is used, so the check below
            // matches and the guide continues.
            pageName = ui.Top.name == "GuidePage" ? row.page : ui.Top.name;
        }
        if (row.page != pageName)
        {
            CloseGuide();
            return;
        }

        GuidePage guide = ui.Top as GuidePage;
        if (guide == null)
        {
            CloseGuide();
            guide = ui.Forward<GuidePage>(row);
        }
        Debug.Log("[GuideCtr] step " + role.step + " on " + pageName);
        switch (row.type)
        {
            case 0:
                guide.step0();
                break;
            case 1:
                guide.step1(row.dialog, row.delay != 0, row.path);
                break;
            // Every type other than 0 or 1 runs step2.
            default:
                guide.step2(row.path);
                break;
        }
    }

    // 引导页不留在池里：第二类步骤给 btnTocher 换了转发被引导按钮的点击事件，下一步要用预制体里的新页面
    private static void CloseGuide()
    {
        UIEngine ui = StuffObject<UIEngine>.Stuff;
        if (ui.FindPage<GuidePage>() != null)
        {
            ui.DestroyFromPool("GuidePage");
        }
    }
}
