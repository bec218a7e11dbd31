/*
 * Loads a JSON object of rows into a table of TRow, keeping a dictionary by key and a list in the
 * same order, so rows can be fetched by key or walked in sequence. Integer keys are turned into
 * strings, and absent or null keys give null rather than throwing.
 */
using System.Collections.Generic;
using CustomLitJson;

public interface IStaticTable
{
    void Load(string json);
}

// 静态数据行表：JSON 对象 {"<行键>":{行},...}，按字符串或整数键取行，不存在时为 null；RowList 保持文件顺序
public class StaticTable<TRow> : IStaticTable where TRow : class
{
    private Dictionary<string, TRow> rows = new Dictionary<string, TRow>();
    private List<TRow> rowList = new List<TRow>();

    public int Count
    {
        get { return rowList.Count; }
    }

    public List<TRow> RowList
    {
        get { return rowList; }
    }

    public TRow this[string key]
    {
        get
        {
            TRow row;
            return key != null && rows.TryGetValue(key, out row) ? row : null;
        }
    }

    public TRow this[int key]
    {
        // The int is formatted with ToString, so 7 looks up "7" and never matches a key written as
        // "07".
        get { return this[key.ToString()]; }
    }

    public bool ContainsKey(string key)
    {
        return key != null && rows.ContainsKey(key);
    }

    public bool ContainsKey(int key)
    {
        return rows.ContainsKey(key.ToString());
    }

    public TRow TryGet(string key, TRow def)
    {
        return this[key] ?? def;
    }

    public void Load(string json)
    {
        rows.Clear();
        rowList.Clear();
        JsonData data = JsonMapper.Instance.ToObject(json);
        foreach (string key in data.Keys)
        {
            TRow row = JsonUtil.JsonDataToObject(typeof(TRow), data[key]) as TRow;
            rows[key] = row;
            rowList.Add(row);
        }
    }
}
