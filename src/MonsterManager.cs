/*
 * Joins master monster rows (MstMonster) with owned records (TrnMonster) and library records
 * (TrnMonsterLibrary) to feed the library and owned-list screens. The unfiltered joins are kept in
 * static lists until a Reset call clears them; the filtered variants build a new list on each
 * call. The singleton also drives loading: Reload swaps in fresh loader components named by
 * LSUser_MonsterManager, and isFinishReload polls them. loadLibraryData runs a coroutine that
 * attaches the two library loaders, waits for them, clears isReloaded and then calls its callback.
 * It also holds UI part objects indexed by ui_parts, and a MasterData helper for lookups by id.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;

public class MonsterManager : Lobby_Basic<MonsterManager>
{

	#region UI parts
	/// <summary>
	/// Each member name must equal the name of a GameObject passed to AttachGameObject, and its
	/// value is that object's slot in Attaches.
	/// </summary>
	public enum ui_parts
	{
		UI_parts_item_icon = 0,
	}
	#endregion

	#region 図鑑用
	/// <summary>
	/// Built on the first JoinOfLibrary() call that finds master rows; only ResetLibraryCache in
	/// this class empties it.
	/// </summary>
	private static List<MonsterJoin> listLibrary;
	/// <summary>
	/// 図鑑用のデータのリストを取得する
	/// </summary>
	public static IEnumerable<MonsterJoin> JoinOfLibrary()
	{
		// The index is parsed as an int so that ordering is numeric: "9" sorts below "10", whereas
		// a string compare puts "10" first. An index that is not numeric throws when the sort
		// runs.
		Func<MstMonster, object> order = (MstMonster mst) => int.Parse(mst.index);
		if (listLibrary == null)
		{
			listLibrary = new List<MonsterJoin>();
		}

		// The list is rebuilt only when it is empty. If no master rows exist yet, an empty list is
		// returned and the build is tried again on the next call. Once built, later master changes
		// are not reflected until ResetLibraryCache is called.
		if (listLibrary.Count == 0 && MstMonsterCount() > 0)
		{
			var list = FindMaster(null, order, true);
			var listLib = FindTrnLib();

			foreach (var mst in list)
			{
				// Rows whose library_id is 0 are kept out of the library.
				if (mst.library_id == 0)
					continue;

				// lib stays null when no library record's index equals library_id, and the row is
				// still added, so consumers of join.lib must handle null.
				var lib = listLib.Find((TrnMonsterLibrary obj) => obj.index == mst.library_id.ToString());
				if (mst != null)
				{
					var join = new MonsterJoin();
					join.lib = lib;
					join.mst = mst;
					// This is a new TrnMonster carrying only mstId, taken from inventory_id. It is
					// not an owned record, and int.Parse throws if inventory_id is not numeric.
					join.trn = new TrnMonster() { mstId = int.Parse(mst.inventory_id) };
					listLibrary.Add(join);
				}
			}
			return listLibrary;
		}
		else
		{
			return listLibrary;
		}
	}
	/// <summary>
	/// 図鑑用のデータを絞り込んで取得する
	/// </summary>
	public static IEnumerable<MonsterJoin> JoinOfLibrary(Func<MstMonster, bool> filter, Func<MstMonster, object> order, bool isDescending = false)
	{
		// Nothing is cached here. When order is null, ordering is by numeric index, and the
		// default is ascending, unlike the cached overload, which sorts descending.
		if (order == null)
		{
			order = (MstMonster mst) => int.Parse(mst.index);
		}

		// FindMaster returns null when nothing matches, so the count is checked first and an empty
		// list is returned instead.
		if (MstMonsterCount(filter) > 0)
		{
			var list = FindMaster(filter, order, isDescending);
			var listLib = FindTrnLib();

			List<MonsterJoin> ret = new List<MonsterJoin>();
			foreach (var mst in list)
			{
				if (mst.library_id == 0)
					continue;

				var lib = listLib.Find((TrnMonsterLibrary obj) => obj.index == mst.library_id.ToString());
				if (mst != null)
				{
					var join = new MonsterJoin();
					join.lib = lib;
					join.mst = mst;
					join.trn = new TrnMonster() { mstId = int.Parse(mst.inventory_id) };
					ret.Add(join);
				}
			}
			return ret;
		}
		return new List<MonsterJoin>();
	}

	/// <summary>
	/// Clearing happens in place, so a caller still holding the earlier result sees it emptied. The
	/// next JoinOfLibrary() call rebuilds the list.
	/// </summary>
	public static void ResetLibraryCache()
	{
		if (listLibrary != null)
		{
			listLibrary.Clear();
		}
	}

	#endregion

	#region 所持一覧用
	/// <summary>
	/// Filled on the first JoinOfHaving() call that finds master rows; only ResetHavingCache in
	/// this class empties it.
	/// </summary>
	private static List<MonsterJoin> listHaving;
	/// <summary>
	/// Masterと所持一覧のデータのリストを取得する
	/// </summary>
	public static IEnumerable<MonsterJoin> JoinOfHaving()
	{
		Func<MstMonster, object> order = (MstMonster mst) => int.Parse(mst.index);
		if (listHaving == null)
		{
			listHaving = new List<MonsterJoin>();
		}

		if (listHaving.Count == 0 && MstMonsterCount() > 0)
		{
			var list = FindMaster(null, order, true);
			var listTrn = TrnMonster.GetAll().Values;

			// Results follow the enumeration order of TrnMonster.GetAll(); the sorted master list
			// is only searched, so the order lambda does not affect output order.
			foreach (var trn in listTrn)
			{
				// A master row matches when its index equals mstId as a string. Owned records with
				// no matching master row are dropped. Find scans the list linearly for each owned
				// record.
				MstMonster mst = list.Find((MstMonster obj) => obj.index == trn.mstId.ToString());

				if (mst != null)
				{
					var join = new MonsterJoin();
					join.trn = trn;
					join.mst = mst;
					listHaving.Add(join);
				}
			}
			return listHaving;
		}
		else
		{
			return listHaving;
		}
	}
	/// <summary>
	/// Masterと所持一覧のデータのリストを絞り込んで取得
	/// </summary>
	public static IEnumerable<MonsterJoin> JoinOfHaving(Func<MstMonster, bool> filter, Func<MstMonster, object> order, bool isDescending = true)
	{
		if (order == null)
		{
			order = (MstMonster mst) => int.Parse(mst.index);
		}

		// The filter decides which master rows can match, so owned records whose master row fails
		// the filter are left out.
		if (MstMonsterCount(filter) > 0)
		{
			var list = FindMaster(filter, order, isDescending);
			var listTrn = TrnMonster.GetAll().Values;

			List<MonsterJoin> ret = new List<MonsterJoin>();
			foreach (var trn in listTrn)
			{
				MstMonster mst = list.Find((MstMonster obj) => obj.index == trn.mstId.ToString());

				if (mst != null)
				{
					var join = new MonsterJoin();
					join.trn = trn;
					join.mst = mst;
					ret.Add(join);
				}
			}
			return ret;
		}
		return new List<MonsterJoin>();
	}

	public static void ResetHavingCache()
	{
		if (listHaving != null)
		{
			listHaving.Clear();
		}
	}
	#endregion

	#region Master
	/// <summary>
	/// A null filter counts every master row.
	/// </summary>
	public static int MstMonsterCount(Func<MstMonster, bool> filter = null)
	{
		if (filter == null)
		{
			filter = (MstMonster f) => true;
		}

		return MstMonster.GetAll().Values.Count(filter);
	}

	public static int TrnMonsterCount()
	{
		return TrnMonster.GetAll().Values.Count();
	}

	public static int TrnLibraryCount()
	{
		return TrnMonsterLibrary.GetAll().Values.Count();
	}

	public static MstMonster getMonster(string mstId)
	{
		// Null or empty ids log a warning and give null.
		if (String.IsNullOrEmpty(mstId))
		{
			Debug.LogWarning("null inventory: {0}", mstId);
			return null;
		}

		// An id missing from the table does not give null: the first entry in the dictionary's
		// enumeration is returned.
		if (!MstMonster.GetAll().ContainsKey(mstId))
		{
			Debug.LogWarning("empty inventory: {0}", mstId);
			return MstMonster.GetAll().ElementAt(0).Value;
		}

		// Single throws unless exactly one row has this index.
		return FindMaster(f => f.index == mstId, null).Single();
	}

	/// <summary>
	/// Masterデータを指定して取得する
	/// 例 >> FindMaster(c => c.index == "1111", c => c.index)
	/// </summary>
	public static List<MstMonster> FindMaster(Func<MstMonster, bool> filter, Func<MstMonster, object> order, bool isDescending = false)
	{
		if (filter == null)
		{
			filter = (MstMonster f) => true;
		}
		if (order == null)
		{
			order = (MstMonster f) => { return f.index; };
		}

		if (MstMonster.GetAll().Values.Where((MstMonster c) =>
		{
			return filter(c);
		}).Count() > 0)
		{
			if (isDescending)
			{
				IEnumerable<MstMonster> ret = MstMonster.GetAll().Values.Select<MstMonster, MstMonster>(c => c);
				ret = ret.Where((MstMonster c) => filter(c));
				ret = ret.OrderByDescending((MstMonster c) => order(c));
				List<MstMonster> dataList = new List<MstMonster>();
				foreach (var c in ret)
				{
					dataList.Add(c);
				}
				return dataList;
			}
			else
			{
				IEnumerable<MstMonster> ret = MstMonster.GetAll().Values.Select<MstMonster, MstMonster>(c => c);
				ret = ret.Where((MstMonster c) => filter(c));
				ret = ret.OrderBy((MstMonster c) => order(c));
				List<MstMonster> dataList = new List<MstMonster>();
				foreach (var c in ret)
				{
					dataList.Add(c);
				}
				return dataList;
			}
		}

		return null;
	}

	/// <summary>
	/// Same defaults as FindMaster, except that descending is the default here. The returned
	/// sequence is lazy: filtering and sorting run when it is enumerated, over the dictionary that
	/// GetAll returned at call time. Returns null when nothing matches.
	/// </summary>
	public static IEnumerable<KeyValuePair<string, TrnMonster>> FindTrn(Func<KeyValuePair<string, TrnMonster>, bool> filter, Func<KeyValuePair<string, TrnMonster>, object> order, bool isDescending = true)
	{
		if (filter == null)
		{
			filter = (KeyValuePair<string, TrnMonster> f) => true;
		}
		if (order == null)
		{
			order = (KeyValuePair<string, TrnMonster> f) => { return f.Value.index; };
		}

		if (TrnMonster.GetAll().Where((KeyValuePair<string, TrnMonster> c) =>
		{
			return filter(c);
		}).Count() > 0)
		{
			if (isDescending)
			{
				return TrnMonster.GetAll().Where((KeyValuePair<string, TrnMonster> c) => filter(c)).OrderByDescending((KeyValuePair<string, TrnMonster> c) => order(c)).Select<KeyValuePair<string, TrnMonster>, KeyValuePair<string, TrnMonster>>(c => c);
			}
			else
			{
				return TrnMonster.GetAll().Where((KeyValuePair<string, TrnMonster> c) => filter(c)).OrderBy((KeyValuePair<string, TrnMonster> c) => order(c)).Select<KeyValuePair<string, TrnMonster>, KeyValuePair<string, TrnMonster>>(c => c);
			}
		}

		return null;
	}

	/// <summary>
	/// Copies the values into a new list, so callers never change the dictionary's view. A null
	/// dictionary gives an empty list.
	/// </summary>
	private static List<TrnMonsterLibrary> FindTrnLib()
	{
		var dic = TrnMonsterLibrary.GetAll();
		if (dic != null)
			return new List<TrnMonsterLibrary>(dic.Values);
		return new List<TrnMonsterLibrary>();
	}

	/// <summary>
	/// Each FindTrnLib() call makes another copy, so the count check and the query work on separate
	/// snapshots. Returns null when nothing matches.
	/// </summary>
	public static List<TrnMonsterLibrary> FindTrnLib(Func<TrnMonsterLibrary, bool> filter, Func<TrnMonsterLibrary, object> order, bool isDescending = true)
	{
		if (filter == null)
		{
			filter = (TrnMonsterLibrary f) => true;
		}
		if (order == null)
		{
			order = (TrnMonsterLibrary f) => { return f.index; };
		}

		if (FindTrnLib().Where((TrnMonsterLibrary c) => filter(c)).Count() > 0)
		{
			if (isDescending)
			{
				IEnumerable<TrnMonsterLibrary> ret = FindTrnLib().Where((TrnMonsterLibrary c) => filter(c)).OrderByDescending((TrnMonsterLibrary c) => order(c)).Select<TrnMonsterLibrary, TrnMonsterLibrary>(c => c);
				List<TrnMonsterLibrary> dataList = new List<TrnMonsterLibrary>();
				foreach (var c in ret)
				{
					dataList.Add(c);
				}
				return dataList;
			}
			else
			{
				IEnumerable<TrnMonsterLibrary> ret = FindTrnLib().Where((TrnMonsterLibrary c) => filter(c)).OrderBy((TrnMonsterLibrary c) => order(c)).Select<TrnMonsterLibrary, TrnMonsterLibrary>(c => c);
				List<TrnMonsterLibrary> dataList = new List<TrnMonsterLibrary>();
				foreach (var c in ret)
				{
					dataList.Add(c);
				}
				return dataList;
			}
		}

		return null;
	}

	#endregion

	#region Load
	/// <summary>
	/// Holds the components added by the latest reload; isFinishReload checks only these.
	/// </summary>
	public List<ILoadStreamUser> loader = new List<ILoadStreamUser>();   //!< ロード管理

	private object _collection; //!< データ構造

	/// <summary>
	/// Returns the same lazily created object as collection.
	/// </summary>
	protected override ILoadStreamUserCollection<MonsterManager> getLSUserCollectionClass()
	{
		return collection as ILoadStreamUserCollection<MonsterManager>;
	}

	/// <summary>
	/// Created on first read, with gameObject set to the singleton's GameObject, which is where the
	/// reload methods add their components.
	/// </summary>
	private object collection   //DataStruct
	{
		get
		{
			if (_collection == null)
			{
				_collection = new LSUser_MonsterManager<MonsterManager>()
				{
					gameObject = getInstance().gameObject,
				};
			}
			return _collection;
		}
	}

	private void _Reload()
	{
		Debug.Log("call MonsterManager.Reload...");
		// Clearing first keeps isFinishReload from waiting on loaders from an earlier reload.
		loader.Clear();

		LSUser_MonsterManager<MonsterManager> cvsSelect = collection as LSUser_MonsterManager<MonsterManager>;

		foreach (Type type in cvsSelect.ReloadList())
		{
			Component comp = cvsSelect.gameObject.GetComponent(type);
			// The old component is destroyed immediately, so AddComponent always creates a fresh
			// loader that runs again.
			if (comp != null) DestroyImmediate(comp);
			loader.Add(cvsSelect.gameObject.AddComponent(type) as ILoadStreamUser);
		}
	}

	private void _ReloadMinimum()
	{
		Debug.Log("call MonsterManager.Reload minimum...");
		loader.Clear();

		LSUser_MonsterManager<MonsterManager> cvsSelect = collection as LSUser_MonsterManager<MonsterManager>;

		foreach (Type type in cvsSelect.MinimumReloadList())
		{
			Component comp = cvsSelect.gameObject.GetComponent(type);
			if (comp != null) DestroyImmediate(comp);
			loader.Add(cvsSelect.gameObject.AddComponent(type) as ILoadStreamUser);
		}
	}
	/// <summary>
	/// Starts true. Reload sets it to true, and only the library coroutine sets it back to false
	/// once its loaders finish.
	/// </summary>
	public bool isReloaded = true;

	public bool isFinishReload()
	{
		// All returns true on an empty list, so this is true before any reload has attached
		// loaders.
		return loader.All(c => c.isLoaded());
	}

	/// <summary>
	/// The default is the minimum reload. When no instance exists, nothing happens and isReloaded
	/// is left unchanged.
	/// </summary>
	public static void Reload(bool isNormalReload = false)
	{
		if (!getInstance())
			return;

		if (isNormalReload)
		{
			getInstance()._Reload();
		}
		else
		{
			getInstance()._ReloadMinimum();
		}
		getInstance().isReloaded = true;
	}

	[SerializeField]
	private List<ILoadStreamUser> libraryloaders;

	/// <summary>
	/// Starts the library load with an empty callback before the base post-action runs.
	/// </summary>
	public override void AutoComponentPostAction()
	{
		loadLibraryData(() => { });
		base.AutoComponentPostAction();
	}

	public override void setMessageTable()
	{
	}

	/// <summary>
	/// UIパーツのGameObjectのリスト
	/// </summary>
	public List<GameObject> Attaches = new List<GameObject>() { null, null, null };

	public void AttachGameObject(VALVORIASendMessageTelegram args)
	{
		// Enum.Parse throws unless the object's name equals a ui_parts member name. For example,
		// "UI_parts_item_icon" parses to 0 and fills Attaches[0]. A copy is parented under this
		// transform, and the source object is then destroyed.
		int attach = (int)System.Enum.Parse(typeof(ui_parts), args.gameObject.name);
		Attaches[attach] = FactoryPrefab.Create(args.gameObject, this.transform, args.gameObject.name, false);
		DestroyImmediate(args.gameObject);
	}

	/// <summary>
	/// 指定したパーツのGameObjectを取得
	/// </summary>
	public static GameObject getObject(ui_parts type)
	{
		// Indexes past the end of Attaches log a warning and give null. Otherwise each call
		// returns a new clone that the caller owns.
		if (getInstance().Attaches.Count <= (int)type)
		{
			Debug.LogWarning("getObject. missing @{0}, {1}/ {2}", type, (int)type, getInstance().Attaches.Count);
			return null;
		}

		return (GameObject)Instantiate(getInstance().Attaches.ElementAt((int)type));
	}

	/// <summary>
	/// 全てのUIパーツが確保できているときtrueを返す
	/// </summary>
	public static bool CheckAttachUIParts()
	{
		bool ret = true;

		// Only the slots named by ui_parts values are checked, so unused slots 1 and 2 never make
		// this false.
		foreach (ui_parts i in System.Enum.GetValues(typeof(ui_parts)))
		{
			if (getInstance().Attaches.ElementAt((int)i) == null)
			{
				ret = false;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Does nothing when no instance exists, and in that case the callback is never called.
	/// </summary>
	public static void loadLibraryData(Action callback)
	{
		if (getInstance())
		{
			getInstance().StartCoroutine(getInstance().loadLibraryCoroutine(callback));
		}
	}

	IEnumerator loadLibraryCoroutine(Action callback)
	{
		// The list is replaced on each run, so the wait below watches only the loaders added in
		// this run.
		libraryloaders = new List<ILoadStreamUser>();
		Type[] list = { typeof(LoadJsons_EquipLibrary), typeof(LoadJsons_TrnMonsterLibrary) };

		foreach (Type type in list)
		{
			Component comp = gameObject.GetComponent(type);
			if (comp != null) DestroyImmediate(comp);
			libraryloaders.Add(gameObject.AddComponent(type) as ILoadStreamUser);
		}

		// Yields once per frame until both loaders report loaded. If one never finishes,
		// isReloaded stays unchanged and the callback is never called.
		while (!libraryloaders.All(c => { return c.isLoaded(); }))  //ロードが終わるまで待つ
		{
			yield return true;
		}

		isReloaded = false;
		callback();

		yield break;
	}

	#endregion

	#region マスタデータ
	/// <summary>
	/// Master rows by id, for screens that show a result of any kind.
	/// </summary>
	public class MasterData
	{
		/// <summary>
		/// Each lookup goes to the shared instance for its row type. GetMstTelmerio goes through
		/// getMonster, so it has the same fallback to the first master row for unknown ids.
		/// </summary>
		public MstEvolutionMaterial GetMstEvolutionMaterial(string mstId)
		{
			return ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance().Get(mstId);
		}

		public WeaponStatus GetWeaponStatus(string mstId)
		{
			return ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(mstId);
		}

		public MstItem GetMstItem(string mstId)
		{
			return ILoadJsonUserDefault<MstItem>.GetInstance().Get(mstId);
		}

		public MstMonster GetMstTelmerio(string mstId)
		{
			return getMonster(mstId);
		}
	}

	/// <summary>
	/// One shared instance is created with the type and handed out by getMasterData.
	/// </summary>
	private static readonly MasterData masterData = new MasterData();

	public static MasterData getMasterData()
	{
		return masterData;
	}
	#endregion
}
