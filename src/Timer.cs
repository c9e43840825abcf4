/*
 * Runs callbacks from coroutines on a component that removes itself when done. TimerExecute calls
 * an action a set number of times, waiting between calls. WaitForCallback polls a predicate until
 * it returns false, then runs the action once. Each entry point stores its arguments in data, so
 * OnEnable can start the coroutine again after the object is re-enabled.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Coroutineを使用しコールバックを行うUtylityクラス
/// </summary>
public class Timer : MonoBehaviour
{
	[System.Serializable]
	public class Data{
		public enum timertype {
			WaitForCallback,
			TimerExecute,
		}
		public timertype type;
		public Func<bool> func;
		public float time;
		public Action action;
		public int count;
	}

	public int execute_setcount;
	public float execute_speed;
	public string task;
	public Timer.Data data;

    /// <summary>
    /// 指定した秒数のあいだに指定したアクションを指定した数実行する
    /// </summary>
    /// <param name="time"></param>
    /// <param name="count"></param>
    /// <param name="action"></param>
	public void TimerExecute(float time, int count, Action action){
		data = new Timer.Data { 
			type = Timer.Data.timertype.TimerExecute ,
			time = time,
			action = action,
			count = count,
		};
		StartCoroutine(execute(time, count, action));
	}

	IEnumerator execute(float time, int count, Action action){
		
		execute_speed = time;
		execute_setcount = count;
		
		// The action runs at the start of each pass, then the wait follows. With count 3 and time
		// 1, calls come at about 0, 1 and 2 seconds, and the component is destroyed near 3
		// seconds.
		for(int i=0;i<count;i++){						
			// Counts down the calls still to come.
			execute_setcount -- ;
			action();
			while(time>0)
	        {
	            time -= Time.deltaTime;
	            yield return true;
	        }
	        // The wait loop used up time, so it is reset from the saved interval.
	        time = execute_speed;					
		}
		
		// Only this component is destroyed; the GameObject stays.
		Destroy(this);

	}


    /// <summary>
    /// 指定の時間待ってからActionを実行
    /// </summary>
    /// <param name="time"></param>
    /// <param name="action"></param>
	public void WaitForCallback(float time, Action action){

		float totime = time;
		// Polls every 0.01 s; the captured totime falls by Time.deltaTime on each poll until it is
		// no longer positive.
		WaitForCallback(
			()=>{
				totime-=Time.deltaTime;
				return totime>0;
			}, 0.01f, action
			);
	}


	/// <summary>
	/// Coroutine終了時にActionを呼ぶ
	/// </summary>
    public void WaitForCallback(Func<bool> isWait, float time, Action action)
    {
		data = new Timer.Data { 
			type = Timer.Data.timertype.WaitForCallback ,
			func = isWait,
			time = time,
			action = action,
		};
        // On an inactive object no coroutine starts here; OnEnable starts it from data later.
        if(this.gameObject && this.gameObject.activeInHierarchy)
		    StartCoroutine(wait(isWait, time, action));
    }



    void OnEnable(){
        if(data == null) {
            return;
        }
        if(data.type == Timer.Data.timertype.WaitForCallback){
            if(this.gameObject.activeSelf)
                StartCoroutine(wait(data.func, data.time, data.action));
        }else if (data.type == Timer.Data.timertype.TimerExecute){
            StartCoroutine(execute(data.time, data.count, data.action));
        }
    }
    

    IEnumerator wait(Func<bool> func, float time, Action action)
    {
		// The first poll waits for one fixed update.
		yield return new WaitForFixedUpdate();

        bool isWait = true;
        while (isWait)
        {
			// A null predicate ends the coroutine without calling the action or destroying the
			// component.
			if(func == null)yield break;
			try{
				// If the predicate throws, isWait keeps its last value (true on the first poll),
				// so polling goes on.
				isWait = func();
			}catch(Exception e){
				Debug.LogError ("Exception\n{0}", e);
			}		
            yield return new WaitForSeconds(time);
        }
        action();
		
		Destroy (this);
    }

	public Timer setTaskName(string str){
        task = str;
        // Returns this, so calls can be chained.
        return this;
    }
}
