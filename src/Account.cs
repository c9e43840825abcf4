using System;
using System.Collections.Generic;

/// <summary>
/// The player's account on this device: the login (gameuser_id, password) kept in its own save
/// (version SAVEGAME_ACCOUNT), the session of the current login, and the tutorial progress.
/// The tutorial runs name entry, the skip prompt, battle 1, the home steps (container, lab),
/// then battle 2; each Is* flag is true while that part is the one to do.
/// </summary>
public static class Account
{
	/// <summary>
	/// Recorded tutorial steps, in the order they are reached.
	/// </summary>
	public enum TutorialStep
	{
		TutorialSkip,
		PlayProlog,
		EndBattleTutorial_1,
		BattleContainerOpen,
		BattleContainerUnLock,
		LabTelmerioLevelup,
		LabTelmerioPartsSet,
		FinishTutorial,
	}

	[Serializable]
	public class Savedata : ISavedata
	{
		public string gameuser_id;
		public string password;
		public bool tutorial;
		public List<string> tutorial_steps = new List<string>();
	}

	static readonly string SAVE_KEY = "Account";

	static SaveGame save;
	static Savedata data;
	static LoginCheckparams param;
	static LoginSessionParams session = new LoginSessionParams();

	/// <summary>
	/// Result of the last account creation, kept for the login that follows it.
	/// </summary>
	public static LoginCheckparams createTmp;

	/// <summary>
	/// Set when the tutorial is finished; the next login check downloads the packages first.
	/// </summary>
	public static bool GetTutorialClear { get; set; }

	/// <summary>
	/// The login and session sent with every call.
	/// </summary>
	public static LoginCheckparams Param
	{
		get
		{
			load();
			return param;
		}
	}

	public static bool isAccount { get { return !string.IsNullOrEmpty(Param.gameuser_id); } }

	public static bool isLogin { get { return !string.IsNullOrEmpty(Param.session_id); } }

	/// <summary>
	/// Reads the saved account once, when saving is possible.
	/// </summary>
	static void load()
	{
		if (param != null)
		{
			return;
		}
		param = new LoginCheckparams();
		data = new Savedata();
		if (LoaderSetting.instance != null && !LoaderSetting.SET_USE_ACCOUNT_MEMORY && LoaderSetting_Method.urltarget_instance)
		{
			save = new SaveGame(SAVE_KEY, LoaderSetting.instance.SAVEGAME_ACCOUNT);
			data = save.Read<Savedata>() ?? new Savedata();
		}
		param.gameuser_id = data.gameuser_id;
		param.password = data.password;
		param.tutorial = data.tutorial;
	}

	static void store()
	{
		load();
		data.gameuser_id = param.gameuser_id;
		data.password = param.password;
		data.tutorial = param.tutorial;
		if (save != null)
		{
			save.Store(data);
		}
	}

	/// <summary>
	/// Takes a server's account reply (creation or login): the login, the session and the
	/// tutorial flag. A reply with a session_id logs in.
	/// </summary>
	public static void Activate(LoginCheckparams p)
	{
		if (p == null)
		{
			return;
		}
		load();
		if (!string.IsNullOrEmpty(p.gameuser_id)) param.gameuser_id = p.gameuser_id;
		if (!string.IsNullOrEmpty(p.password)) param.password = p.password;
		session.Set(p);
		session.JoinLoginCheckParams(param);
		param.tutorial = p.tutorial;
		store();
	}

	/// <summary>
	/// Logs out: the session is dropped, the login kept.
	/// </summary>
	public static void clearSession()
	{
		load();
		session = new LoginSessionParams();
		session.JoinLoginCheckParams(param);
	}

	/// <summary>
	/// Erases everything saved on this device (the save root is moved aside) and the account.
	/// </summary>
	public static void DeleteAll()
	{
		load();
		if (save != null)
		{
			save.DeleteAll();
		}
		save = null;
		param = null;
		data = null;
		createTmp = null;
		session = new LoginSessionParams();
		GetTutorialClear = false;
	}

	/// <summary>
	/// Makes this device another account's (a takeover or an ID connect): its id, without the
	/// password, session and tutorial steps of the last one; its next login gives the rest.
	/// </summary>
	public static void TakeOver(string gameuser_id)
	{
		load();
		param.gameuser_id = gameuser_id;
		param.password = null;
		data.tutorial_steps.Clear();
		clearSession();
		store();
	}

	/// <summary>
	/// The account's save keeps nothing of the profile.
	/// </summary>
	public static void SaveOwnerProfile(UserProfile profile)
	{
	}

	#region Tutorial
	public static bool IsTutorial { get { return isAccount && Param.tutorial; } }

	static bool isDone(TutorialStep step)
	{
		load();
		return data.tutorial_steps.Contains(step.ToString());
	}

	public static void AddTutorialStep(TutorialStep step)
	{
		AddTutorialStep(step.ToString());
	}

	/// <summary>
	/// Records a step or a cleared guide code; each is kept once.
	/// </summary>
	public static void AddTutorialStep(string step)
	{
		load();
		if (string.IsNullOrEmpty(step) || data.tutorial_steps.Contains(step))
		{
			return;
		}
		data.tutorial_steps.Add(step);
		store();
	}

	public static void FinishTutorial(bool finish)
	{
		load();
		param.tutorial = !finish;
		GetTutorialClear = finish;
		store();
	}

	/// <summary>
	/// No step recorded yet: the player still has to name the account.
	/// </summary>
	public static bool IsNameModify { get { return IsTutorial && data.tutorial_steps.Count == 0; } }

	public static bool IsTutorialSkip { get { return IsTutorial && !isDone(TutorialStep.TutorialSkip); } }

	public static bool IsEndBattleTutorial_1 { get { return IsTutorial && !isDone(TutorialStep.EndBattleTutorial_1); } }

	/// <summary>
	/// Battle 1 is over and the tutorial not finished: the home steps and battle 2.
	/// </summary>
	public static bool IsHomeTutorial { get { return IsTutorial && isDone(TutorialStep.EndBattleTutorial_1) && !isDone(TutorialStep.FinishTutorial); } }

	/// <summary>
	/// The home steps are done: battle 2 is the one to do.
	/// </summary>
	public static bool IsEndBattleTutorial_2 { get { return IsHomeTutorial && isDone(TutorialStep.LabTelmerioPartsSet); } }

	public static bool IsBattleContainer { get { return IsHomeTutorial && !isDone(TutorialStep.BattleContainerOpen); } }

	public static bool IsBattleContainerUnLock { get { return IsHomeTutorial && isDone(TutorialStep.BattleContainerOpen) && !isDone(TutorialStep.BattleContainerUnLock); } }

	public static bool IsLabTelmerioLevelup { get { return IsHomeTutorial && isDone(TutorialStep.BattleContainerUnLock) && !isDone(TutorialStep.LabTelmerioLevelup); } }

	public static bool IsLabTelmerioPartsSet { get { return IsHomeTutorial && isDone(TutorialStep.LabTelmerioLevelup) && !isDone(TutorialStep.LabTelmerioPartsSet); } }

	/// <summary>
	/// The lab steps are done: battle 2 is set up next.
	/// </summary>
	public static bool IsBattleSetting { get { return IsEndBattleTutorial_2; } }
	#endregion
}
