/*
 * Periodically checks whether the gacha settings JSON and banner JSON have changed and reloads the
 * gacha top menu when they have. Update runs only on the gacha or gacha result lobby screens. It
 * first makes sure a LoadJsons_Gachasetting component exists, then skips the frame until both JSON
 * loaders report loaded. After that it advances the Step state machine. The machine waits out
 * INTERVAL, snapshots the data, asks for a reload and compares the new data with the snapshot. On
 * a difference it reloads again and calls GachaTopMenu.GachaReload. reloadSet, reloadGashasetting
 * and resetGashasetting are public flags that let other code force these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 時間経過によるJSON取り直しコントローラ
/// </summary>
// インスタンス(GachaReloadController.instance)は有るときも無い時もありえる。
public class GachaReloadController : MonoBehaviour {

    /// <summary>
    /// The timer holds the seconds left in the wait step. Start and the end of reset set it to
    /// INTERVAL.
    /// </summary>
    public float timer;
    public float lastcheckdata;

    public bool reloadSet;
    public bool reloadGashasetting;
    public bool resetGashasetting;

    static public GachaReloadController instance = null;        

    public int waitcount;

    public Step step = Step.start;
    public float INTERVAL
    {   // loadStreamの再読み込み間隔(秒
        get { return LoaderSetting.instance.GachaReloadInterval; }
    }
	private Dictionary<string, GachaSettingData> srcGS;
	private Dictionary<string, GachaSettingData> dstGS;
	private Dictionary<string, BannerList> srcBL;
	private Dictionary<string, BannerList> dstBL;
	/// <summary>
	/// Returns true only when both maps match. The settings must have the same count, the same keys
	/// and an equal gachaId for each key. The banners must have the same count and keys, and equal
	/// Bundle, Image and Atlas. For example, a single changed banner Image returns false and leads
	/// to a reload.
	/// </summary>
	private bool cmpData()
	{
		if( srcGS.Count != dstGS.Count )
			return false;
		foreach( KeyValuePair<string, GachaSettingData> p in srcGS)
		{
			if( dstGS.ContainsKey( p.Key ) ) {
				GachaSettingData s = p.Value;
				GachaSettingData d = dstGS[p.Key];
				if( s.gachaId != d.gachaId )
					return false;
			}else
			{
				return false;
			}
		}
		
		if( srcBL.Count != dstBL.Count )
			return false;
		foreach( KeyValuePair<string, BannerList> p in srcBL)
		{
			if( dstBL.ContainsKey( p.Key ) ) {
				BannerList s = p.Value;
				BannerList d = dstBL[p.Key];
				if( s.Bundle != d.Bundle )
					return false;
				if( s.Image != d.Image )
					return false;
				if( s.Atlas != d.Atlas )
					return false;
			}else
			{
				return false;
			}
		}
		return true;
	}
	
    /// <summary>
    /// Starts a polling load for both JSON loaders, with 0 passed as the delay.
    /// </summary>
    static public void setReloadJson()
    {   // LoadStreamの呼び出し終了管理のreset
		LoadStreamPolling.Create<LoadJsons_Gachasetting>(ILoadJsonUserNlib<JsonData_Gachasetting, GachaSettingData>.GetInstance() as LoadJsons_Gachasetting, 0f);
		LoadStreamPolling.Create<LoadJsons_BannerList>(ILoadJsonUserNlib<JsonData_BannerList, BannerList>.GetInstance() as LoadJsons_BannerList, 0f);
    }

    bool isLoadedReloadJson()
    {   // LoadStraemの呼び出し終了管理の待ちかた
        if (!ILoadJsonUserNlib<JsonData_Gachasetting, GachaSettingData>.GetInstance()) return false;	// 動作中ガチャ配置JSONがまだ送られていないなら
        if (!ILoadJsonUserNlib<JsonData_BannerList, BannerList>.GetInstance()) return false;	// バナーJSONがまだ送られていないなら

        if (!ILoadJsonUserNlib<JsonData_Gachasetting, GachaSettingData>.GetInstance().isLoaded()) return false;
        if (!ILoadJsonUserNlib<JsonData_BannerList, BannerList>.GetInstance().isLoaded()) return false;
        return true;
    }
    bool isNullJson()
    {
        if (ILoadJsonUserNlib<JsonData_Gachasetting, GachaSettingData>.GetInstance() == null) return true;
        if (ILoadJsonUserNlib<JsonData_BannerList, BannerList>.GetInstance() == null) return true;
        return false;
    }
    bool isLastCheckDataOld()
    {   // データ取り直し必要性計算
        if (!ILoadJsonUserNlib<JsonData_Gachasetting, GachaSettingData>.GetInstance()) return false;
        if (!isLoadedReloadJson()) return false;
        // The data counts as stale when more seconds than GachaReloadInterval have passed since
        // the settings loader's starttime. A loader that is absent or still loading is never
        // stale.
        return (Time.realtimeSinceStartup - ILoadJsonUserNlib<JsonData_Gachasetting, GachaSettingData>.GetInstance().starttime > LoaderSetting.instance.GachaReloadInterval);
    }

    void Update()
    {
        // Other screens return here, so the timer and steps stay frozen until the player comes
        // back to the gacha screens.
        if (LLState_Base<Lobby>.currentChildState != typeof(LLState_Lobby_Gasha) &&
            LLState_Base<Lobby>.currentChildState != typeof(LLState_Lobby_GachaResult) ) return; // ガシャ以外ではMonobehabiourの処理をしない
        // The reset_error check stops the component from being re-added every frame while the JSON
        // is still missing. With resetGashasetting set, any existing component is destroyed first
        // so a new one replaces it.
        if( (isNullJson() && step != Step.reset_error) || reloadGashasetting )
        {
            GameObject g = LocationEntityBase<Lobby>.getInstance().gameObject;
            LoadJsons_Gachasetting l1 = g.GetComponent<LoadJsons_Gachasetting>();
            
            if( resetGashasetting )
            {
                if( l1 != null ) { GameObject.Destroy(l1); l1 = null; }
                resetGashasetting = false;
            }
            if( l1 == null )
            {
                Debug.Log("add component @ LoadJsons_Gachasetting");
                l1 = g.AddComponent<LoadJsons_Gachasetting>();
            }

            step = Step.reset_error;
            reloadGashasetting = false;
		}
        // Every step below runs only on frames when both loaders report loaded. check_wait
        // therefore reads the reloaded data only after loading has finished.
        if (!isLoadedReloadJson()) return;  // 最新のJSONが送られていなければ

        switch (step)
        {
        case Step.start:    // 再取得以降の初期化
            timer = INTERVAL;
            step = Step.wait;
            break;
            
        case Step.wait: // 再取得sを行うまでの処理
            // reloadSet skips the wait and the comparison and goes straight to a forced reload.
            if (reloadSet)
            {
                step = Step.reset_wait;
                reloadSet = false;
            }
            else
            {
                timer -= Time.deltaTime;
                if (timer <= 0.0f || isLastCheckDataOld())
                {
                    step = Step.check;
                }
            }
            break;
            
        case Step.check: //　時間が立ったがデータが変わってないか調べにいく
 			// 比較に使う動作中URLとバナーデータの取得
 			srcGS = ISettingGetter<JsonData_Gachasetting, GachaSettingData>.GetAll();
			// Only banners whose Category equals GachaTopMenu.categoryStr are compared.
			srcBL = LoadJsons_BannerList.getBanner().Where(c => c.Value.Category == GachaTopMenu.categoryStr).ToDictionary(c => c.Key, c => c.Value);
			
			// 調査命令
			setReloadJson();
			step = Step.check_wait;
			break;
        case Step.check_wait: // URLの取得が終わるまで待ちます
			// 比較のために新しいURLリストとバナーデータを取得
 			dstGS = ISettingGetter<JsonData_Gachasetting, GachaSettingData>.GetAll();
			dstBL = LoadJsons_BannerList.getBanner().Where(c => c.Value.Category == GachaTopMenu.categoryStr).ToDictionary(c => c.Key, c => c.Value);

            // データの比較
            if( cmpData() )
            {   // データに日時違いがなければまた取る
                step = Step.start;
            }
            else
            {   // URL、バナーに変化があるようなのでロードを次のステップで行う
                step = Step.reset_wait;
            }
            break;

		//もう一度URLリストを読む
        case Step.reset_wait:	// リロード開始のための初期化
            setReloadJson();
            step = Step.reset;
            // waitcount is decremented after the test, so starting at 5 the first six checks fail
            // and the seventh frame in reset can reload. It keeps decreasing even while
            // GachaTopMenu is missing.
            waitcount = 5;
            break;	

		//チラつき高速読み込み処理
        case Step.reset:	// 是が非でも表示を変更するコルーチンを走らせ続けてNULLが確定するようなのでやり直して遅くする
            if (waitcount-- < 0 && GachaTopMenu.getInstance() && isLoadedReloadJson() )  ////fakegachaをdestroy前にlobbytopmenu引っかかるので
            {   // コルーチン開始後になるべく早く新しいデータが取れている
                GachaTopMenu.getInstance().GachaReload();
                timer = INTERVAL;	// 次のリロードタイミング
                step = Step.start;
            }
            break;

        // The error step sends the machine to reset on the next loaded frame, which runs the
        // delayed GachaReload path.
        case Step.reset_error:
            step = Step.reset;
            break;

        }

    }

    void Start()
    {
        // The static instance exists only between Start and OnDestroy, so getInstance can return
        // null.
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public static GachaReloadController getInstance()
    {
        return instance;
    }




    public enum Step
    {
        start,		// スタート
        wait,		// 指定時間待機
        check,		// 変化をチェックし始める
        check_wait,	// 変化切るか調べる可能性あるならcheckへ
        reset_wait,	// 変化が来るか調べる可能性あるならresetへ
        reset,		// 変化が来るか調べる
        reset_error,	// 失敗
    }

}
