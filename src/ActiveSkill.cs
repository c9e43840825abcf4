/*
 * Serializable active-skill record holding a name, an image, a description and an enchant id.
 */
using System;
using UnityEngine;

[Serializable]
public class ActiveSkill : ISetting
{
	public	string	name { get; set; }
	public	string	img { get; set; }
	public	string	description { get; set; }
	public	string	enchant_id { get; set; }
}
