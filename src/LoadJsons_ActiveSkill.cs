/*
 * Loader for active-skill settings; all of its behaviour comes from the generic base.
 */
using UnityEngine;

public class LoadJsons_ActiveSkill : ILoadJsonUserDefault<ActiveSkill>
{
}
