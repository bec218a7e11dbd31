/*
 * Decodes the whole input once as UTF-8, strips a leading BOM and splits it on newlines. ReadLine
 * walks that array with a cursor, and ReadDictionary consumes every line left after the cursor.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// 文本资源按行读取；ReadDictionary 读 "key = value" 每行一项（"//" 开头为注释，值中的 \n 转为换行）
public class ByteReader
{
    private string[] lines;
    private int pos;

    public ByteReader(byte[] bytes)
    {
        // A null byte array, or a null asset passed through the other constructor, gives an empty
        // reader whose ReadLine returns null at once.
        lines = bytes == null ? new string[0] : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF').Split('\n');
    }

    public ByteReader(TextAsset asset) : this(asset == null ? null : asset.bytes)
    {
    }

    public bool canRead
    {
        get { return pos < lines.Length; }
    }

    // 下一个非空行，读完时为 null
    public string ReadLine()
    {
        while (pos < lines.Length)
        {
            string line = lines[pos++].TrimEnd('\r');
            if (line.Length > 0)
            {
                return line;
            }
        }
        return null;
    }

    public Dictionary<string, string> ReadDictionary()
    {
        var dic = new Dictionary<string, string>();
        string line;
        while ((line = ReadLine()) != null)
        {
            int eq = line.IndexOf('=');
            // eq <= 0 skips lines without '=' and lines starting with '=', which would give an
            // empty key. A repeated key keeps the last value read.
            if (line.StartsWith("//") || eq <= 0)
            {
                continue;
            }
            dic[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
        }
        return dic;
    }
}
