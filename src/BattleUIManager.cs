/*
 * Manages battle UI views in two groups: single views registered with RegisterUI(UIViewBase) into
 * a list, and pooled views kept per runtime type in UIObjectContainer and reused once one reports
 * NotUsed. Awake builds two NGUI roots, a fixed 720x1280 root and a scalable 960x1280 variable
 * root. Each Update first drains the delete queue, then runs UpdateUIProcess on every in-use
 * single view and on every pooled container. UnRegisterUI only deactivates and queues a view, so
 * the lists are changed at the start of the next Update. Show, Show_Target and Hide apply priority
 * thresholds to both groups.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class BattleUIManager : SingletonByMonoBehaviour<BattleUIManager>
{
	[SerializeField] private List<UIViewBase> mOnlyUIList;			// 一つしか作らないUIのリスト(変動)
	/// <summary>
	/// Keyed by the view's concrete runtime type, one container per type, created lazily by
	/// RegisterUI&lt;T&gt;.
	/// </summary>
	private Dictionary<System.Type, UIObjectContainer> mUIList;		// プールしているUIリスト
	/// <summary>
	/// Filled by UnRegisterUI and emptied at the start of every Update.
	/// </summary>
	private List<UIViewBase> mDeleteList;

	private GameObject mUIRoot;
	private GameObject mVariableUIRoot;

	private Camera _LookAtCamera = null;
	private float _HiddenDistance = 10f;
	public float HiddenDistance
	{
		get{ return _HiddenDistance; }
	}

	public GameObject UIRootObj
	{
		get { return mUIRoot; }
	}

	public GameObject VariableUIRoot
	{
		get { return mVariableUIRoot; }
	}

	public Camera UIMainCamera
	{
		get { return _LookAtCamera; }
		set { _LookAtCamera = value; }
	}

	public void UpdateUIProcess(UIViewBase ui)
	{
		// The position is updated even when UpdateUI is skipped below. With no playable character
		// the distance check is bypassed and the view always updates.
		ui.UpdatePosition();

		// カメラとの距離が近ければ非表示にする
		if (ui.AllowHiddenByDistance == true && SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar != null &&
			ui.HiddenByDistance(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.transform.position) == false)
		{
			return;
		}

		ui.UpdateUI();
	}

	// ルートUI作成
	public GameObject CreateUIRoot(string name, int height, int width)
	{
		UIPanel panel;

		// ルートUI作成
		GameObject _target = new GameObject("UI");
		UIRoot UIRootCom = _target.AddComponent<UIRoot>();
		panel = _target.AddComponent<UIPanel>();

		panel.SetLayerRecursively("Layer3D");
		// The object is re-read from panel.root, so the renamed, scaled and returned object is
		// whatever the panel reports as its root.
		_target = panel.root.gameObject;		// UIPanelから取得

		panel.SetParent(this, false);
		_target.name = name;

		// Constrained scaling with fitHeight keeps the given height as the reference, so the two
		// roots differ only in reference height (720 vs 960).
		panel.root.scalingStyle = UIRoot.Scaling.Constrained;
		panel.root.manualHeight = height;
		panel.root.manualWidth = width;
		panel.root.fitHeight = true;

		return _target;
	}

	protected override void Awake()
	{
		base.Awake();

		// The list is re-created here, so any entries assigned in the inspector are discarded.
		mOnlyUIList = new List<UIViewBase>();
		mUIList = new Dictionary<System.Type, UIObjectContainer>();
		mDeleteList = new List<UIViewBase>();

		mUIRoot = CreateUIRoot("UI", 720, 1280);			// 固定UI
		mVariableUIRoot = CreateUIRoot("VariableUI", 960, 1280);	// 可変UI

		// 最後にVariableUIを表示
		mVariableUIRoot.SetLayerRecursively(Define._layer_UINGUI);					// レイヤーを変化させる
		// Only the variable root gets the layer change and the scalable-root component.
		mVariableUIRoot.AddComponent<NGUIUtil_ScalableUIRoot>();
	}

	public void Update()
	{
		// 消すリストから消す
		for (int i = 0; i < mDeleteList.Count; ++i)
		{
			UIViewBase ui = mDeleteList[i];
			if(ui == null)
			{
				continue;
			}
			// A queued view found among the single views is removed there only and never looked up
			// in the pools.
			if (mOnlyUIList.Contains(ui) == true)
			{
				mOnlyUIList.Remove(ui);
				continue;
			}

			// リスト内のUIを消す
			System.Type key = ui.GetType();
			if (mUIList.ContainsKey(key) == false)
			{
				continue;
			}
			// The return value of RemoveUI is ignored, so a container left empty stays in the
			// dictionary.
			mUIList[key].RemoveUI(ui);
		}
		mDeleteList.Clear();

		// 表示するリストのみUpdateを呼ぶ
		for (int i = 0; i < mOnlyUIList.Count; ++i)
		{
			UIViewBase ui = mOnlyUIList[i];
			if(ui == null)
			{
				continue;
			}

			if(ui.NotUsed == true)
			{
				continue;
			}
			UpdateUIProcess(ui);
		}

		//　オブジェクトプールに登録してあるUIをすべて更新処理
		List<System.Type> keys = new List<System.Type>(mUIList.Keys);
		foreach (System.Type key in keys)
		{
			UIObjectContainer container = mUIList[key];
			if (container == null)
			{
				continue;
			}
			container.UpdateUI();
		}
	}

	// 登録したUIを取得する
	public T GetOnlyUI<T>() where T : UIViewBase
	{
		System.Type t = typeof(T);

		foreach (var ui in mOnlyUIList)
		{
			// The match is on the exact runtime type, so a subclass of T is not returned; the
			// first match wins and null means none was registered.
			if (ui.GetType() != t)
			{
				continue;
			}

			return (T)ui;
		}

		return null;
	}

	// UI登録
	public void RegisterUI(UIViewBase ui)
	{
		// No duplicate check: registering the same view twice adds it twice and it is updated
		// twice per frame.
		ui.Initilaze();
		mOnlyUIList.Add(ui);
	}

	// UI登録
	public T RegisterUI<T>(string uiName, string layerName = "") where T : UIViewBase
	{
		System.Type t = typeof(T);
		// コンテナを作成していない場合は作成する
		if (mUIList.ContainsKey(t) == false)
		{
			mUIList.Add(t, new UIObjectContainer());
		}

		// Takes the first pooled view of type T whose NotUsed is true. A reused view is only
		// renamed to uiName, without the "UI@" prefix a new view gets, and is not initialized
		// again.
		T ui = (T)mUIList[t].GetUI();
		if (ui == null)
		{
			ui = UIViewBase.CreateUI<T>("UI@{0}".Replacement(uiName), layerName);
			mUIList[t].SetUI(ui);
		}
		else
		{
			ui.gameObject.name = uiName;
		}
		return ui;
	}

	// UI使用中止
	public void UnRegisterUI(UIViewBase ui)
	{
		// Deactivated at once; removal from the lists waits for the next Update.
		ui.SetActive(false);
		mDeleteList.Add(ui);
	}

	public void Show(int priotity)
	{
		// Activates views whose Priority is at least the argument; e.g. with 2, views of priority
		// 2 and 5 are shown and priority 1 is left unchanged.
		foreach (UIViewBase ui in mOnlyUIList)
		{
			if (ui.Priority < priotity)
			{
				continue;
			}
			ui.SetActive(true);
		}

		foreach (KeyValuePair<System.Type, UIObjectContainer> pair in mUIList)
		{
			pair.Value.Show(priotity);
		}
	}

	public void Show_Target(int priotity)
	{
		// Exact match only: with 2, only views of priority 2 are activated.
		foreach (UIViewBase ui in mOnlyUIList)
		{
			if (ui.Priority != priotity)
			{
				continue;
			}
			ui.SetActive(true);
		}

		foreach (KeyValuePair<System.Type, UIObjectContainer> pair in mUIList)
		{
			pair.Value.Show_Target(priotity);
		}
	}

	public void Hide(int priotity)
	{
		foreach (UIViewBase ui in mOnlyUIList)
		{
			// Deactivates views below the argument; e.g. with 2, priority 1 is hidden and
			// priorities 2 and 5 are left unchanged.
			if (ui.Priority >= priotity)
			{
				continue;
			}
			ui.SetActive(false);
		}

		foreach (KeyValuePair<System.Type, UIObjectContainer> pair in mUIList)
		{
			pair.Value.Hide(priotity);
		}
	}

	public void Show_OperationUI()
	{
		// Requires a UIViewByOppression to have been registered as a single view.
		UIViewByOppression ui = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByOppression>();

		ui.OppressionTeam = SingletonByMonoBehaviour<BattleScoreManager>.Instance.WinnerTeam;
		ui.SetActive(true);
	}

	#region DelayShow

	public void DelayShow<T>(T viewUI, System.Func<T, bool> isShow, System.Action<T> execute) where T : UIViewBase
	{
		// The coroutine runs on this manager, so it stops if the manager's object is disabled or
		// destroyed.
		StartCoroutine(DelayShowCoroutine<T>(viewUI, isShow, execute));
	}

	private IEnumerator DelayShowCoroutine<T>(T viewUI, System.Func<T, bool> isShow, System.Action<T> execute)
		where T : UIViewBase
	{
		// The condition is checked before the first yield, so if it already holds, execute runs
		// inside StartCoroutine in the same frame; otherwise it is polled once per frame.
		while (isShow(viewUI) == false)
		{
			yield return 0;
		}
		execute(viewUI);
	}

	#endregion

	#region inner class UIObjectContainer

	// UIスクリプトの型単位で保存するクラス
	public class UIObjectContainer
	{
		/// <summary>
		/// Stays null until GetUI or SetUI runs; RegisterUI&lt;T&gt; calls GetUI right after
		/// creating a container, so containers made there always have a list before Update reaches
		/// them.
		/// </summary>
		private List<UIViewBase> _UIViewContainer;

		public UIObjectContainer()
		{
		}

		public UIViewBase GetUI()
		{
			if (_UIViewContainer == null)
			{
				_UIViewContainer = new List<UIViewBase>();
			}

			foreach (UIViewBase view in _UIViewContainer)
			{
				if (view.NotUsed == false)
				{
					continue;
				}

				return view;
			}
			return null;
		}

		public void SetUI(UIViewBase ui)
		{
			if (_UIViewContainer == null)
			{
				_UIViewContainer = new List<UIViewBase>();
			}
			// Only views added through SetUI are initialized; views reused through GetUI are not.
			ui.Initilaze();
			_UIViewContainer.Add(ui);
		}

		public void UpdateUI()
		{
			foreach (UIViewBase ui in _UIViewContainer)
			{
				if (ui.NotUsed == true)
				{
					continue;
				}
				// Goes back through the manager singleton so pooled views follow the same distance
				// rule as single views.
				SingletonByMonoBehaviour<BattleUIManager>.Instance.UpdateUIProcess(ui);
			}
		}

		/// <summary>
		/// Matches by instance and removes only the first match. Returns true when the
		/// container became empty.
		/// </summary>
		public bool RemoveUI(UIViewBase ui)
		{
			for (int i = 0; i < _UIViewContainer.Count; ++i)
			{
				if (_UIViewContainer[i] != ui)
				{
					continue;
				}
				_UIViewContainer.RemoveAt(i);
				return _UIViewContainer.Count == 0;
			}
			return false;
		}
		
		public void Show(int priotity)
		{
			foreach (UIViewBase ui in _UIViewContainer)
			{
				if (ui.Priority < priotity)
				{
					continue;
				}
				ui.SetActive(true);
			}
		}
		
		public void Show_Target(int priotity)
		{
			foreach (UIViewBase ui in _UIViewContainer)
			{
				if (ui.Priority != priotity)
				{
					continue;
				}
				ui.SetActive(true);
			}
		}
		
		public void Hide(int priotity)
		{
			foreach (UIViewBase ui in _UIViewContainer)
			{
				if (ui.Priority >= priotity)
				{
					continue;
				}
				ui.SetActive(false);
			}
		}
	}

	#endregion
}
