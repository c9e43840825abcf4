/*
 * Declares a loader over MissionDetail that adds nothing to its ILoadJsonUserDefault base.
 */
using UnityEngine;

public class LoadJsons_MissionDetail : ILoadJsonUserDefault<MissionDetail>
{
}
