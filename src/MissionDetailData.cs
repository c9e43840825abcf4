/*
 * Per-user mission state from the server: counts, status, rewards and deadlines. The deadline
 * strings are empty when the date is absent.
 */
using System.Globalization;
using System;

[System.Serializable]
public class MissionDetailData : ISetting
{
	public string name;
	public string description;
	public int clearCount;
	public int needClearCount;
	public MissionStatus status;
	public PresentData[] present;
	public MyDateTime end_date;
	public MyDateTime close_date;

	public string end_date_string{
		get{
			return end_date == null ? string.Empty : end_date.GetJstTime().ToString("yyyy/MM/dd HH:mm(ddd)まで", ci);
		}
	}
	
	public string close_date_string{
		get{
			return close_date == null ? string.Empty : close_date.GetJstTime().ToString("yyyy/MM/dd HH:mm(ddd)", ci);
		}
	}

	public override string ToString ()
	{
		return string.Format ("{0}:name={1},description={2},status={3}", index,name, description, status);
	}

	public static CultureInfo ci
	{
		get{
			// A new CultureInfo is built on each access. Passing false means user overrides of the
			// system culture settings are ignored.
			return new CultureInfo ("ja-JP", false);
		}
	}
	
	public enum MissionStatus{
		NotClear,
		Cleared,
		Received,
	}
}
