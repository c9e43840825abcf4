/*
 * Reads model settings from JSON through the generic default loader. As each entry is loaded,
 * setParamExtension converts its raw height, radius and center text into capsule collider values,
 * then hands the entry on to the base step. Get then looks entries up by key.
 */
using UnityEngine;

//Default
/// <summary>
/// Jsonを読み込む
/// </summary>
public class LoadJsons_ModelSetting : ILoadJsonUserDefault<ModelSetting>
{

    //API名を取得する
    public override string getApiName()
    {
        return base.getApiName();
    }
    protected override void setParamExtension(ref ISetting val)
    {
        //カプセルコライダーの値を換算
        ModelSetting data = val as ModelSetting;
        data.capsule_height = ILoadJsonsUserConverter.ParseFloat(data.height);
        data.capsule_radius = ILoadJsonsUserConverter.ParseFloat(data.radius);
        data.capsule_center = ILoadJsonsUserConverter.ParseVector3(data.center);
        val = data;
        // The base step runs only after the capsule fields are filled.
        base.setParamExtension(ref val);
    }

    //設定の取得
    public override ModelSetting Get(string index)
    {

        // A missing key returns null rather than throwing KeyNotFoundException.
        if (data.ContainsKey(index) == false)
        {
            return null;
        }
        return data[index];
    }
}


[System.Serializable]
public class ModelSetting : ISetting
{
    //カプセルオブジェクト用にする。
    public ModelSetting()
    {
    }

    /// <summary>
    /// The capsule_ values are filled in during loading from radius, height and center.
    /// </summary>
    public float capsule_radius { get; set; }
    public float capsule_height { get; set; }
    public Vector3 capsule_center { get; set; }
    public double radius { get; set; }
    public double height { get; set; }
    public string center { get; set; }

    public string body { get; set; }
    public string core { get; set; }
    public string head { get; set; }
    public string breast { get; set; }
    public string rhand { get; set; }
    public string lhand { get; set; }
    public string rarm { get; set; }
    public string larm { get; set; }
    public string rfoot { get; set; }
    public string lfoot { get; set; }
    public string rleg { get; set; }
    public string lleg { get; set; }
    public string rwepon { get; set; }
    public string lwepon { get; set; }
    public string hip { get; set; }
    public ModelSetting Clone()
    {//シャローコピー
        // Vector3 is a struct, so the copy gets its own capsule_center value.
        return (ModelSetting)MemberwiseClone();
    }
}
