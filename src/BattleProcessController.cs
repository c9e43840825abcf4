/*
 * Runs the battle as a sequence of steps indexed by the BattleProcessStep enum, with at most one
 * BattleProcessItem registered per step. Each frame Update executes the current item; a coroutine
 * item ends when its enumerator runs out, and if it was registered with auto-next the controller
 * moves on to the next registered index. SetProcess switches steps and skips empty slots. It runs
 * the BattleError item instead while the member database reports an error, and on an online host
 * it broadcasts the new index. Other devices apply that index through InternalCallback_ReceiveData
 * once InitializeReceiveData has hooked it up. Registration only works after Awake has created the
 * step list.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// バトル進行を管理するコントローラー.
/// </summary>
public class BattleProcessController : SingletonByMonoBehaviour<BattleProcessController>
{
	#region UnityEditor

	/// <summary>進行状況.</summary>
    [SerializeField]
    BattleProcessStep _Process = default(BattleProcessStep);

	#endregion
	
	#region Local object type

	/// <summary>
	/// バトル進行を扱うアイテム.
	/// </summary>
    [Serializable]
    public class BattleProcessItem
    {
		#region Public method

		/// <summary>進行終了.</summary>
        public bool EndProcess { 
            get { return _EndProcess; }
        }
		/// <summary>自動的に次の進行に進むかどうか.</summary>
        public bool AutoNextProcess {
            get { return _AutoNextProcess; }
        }

		/// <summary>
		/// Batlle process item constructor.
		/// </summary>
		/// <param name="autoNext">If set to <c>true</c>, auto next.</param>
        public BattleProcessItem(bool autoNext){
            // A new item is unfinished; only a coroutine item that runs to its end sets the flag,
            // and an item built from an Action never does.
            _EndProcess = false;
            _AutoNextProcess = autoNext;
        }

		/// <summary>
		/// Waits for seconds coroutine.
		/// </summary>
		/// <returns>The for seconds coroutine.</returns>
		/// <param name="waitForSeconds">Wait for seconds.</param>
		private IEnumerator WaitForSecondsCoroutine(WaitForSeconds waitForSeconds) {
            // Reads the delay of the yielded WaitForSeconds from its non-public field through
            // reflection, so the nested wait keeps the same duration while this class steps it by
            // hand.
            FieldInfo accessor = typeof(WaitForSeconds).GetField("m_Seconds", BindingFlags.GetField | BindingFlags.NonPublic | BindingFlags.Instance);
            float seconds = (float)accessor.GetValue(waitForSeconds);

			// Time is measured with the wall clock rather than Unity's Time, so time scale has no
			// effect, and it is checked once per frame. For example, 0.5 seconds at 60 fps ends
			// after about 30 frames, possibly one frame late.
			DateTimeOffset startTime = DateTimeOffset.UtcNow;
            do {
                yield return null;
                double elapsed = (DateTimeOffset.UtcNow - startTime).TotalSeconds;
                if (elapsed >= seconds) {
                    break;
                }
            } while (true);
            yield break;
        }

		/// <summary>
		/// Initialzie this instance.
		/// </summary>
        public void Initialzie() {
            // Called each time the step becomes current, so a coroutine step starts over from a
            // fresh call to its factory instead of resuming the old enumerator.
            _EndProcess = false;
            _UpdateCoroutine = null;
        }

		/// <summary>
		/// Sets the update callback.
		/// </summary>
		/// <param name="update">Update.</param>
        public void SetUpdateCallback(Func<IEnumerator> update) {
            // A null argument leaves the item as it is, which lets the registration helper call
            // both overloads and keep only the non-null callback.
            if (update == null) {
                return;
            }

            // Setting a coroutine factory drops any Action, because Execute runs an Action in
            // preference to a coroutine.
            if (_Update != null) {
                _Update = null;
            }

            _CreateCoroutineDelegate = update;
        }

		/// <summary>
		/// Sets the update callback.
		/// </summary>
		/// <param name="update">Update.</param>
        public void SetUpdateCallback(Action update) {
            if (update == null) {
                return;
            }

            // Setting an Action drops a running enumerator but keeps the factory; the Action still
            // takes priority in Execute.
            if (_UpdateCoroutine != null) {
                _UpdateCoroutine = null;
            }

            _Update = update;
        }

		/// <summary>
		/// Execute this instance.
		/// </summary>
        public void Execute() {
            if (_EndProcess) {
                return;
            }
            
            // An Action runs once per frame for as long as its step is current and never finishes,
            // so leaving that step needs an explicit SetProcess.
            if (_Update != null) {
                _Update();
                return;
            }

            // The enumerator is created lazily on the first Execute after Initialzie.
            if (_CreateCoroutineDelegate != null && _UpdateCoroutine == null) {
                _UpdateCoroutine = _CreateCoroutineDelegate();
            }

            if (_UpdateCoroutine != null) {
                // While a child item exists the parent coroutine is paused. The frame in which the
                // child finishes is spent clearing it, so the parent resumes on the following
                // frame.
                if (_SubProcess != null) {
                    _SubProcess.Execute();
                    if (_SubProcess.EndProcess) {
                        _SubProcess = null;
                    }
                    return;
                } 

                if (_UpdateCoroutine.MoveNext()) {
                    object current = _UpdateCoroutine.Current;
                    // Yielding WaitForSeconds or another IEnumerator starts a child item stepped
                    // by this same method, so nesting can go to any depth. Any other yielded
                    // value, null included, simply waits one frame.
                    if (current is WaitForSeconds) {
                        _SubProcess = new BattleProcessItem(false);
                        _SubProcess._UpdateCoroutine = WaitForSecondsCoroutine((WaitForSeconds)current);
                    } else if (current is IEnumerator) {
                        _SubProcess = new BattleProcessItem(false);
                        _SubProcess._UpdateCoroutine = current as IEnumerator;
                    }
                } else {
                    // Coroutine exhausted: the item now reports ended, which Update checks before
                    // deciding on auto-next.
                    _EndProcess = true;
                    _UpdateCoroutine = null;
                }
                return;
            }
        }

		#endregion
		
        private Func<IEnumerator> _CreateCoroutineDelegate;
        private bool _EndProcess;
		private Action _Update;
        private IEnumerator _UpdateCoroutine;
        /// <summary>
        /// Child item for a nested wait or enumerator; null whenever the parent coroutine itself
        /// should be advanced.
        /// </summary>
        private BattleProcessItem _SubProcess;
        private bool _AutoNextProcess;
    }

	#endregion

	#region Public property and method

	/// <summary>進行状況.</summary>
    public BattleProcessStep Step { 
        get { return _Process; }
    }

	/// <summary>
	/// 進行フローを未登録で進めようとした場合に実行する処理.
	/// </summary>
    public Action UnprocessedException {
        set {
            // Invoked by Update when the current item throws, before the exception is logged; it
            // may stay null.
            _UnprocessedException = value;
        }
    }
	/// <summary>バトルメイン状態.</summary>
    public static bool IsBattleMain {
        get { return CheckProcess(BattleProcessStep.BattleMain); }
    }

	/// <summary>バトル終了状態.</summary>
	public static bool IsBattleFinish {
        get { 
            if (Instance == null) {
                return false;
            }
            // Every step at or past BattleFinish counts as finished, which depends on the enum
            // order.
            return (int)Instance._Process >= (int)BattleProcessStep.BattleFinish;
        }
    }

	/// <summary>
	/// 内部コールバック: 他端末からのデータ受け取り.
	/// </summary>
	/// <param name="parameters">Parameters.</param>
    private void InternalCallback_ReceiveData(string[] parameters) {
        // parameters[1] holds the step index sent by a host's SetProcess. Arrays shorter than two,
        // non-numeric text and indices outside the step list are logged and dropped.
        if (parameters.Length < 2) {
            PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, "内部データに欠損があります。 Data:" + parameters.ToStringFull());
            return;
        }
        int step = -1;
        try {
            step = int.Parse(parameters[1]);
        } catch (Exception e) {
            PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Exception, e);
            return;
        }
        if (step < 0 || step >= _ProcessList.Length) {
            PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, "内部データに欠損があります。 Data:" + parameters.ToStringFull());
            return;
        }
        
        // Uses the synchronising overload, so a device that is itself an online host sends the
        // index on again.
        SetProcess(step);
    }
	
	/// <summary>
	/// 内部コール: 進行状況を登録.
	/// </summary>
	/// <param name="step">進行.</param>
	/// <param name="process">処理.</param>
	/// <param name="createCoroutine">Create coroutine.</param>
	/// <param name="autoNext">If set to <c>true</c>, auto next.</param>
	private void InternalCall_RegisterProcess(BattleProcessStep step, Action process, Func<IEnumerator> createCoroutine, bool autoNext) {
		// The enum value is the slot index, and registering the same step again replaces the
		// earlier item.
		int index = (int)step;
        if (_ProcessList.Length <= index) {
            Debug.LogException(new ArgumentOutOfRangeException("_ProcessList"));
            return;
        }
        BattleProcessItem item = new BattleProcessItem(autoNext);
        // The public overloads pass at most one non-null callback, and SetUpdateCallback ignores
        // the null one.
        item.SetUpdateCallback(process);
        item.SetUpdateCallback(createCoroutine);
        _ProcessList[index] = item;
    }

	/// <summary>
	/// 起動時に呼ばれる処理.
	/// </summary>
    protected override void Awake() {
        base.Awake();

        // One slot per enum value below ProcessMax; unregistered slots stay null, and SetProcess
        // skips them.
        _ProcessList = new BattleProcessItem[(int)BattleProcessStep.ProcessMax];

        // Wait gets no callback, so while it is current it does nothing and never ends.
        RegisterProcess(BattleProcessStep.Wait);
    }

	/// <summary>
	/// 毎フレーム呼ばれる処理.
	/// </summary>
    private void Update () {
        // Nothing runs until SetProcess makes an item current. Since _ProcessIndex starts at 0,
        // SetProcess(0) returns early until some other index has been set.
        if (_CurrentProcess == null) {
            return;
        }

        // A finished item without auto-next stays current but idle until a new step is set.
        if (_CurrentProcess.EndProcess) {
            return;
        }

        try {
            _CurrentProcess.Execute();

            // NextProcess moves by index and skips empty slots; for example, at index 3 with slot
            // 4 empty and slot 5 registered, step 5 becomes current.
            if (_CurrentProcess.EndProcess && _CurrentProcess.AutoNextProcess) {
                NextProcess();
            }

        } catch (Exception ex) {
            // The current item is left unchanged, so its Execute runs again on the next frame.
            if (_UnprocessedException != null) {
                _UnprocessedException();
            }
            Debug.LogException(ex);
        }
    }

	/// <summary>
	/// 他端末からのデータ受け取り初期化.
	/// </summary>
    public void InitializeReceiveData() {
        if (PhotonController.Instance == null) {
            return;
        }

        // Sends BattleProcess sync data to InternalCallback_ReceiveData; does nothing when there
        // is no PhotonController instance.
        PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.BattleProcess, InternalCallback_ReceiveData);
    }

	/// <summary>
	/// 進行状況を受け取る.
	/// </summary>
	/// <param name="step">企画.</param>
	/// <param name="process">アクション.</param>
    public void RegisterProcess(BattleProcessStep step, Action process) {
		// Auto-next is passed as true, but an Action item never finishes, so Update never advances
		// past it.
		InternalCall_RegisterProcess(step, process, null, true);
    }
	
	/// <summary>
	/// 進行状況を受け取る.
	/// </summary>
	/// <param name="step">企画.</param>
    public void RegisterProcess(BattleProcessStep step) {
	InternalCall_RegisterProcess(step, null, null, true);
    }

	/// <summary>
	/// 進行状況を受け取る.
	/// </summary>
	/// <param name="step">企画.</param>
	/// <param name="process">アクション.</param>
	/// <param name="autoNext">If set to <c>true</c>, auto next.</param>
    public void RegisterProcess(BattleProcessStep step, Func<IEnumerator> process, bool autoNext) {
        InternalCall_RegisterProcess(step, null, process, autoNext);
    }

	/// <summary>
	/// 進行状況を変更.
	/// </summary>
	/// <param name="step">進行.</param>
	public void SetProcess(BattleProcessStep step) {
        if (_Process == step) {
            return;
        }
        // _Process is written before the int overload runs, so it holds the requested step even
        // when that overload returns early because the index is unchanged.
        _Process = step;

        int index = (int)step;
		SetProcess(index);
    }

	/// <summary>
	/// 進行状況を変更.
	/// </summary>
	/// <param name="step">進行.</param>
    public void SetProcess(int step) {
        // Requesting the current index again does not restart its item, and negative indices are
        // ignored.
        if (_ProcessIndex == step) {
            return;
        }

        if (step < 0) {
            return;
        }

        // While the member database is in its error state, the BattleError item runs instead.
        // _ProcessIndex and _Process still record the requested step, so NextProcess counts on
        // from that step.
        if (BattleSystemManager.HasInstance() 
            && BattleSystemManager.Instance.MemberDatabase.Progress == BattleMemberDatabase.MemberProgress.Error) {
            _CurrentProcess = _ProcessList[(int)BattleProcessStep.BattleError];
            _CurrentProcess.Initialzie();
            _ProcessIndex = step;
            _Process = (BattleProcessStep)step;
            return;
        }

        // Indices at or past the list length change nothing, so NextProcess after the last slot
        // leaves the current item in place.
        if (_ProcessList.Length > step) {
            // An empty slot recurses to the next index, so the broadcast below is sent only for
            // the step finally chosen.
            if (_ProcessList[step] == null) {
                SetProcess(step + 1);
                return;
            }
            _CurrentProcess = _ProcessList[step];
            _CurrentProcess.Initialzie();
            _ProcessIndex = step;
            _Process = (BattleProcessStep)step;
			// Only an online host sends the index, as decimal text; receivers apply it in
			// InternalCallback_ReceiveData.
			if (PhotonController.IsOnline && PhotonController.IsHost) {            
				PhotonController.Instance.SendSyncData(PhotonSyncDataType.BattleProcess, step.ToString());
			}

            if (_CurrentProcess == null) {
                SetProcess(++step);
                return;
            }
        }
    }

	/// <summary>
	/// 進行状況を変更、同期を取らずに変更.
	/// </summary>
	/// <param name="step">進行.</param>
    public void SetProcessNotSync(BattleProcessStep step) {
        if (_Process == step) {
            return;
        }
        _Process = step;

        int index = (int)step;
		SetProcessNotSync(index);

    }

	/// <summary>
	/// 進行状況を変更、同期を取らずに変更.
	/// </summary>
	/// <param name="step">進行.</param>
    public void SetProcessNotSync(int step) {
        // Unlike SetProcess(int), there is no error-state redirect, and nothing is broadcast.
        if (_ProcessIndex == step) {
            return;
        }

        if (step < 0) {
            return;
        }

			// Skips empty slots and ignores out-of-range indices in the same way as
			// SetProcess(int).
			if (_ProcessList.Length > step) {
				if (_ProcessList [step] == null) {
					SetProcessNotSync (step + 1);
					return;
				}
				_CurrentProcess = _ProcessList [step];
				_CurrentProcess.Initialzie ();
				_ProcessIndex = step;
				_Process = (BattleProcessStep)step;

				
				if (_CurrentProcess == null) {
					SetProcess (++step);
					return;
				}
			}
    }

	/// <summary>
	/// 次の進行状況に移行.
	/// </summary>
	public void NextProcess() {
        // Advances by integer index, so step order follows the declaration order of
        // BattleProcessStep.
        SetProcess(_ProcessIndex + 1);
    }

	/// <summary>
	/// 進行チェック.
	/// </summary>
	/// <returns><c>true</c>, if process was checked, <c>false</c> otherwise.</returns>
	/// <param name="step">Step.</param>
	public static bool CheckProcess(BattleProcessStep step) {
        if (!HasInstance()) {
            return false;
        }
        // Exact match only; false when there is no instance.
        return Instance._Process == step;
    }

	/// <summary>
	/// 次の進行状況にいるかどうか.
	/// </summary>
	/// <returns><c>true</c>, if finish process was checked, <c>false</c> otherwise.</returns>
	/// <param name="step">Step.</param>
	public static bool CheckFinishProcess(BattleProcessStep step){
        if (!HasInstance()) {
            return false;
        }
        // Compares enum values, so this is true once the current step comes after step in
        // declaration order.
        return Instance._Process > step;
    }

	#endregion
	#region Private field

    /// <summary>
    /// Slot index of the current step in _ProcessList; starts at 0.
    /// </summary>
    private int _ProcessIndex;
    private BattleProcessItem[] _ProcessList;
    private BattleProcessItem _CurrentProcess;
    private Action _UnprocessedException;

	#endregion
}
