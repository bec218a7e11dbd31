/*
 * Fills each public table field by its name. Load walks the declared public instance fields and
 * feeds matching Resources text to SetTable, which RemoteStaticDataLoader also calls later.
 * Key-value tables are rebuilt as new objects, while row tables keep their instance and reload in
 * place.
 */
using System;
using System.Reflection;
using UnityEngine;

// 静态数据：每张表读 Resources "StaticData/<表名>"（行表为 .json，键值表为 k`v|k`v 的 .txt），缺文件则为空表
public class StaticData : StuffObject<StaticData>
{
    /// <summary>
    /// Key-value tables start empty, so lookups before any load find no keys rather than hitting a
    /// null table.
    /// </summary>
    public KeyValueTable<float> BaseTable = EmptyKeyValue<float>("BaseTable");
    public KeyValueTable<int> LotteryTable = EmptyKeyValue<int>("LotteryTable");

    public StaticTable<AdRewardRow> AdRewardTable = new StaticTable<AdRewardRow>();
    public StaticTable<AllianceRow> AllianceTable = new StaticTable<AllianceRow>();
    public StaticTable<AutoNameFirstRow> AutoNameFirstTable = new StaticTable<AutoNameFirstRow>();
    public StaticTable<BattleColorRow> BattleColorTable = new StaticTable<BattleColorRow>();
    public StaticTable<BattleSafeRow> BattleSafeTable = new StaticTable<BattleSafeRow>();
    public StaticTable<BattleTypesRow> BattleTypesTable = new StaticTable<BattleTypesRow>();
    public StaticTable<ExchangeItemsRow> ExchangeItemsTable = new StaticTable<ExchangeItemsRow>();
    public StaticTable<GuideStepRow> GuideStepTable = new StaticTable<GuideStepRow>();
    public StaticTable<InviteGiftRow> InviteGiftTable = new StaticTable<InviteGiftRow>();
    public StaticTable<ItemRow> ItemTable = new StaticTable<ItemRow>();
    public StaticTable<LevelRow> LevelTable = new StaticTable<LevelRow>();
    public StaticTable<MsgListRow> MsgListTable = new StaticTable<MsgListRow>();
    public StaticTable<RandomADRow> RandomADTable = new StaticTable<RandomADRow>();
    public StaticTable<ShopSimpleRow> ShopSimpleTable = new StaticTable<ShopSimpleRow>();
    public StaticTable<TicketRow> TicketTable = new StaticTable<TicketRow>();
    public StaticTable<TreasureRow> TreasureTable = new StaticTable<TreasureRow>();
    public StaticTable<WcNumsRow> WcNumsTable = new StaticTable<WcNumsRow>();
    public StaticTable<WcRewardRow> WcRewardTable = new StaticTable<WcRewardRow>();
    public StaticTable<WcRoundRow> WcRoundTable = new StaticTable<WcRoundRow>();

    // 启动时从本地 Resources 读取全部表
    public static void Load()
    {
        // Table names come from field names, so a field and its resource file must share the exact
        // name; for example, the field AdRewardTable reads StaticData/AdRewardTable.
        foreach (FieldInfo f in typeof(StaticData).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            TextAsset asset = Resources.Load<TextAsset>("StaticData/" + f.Name);
            if (asset != null)
            {
                Stuff.SetTable(f.Name, asset.text);
            }
        }
    }

    // 用文本替换一张表（本地文件或远程下载）
    public void SetTable(string name, string text)
    {
        // Only public fields resolve here; a remote table name with no matching field is logged
        // and ignored.
        FieldInfo f = typeof(StaticData).GetField(name);
        if (f == null)
        {
            Debug.Log("[StaticData] unknown table: " + name);
            return;
        }
        // A key-value table is replaced by a new object built from the name and text, so code
        // holding the old object keeps the old data. Row tables load into their existing object
        // instead.
        if (f.FieldType.GetGenericTypeDefinition() == typeof(KeyValueTable<>))
        {
            f.SetValue(this, Activator.CreateInstance(f.FieldType, name, text));
        }
        else
        {
            ((IStaticTable)f.GetValue(this)).Load(text);
        }
    }

    // KeyValueTable 不接受空文本：以一项构造后清空
    private static KeyValueTable<T> EmptyKeyValue<T>(string name)
    {
        // The row "_`0" gives one key "_" with value 0, which is cleared at once, leaving an empty
        // dictionary.
        var table = new KeyValueTable<T>(name, "_`0");
        table.dic.Clear();
        return table;
    }
}
