/*
 * rows starts as an empty list rather than null.
 */
using System.Collections.Generic;

// 130 /treasure/record 的回复：本人下注记录（分页）
public class CrazyTreasureRecordData
{
    public List<CTRecordSubData> rows = new List<CTRecordSubData>();
}
