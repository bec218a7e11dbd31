/*
 * Plain data classes, one per static table row, which StaticTable<TRow>.Load builds from JSON and
 * pages read field by field. Rows refer to items through ItemNum pairs of item id and count.
 * TicketRow goes further and names a LevelRow field that is read with reflection, so renaming a
 * field here can break a lookup the compiler cannot check.
 */
using System.Collections.Generic;

// 静态数据表的行（字段名与数据文件一致）

// 道具与数量
public class ItemNum
{
    public int id;
    public int num;
}

public class AdRewardRow
{
    public int id;
    public List<ItemNum> item;
}

public class AllianceRow
{
    public int id;
    public string logo;
    public List<string> name;       // 按 Localization.mLanguageIndex 取
}

public class AutoNameFirstRow
{
    public int id;
    public string fName;
}

public class BattleColorRow
{
    public int id;
    public string piece;
    public string bkg;
    public string headbkg;
    public string color;            // 十六进制颜色
}

public class BattleSafeRow
{
    public int id;
    public int ifsafe;              // 1 安全格
}

public class BattleTypesRow
{
    public int id;
    public int type;                // 1 金币场
    public List<int> coin;          // [1] 胜者金币
    public ItemNum sub;             // 入场消耗
    public List<ItemNum> reward;
}

public class ExchangeItemsRow
{
    public int id;
    public List<string> name;
    public List<string> des;
    public int num;
    public List<ItemNum> sub;       // [0].num 兑换券价格
    public string localIcon;
    public string netIcon;
    public string exIcon;
    public string bk;
    /// <summary>
    /// StorePage treats 0 as a physical good. While roleData.address is null, it opens the address
    /// page instead of the confirmation page; any other value goes straight to confirmation.
    /// </summary>
    public int virtualGoods;
    public int useFx;
    public int hotTag;
    public int newTag;
}

public class GuideStepRow
{
    public int id;
    public string page;             // 引导所在界面
    public int type;                // 0 剧情，1 对话，2 点击
    public string dialog;
    public int delay;
    public string path;
}

public class InviteGiftRow
{
    public int id;
    public List<ItemNum> item;      // 两项，第二项可为 null
}

public class ItemRow
{
    public int id;
    public string atlas;
    public string icon;
    public List<string> name;
}

public class LevelRow
{
    public int id;
    /// <summary>
    /// TurnLotteryPage finds this field by the name held in TicketRow.mv and unboxes it with an int
    /// cast, so it has to stay a public int field.
    /// </summary>
    public int lottery;             // 每日抽奖次数（TicketRow.mv 指向此类字段名）
}

/// <summary>
/// MsgListRow and RandomADRow carry no id, so their rows are reached only by their JSON key or
/// through RowList.
/// </summary>
public class MsgListRow
{
    public List<string> msg;        // 按 Localization/Localization 的语言顺序
}

public class RandomADRow
{
    public int protect;             // 前几次进入不弹广告
    public int val;                 // 弹出概率（万分比）
}

public class ShopSimpleRow
{
    public int id;
    public List<ItemNum> sub;       // [0].num 价格
}

public class TicketRow
{
    public int id;
    /// <summary>
    /// Type.GetField matches the name exactly, case included; an unknown name gives null, and the
    /// lottery count lookup then throws.
    /// </summary>
    public string mv;               // LevelRow 的字段名
}

public class TreasureRow
{
    public int id;                  // 期号日期 yyyymmdd
    public List<string> name;
    public List<string> des;
    public string localIcon;
    public string netIcon;
    public int musr;                // 开奖所需注数
    public int max;                 // 每天最多期数
    public ItemNum item;            // 每注价格
}

public class WcNumsRow
{
    public int id;
    public string key;              // login / battle / wcShare / wcAd
    public string desc;
    public int arg;
    public int num;
    public int max;
}

public class WcRewardRow
{
    public int id;
    public int item;
    public int num;
    public int special;
}

public class WcRoundRow
{
    public int id;
    public int item;
    public int num;
}
