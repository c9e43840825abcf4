/*
 * Declares a serializable combine-campaign record, holding error fields, an id and a date range,
 * and an empty JsonData subclass; the two serve as type arguments of an empty getter.
 */
using System;
using UnityEngine;
using LitJson;

public class JsonData_GetCombineCampaign : JsonData
{
}

[Serializable]
public class CombineCampaignData : ISetting
{
  public int    errorCode    { get; set; }
  public string errorLog     { get; set; }
  public int    isCampaign   { get; set; }
  public int    id           { get; set; }
  /// <summary>
  /// Typed object, so callers must cast or convert these values before use.
  /// </summary>
  public object name         { get; set; }
  public object successRate  { get; set; }
  public object superSuccessRate { get; set; }
  public MyDateTime fromDate { get; set; }
  public MyDateTime toDate   { get; set; }
}
public class CombineCampaignDataGetter : ISettingGetter<JsonData_GetCombineCampaign, CombineCampaignData>
{
}
