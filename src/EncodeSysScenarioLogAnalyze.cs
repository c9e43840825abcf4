/*
 * Defines save-data records for tutorial progress and the owner's leader model, both implementing
 * ISavedata.
 */
using System.Collections.Generic;
using fastJSON;
using UnityEngine;

public class TutorialLog : ISavedata
{
	public int lastId { get; set; }
	public bool isFinish { get; set; }
	public int Step{ get; set; }
	public int DecideCharID { get; set; }
	public List<string> Codes { get; set; }
}

public class OwnerProfileLog : ISavedata
{
	public string LeaderModel{ get; set;}
}
