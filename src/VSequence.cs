using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Location that plays one story sequence (LLState_VSequence). Its configure file is the
/// sequence file of the event, and its message table is the event's own (Message_jaAdv).
/// </summary>
public class VSequence : LocationDefault<VSequence>
{
	/// <summary>
	/// Ids from here up are event sequences and are named with event_name_format; lower ids use
	/// name_format. Both take the type name ({0}) and the id ({1}): 10203 gives "VSequence_10203".
	/// </summary>
	public const long event_eventid_zone = 1000000;
	public const string name_format = "{0}_{1}";
	public const string event_name_format = "{0}_event_{1}";

	/// <summary>Set from the state before the sequence file loads.</summary>
	public bool UseEyecatchflag;
	public bool isEyecatch;
	public long eventid;

	/// <summary>
	/// Objects the sequence steps act on, registered by key (ISequenceHundle).
	/// </summary>
	public Dictionary<string, GameObject> characters = new Dictionary<string, GameObject>();

	bool isStatePreActionDone = false;

	/// <summary>
	/// The sequence of a quest: map, part and quest in one number, two digits each for part and
	/// quest (map 1, part 2, quest 3 gives 10203).
	/// </summary>
	public static long parseEventIdFromQuest(QuestCheckTelegram telegram)
	{
		return telegram.mapid * 10000L + telegram.partid * 100L + telegram.questid;
	}

	/// <summary>
	/// The state that plays this location: the frame's state, or one added to it.
	/// </summary>
	static LLState_VSequence sequenceState()
	{
		var frame = LocationEntityBase<BackGroundFrame>.getInstance();
		return frame.getStateInstance<LLState_VSequence>() ?? frame.getAdditionStateInstance<LLState_VSequence>();
	}

	/// <summary>
	/// The event name the state gives (VSequence_10203); the loader makes the sequence file's
	/// name of it (Adv_VSequence_10203, the name the state checks in the package).
	/// </summary>
	public override string AutoComponentName()
	{
		LLState_VSequence s = sequenceState();
		return s != null ? s.eventname() : null;
	}

	/// <summary>
	/// Runs the state's preAction once, so the event id, the flags and OnMissingConfig are in place
	/// before the sequence file and the message table are read.
	/// </summary>
	public override bool AutoComponentPreActionFinished()
	{
		LLState_VSequence s = sequenceState();
		if (s == null)
		{
			return false;
		}
		if (!isStatePreActionDone)
		{
			isStatePreActionDone = true;
			if (s.preAction != null) s.preAction();
		}
		return base.AutoComponentPreActionFinished();
	}
}
