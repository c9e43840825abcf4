/*
 * Loads a prefab element and sets up the GameObject made from it. Ready must run first: it stores
 * the parent and element and builds ActionClass, and Execute reads all of these. Asset-bundle
 * factory assets take a short path that ends early. Other objects get components, OnLoad and LL
 * state. Newly instantiated ones are also named, placed, passed through an LPDNGUI decorator that
 * shares these components, and finished with post actions.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class VALVORIADefault : ILoadPrefabsDecorator
{
	public VALVORIADefault()
	{
	}
	/// <summary>
	/// PreActionFixed registers this decorator with the action set before its PreAction runs, and
	/// only then does the overridable preAction hook run.
	/// </summary>
	public override ILoadPrefabsDecorator Ready(Transform _parent_transform, UriElement _element)
	{
		this.ActionClass = LoaderSetting.instance.ClassActioinsOfVALVORIA.clone();
		this.parent_transform = _parent_transform;
		this.element = _element;
		this.PreActionFixed();
		this.preAction();
		return this;
	}
	public override ILoadPrefabsDecorator Execute(GameObject _newpref)
	{
		this.newpref = _newpref;
		// This branch returns early, so OnLoad, naming, SetTransform and the NGUI pass never run
		// for these assets.
		if(element.isVALVORIAFactoryAssetFromAssetBundle)
		{
			InitComponents(newpref);
			
			this.ActionClass.PostAction();
			
			BoxCollider[] boxs = GetComponentsInChildren<BoxCollider>(false);
			foreach (var box in boxs)
			{
				// Only colliders whose object has a UIButton, UIButtonScale or UIToggle get the
				// default sound effect.
				if(box.gameObject.GetComponent<UIButton>() != null	|| 
				   box.gameObject.GetComponent<UIButtonScale>() != null	|| 
				   box.gameObject.GetComponent<UIToggle>() != null)
				{
					UtilityGame.AddDefaultSE(box.gameObject);
				}
			}
			return this;
		}
		// A plain instantiation under a parent that has an VALVORIA reuses the parent's components.
		// Resource or include-source elements are initialized afresh.
		if (newpref && loadprefab != null && loadprefab.parent != null
		    && string.IsNullOrEmpty(this.element.resource)
		    && string.IsNullOrEmpty(this.element.include_source_name)
		) // SetComponents when Instantiation
			SetComponentsChildren(newpref.transform, loadprefab.parent.valvoria);
		else
		{
			InitComponents(this.newpref);
		}
		if(element.OnLoad != null)
		{
			this.ActionClass.OnLoad();
		}
		this.ActionClass.setLLState();
		if(newpref == null)
		{
			// When there is no object but any audio or OnLoad request is set, the element counts
			// as action-only and Execute returns without logging.
			var not_action = new string[]{element.ReqBGM, element.ReqSE, element.ReqVoice, element.ReqSELoop, element.StopAudio, element.OnLoad};
			if (!not_action.All(c => string.IsNullOrEmpty(c)))
				return this;
			if(element.isVALVORIAFactoryAssetFromAssetBundle)
			{
				Debug.LogError("VALVORIA.Execute GameObject was Null\nassetbundle: {0}\nresource: {1}\nname: {2}\nfind: {3}\n",
				               new object[]{element.assetbundle, element.resource, element.name, element.find}
				              );
			}
		}
		else if (LoadPrefabs.isInstiate(element)) // Instantiate時のみ
		{
			// The name comes from element.name first, else include_source_name@include_content_id
			// (for example "menu" and 3 give "menu@3"); with neither, the object keeps its
			// instantiated name.
			if(!string.IsNullOrEmpty(element.name))
			{
				this.newpref.name = element.name;
			}
			else if(!string.IsNullOrEmpty(element.include_source_name))
			{
				this.newpref.name = element.include_source_name +"@"+ element.include_content_id;
			}
			
			SetTransform();
			
			// The NGUI pass runs after SetTransform, so it sees the final parent and pose, and
			// before the component list and post actions.
			new LPDNGUI()
				.Ready(parent_transform, element)
					.SetComponents(this)
					.Execute(this.newpref);
			AddComponentList();
			PostActionFixed();
			PostAction();
		}
		return this;
	}
#region ACTION
	private void PreActionFixed()
	{
		ActionClass.setVALVORIA(this);
		ActionClass.PreAction();
	}
	private void PostActionFixed()
	{
		ActionClass.PostAction();
		// Auto components are added only after the action set's PostAction, and only when
		// isNextAutoComponent allows it.
		if(LoadPrefabs.isNextAutoComponent(element))
		{
			LoaderAttatch.AutoComponent(newpref, null);
		}
	}
#endregion
#region COMPONENT
	protected virtual void SetTransform()
	{
		// The local pose is captured before reparenting because Unity keeps the world pose when
		// the parent changes. Restoring the captured values places the object relative to the new
		// parent as it was before.
		var ctran = new wd<Vector3, Vector3, Quaternion>(
			mTransform.localScale,
			mTransform.localPosition,
			mTransform.localRotation
			);
		if(this.element.find == null)
		{
			// Reparenting happens only when find is null and the element is not a sequence or is
			// an attach sequence.
			if (!LoadPrefabs.isSequence(element) || ISequenceHundle.getSeq(element) == ISequenceHundle.act.attach)
				this.mTransform.parent = this.parent_transform;
		}
		if(ISequenceHundle.getSeq(element) != ISequenceHundle.act.action)
		{
			// Transform
			this.mTransform.localScale = this.element.scale.Equals(Vector3.one) ? ctran.localScale : this.element.scale;
			if(ISequenceHundle.getSeq(element) == ISequenceHundle.act.shake)
			{
				// SE位置固定
				this.mTransform.localPosition = ctran.localPosition;
			}
			else
				this.mTransform.localPosition = (this.element.position.Equals(Vector3.zero)) ? ctran.localPosition : this.element.position;
			
			if(!this.element.rotation.Equals(Vector3.zero))
			{
				// Rotate turns by these Euler angles from the current rotation; it does not set
				// the rotation absolutely.
				this.mTransform.Rotate(this.element.rotation);
			}
			else
			{
				this.mTransform.localRotation = ctran.localRotation;
			}
		}
	}
	protected void AddComponentFixList()
	{
	}
	protected virtual void AddComponentList()
	{
		AddComponentFixList();
	}
#endregion
	
	public virtual void preAction()
	{
	}
	public virtual void PostAction()
	{
	}
	
	public virtual void Attach_UIButtonMessage(GameObject obj, string message, string url, string trigger)
	{
		// A null trigger becomes "OnClick". It matches no case, because the cases are
		// case-sensitive, so it falls to the default onClick list.
		Func<string, string> getTriggerName = (name) => name ?? "OnClick";
		var event_type = LoadUri.getTypeAPEvent(parent_transform).ToString();
		var ap = obj.GetComponent(event_type)
			as MonoBehaviour;
		
		if (ap == null)
		{
			ap = obj.AddComponent(Type.GetType(event_type))
				as MonoBehaviour;
		}
		
		Func<List<EventDelegate>> getEventList = () =>
		{
			var evtrigger = obj.	GetComponent<UIEventTrigger>();
			
			if (evtrigger == null)
			{
				evtrigger = obj.AddComponent<UIEventTrigger>();
			}
			List<EventDelegate> ed;
			var key = getTriggerName(trigger);
			switch (key)
			{
				case "onHoverOver":
					ed = evtrigger.	onHoverOver
						;break;
				case "onHoverOut":
					ed = evtrigger.	onHoverOut
						;break;
				case "onPress":
					ed = evtrigger.	onPress
						;break;
				case "onRelease":
					ed = evtrigger.	onRelease
						;break;
				case "onSelect":
					ed = evtrigger.	onSelect
						;break;
				case "onDeselect":
					ed = evtrigger.	onDeselect
						;break;
				case "onClick":
					ed = evtrigger.	onClick
						;break;
				case "onDoubleClick":
					ed = evtrigger.onDoubleClick
						;break;
				default: 
					ed = evtrigger.	onClick
						;break;
			}
			Logger.SetLogEventTrigger(evtrigger, obj.name);
			return ed;
		};
		Func<string> getMethodname = () =>
		{
			var methodname = message;
			if (url != null)
			{
				// A url replaces the message: it is stored in a Holder and the OpenURL method name
				// is used.
				var e = obj.AddComponent<Holder>();
				e.entries = new Dictionary<Holder.Keys, System.Object>
				{
					{Holder.Keys.OpenURL, url},
				};
				methodname = AttachPrefabEvent_Base.methodname_OpenURL; //CEV側のメソッド名と合わせる
			}
			return methodname;
		};
		// With neither message nor url, no delegate, UIEventTrigger or Holder is added, but the
		// event component above is still fetched or added.
		if (message != null || url != null)
			getEventList ()
				.Add (new EventDelegate(ap, getMethodname()));
	}
	
	protected void SetSprite(Transform root, string widgetName, string value)
	{
		if(null == root)
			return;
		
		var target = root.Find(widgetName);
		if(null == target)
			return;
		
		var sprite = target.GetComponent<UISprite>();
		// A missing root, missing child, missing sprite or empty value leaves everything
		// unchanged.
		if(sprite != null && !string.IsNullOrEmpty(value))
		{
			sprite.spriteName = value.Trim();
			
			// LPDのbuttonも再設定するぜ
			foreach (var each in root.GetComponentsInChildren<UIButton>())
			{
				// The four state sprites of each button that tweens this sprite are set to the
				// trimmed name, so hover or press does not swap it back.
				if (each.tweenTarget == sprite.gameObject)
				{
					each.disabledSprite = sprite.spriteName;
					each.hoverSprite    = sprite.spriteName;
					each.pressedSprite  = sprite.spriteName;
					each.normalSprite   = sprite.spriteName;
				}
			}
		}
	}
}
