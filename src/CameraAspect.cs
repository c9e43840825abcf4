/*
 * Moves this object's local Z to a value chosen for the screen's aspect ratio and offers further
 * per-ratio camera adjustments. The setting is cached in static fields. The first instance to wake
 * adds the loader component, waits for it, reduces the screen size to a ratio string and looks up
 * the matching setting. Later instances apply the cached setting at once or wait for it to appear.
 * The public Adaptation methods read the same cached setting and do nothing while it is null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary> カメラの比率に対するアスペクト値の設定 </summary>
public class CameraAspect : MonoBehaviour
{
    [SerializeField]
    private static CameraAspectSetting _AspectData;

    /// <summary>
    /// Static, so only the first instance to run the coroutine adds the loader; every later one
    /// sees it set and waits for the setting instead.
    /// </summary>
    private static LoadJsons_CameraAspectSetting _CameraAspect;

    /// <summary>
    /// Holds the reduced ratio such as 16x9, and stays null until CalcAspect has run.
    /// </summary>
    private static string _AspectIndex;
    public static string AspectIndex { get { return _AspectIndex; } }

    private void Awake()
    {
        //--[ キャッシュようにstaticに保持しておく
        if (_AspectData != null)
        {
            //--[ データがすでに読み込まれているので適用するのみ
            AdaptationAspect(_AspectData);
        }
        else
        {
            //--[ データ取得処理をスタートさせるだけでデータは適用しない(※別スクリプトに任せるため)
            StartLoadJsons_CameraAspectSetting();
        }
    }

    /// <summary>
    /// プレハブorシーンから設定を読み込む。
    /// </summary>
    private void StartLoadJsons_CameraAspectSetting()
    {
        StartCoroutine(LoadJsons_CameraAspectSetting());
    }
    private IEnumerator LoadJsons_CameraAspectSetting()
    {
        //--[ データ読み込み
        if (_CameraAspect == null)
        {
            _CameraAspect = this.gameObject.AddComponent<LoadJsons_CameraAspectSetting>();
            while (!_CameraAspect.isLoaded())
            {
                yield return new WaitForEndOfFrame();
            }

            // Only this first instance computes and applies the setting, and yield break keeps it
            // out of the waiting branch below.
            CalcAspect();
            yield break;
        }
        //--[ データがきているか確認
        while (_AspectData == null)
        {
            // Instances that start while the first is still loading wait here for CalcAspect to
            // fill the static setting.
            yield return new WaitForEndOfFrame();
        }

        //--[ 適用
        AdaptationAspect(_AspectData);
    }

    /// <summary>
    /// Greatest common divisor by repeated remainders. For example, 1920 and 1080 give remainders
    /// 840, 240, 120 and 0, and the result is 120. A zero second argument returns the first one
    /// unchanged.
    /// </summary>
    private int EuclideanAlgorithm(int a, int b)
    {
        //ユークリッドの互除法
        int s;
        int t;
        //s=max(a,b)
        //t=min(a,b);
        if (a < b)
        {
            return EuclideanAlgorithm(b, a);
        }
        else
        {
            s = a;
            t = b;
        }
        int r = 0;
        while (t != 0)
        {
            r = s % t;
            s = t;
            t = r;
        }
        return s;
    }
    /// <summary>
    /// 比率計算
    /// </summary>
    private void CalcAspect()
    {
        int width = Screen.width;
        int height = Screen.height;
        int gb = EuclideanAlgorithm(width, height);
        // With 1920x1080 the divisor 120 gives w 16 and h 9, so the index becomes 16x9, the key
        // for the settings lookup and for IsIrregularAspect.
        int w = width / gb;
        int h = height / gb;

        _AspectIndex = string.Format("{0}x{1}", w, h);
        Debug.Log(" <b><color=#aa0000aa>>> Size:{0} Divisor:{1}</color></b>", "{0}x{1}".Replacement(width, height), _AspectIndex);
        // An order with no entry leaves the static setting null, and AdaptationAspect then returns
        // without moving anything.
        _AspectData = CameraAspectSettingGetter.GetCameraAspectSetting(_AspectIndex);
        AdaptationAspect(_AspectData);
    }
    /// <summary>
    /// アスペクト比に適用
    /// </summary>
    private void AdaptationAspect(CameraAspectSetting aspect)
    {
        if (aspect == null)
        {
            return;
        }

        Debug.Log(" <b><color=#aa0000aa>>>Camera Z Position Change:{0}</color></b>", aspect.z_pos);

        var pos = transform.localPosition;
        pos.z = aspect.z_pos;
        transform.localPosition = pos;
    }
    /// <summary>
    /// その他の数値適用
    /// </summary>
    public void AdaptationOtherPosition(string index)
    {
        if (_AspectData == null)
        {
            return;
        }

        if (_AspectData.other_pos == null || _AspectData.other_pos.ContainsKey(index) == false)
        {
            return;
        }

        Vector2 pos = _AspectData.other_pos[index].Position;
        
        //--[ Xは変更する
        transform.SetLocalPositionX(pos.x);

        // A Y of 0 in the settings counts as unset and keeps the current Y, while X is applied
        // even when it is 0.
        if(pos.y != 0)
        {
            //--[ Yは設定ファイルで値があれば変更する
            transform.SetLocalPositionY(pos.y);
        }
    }
    //ドラッグ中の調整 
    public void AdaptationOtherPositionDrag(string index)
    {
        if (_AspectData == null)
        {
            return;
        }
        if (_AspectData.other_pos == null || _AspectData.other_pos.ContainsKey(index) == false)
        {
            return;
        }

        // Uses the separate drag position and, unlike AdaptationOtherPosition, sets Y even when it
        // is 0.
        Vector2 pos = _AspectData.other_pos[index].Position_Drag;
        //--[ 移動させる
        transform.SetLocalPositionX(pos.x);
        transform.SetLocalPositionY(pos.y);
    }
    public void AdaptationOtherPositionFieldofView(string index)
    {
        if (_AspectData == null)
        {
            return;
        }
        
        if (_AspectData.other_pos == null || _AspectData.other_pos.ContainsKey(index) == false)
        {
            return;
        }
        
        float o = _AspectData.other_pos[index].FieldOfView;
        
        Camera cam = transform.GetComponent<Camera>();   
        if (cam != null)
        {
            cam.fieldOfView = o;
        }
    }
    /// <summary> ロビーの場合に座標調整 </summary>
    public void AdaptationLobbyCamPositon()
    {
        if (_AspectData == null)
        {
            return;
        }

        // When lobby adjustment is off, the whole local position is reset to the origin instead of
        // being left as it is.
        if (_AspectData.lobby_adjust == false)
        {
            transform.localPosition = Vector3.zero;
            return;
        }

        var pos = transform.localPosition;
        pos.z = _AspectData.z_pos_lobby;
        transform.localPosition = pos;
    }
    
    public void AdaptationMinimapCamPosition()
    {
        if (_AspectData == null)
        {
            return;
        }
        if (_AspectData.minimap_adjust == false)
        {
            return;
        }
        
        // Requires other_pos to hold a minimap entry whenever minimap_adjust is true, because
        // there is no key check here.
        CameraAspectPosition caminfo = _AspectData.other_pos["minimap"];
        Vector2 pos = _AspectData.other_pos["minimap"].Position;
        
        Camera cam = GetComponent<Camera>();
        if (cam != null)
        {
            // Only the viewport X offset comes from the setting, and the rect's Y, width and
            // height stay unchanged.
            Rect r = cam.rect;
            r.x = pos.x;
            cam.rect = r;
            // A positive value becomes the orthographic size for orthographic cameras and the
            // field of view otherwise, while 0 or less keeps the current value.
            if (caminfo.FieldOfView > 0)
            {
                if (cam.orthographic == true)
                {
                    cam.orthographicSize = caminfo.FieldOfView;
                }
                else
                {
                    cam.fieldOfView = caminfo.FieldOfView;
                }
            }
        }
    }
    
    public static bool IsIrregularAspect()
    {
        // Also returns true while the index is still null, before CalcAspect has run.
        if (_AspectIndex != "16x9")
        {
            return true;
        }
        return false;
    }
}
