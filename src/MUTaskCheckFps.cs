/*
 * Drives an on-screen debug log. Each pass clears the log and, when the load-prefab debug level is
 * above zero, writes screen size, version details, frame rate and memory figures, each of which
 * can be switched off by a setting. It then waits for the configured interval before the next
 * pass. The frame-rate counters live in fields, so they carry over from pass to pass.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MUTaskCheckFps:IMainframeUpdateTask
{
	PlayebleDebugLog Log;

	int FPS;

	int	frameCount;
	int	oldFrame;
	float	time;

	string _getDiskInfo;

	public IEnumerator play ( params object[] args)
	{
		// The log is fetched only once. If it is null, the loop breaks on its first pass and the
		// coroutine ends.
		Log = PlayebleDebugLog.getInstance ();
		while(true) 
		{
			if( Log != null )
			{
				Log.Clear();

				if( LoaderSetting.instance.Debug_LoadPrefab_Level > 0 )
				{
					var w = Screen.width;
					var h = Screen.height;
					Log.text=string.Format("ScreenSize    : {0} x {1}",w, h);
					Log.text=string.Format( "Resolution    : {0}",CameraAspect.AspectIndex );

					if( Debug.isDebugBuild )
					{
						getApplicationVersion();
					}
					else
					{
						Log.text = "Version      : false";
					}

					Log.text = "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~";
					if( LoaderSetting.instance.mIMainframeUpdateTask.FrameRate ){
						getFrameRate();
					}
					else {
						Log.text = "FrameRate      : false";
					}

					Log.text = "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~";
					if( LoaderSetting.instance.mIMainframeUpdateTask.MemoryInfo ){
						getMemoryInfo();
					}
					else{
						Log.text = "MemoryInfo     : false";
					}
					
				}
			}
			else
			{
				break;
			}



			// Counts down by real frame time. With a 0.5 s interval at 60 fps this yields about 30
			// frames, and one more yield follows.
			var timer = LoaderSetting.check_fps_interval;
			for( ; (timer-=Time.deltaTime) > 0; ) yield return true;
			timer = LoaderSetting.check_fps_interval;

			yield return true;
		}



	}
	
	private void getApplicationVersion ()
	{
		Log.text=string.Format("Version : {0}\nBuildMode  :  {1} \nServer : {2} \nApi ...{3}",
		              LoaderSetting.instance.bundleVersion, 
		              LoaderSetting_Method.urltarget_instance.BuildSettingName,
		              LoaderSetting_Method.urltarget_instance.ApiTargetName,
		              LoaderSetting_Method.urltarget_instance.Api);
	}

	/// <summary>
	/// Adds one to the count and the current frame's deltaTime on each call. When the summed time
	/// reaches one second, the count is stored in FPS and both counters reset. FPS keeps its last
	/// value between windows.
	/// </summary>
	private void getFrameRate ()
	{
		frameCount++; //フレームをカウント
		time += Time.deltaTime; //時間をカウント
		
		if (time >= 1.0f) //1.0秒過ぎたら
		{ 
			if (oldFrame != frameCount) //前のフレーム数と違うなら更新する
			{
				FPS = frameCount; //変数FPSにフレーム数を代入
				oldFrame = frameCount;
			}
			frameCount = 0; //フレームを0にする
			time = 0.0f; //次にフレームを数えるための0にする
		}
		Log.text= "FPS : " + FPS;
	}
	
	private void getMemoryInfo ()
	{

		// Byte counts are divided by 1048576 (1024 × 1024) to give MB. The integer division runs
		// before the float cast, so fractions are dropped. SystemInfo sizes are already in MB and
		// are shown as they are.
		Log.text = string.Format( "GetTotalMemory     : {0} MB" , (float)( GC.GetTotalMemory( false ) / 1048576 ) );
		Log.text = string.Format( "heap/ systemMem    : {0} / {1} MB" , Profiler.usedHeapSize /1048576		,SystemInfo.systemMemorySize  );
		Log.text = string.Format( "graphicsMemorySize : {0} MB" , (float)( SystemInfo.graphicsMemorySize/ 1)	  );
		Log.text = string.Format( "systemMemorySize   : {0} MB" , (float)( SystemInfo.systemMemorySize/ 1)	  );

	}
	
	private void getDiskInfo ()
	{
		// Builds the cache and disk lines into one string with line breaks, then writes it in a
		// single assignment.
		_getDiskInfo = (null);
		
		_getDiskInfo += string.Format( "CacheSize          : {0}MB (free: {1}MB)" , AssetBundleCacheIO.useCacheSize, AssetBundleCacheIO.cacheFreeSpace  ) + "\n";
		_getDiskInfo += string.Format( "TotalDiscSize      : {0}MB" , AssetBundleCacheIO.useDiskSize ) + "\n";
		
		Log.text = _getDiskInfo;
	}
	
	private void getLoadingMessage (){
		// Groups the loading statuses by the integer value of their type. It then writes one line
		// per index from zero up to the number of type names: the first entry's type and name, or
		// a dash line when that type has no entries.
		var dic = new Dictionary<int, List<LoadBase.LoadingStatus>> ();
		foreach( var l in LoadBase.getLoadingStatus() )
		{
			if( !dic.ContainsKey( (int)l.type ) )
			{
				dic.Add(  (int)l.type, new List<LoadBase.LoadingStatus> () );
			}
			
			dic[ (int)l.type ].Add ( l );
		}
		
		Log.text = "\n\n--------------------------------------";
		Log.text = "Load Status";
		Log.text = "--------------------------------------";
		Log.text = string.Format( "Loading...isLoading   :  {0}",LoadBase.isLoading () );
		for( int i = 0; i < Enum.GetNames(typeof(LoadBase.LoadingStatus.StatusType)).Length; i++ )
		{
			if( !dic.ContainsKey( i )|| dic[i].Count <= 0 ){
				Log.text = "   -------------   ";
				continue;
			}
			
			Log.text = string.Format( "{0}   :    {1}",dic[ i ][ 0 ].type, dic[ i ][ 0 ].name  );
		}
	}
}
