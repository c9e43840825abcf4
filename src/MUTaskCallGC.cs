/*
 * Runs as an endless coroutine. When the setting allows it, it asks for an asynchronous garbage
 * collection, then yields frame by frame until the configured interval has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// メモリ情報
public class MUTaskCallGC:IMainframeUpdateTask
{
	public IEnumerator play ( params object[] args)
	{
		int type = 0;

		var t = new ThreadAction.ThreadResult( string.Format( "GCCollect.{0}", type ) );

		while( true )
		{
			if( LoaderSetting.instance.USE_GCCOLLECT ){
				AssetBundleDLFromXML.GCCollectAsync( type );
			}

			var timer = LoaderSetting.check_gc_interval;
			for( ; (timer-=Time.deltaTime) > 0; ) yield return true;
			timer = LoaderSetting.check_gc_interval;

			yield return true;
		}
	}


}
