/*
 * When the object is destroyed, this optionally destroys the materials of its child renderers.
 * Then, during play with a BackGroundFrame instance present, it drops the cached atlases of child
 * sprites and asks AssetBundleDLFromXML for a collection.
 */
using UnityEngine;
public class DestroyEventTrigger : MonoBehaviour{
	public bool IsClearRenderer;
	public int time = 4;
	void OnDestroy(){

			if(IsClearRenderer){
				ClearRenderer();
			}
			if(!LocationEntityBase<BackGroundFrame>.getInstance()){ return; }
			if(!Application.isPlaying){ return; }
			foreach (UISprite sp in GetComponentsInChildren<UISprite>(true))
			{
				if(sp.atlas) { PrefabCollection.RemoveCache(sp.atlas.name, true); }
			}

		// The flag is raised only while GCCollect runs, so an OnDestroy reached during that call
		// skips a nested collection.
		if(LocationEntityBase<BackGroundFrame>.getInstance() && !LocationEntityBase<BackGroundFrame>.getInstance().IsDestroyEventTriggerRunning){
			LocationEntityBase<BackGroundFrame>.getInstance().IsDestroyEventTriggerRunning = true;

			AssetBundleDLFromXML.GCCollect(2);

						if(LocationEntityBase<BackGroundFrame>.getInstance()) { LocationEntityBase<BackGroundFrame>.getInstance().IsDestroyEventTriggerRunning = false; }
		}
	}

	/// <summary>
	/// Inactive children are included. Both arrays are walked because materials gives the
	/// per-renderer instances and sharedMaterials gives the assets themselves.
	/// </summary>
	void ClearRenderer(){

		Renderer[] rderers = GetComponentsInChildren<Renderer>(true);
		Material[] ms = null;
		foreach( Renderer rdr in rderers ){
			if( (ms = rdr.materials) != null){
				foreach( Material m in ms ){
					DestroyImmediate(m as UnityEngine.Object);
				}
			}
			if( (ms = rdr.sharedMaterials) != null){
				foreach( Material m in ms ){
					DestroyImmediate(m as UnityEngine.Object);
				}
			}
		}
	}
}
