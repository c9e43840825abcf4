/*
 * Loader for retry settings whose Get returns null for an unknown index. RetrySettingInfoGetter
 * gathers every loaded entry into an array.
 */
using UnityEngine;
using LitJson;
using System.Linq;

public class LoadJsons_RetrySettingInfo : ILoadJsonUserDefault<RetrySettingInfo>
{
	
    /// <summary>
    /// Checks the key first, so a missing index gives null instead of an exception.
    /// </summary>
    public override RetrySettingInfo Get (string index)
    {
        if (this.data.ContainsKey(index))
        {
            return this.data[index];
        }
        return null;
    }
}

public class RetrySettingInfo : ISetting
{
    /// <summary>
    /// リトライの最大回数
    /// </summary>
    public int retryMax;
    /// <summary>
    /// 部屋内でのリトライ回数
    /// </summary>
    public int retryInMax;
    /// <summary>
    /// 秒数
    /// </summary>
    public int RTT;
}

public class RetrySettingInfoGetter : ISettingGetter<RetrySettingInfo>
{
    /// <summary>
    /// リトライに必要な情報を取得する
    /// </summary>
    /// <returns>The retry setting info.</returns>
    public static RetrySettingInfo[] GetRetrySettingInfo()
    {
        RetrySettingInfo[] retryInfo;

        // The array order follows the enumeration order of the collection that GetAll returns.
        var tempList = ISettingGetter<JsonData, RetrySettingInfo>.GetAll().Select(c => c.Value).ToList();

        retryInfo = tempList.ToArray();

        var loadList = ISettingGetter<JsonData, RetrySettingInfo>.GetAll();

        return retryInfo;
    }
}
