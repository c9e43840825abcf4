using UnityEngine;
// SmartBeat SDK 1.5.0

namespace SmartBeat
{
	/// <summary>
	/// Declares no members.
	/// </summary>
	public class SmartBeatIOSBinding
	{
	}
}
