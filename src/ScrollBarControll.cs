/*
 * Keeps an NGUI scroll bar, a draggable camera and a clipping panel in step for a vertical list.
 * Recalculation measures the camera viewport against the grid under rootForBounds, then sets the
 * bar size, the camera's two stop positions and the panel clip region. UpdateScrollCamPos places
 * the camera between the stops from the bar value, and UpdateScrollBar turns a dragged camera
 * position back into a bar value. posOldCam is shared so a camera move made by UpdateScrollCamPos
 * is not read back as a drag.
 */
using UnityEngine;

public class ScrollBarControll : MonoBehaviour
{
	//==============================
	// Unity.
	//==============================
	public UIScrollBar scrollBar;
	private Bounds boundsCamScrollArea;
	public Bounds boundsGrid;

	/// <summary>
	/// Camera local position last seen; UpdateScrollBar acts only when the camera differs from it.
	/// </summary>
	public Vector3 posOldCam;
	/// <summary>
	/// Camera stops: bar value 0 puts the camera at posMaxCam and value 1 at posMinCam.
	/// </summary>
	public Vector3 posMaxCam;
	public Vector3 posMinCam;

	public Vector4 lastregion;

	public void Recalculation(UIDraggableCamera draggableCamera, ref UIPanel uiGridPanel) {

		if(uiGridPanel == null){
			return;
		}

		if(draggableCamera == null || draggableCamera.rootForBounds == null || draggableCamera.rootForBounds.childCount == 0){
			return;
		}

		Camera cam = draggableCamera.GetComponent<Camera>();
		// Screen depth of the world origin, so viewport corners turned back into world space land
		// on that plane.
		float screenPlateDistance = cam.WorldToScreenPoint(Vector3.zero).z;

		//カメラスクロールエリアの大きさ.
		// rect.w, rect.h.
		Vector3 sizeRect;
		sizeRect.x = cam.rect.xMax * UnityEngine.Screen.width;
		sizeRect.y = cam.rect.yMax * UnityEngine.Screen.height;
		sizeRect.z = screenPlateDistance; // 一応平面上の位置にしておく.

		// rect.x, rect.y.
		Vector3 posRect;
		posRect.x = cam.rect.xMin * UnityEngine.Screen.width;
		posRect.y = cam.rect.yMin * UnityEngine.Screen.height;
		posRect.z = screenPlateDistance;

		Vector3 scrollAreaRect = cam.ScreenToWorldPoint(sizeRect);
		Vector3 scrollAreaPos  = cam.ScreenToWorldPoint(posRect);

		//カメラが表示する範囲と、自分が作ったGridの範囲を求める.
		boundsGrid = NGUIMath.CalculateAbsoluteWidgetBounds(draggableCamera.rootForBounds);
		float maxSizeGrid  = boundsGrid.size.y;
		float nowSizeCam   = Mathf.Abs(scrollAreaRect.y - scrollAreaPos.y);
		// A zero grid height would divide by zero below, so nothing changes; otherwise 4 visible
		// units over a 10-unit grid give a bar size of 0.4, and a shorter grid clamps to 1.
		if(maxSizeGrid == 0){
			return;
		}

		//バーの大きさを更新.
		scrollBar.barSize = Mathf.Clamp01(nowSizeCam / maxSizeGrid);

		posOldCam = cam.transform.localPosition;

		//カメラのスクロール範囲を計算.
		boundsCamScrollArea = NGUIMath.CalculateRelativeWidgetBounds(draggableCamera.rootForBounds);
		posMaxCam = posMinCam = posOldCam;

		// Visible height in the grid root's local units, scaled by the relative-to-absolute grid
		// height ratio.
		float area   = nowSizeCam * boundsCamScrollArea.size.y / maxSizeGrid;
		
		// Each stop is inset by half the visible height so the view stays inside the grid; local
		// bounds -5 to 5 with area 4 give stops 3 and -3.
		posMaxCam.y = (boundsCamScrollArea.max.y - (area*0.5f));
		posMinCam.y = (boundsCamScrollArea.min.y + (area*0.5f));

		posMaxCam.x = posMinCam.x = boundsCamScrollArea.center.x;

		//使われることはないパネルの表示範囲を決める.
		Vector4 clipRegion;
		Vector3 localPos = (cam.transform.localPosition - uiGridPanel.transform.localPosition);
		clipRegion.x = localPos.x;
		clipRegion.y = localPos.y;
		
		// Width and height start as the viewport's world size and are then scaled by the same
		// height ratio as area.
		clipRegion.z = Mathf.Abs(scrollAreaRect.x - scrollAreaPos.x);
		clipRegion.w = Mathf.Abs(scrollAreaRect.y - scrollAreaPos.y);
		//とりあえず適当に調整..
		clipRegion.z = clipRegion.z * (boundsCamScrollArea.size.y / maxSizeGrid);
		clipRegion.w = clipRegion.w * (boundsCamScrollArea.size.y / maxSizeGrid);
		
		if(uiGridPanel){
			uiGridPanel.baseClipRegion = clipRegion;
		}
	}

