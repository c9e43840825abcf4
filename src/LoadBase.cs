using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Base of the loaders that build a location's content (LoadPrefabs, LoadScenes), and the shared
/// loading state of the program: each sender that is loading, waiting or showing tips holds an
/// entry until it turns its flag off with the same sender.
/// </summary>
public abstract class LoadBase : MonoBehaviour
{
	#region Loading status
	public class LoadingStatus
	{
		public enum StatusType
		{
			loading,
			waiting,
			hidden,
			tips,
		}
		public StatusType type;
		public object sender;
		public string name { get { return sender == null ? "null" : sender.ToString(); } }

		public override string ToString()
		{
			return string.Format("{0} : {1}", type, name);
		}
	}

	static List<LoadingStatus> status { get { return LoadBaseMonitor.getInstance().loading_monitor; } }

	/// <summary>
	/// While this holds anything, the loading layer stays hidden.
	/// </summary>
	public static List<object> isLoadingObjectHiddenList = new List<object>();

	/// <summary>
	/// Lets a loading state mask the screen (see isMasking).
	/// </summary>
	public static bool maskEnable = true;

	static void setStatus(bool bl, object sender, LoadingStatus.StatusType type)
	{
		lock (status)
		{
			var entry = status.FirstOrDefault(c => c.type == type && Equals(c.sender, sender));
			if (bl && entry == null)
			{
				status.Add(new LoadingStatus() { type = type, sender = sender });
			}
			else if (!bl && entry != null)
			{
				status.Remove(entry);
			}
		}
	}

	static bool hasStatus(params LoadingStatus.StatusType[] types)
	{
		lock (status)
		{
			return status.Any(c => types.Contains(c.type));
		}
	}

	public static IEnumerable<LoadingStatus> getLoadingStatus()
	{
		lock (status)
		{
			return status.ToArray();
		}
	}

	/// <summary>
	/// True while any sender is loading or waiting.
	/// </summary>
	public static bool isLoading()
	{
		return hasStatus(LoadingStatus.StatusType.loading, LoadingStatus.StatusType.waiting, LoadingStatus.StatusType.hidden);
	}

	public static void isLoading(bool bl, object sender)
	{
		setStatus(bl, sender, LoadingStatus.StatusType.loading);
	}

	/// <summary>
	/// Loading that shows no loading layer.
	/// </summary>
	public static void isLoadingHidden(bool bl, object sender)
	{
		setStatus(bl, sender, LoadingStatus.StatusType.hidden);
	}

	/// <summary>
	/// Waiting on the player (a dialog or another state); counts as loading.
	/// </summary>
	public static void isWaiting(bool bl, object sender)
	{
		setStatus(bl, sender, LoadingStatus.StatusType.waiting);
	}

	/// <summary>
	/// True while the screen is masked: something loads with the layer shown and masking enabled.
	/// </summary>
	public static bool isMasking()
	{
		return maskEnable && isLoadingObjectHiddenList.Count == 0 && hasStatus(LoadingStatus.StatusType.loading, LoadingStatus.StatusType.waiting);
	}

	/// <summary>
	/// Tips of type are shown while any sender asks for them; the last sender to let go hides them.
	/// </summary>
	public static void isLoadingTips(bool bl, object sender, TipsData.typeCode type)
	{
		setStatus(bl, sender, LoadingStatus.StatusType.tips);
		if (bl)
		{
			DialogTipsController.setActive(true, type);
		}
		else if (!hasStatus(LoadingStatus.StatusType.tips))
		{
			DialogTipsController.setActive(false, type);
		}
	}

	public static void isLoadingTipsClear()
	{
		lock (status)
		{
			status.RemoveAll(c => c.type == LoadingStatus.StatusType.tips);
		}
		DialogTipsController.setActive(false, TipsData.typeCode.none);
	}

	/// <summary>
	/// Drops every loading and waiting entry. Tips are kept; isLoadingTipsClear drops them.
	/// </summary>
	public static void Reset()
	{
		lock (status)
		{
			status.RemoveAll(c => c.type != LoadingStatus.StatusType.tips);
		}
	}

	public static void ResetAndSetLoading(object sender)
	{
		Reset();
		isLoading(true, sender);
	}
	#endregion

	#region Loader
	/// <summary>
	/// Elements to build, read from the configure by setUriPrefabsContainer.
	/// </summary>
	public UriElements elements;

	protected UriPrefabsContainer uriPrefabsContainer;

	bool isExecuted;

	protected virtual void LoaderAwake() { }
	protected virtual void LoaderStart() { }
	protected virtual void LoaderPostStart() { }
	protected virtual UriPrefabsContainer setUriPrefabsContainer() { return uriPrefabsContainer; }
	protected abstract IEnumerator ImplementLoad();

	void Awake()
	{
		LoaderAwake();
	}

	/// <summary>
	/// A loader that nobody executed starts itself.
	/// </summary>
	void Start()
	{
		if (!isExecuted)
		{
			Execute();
		}
	}

	/// <summary>
	/// Reads the settings, then builds the elements over the following frames.
	/// </summary>
	public LoadBase Execute()
	{
		if (isExecuted)
		{
			return this;
		}
		isExecuted = true;
		LoaderStart();
		if (uriPrefabsContainer != null)
		{
			uriPrefabsContainer = setUriPrefabsContainer();
		}
		LoaderPostStart();
		StartCoroutine(ImplementLoad());
		return this;
	}

	/// <summary>
	/// Removes the loader's object once its work is done.
	/// </summary>
	public void ToDestroy()
	{
		Destroy(gameObject);
	}
	#endregion
}
