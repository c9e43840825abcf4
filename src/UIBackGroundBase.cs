/*
 * Swaps full-screen background images. UIBackGroundImage bundles a background object with its
 * sprite, panel, camera, optional fader and a list of linked objects. CreateBackGraundImage builds
 * one and can scale its sprite to the panel. ChangeBG shows a new image, fades the old one out and
 * deactivates it once the fader's time has passed. UIBackGroundLinkage stores an object together
 * with the local position it had when assigned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class UIBackGroundBase <T> : SingletonByMonoBehaviour< T > 
	where T : UIBackGroundBase<T>
{
	public UIBackGroundImage CrrentImage
	{
		get{ return _crrentImage; }
		set{ _crrentImage = value; }
	}
	
	
	[SerializeField]
	private UIBackGroundImage _crrentImage;

	public UIBackGroundImage CreateBackGraundImage(GameObject go ,  AdjustSizeType adjustType = AdjustSizeType.None )
	{
		// Fader is null when the object has no Attach_UIPanel_Fader; ChangeBG then hides the old
		// image at once.
		UIBackGroundImage img = new UIBackGroundImage(){
			gameObject = go,
			Fader = go.GetComponent<Attach_UIPanel_Fader>()
		};
		
		img.AdjustSpriteWithPanelSize(adjustType);
		
		return img;
	}
	
	/// <summary>
	/// 背景を入れ替える
	/// </summary>
	/// <param name="img">入れ替える背景</param>
	public UIBackGroundImage ChangeBG(UIBackGroundImage img )
	{
		
		// Pending fade timers on both images are destroyed first, so each swap starts with no
		// timer left over from an earlier one.
		if( img.FaderTimer )
			UnityEngine.Object.DestroyImmediate( img.FaderTimer );
		
		if( _crrentImage.FaderTimer )
			UnityEngine.Object.DestroyImmediate( _crrentImage.FaderTimer );
		
		UIBackGroundImage out_img = this._crrentImage;
		
		// The new image is shown before the old one is hidden, so there is no frame without a
		// background.
		img.gameObject.SetActive(true);
		_crrentImage = img;

		if ( out_img.Fader )
		{
			// The timer sits on the outgoing object and deactivates it after Fader.time, while
			// Close runs the fade.
			out_img.FaderTimer = out_img.gameObject.AddComponent<Timer>();
			
			out_img.FaderTimer.WaitForCallback( out_img.Fader.time , ()=>{
				out_img.gameObject.SetActive(false);
			});
			
			out_img.Fader.Close();
			
		}
		else
		{
			out_img.gameObject.SetActive(false);
		}
		
		// Returns the outgoing image so the caller can swap it back in later.
		return out_img;
	}
}

[Serializable]
public class UIBackGroundLinkage
{
	public GameObject gameObject
	{
		get
		{
			return _gameObject;
		}
		
		set
		{
			_gameObject = value;
			
			// Captures the object's local position at assignment; later moves of the object do not
			// update it.
			Position = _gameObject.transform.localPosition;
		}
	}
	
	public Vector3 Position
	{
		get
		{
			return _position;
		}
		set
		{
			Vector3 p = value;
			_position = new Vector3( p.x, p.y, p.z );
		}
	}
	
	[SerializeField]
	private Vector3 _position;
	
	[SerializeField]
	private GameObject _gameObject;
	
	public Vector3 moveDistanve;
}

[Serializable]
public class UIBackGroundImage
{
	public Attach_UIPanel_Fader Fader;
	public Timer FaderTimer;
	public UISprite Sprite;
	public UIPanel Panel;
	public UnityEngine.Camera Camera;

	[SerializeField]
	private List< UIBackGroundLinkage > _linkageList;
	
	[SerializeField]
	private GameObject _gameObject;
	
	public GameObject gameObject
	{
		get
		{
			return _gameObject;
		}
		set
		{
			// Reassigning the object clears all linkages. The object must carry a UIPanel, since
			// the next lines read its root to find the camera.
			if(_linkageList.Count != 0)
			{
				_linkageList.Clear();
			}

			_gameObject = value;
			
			Sprite = this._gameObject.transform.GetComponentInChildren<UISprite>();
			Panel = this._gameObject.transform.GetComponent<UIPanel>();
			Camera = this.Panel.root.GetComponentInChildren<UnityEngine.Camera>();
		}
	}
	public AdjustSizeType AdjustType;
	
	public UIBackGroundImage()
	{
		this._linkageList = new List<UIBackGroundLinkage>();
	}
	/// <summary>
	/// オブジェクトを指定されたパネル・スプライトのサイズに合わせて調整する
	/// </summary>
	/// <param name="type">調整の種類</param>
	public void AdjustSpriteWithPanelSize( AdjustSizeType type )
	{
		if (type == AdjustSizeType.None)
		{
			return;
		}

		this.AdjustType = type;

		// Worked example: panel width 1280 and sprite width 1024 with type Width give ws = hs =
		// 1.25, so the new width is 1024 × 1.25 × 1.1 = 1408. WidthOnly would leave the height
		// unchanged.
		float ws = 1;
		float hs = 1;
		
		float width = this.Sprite.width;
		float hegiht = this.Sprite.height;
		
		bool enableWidth = type == AdjustSizeType.Full || type == AdjustSizeType.WidthOnly || type == AdjustSizeType.Width;
		bool enableHeight = type == AdjustSizeType.Full || type == AdjustSizeType.HeightOnly || type == AdjustSizeType.Height;
		
		if( enableWidth  )
		{
			ws = this.Panel.width / this.Sprite.width;
			
			if( type == AdjustSizeType.Width )
				hs = ws;
		}
		
		if( enableHeight )
		{
			hs = this.Panel.height / this.Sprite.height;
			
			if( type == AdjustSizeType.Height )
				ws = hs;
		}
		
		// The 1.1 factor oversizes the sprite by 10% beyond the panel.
		if ( enableWidth || type == AdjustSizeType.Height )
		{
			width = this.Sprite.width  * ws * 1.1f;
		}
		
		if ( enableHeight || type == AdjustSizeType.Width )
		{
			hegiht = this.Sprite.height * hs * 1.1f;
		}
		
		// The dimensions are cast to int, so fractions are dropped.
		this.Sprite.SetDimensions( (int)width , (int)hegiht );
	}
	
	
	public UIBackGroundLinkage CreateLinkageObject()
	{
		UIBackGroundLinkage linkage = new UIBackGroundLinkage();

		this._linkageList.Add( linkage );

		return linkage;
	}

	public UIBackGroundLinkage AddLinkageObject(GameObject obj)
	{
		UIBackGroundLinkage linkge = new UIBackGroundLinkage(){
			gameObject = obj
		};
		
		this._linkageList.Add( linkge );
		
		return linkge;
	}
	
	public UIBackGroundLinkage AddLinkageObject( UIBackGroundLinkage linkge )
	{
		this._linkageList.Add( linkge );
		
		return linkge;
	}
	
	public UIBackGroundLinkage GetLinkageObject(int index)
	{
		// An out-of-range index returns null, and SetActiveLinkge then does nothing.
		if (index < 0 || this._linkageList.Count <= index)
		{
			return null;
		}
		
		return this._linkageList[index];
	}
	
	public void SetActiveLinkge(int index, bool flag)
	{
		UIBackGroundLinkage linkage = this.GetLinkageObject(index);
		
		if (linkage == null)
		{
			return;
		}
		
		linkage.gameObject.SetActive(flag);
	}
	
	public int LinkageCount
	{
		get
		{
			return this._linkageList.Count;
		}
	}
}
