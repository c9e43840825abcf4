/*
 * Loader for audio clip settings; all of its behaviour comes from the generic base.
 */
using UnityEngine;

public class LoadJsons_AudioClipsetting : ILoadJsonUserDefault<AudioClipsetting>
{
}
