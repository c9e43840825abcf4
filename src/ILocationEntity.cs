using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#if ANDAPP_NEW_PATCH_FRAMEWORK
public abstract class ILocationEntity : MonoBehaviour
{

    /**
         * 行っている初期化処理の監視リストを作る
         * 進んでいればType.Arrayになっており、場合によって255ぐらいStringメモリが確保される
         * アイテム消化したら0
         */
    [SerializeField]
    public List<LocationProgressData> ProgressList = new List<LocationProgressData>() { progress_hundle_default };

    public bool isEnd_AutoComponentPreAction;

    public bool isEnd_AutoComponentPostAction;

    public bool isEnd_LoadConfigure;
    
    public System.Action OnMissingConfig;

    public System.Action OnLoadedConfig;

    public System.Action OnLoaded;

    protected ILocationEntity()
    {
        OnMissingConfig = () => { };
        OnLoadedConfig = () => { };
        OnLoaded = () => { };
    }

    static LocationProgressData progress_hundle_default = new LocationProgressData();
    /// <summary>
    /// <para>ProgressList.Count > 0 で未処理</para>
    /// </summary>
    public bool isProgressFinish
    {
        get
        {
            ProgressList = ProgressList.Where(c => (c.target && c.target.activeInHierarchy && c.ToString() != "null")).ToList();
            return ProgressList.Count == 0;
        }
    }

    public void AddProgressList(GameObject target)
    {

        ProgressList.Add(
        new LocationProgressData()
        {
            target = target,
            uri = LoadUri.getUriName(target.transform),
            hashcode = target.GetHashCode(),
        }
        );
    }

    /// <summary>
    /// 初期化が終了した番号を探して除去する
    /// </summary>
    /// <parma name="type">初期化した処理の番号</parma>
    public void RemoveProgressList(object target)
    {
        for (int i = 0; i < ProgressList.Count; ++i)
        {
            var pd = ProgressList.ElementAt(i);
            if (pd.hashcode == target.GetHashCode())
            {
                ProgressList.RemoveAt(i);
                break;
            }

        }
    }

    /// <summary>
    /// <para>ブート時にステートの入れ替え時に呼ぶように指定する</para>
    /// <para>gameobject.nameに設定し、アンロードされたときに同時に登録を解除する</para>
    /// </summary>
    /// <returns>The component name.</returns>
    public virtual string AutoComponentName() { return null; }


    #region AutoComponentPreAction

    public virtual void AutoComponentPreAction()
    {
        this.isEnd_AutoComponentPreAction = true;
    }

    /// <summary>
    /// <para>ロケーションの切り替え先のデータをロード中の処理</para>
    /// <para>AutoComponentPreActionの後に切り替わる</para>
    /// </summary>
    /// <returns></returns>
    public virtual void AutoComponentPreActionLatency() { }
    #endregion

    #region AutoComponentPostAction

    public virtual void AutoComponentPostAction()
    {
        ProgressList.Remove(progress_hundle_default);
        this.isEnd_AutoComponentPostAction = true;
    }

    /// <summary>
    /// <para>disable / enableするときのAction</para>
    /// <para>true / falseで動作の切り替え</para>
    /// </summary>
    /// <returns></returns>
    public virtual bool AutoComponentPreActionFinished()
    {
        return true;
    }
    #endregion


    public virtual void repositionNow() { }

    /// <returns>The message filename.</returns>
    public virtual string MessageFilename() { return null; }

    public bool CheckProgressFinish(System.Action callback)
    {
        if (!this.gameObject.activeSelf) return false;
        LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(this._CheckProgressFinish(callback));
        return true;
    }

    IEnumerator _CheckProgressFinish(System.Action callback)
    {
        while (!this.isProgressFinish)
        {
            yield return true;
        }
        callback.Invoke();
    }

    /// <summary>
    /// オブジェクトに貼られている初期化の情報
    /// objectがnullだったりname / hashcode / urlが没っているとToString()がnameを持ってこない
    /// 代わりに"null"を返却してくるので結果的に初期化が終了していなくてもループを抜けてしまう
    /// </summary>
    [Serializable]
    public class LocationProgressData
    {
        public GameObject target;
        public int hashcode = 1;
        public string uri = "no-name";
    }

}
#endif
