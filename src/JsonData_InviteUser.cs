/*
 * Empty LitJson JsonData subclass with no members of its own.
 */
using UnityEngine;
using LitJson;

public class JsonData_InviteUser : JsonData
{
}
