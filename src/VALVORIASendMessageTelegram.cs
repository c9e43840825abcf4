/*
 * A serializable bundle of a target GameObject, a UriElement and a string parameter.
 */
using System;
using UnityEngine;

[Serializable]
public class VALVORIASendMessageTelegram
{
	public GameObject gameObject;
	public UriElement element;
	public string Parameter;

}
