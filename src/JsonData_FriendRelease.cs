/*
 * Empty JsonData subclass with no members beyond LitJson's JsonData.
 */
using UnityEngine;
using LitJson;

public class JsonData_FriendRelease : JsonData{

}
