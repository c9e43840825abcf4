/*
 * Holds motion tables. MotionSetting maps motion names to MotionData, and each MotionData keeps an
 * ordered list of callback entries that are walked with a cursor. Callers use ResetCallFrame to
 * start, GetCallFrame to read the current entry and NextCallFrame to advance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MotionSetting : ISetting
{
	public Dictionary<string, MotionData> MotionList = new Dictionary<string, MotionData>();
	
	/// <summary>
	/// Returns null and logs an error when the name is not in MotionList.
	/// </summary>
	public MotionData GetMotion(string name)
	{
		if (MotionList.ContainsKey(name))
		{
			return MotionList[name];
		}
		
		Debug.LogError("モーションデータが見つかりません。キャラ:{0} モーション名:{1}", index, name);
		return null;
	}
}

[System.Serializable]
public class MotionData
{
	public string name { get; set; }
	public MotionParameterType type { get; set; }
	
	/// <summary>
	/// This cursor has no upper bound. Example: with two actions, two NextCallFrame calls set it to
	/// 2, and GetCallFrame then returns null until ResetCallFrame runs.
	/// </summary>
	private int currentFrameIndex;
	
	public List<MotionCallbackCall> action = new List<MotionCallbackCall>();

	public MotionCallbackCall GetCallFrame()
	{
		if (this.action.Count <= this.currentFrameIndex)
		{
			return null;
		}
		else
		{
			return this.action[this.currentFrameIndex];
		}
	}

	public void ResetCallFrame()
	{
		this.currentFrameIndex = 0;
	}

	public void NextCallFrame()
	{
		++this.currentFrameIndex;
	}
}

[System.Serializable]
public class MotionCallbackCall
{
	/// <summary>
	/// Entries whose data leaves these values unset keep start 0, end 999999 and isOneCall false.
	/// </summary>
	public MotionCallbackCall()
    {
        this.start = 0;
        this.end = 999999;
        this.isOneCall = false;
    }
	
	public int start { get; set; }
    public int end { get; set; }

    public CallbackActionKind type { get; set; }
	public String name { get; set; }
	public bool isOneCall { get; set; }
	public bool isReplacement { get; set; }
	public bool isDownOrDeathDestory { get; set; }

	public String ModelName { get; set; }
}
