/*
 * Applies named scene render settings from the loaded table. Loading applies the normal key. Each
 * static call finds the live loader instance, runs the entry's Execute, and keeps its result as
 * the last setting.
 */
using UnityEngine;

public class LoadJsons_SceneRenderSettings : ILoadJsonUserDefault<SceneRenderSettings>
{
    [SerializeField]
    private SceneRenderSettings LastSetting = null;
    public override void OnLoad()
    {
        base.OnLoad();
        Set(SceneRenderSettings.keys.normal);
    }
    public static SceneRenderSettings Set(SceneRenderSettings.keys index)
    {
        return Set(index.ToString());
    }

    public static SceneRenderSettings Set(string index)
    {
        // Returns null when no instance exists or when the instance is not this loader type.
        if ((ILoadJsonUserDefault<SceneRenderSettings>.GetInstance() as LoadJsons_SceneRenderSettings) != null)
        {
            return (ILoadJsonUserDefault<SceneRenderSettings>.GetInstance() as LoadJsons_SceneRenderSettings)._Set(index);
        }
        return null;

    }
    public override SceneRenderSettings Get(string index)
    {
        // Missing keys give null instead of going to the base lookup.
        if (data.ContainsKey(index))
        {
            return base.Get(index);
        }
        return null;
    }
    SceneRenderSettings _Set(string index)
    {
        // Cleared before the lookup so that a missing key reports null rather than the previous
        // setting.
        LastSetting = null;
        if (Get(index.ToString()) != null)
        {
            LastSetting = Get(index.ToString()).Execute();
        }
        else
        { 
            global::Debug.LogWarning("missing RenderSettings at {0}", index.ToString());
        }
        return LastSetting;
    }
    public static SceneRenderSettings GetLastSetting()
    {
        if ((ILoadJsonUserDefault<SceneRenderSettings>.GetInstance() as LoadJsons_SceneRenderSettings) != null)
        {
            return (ILoadJsonUserDefault<SceneRenderSettings>.GetInstance() as LoadJsons_SceneRenderSettings).LastSetting;
        }
        return null;
    }
}