	//リストのエリアをマスク範囲と、カメラの移動制限範囲に変更する.
	public void ChangeScrollArea(Bounds bounsArea, ref UIPanel uiGridPanel)
	{
		//こっちを帰る場合は、疑似グリットの大きさで計算してください.
		//移動制限を更新.
		//カメラのスクロール範囲を計算.
		posMaxCam.y = (boundsCamScrollArea.max.y - (bounsArea.size.y*0.5f));
		// Both stops are inset by half the given height from the bounds saved by Recalculation,
		// which must therefore have run first.
		posMinCam.y = (boundsCamScrollArea.min.y + (bounsArea.size.y*0.5f));

		Vector4 clipRegion;
		if(uiGridPanel != null){

			clipRegion = uiGridPanel.baseClipRegion;
			//導き出した結果に合わせて、UIパネルのクリップと合わせる.
			clipRegion.z = bounsArea.size.x;
			clipRegion.w = bounsArea.size.y;

			uiGridPanel.baseClipRegion = clipRegion;
		}
	}
		
	public void SetScrollCallBack(EventDelegate.Callback callback) {
		EventDelegate.Add(scrollBar.onChange, callback);
	}

	/// <summary>
	/// スクロールバー自体の当たり判定のオンオフ.
	/// </summary>
	public void SetCollider(bool flag) {
		if(scrollBar != null){
			BoxCollider[] collider = scrollBar.GetComponentsInChildren<BoxCollider>(true);
			foreach(BoxCollider item in collider){
				item.enabled = flag;
			}
		}
	}
	
	/// <summary>
	/// カメラの位置を変更.
	/// </summary>
	public Vector3 UpdateScrollCamPos(ref Camera cam)
	{
		// The move is skipped while the stops nearly coincide, as when both are still zero before
		// any Recalculation; value 0.5 puts the camera midway.
		if(Vector3.Distance(posMaxCam, posMinCam) > 0.001f && scrollBar != null){
			cam.transform.localPosition = Vector3.Lerp(posMaxCam, posMinCam, scrollBar.value);
		}
		// Recording the position here keeps the next UpdateScrollBar from reading this move as a
		// drag.
		posOldCam = cam.transform.localPosition;
		return posOldCam;
	}

	/// <summary>
	/// スクロールバーを変更.
	/// </summary>
	public void UpdateScrollBar(UIPanel uiGridPanel, UIDraggableCamera draggableCamera)
	{
		//	カメラの位置情報が更新されていたら...
		//	前回と現在のカメラの位置が異なっていたら.

		if(uiGridPanel && scrollBar != null){

			if(draggableCamera == null || draggableCamera.rootForBounds == null || draggableCamera.rootForBounds.childCount == 0){
				//バーの大きさを最大にしておく.
				scrollBar.barSize = 1.0f;
				return;
			}

			Camera cam = draggableCamera.GetComponent<Camera>();
			if(Vector3.Distance(posOldCam, cam.transform.localPosition) <= 0.0f){
				return;
			}
			posOldCam = cam.transform.localPosition;

			var screenPlateDistance = cam.WorldToScreenPoint(Vector3.zero).z;
			
			//カメラスクロールエリアの大きさ.
			// rect.w, rect.h.
			Vector3 sizeRect;
			sizeRect.x = cam.rect.xMax * UnityEngine.Screen.width;
			sizeRect.y = cam.rect.yMax * UnityEngine.Screen.height;
			sizeRect.z = screenPlateDistance; // 一応平面上の位置にしておく.
			
			// rect.x, rect.y.
			Vector3  posRect;
			posRect.x = cam.rect.xMin * UnityEngine.Screen.width;
			posRect.y = cam.rect.yMin * UnityEngine.Screen.height;
			posRect.z = screenPlateDistance;
			
			Vector3 scrollAreaRect = cam.ScreenToWorldPoint(sizeRect);
			// Below, the bar value is the viewport top's distance under the grid top divided by
			// grid height minus visible height: grid top 5, view top -1, grid 10 and view 4 give
			// 6/6 = 1.
			Vector3 scrollAreaPos  = cam.ScreenToWorldPoint(posRect);
			
			//カメラが表示する範囲と、自分が作ったGridの範囲を求める.
			float maxSizeGrid = boundsGrid.size.y - Mathf.Abs(scrollAreaRect.y - scrollAreaPos.y);
			
			//バーの位置を更新.
			scrollBar.value = Mathf.Clamp01((boundsGrid.max.y - scrollAreaRect.y) / maxSizeGrid);
			
			//使われることはないパネルの表示範囲を決める.

			if(uiGridPanel){
				var clipRegion = uiGridPanel.baseClipRegion;
				var localPos = (cam.transform.localPosition - uiGridPanel.transform.localPosition);
				clipRegion.x = localPos.x;
				clipRegion.y = localPos.y;
				uiGridPanel.baseClipRegion = clipRegion;
			}
		}
	}
	
	public void SetActive(bool active) {
		if(scrollBar != null){
			NGUITools.SetActive(scrollBar.gameObject, active);
		}
	}
	
	//==============================
	// Unity function.
	//==============================
	void Start () {
	}

	void Update () {

	}
}
