/*
 * Checks that GameInfo.UpdateData merges a JSON reply part by part: a later, partial reply changes
 * only the fields it carries, keeps every other part and field, and raises dataUpdated once per
 * call.
 */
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
        // The first reply's adTime has num 1 of max 5, so 4 remain.
        Assert.Equal(4, info.dailyManager.Today.adTime.remainTimes());

        // 只带部分：其余部分和同一部分中未出现的字段保持不变
        info.UpdateData(Json("{\"item\":{\"11001\":{\"id\":11001,\"val\":50}},\"role\":{\"lv\":4}}"));
        Assert.Equal(50, info.itemManager.Coin);
        // Card keeps the first reply's 9 from item 11003, which the second reply leaves out.
        Assert.Equal(9, info.itemManager.Card);
        Assert.Equal("Ann", info.roleData.name);
        Assert.Equal(4, info.roleData.lv);
        Assert.Equal(2, info.dailyManager.Today.battle);
        Assert.Equal(2, updates);
    }
}
