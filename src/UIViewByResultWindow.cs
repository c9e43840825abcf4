/*
 * Shows the names of VIP players on the result window and plays its closing animation. Initilaze
 * collects up to four badge sprites and name labels under "vip" by child names "01" to "04",
 * registers with the ResultController and hides the window. SetUp then fills one badge per name in
 * BattleResult.vipper, and Close fires the animator's "OUT" trigger.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UIViewByResultWindow : UIViewBase
{
	public Animator _Animator = null;
	private List<string>	VipperList = new List<string>();
	private UISprite[] SpriteArray = new UISprite[4];
	private UILabel[] VipperNameArray	= new UILabel[4];


	public override void Initilaze()
	{
		_Animator = gameObject.GetComponent<Animator>();
		if (_Animator == null)
		{
			Debug.LogError("Animator Not Found");
		}

		Transform vipRoot = UIObject.transform.Find("vip");
		if(vipRoot != null)
		{
			Transform sprite = null;
			for(int i = 0; i < 4; i++)
			{
				sprite = vipRoot.Find(string.Format("{0:00}", (i + 1)));
				if(sprite != null)
				{
					SpriteArray[i] = sprite.GetComponent<UISprite>();
					VipperNameArray[i] = sprite.FindChild("label_playername").GetComponent<UILabel>();
				}
			}
		}

		//コールバック登録
		SingletonByMonoBehaviour<ResultController>.Instance.SetResultWindow(this);

		SetActive(false);
	}

	public void SetUp()
	{
		// Leaves everything unchanged when there is no ResultController or no BattleResult yet.
		if(!SingletonByMonoBehaviour<ResultController>.HasInstance() || SingletonByMonoBehaviour<ResultController>.Instance.BattleResult == null)
		{
			return;
		}
		// When vipper is null, the list from an earlier call, or the empty initial list, is used
		// instead.
		if(SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.vipper != null)
		{
			VipperList = SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.vipper.ToList();
		}
		// Name i goes into slot i: its badge switches to the active sprite and its label is shown.
		for(int i = 0; i < VipperList.Count; i++)
		{
			SpriteArray[i].spriteName = "vip_base_active";
			VipperNameArray[i].text = VipperList[i];
			VipperNameArray[i].gameObject.SetActive(true);
		}
	}

	public void Close()
	{
		if (_Animator != null)
		{
			_Animator.SetTrigger("OUT");
		}
	}

	//コールバック登録したい場合は継承して使用して　MonoBehaviourを継承したくない場合
	void Awake()
	{
		if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
		{
			return;
		}

		UIObject = gameObject;

		SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
	}
}
