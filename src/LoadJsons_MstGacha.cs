/*
 * Loader for gacha master records; all of its behaviour comes from the generic base.
 */
using UnityEngine;

public class LoadJsons_MstGacha : ILoadJsonUserDefault<MstGacha>
{
}
