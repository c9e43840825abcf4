/*
 * Keeps the screen's pre-action unfinished until library data is ready. When MonsterManager
 * reports isReloaded, it loads the library data and the callback sets the flag; otherwise the flag
 * is set at once.
 */
using UnityEngine;
public class Lobby_OtherCatalog_Parts : Lobby_Basic<Lobby_OtherCatalog_Parts>
{
	[SerializeField] private bool isLibraryDataLoaded;

	public override void AutoComponentPreAction ()
	{
		if(LocationEntityBase<MonsterManager>.getInstance().isReloaded)
		{
			MonsterManager.loadLibraryData(()=>{
				isLibraryDataLoaded = true;
			});
		}
		else
		{
			isLibraryDataLoaded = true;
		}
		base.AutoComponentPreAction ();
	}

	public override bool AutoComponentPreActionFinished ()
	{
		return isLibraryDataLoaded && base.AutoComponentPreActionFinished ();
	}
}
