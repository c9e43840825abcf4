/*
 * An empty row type, used where the tutorial reply carries no fields.
 */
using System;

[Serializable]
public class TutorialBattleResultData : ISetting
{
}
