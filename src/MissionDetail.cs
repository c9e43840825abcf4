/*
 * Master record of a mission: its text, type and optional start and end period. The period strings
 * parse as "yyyy-MM-dd HH:mm:ss" and are formatted in Japan time with the ja-JP culture.
 * MissionDetailGetter finds a record by index.
 */
using System;
using System.Linq;
using UnityEngine;
using LitJson;

[System.Serializable]
public class MissionDetail : ISetting
{
	public string content;
	public string reward;
	public string detail;
	public int mission_type;
	public int day;
	public string start_date;
	public string end_date;

	public enum MissionType{
		normal=0,
		campaign=1,
		old=-1,	// 期間外
	}

	public string start_date_string{
		get{
			return MyDateTime.GetJstTime(start_date_datetime).ToString("yyyy/MM/dd HH:mm(ddd)から", MissionDetailData.ci);
		}
	}
	
	public string end_date_string{
		get{
			return MyDateTime.GetJstTime(end_date_datetime).ToString("yyyy/MM/dd HH:mm(ddd)まで", MissionDetailData.ci);
		}
	}

	public DateTime start_date_datetime
	{
		get{
			// An empty start_date yields DateTime's default, year 1. A string in any other format
			// throws FormatException.
			return string.IsNullOrEmpty(start_date) ? new DateTime() : DateTime.ParseExact(start_date,"yyyy-MM-dd HH:mm:ss",null);
		}
	}

	public DateTime end_date_datetime
	{
		get{
			return string.IsNullOrEmpty(end_date) ? new DateTime() : DateTime.ParseExact(end_date,"yyyy-MM-dd HH:mm:ss",null);
		}
	}

}

public class MissionDetailGetter : ISettingGetter <MissionDetail>
{
	public static MissionDetail GetMissionDetail(string mission_id)
	{
		// First throws InvalidOperationException when no record has this index.
		return ISettingGetter<JsonData , MissionDetail>.GetAll().First(c=>c.Value.index == mission_id).Value;
	}
}
