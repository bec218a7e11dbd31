using System;
using CustomLitJson;
using Xunit;

public class GameDataTests : EngineTest
{
    private static JsonData Json(string text)
    {
        return JsonMapper.Instance.ToObject(text);
    }

    [Fact]
    public void UpdateDataMergesPresentPartsAndKeepsTheRest()
    {
        var info = GameInfo.Stuff;
        int updates = 0;
        info.dataUpdated += () => updates++;

        info.UpdateData(Json("{\"role\":{\"name\":\"Ann\",\"lv\":3,\"wcArr\":[4,1]}," +
                             "\"item\":{\"11001\":{\"id\":11001,\"val\":100},\"11003\":{\"id\":11003,\"val\":9}}," +
                             "\"daily\":{\"battle\":2,\"adTime\":{\"num\":1,\"max\":5}}}"));
        Assert.Equal("Ann", info.roleData.name);
        Assert.Equal(new[] { 4, 1 }, info.roleData.wcArr);
        Assert.Equal(100, info.itemManager.Coin);
        Assert.Equal(4, info.dailyManager.Today.adTime.remainTimes());

        // 只带部分：其余部分和同一部分中未出现的字段保持不变
        info.UpdateData(Json("{\"item\":{\"11001\":{\"id\":11001,\"val\":50}},\"role\":{\"lv\":4}}"));
        Assert.Equal(50, info.itemManager.Coin);
        Assert.Equal(9, info.itemManager.Card);
        Assert.Equal("Ann", info.roleData.name);
        Assert.Equal(4, info.roleData.lv);
        Assert.Equal(2, info.dailyManager.Today.battle);
        Assert.Equal(2, updates);
    }

    [Fact]
    public void RowTableLookups()
    {
        StaticData.Stuff.SetTable("ItemTable", "{\"11003\":{\"id\":11003,\"icon\":\"c\"},\"11001\":{\"id\":11001,\"icon\":\"a\"}}");
        var table = StaticData.Stuff.ItemTable;
        Assert.Equal("c", table["11003"].icon);
        Assert.Same(table["11001"], table[11001]);
        Assert.Null(table[42]);
        Assert.Null(table[null]);
        Assert.True(table.ContainsKey(11001));
        Assert.False(table.ContainsKey("42"));
        Assert.Equal(new[] { 11003, 11001 }, table.RowList.ConvertAll(r => r.id));
        var def = new ItemRow();
        Assert.Same(def, table.TryGet("42", def));
        Assert.Same(table[11001], table.TryGet("11001", def));

        // 重新载入替换整张表
        StaticData.Stuff.SetTable("ItemTable", "{\"7\":{\"id\":7}}");
        Assert.Equal(1, table.Count);
        Assert.False(table.ContainsKey(11001));
    }

    [Fact]
    public void KeyValueTableParse()
    {
        StaticData.Stuff.SetTable("BaseTable", "winGold`1.5|7`20");
        var table = StaticData.Stuff.BaseTable;
        Assert.Equal(2, table.Count);
        Assert.Equal(1.5f, table["winGold"]);
        Assert.Equal(20f, table[7]);
        Assert.True(table.ContainsKey(7));
        Assert.False(table.ContainsKey("lose"));
        Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => table["lose"]);
        Assert.ThrowsAny<Exception>(() => new KeyValueTable<int>("LotteryTable", "1`10|2`"));
    }
}
