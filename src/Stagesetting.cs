/*
 * Serializable stage record holding info and progress strings, a name and a turn limit.
 */
using System;

[Serializable]
public class Stagesetting : ISetting
{
	public string stage_info { get; set; }
	public string game_progress { get; set; }
	public string name { get; set; }
	public int max_turn { get; set; }
}
