/*
 * Turns a target transform in response to NGUI drag events. One drag axis is chosen as the angle,
 * and either the local up or the local right axis is chosen as the axis of turning. The target can
 * be set directly or found by name on the first drag.
 */
using UnityEngine;
using System;

/// <summary>
/// 回転
/// </summary>
public class BRINENEX_SwipeRotation : MonoBehaviour {
    public enum DragComponent {
        DragY,
        DragX,
    }
       
     
    public enum Movement {
		Horizontal,
		Vertical,
	}
	
	public Movement movement;
    public DragComponent dragComponent = DragComponent.DragX;
    
    public string target_name;
    public Transform target;
    public float speed = 1f;

    private UIRoot mRoot;

    [ContextMenu("target change")]
    protected void CacheTransform() {
		if(!string.IsNullOrEmpty(target_name)){
			Transform[] childTransforms = gameObject.GetComponentsInChildren<Transform>(true);
			target = Array.Find<Transform>(childTransforms, delegate(Transform child) {
				return child.name == target_name;
			});
		}
			
	}
	


	void Awake() {
    }
	
    void Start() {
        mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
    }

    void Update() {
    }

	void OnDrag (Vector2 delta) {

		if (enabled && NGUITools.GetActive(gameObject))
		{
			// Tells NGUI to judge whether this touch still counts as a click by how far it has
			// moved.
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
			// Scales the drag into UIRoot units, so the turn speed does not depend on screen
			// resolution.
			if (mRoot != null) delta *= mRoot.pixelSizeAdjustment;

			Vector3 an_qAngle = Vector3.up;
			switch (movement)
			{
			case Movement.Horizontal:
				an_qAngle = Vector3.up;
				break;
			case Movement.Vertical:
				an_qAngle = Vector3.right;
				break;
			}
			var qAngle = 0f;
			switch (dragComponent)
			{
			case DragComponent.DragX:
				qAngle = delta.x;
				break;
			case DragComponent.DragY:
				qAngle = delta.y;
				break;
			}
			if(target == null)
			{
				CacheTransform();
			}
			if(target != null)
			{
				Quaternion rot = target.localRotation;
				// With speed 1, Horizontal movement and a drag of 10 on x, the target turns 10
				// degrees about its own up axis. Multiplying on the right makes the turn happen in
				// the target's local frame.
				target.localRotation = rot * Quaternion.AngleAxis (qAngle *speed , an_qAngle );
			}
		}
	}

}
