/*
 * Base component tracking one asynchronous load: started and loaded flags, error, timings and
 * recovery actions. Subclasses implement Load by calling the generic Load<Tdata, TStrmAs>. That
 * method resets state, then shows the loading dialog and starts access, keeping the sequence so
 * Reload can run it again. isLoaded treats an error as finished. The load, error and data-status
 * callbacks default to empty lambdas.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/**
 * ILoadUser
 */
public abstract partial class ILoadStreamUser : MonoBehaviour
{

    public bool _isStarted = false;
    public bool _isLoaded = false;
    public float progress;

    public float starttime;
    public float loadtime;
    public float parsetime;
    public string uuid;
    public object error = null;
	public string path;

	public ABundleHundler assetbundle = null;

    /// <summary>
    /// Rises by one on each Reload. isAccessCache turns false once it reaches
    /// LoaderSetting.ACCESS_CACHE_USE_MAX.
    /// </summary>
    private int AccessCacheUseCount = 0;

    public List<LoadRecoverActions.ActionType> RecoverActions = new List<LoadRecoverActions.ActionType>();
    public LoginCheckparams response_container = new LoginCheckparams();

	/// <summary>
	/// Set by Load&lt;Tdata, TStrmAs&gt;. Reload calls it, so Reload needs an earlier Load or it
	/// fails on a null delegate.
	/// </summary>
	private System.Action accessCache;
    private System.Action toDestroy;
    public abstract LoaderSetting.pathType getStreamType();
    public abstract void Load();

    [SerializeField]
    public List<WwwPostParam> wwwForm = new List<WwwPostParam>();

    /// <summary>
    /// Non-null defaults let the handlers call these without null checks.
    /// </summary>
    public System.Action actionOnLoad = () => { };
    public System.Action actionOnError = () => { };
    public System.Action actionOnDatastatus = () => {};

    public virtual bool isFastLoad()
    {
        return false;
    }
    public virtual void setParams<T>(T val)where T : class{}

    public void setStarted()
    {
        _isStarted = true;
    }
    public virtual void setLoaded(bool bl=true)
    {
        _isLoaded = bl;
    }
    public bool isUnRecovering()
    {
        // Only a positive result code together with a toLogin or toRetry action counts as
        // recoverable. Everything else returns true, including a result code of 0.
        if (response_container.result_code > 0)
        {
            if (RecoverActions.Contains(LoadRecoverActions.ActionType.toLogin) || RecoverActions.Contains(LoadRecoverActions.ActionType.toRetry))
            {
                return false;
            }
        }

        return true;
    }
    public virtual Dictionary<string,object> getPostMessage(){
		var param=new Dictionary<string,object>();
		param.Add("dummy",0);
        return param;
    }

    /**
	 * eventハンドラ
	 */
    public virtual void OnError(object message)
    {
        Debug.LogWarning("www.error : {0}", message);
        error = message;
        actionOnError();
    }

    public virtual void OnLoad()
    {
		// Runs before _isLoaded is set, so the callback sees isLoaded as false unless an error is
		// set.
		actionOnLoad();
        setLoaded(true);
    }

    public virtual void OnDataStatus(int status)
    {
        actionOnDatastatus();
    }

    /**
	 * ロード可否
	 */
    public virtual bool isLoadable()
    {
        return true;
    }

	protected virtual bool isLoadingDialogView() {
		return true;
	}

    /**
	 * ロード開始ステータス
	 */
    public bool isStarted()
    {
        return _isStarted;
    }

    private void resetLoad()
    {
        // Unity's overloaded == is true for a destroyed component, so the reset is skipped after
        // destruction.
        if (this == null)
        {
            return;
        }
        // Stops any coroutine still running a load on this component before its state is cleared.
        StopAllCoroutines();

        _isLoaded = false;

        error = null;
		if(RecoverActions!=null){
	        RecoverActions.Clear();
		}
    }

    /**
	 * ロード完了ステータス
	 */
    public virtual bool isLoaded()
    {
        // Counting an error as finished lets callers such as ILoadStreamUserCollection.isFinished
        // stop waiting on a failed load.
        return _isLoaded || error != null;
    }
	protected void Load<Tdata, TStrmAs>(string path)
    where Tdata : class
    where TStrmAs : ILoadStreamingAssets, new()
    {
		resetLoad();

		// Kept so Reload repeats the dialog setup and access with the same path and types.
		accessCache = () => {
			setLoadingDialog();	
            startAccess<Tdata, TStrmAs>(path);
		};
		accessCache();
	}
    public bool isAccessCache
    {
        get
        {
            return AccessCacheUseCount < LoaderSetting.ACCESS_CACHE_USE_MAX;
        }
    }
    /**
	 * リロード実施
	 */
    public void Reload()
    {
        AccessCacheUseCount++;

        resetLoad();

        accessCache();
    }

    /**
	 * ロードダイアログ設定・表示
	 */
    public virtual void setLoadingDialog()
    {
    }

    /**
	 * ファイル削除|破棄
	 */
    public virtual void OnDestroy()
    {
        if (toDestroy != null)
        {
            BackGroundFrame bf = BackGroundFrame.getInstance();
            LoaderSetting ls = LoaderSetting.instance;
            // Unity's bool conversion is false for destroyed objects, so toDestroy runs only while
            // both singletons still exist.
            if (bf && bf.gameObject && ls && ls.gameObject)
            {
                toDestroy();
            }
        }
    }
}
