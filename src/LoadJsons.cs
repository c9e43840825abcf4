/*
 * Reader that turns fetched text into a T with LitJson on a background job run through
 * ThreadAction.
 */
using UnityEngine;
using LitJson;

public class LoadJsons : ILoadStreamingAssets
{

    protected override void ExecuteAction<T>(System.Action<T> callback, string str)
    {
        var result = new ThreadAction.ThreadResult(typeof(T));
        result.checkItem = true;
        // Parsing is deferred into the job; its result is stored in result.item.
        result.job = () => result.item = JsonMapper.ToObject<T>(str);

        ThreadAction.StartCoroutineAsync(typeof(LoadJsons), result.job, callback, ref result);
    }

    protected override void ExecuteAction<T>(System.Action<T> callback, System.Action<string> onerror, WWW www) {
        getwww_threadresult = new ThreadAction.ThreadResult(www.url);
        // When the WWW text is ready, it is read from getwww_threadresult.item and passed to the
        // string overload for parsing.
        OnWWWTextReadyAction = () =>
        {
            ExecuteAction<T>(callback, getwww_threadresult.item as string);
        };
        wwwFactoryCache.from.StartCoroutine(GetWWWText(www.text, OnWWWTextReady, onerror));
    }
}
