/*
 * Empty JsonData subclass, used as the JSON type argument of InviteTopDataGetter.
 */
using UnityEngine;
using LitJson;

public class JsonData_GetInviteTopData : JsonData
{
}
