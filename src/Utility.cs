using System;
using System.Text.RegularExpressions;


using UnityEngine;

public class Utility
{
    /// <summary>
    /// 检查是否是Url 格式
    /// </summary>
    /// <param name="strValue">Str value.</param>
    public static bool CheckIsUrlFormat(string strValue)
    {
        // The pattern is unanchored, so a match anywhere counts: "go to a.b now" returns true.
        return CheckIsFormat(@"(http://)?([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?", strValue);
    }

    /// <summary>
    /// 检查字符串是否指定的正则表达式
    /// </summary>
    /// <returns>True: 有效; False: 无效</returns>
    /// <param name="strRegex">正则表达式</param>
    /// <param name="strValue">检查用的字符串</param>
    public static bool CheckIsFormat(string strRegex, string strValue)
    {
        // Null, empty or whitespace-only input returns false without building a regex.
        if (strValue != null && strValue.Trim() != string.Empty)
        {
            Regex objRegex = new Regex(strRegex);
            return objRegex.IsMatch(strValue);
        }
        return false;
    }
}
