/*
 * Drives a battle camera through a rig of helper handles. Initialize builds the handles, and
 * executeStyle tweens them toward the positions and rotation a CameraSetting describes, then
 * applies field of view, render settings, time scale and trigger actions.
 * attachTransformLateUpdate makes the root follow the character and the target follow the focus
 * object once their own tweens have finished. It then eases the symbol toward the anchor, aims it
 * at the target, runs the optional wall/switch pass, and copies the symbol's pose onto the camera.
 * A moveFlags table tracks each handle's tween state. Reset rebuilds that table, and it must run
 * before any tween call indexes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class CameraEntity_Default: ICameraEntity
{
	/// <summary>
	/// Cached Transforms of the handles and followed objects, filled by setTransform; a GameObject
	/// that is null keeps whatever Transform was cached before.
	/// </summary>
	[SerializeField]    private Transform c_camera_symbol_transform;
	[SerializeField]    private Transform c_root_transform;
	[SerializeField]    private Transform c_rootanchor_transform;
	[SerializeField]    private Transform c_anchor_transform;
	[SerializeField]    private Transform c_target_transform;
	[SerializeField]    private Transform rootObject_transform;
	[SerializeField]    private Transform focusObject_transform;
	
	public string camera_setting_log;

	public string   camera_setting_log2;
	/// <summary>
	/// Handle kinds. Each name becomes part of a handle's GameObject name through getHundleName,
	/// and isShakeThis matches setting.shake_target against those names.
	/// </summary>
	public enum camera_hundles
	{
		camera_symbol,
		root,
		rootrotate,
		rootanchor,
		target,
		anchor,
	}
	public enum CameraOrder
	{
		awake_stage,
		awake_enemy,
		awake_player,
		awake_player_enemy,
		turn_change,
		touch_input,
		touch_input_end,
		attack_ready_tapmove,
		simple_move,
		attack_default,
		attack_ready,
		attack_enemy,
		onWall,
		result_loop,
		result_finishmove,
		result_victory,
		result_window,
		wave_start,
		wave_transition_ready,
		wave_transition,
		wave_clear,
		skill_select,
		skill_triggered_production,
		skill_triggered_production_enemy,
		skill_ready,
		skill_default,
		no_target,
		comboskill_excute,
		key_enemy,
		key_enemy_death,
		key_enemy_angly,
		key_enemy_down,
		shake_oneshot,
		test_cam,
		republic_cam,
		empire_cam,
		bigzoids_production_friend,
		bigzoids_production_enemy,
		breaktower_friend,
		breaktower_enemy,
		map_view,
		result_win,
		result_lose,
		breakbase_friend,
		breakbase_enemy
	}
	public bool useSmoothCamera;
	public bool systemuse_SmoothCamera;
	/// <summary>
	/// Uses the quest menu's current camera type as an index into the develop settings' switch
	/// array. Returns null when either the quest menu instance or the develop settings are absent.
	/// </summary>
	public BattleCameraSwitchSetting battleCameraSwitch
	{
		get{
			if((LocationEntityBase<QuestMainMenu>.getInstance() && DevelopPlayerSettings.instance)){
				return DevelopPlayerSettings.instance.battleCameraSwitchSettings[(int)LocationEntityBase<QuestMainMenu>.getInstance().current_camera_type];
			}
			return null;
		}
	}
	
	/// <summary>
	/// Re-reads the Transform of every handle and followed object. It runs on attach and again in
	/// executeStyle, because the objects may have changed before a style is applied.
	/// </summary>
	private void setTransform(){
		if((bool)c_camera_symbol){ c_camera_symbol_transform = c_camera_symbol.transform; }
		if((bool)c_target)       { c_target_transform = c_target.transform; }
		if((bool)c_root)         { c_root_transform = c_root.transform; }
		if((bool)rootObject)     { rootObject_transform = rootObject.transform; }
		if((bool)c_anchor)       { c_anchor_transform = c_anchor.transform; }
		if((bool)c_rootanchor)   { c_rootanchor_transform = c_rootanchor.transform; }
		if((bool)focusObject)    { focusObject_transform = focusObject.transform; }
	}

	[SerializeField]
	private  lastForPlayRotateSetting mlastForPlayRotateSetting;
	
	/// <summary>
	/// Record of the arguments of the latest forPlayRotate call; forPlayRotate overwrites it on
	/// each call and reads the tween parameters back from it.
	/// </summary>
	[Serializable]
	public class lastForPlayRotateSetting
	{
		public GameObject	moveTarget;
		public Vector3    add;
		public bool		isLocal;
		public float      time;
		public string     easetype;
		public iTween.LoopType loopType;
	}
	/// <summary>
	/// Fraction of the symbol-to-anchor gap closed per update in smooth mode. With no setting, or a
	/// setting value of zero or less, the 0.05 default is used.
	/// </summary>
	public float position_rate_default = 0.05f;
	public float position_rate
	{
		get{
			return setting != null && setting.position_rate > 0.0 ? (float)setting.position_rate : position_rate_default;
		}
	}
	public bool isSmoothCamera
	{
		get{
			return useSmoothCamera || systemuse_SmoothCamera;
		}
	}
	
	/// <summary>
	/// Trace written by onUpdate and attachTransformLateUpdate. Each pointN flag is set true when
	/// its branch is reached and is never set back to false. The string fields hold "empty" when
	/// the handle has no moveFlags entry.
	/// </summary>
	[Serializable]
	public class AttachTransformUpdateLog{
		public bool     point0;
		public bool     point1;
		public bool     point2;
		public bool     point3;
		public bool     point4;
		public bool     point5;
		public string   c_root_rotate_isFinish;
		public string   c_root_isFinish;
		public string   c_root_isMoving;
		public string   c_target_isFinish;
		public bool     isPosition;

		public GameObject rootObject;
		public GameObject focusObject;
		public GameObject c_target;
		public GameObject c_anchor;
	}
	[SerializeField]
	private AttachTransformUpdateLog attachTransformUpdateLog = new AttachTransformUpdateLog();

	/// <summary>
	/// Tween state of one handle: neither start nor end means ready, start alone means moving, and
	/// both mean finished. end without start matches none of the three. init is set separately by
	/// executeStyle's root callback. The raw values are readable only through these derived
	/// properties.
	/// </summary>
	private class MoveFlag
	{
		public bool isReady { get { return !start && !end; } }
		public bool isInit { get { return init; } }
		public bool isMoving { get { return start && !end; } }
		public bool isFinish { get { return start && end; } }
		public bool init { private get; set; }
		public bool start { private get; set; }
		public bool end { private get; set; }
	}
	private  Dictionary<GameObject, MoveFlag> moveFlags = new Dictionary<GameObject, MoveFlag>();
	/// <summary>
	/// Never-started flag used when a handle has no entry, so lookups in onUpdate report "not
	/// finished" instead of throwing.
	/// </summary>
	private  MoveFlag moveFlagBlank = new MoveFlag();
	/// <summary>
	/// True while at least one handle is between start and end. Handles that were never started, or
	/// that have finished, do not count.
	/// </summary>
	public  bool isTweenMoving{
		get{
			return (from c in moveFlags where c.Value.isMoving select c).Count() > 0;
		}
	}
	
	/// <summary>
	/// Removes the target and anchor handles created by Initialize before the base cleanup runs.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if(c_anchor != null)    Destroy(c_anchor);
		if(c_target != null)    Destroy(c_target);
		base.OnDestroy();
	}

	protected override void attachTransformUpdate(){
		setTransform();
	}
	

	/// <summary>
	/// Per-frame follow step, run before the wall pass. A handle follows its source object only
	/// after its own tween has finished, so a tween in progress is not overwritten.
	/// </summary>
	void onUpdate(){
		// The blank flag is used when c_target is null or the rotate handle has no entry. Its
		// isFinish is false, so in that case only rootRotateLink can copy the character's
		// rotation.
		MoveFlag c_root_rotate_flags = (c_target != null && moveFlags.ContainsKey(c_root_rotate)) ? moveFlags[c_root_rotate] : moveFlagBlank;
		attachTransformUpdateLog.c_root_rotate_isFinish = moveFlags.ContainsKey(c_root_rotate) == false ? "empty" : moveFlags[c_root_rotate].isFinish.ToString();
		
		if(rootObject != null){
			// The root copies the character's rotation once the root-rotate tween has finished, or
			// every frame when rootRotateLink is set; lockRotation blocks both.
			if(c_root_rotate_flags.isFinish || setting.rootRotateLink){
				attachTransformUpdateLog.point0 = true;
				if(!setting.lockRotation){ c_root_transform.rotation = rootObject_transform.rotation; }
			}
		}

		// While the root's own tween is moving, the branch below only logs. After that tween
		// finishes, the root is placed on the character every frame unless lockPosition is set.
		MoveFlag c_root_flags = (c_target != null && moveFlags.ContainsKey(c_root)) ? moveFlags[c_root] : moveFlagBlank;
		// ルートtransformはrootObject（キャラクター位置）に沿わせる
		if(rootObject != null && c_root_flags.isFinish){
			attachTransformUpdateLog.point1 = true;
			attachTransformUpdateLog.c_root_isFinish = moveFlags.ContainsKey(c_root) == false ? "empty" : moveFlags[c_root].isFinish.ToString();
			if(!setting.lockPosition){ c_root_transform.position = rootObject_transform.position; }
		}else if(rootObject != null && c_root_flags.isMoving){
			attachTransformUpdateLog.point2 = true;
			attachTransformUpdateLog.c_root_isMoving = moveFlags.ContainsKey(c_root) == false ? "empty" : moveFlags[c_root].isMoving.ToString();
		}
		// After the target's tween finishes, the target follows the focus object at offset
		// target_pos and copies its rotation. For example, focus at (2,0,5) with target_pos
		// (0,1.5,0) puts the target at (2,1.5,5).
		MoveFlag c_target_flags = (c_target != null && moveFlags.ContainsKey(c_target)) ? moveFlags[c_target] : moveFlagBlank;
		if(focusObject != null && c_target_flags.isFinish){
			attachTransformUpdateLog.point3 = true;
			attachTransformUpdateLog.c_target_isFinish = moveFlags.ContainsKey(c_target) == false ? "empty" : moveFlags[c_target].isFinish.ToString();

			// フォーカスポイントを追従させる
			c_target_transform.position = focusObject_transform.position + setting.target_pos;
			c_target_transform.rotation = focusObject_transform.rotation;
		}

		// Smooth mode moves the symbol a fixed fraction of the gap on each call. With
		// position_rate 0.05 and the anchor 10 units away, the symbol steps 0.5 units, leaving a
		// gap of 9.5. Once the gap is at or below position_rate, or smoothing is off, the symbol
		// snaps onto the anchor.
		Vector3 symbol_diff = c_camera_symbol_transform.position - c_anchor_transform.position;
		bool isSmoothMove = isSmoothCamera && symbol_diff.magnitude > position_rate;
		c_camera_symbol_transform.position = isSmoothMove ? c_camera_symbol_transform.position - symbol_diff * position_rate : c_anchor_transform.position;
		// While smoothing, the symbol aims at the target from its own position; once snapped, the
		// anchor-to-target direction is the same aim. camera_rotate_vector is then added as an
		// Euler offset.
		c_camera_symbol_transform.rotation = isSmoothMove ? lookRotation(c_target, c_camera_symbol) : lookRotation(c_target, c_anchor);
		c_camera_symbol_transform.eulerAngles += setting.camera_rotate_vector;
		attachTransformUpdateLog.isPosition = isSmoothMove;
	}
	
	/// <summary>
	/// The wall pass runs only when both the global collision switch in the develop settings and
	/// the current setting's camera_collision are on.
	/// </summary>
	void onLateUpdate(){
		if(DevelopPlayerSettings.instance.battleCameraSetting.USE_CAMERA_COLLIGION){
			if(setting.camera_collision){
				onWallUpdate(c_camera_symbol_transform);
			}
		}
	}
	
	/// <summary>
	/// Order matters here. Follow and smoothing run first, then the wall/switch pass may override
	/// the symbol's pose, and only then is that final pose copied to the camera.
	/// </summary>
	protected override void attachTransformLateUpdate(){
		onUpdate();
		onLateUpdate();
		if(c_camera_symbol != null){ 
			Transform camera_transform = camera.transform;
			attachTransformUpdateLog.point4 = true;

			// カメラをシンボル追従させる
			camera_transform.position = c_camera_symbol_transform.position;
			camera_transform.rotation = c_camera_symbol_transform.rotation;
		}
	}

	
	/// <summary>
	/// Creates a handle under parent: a sphere with its collider removed when create_primitive is
	/// true, otherwise an empty object. It is named through getHundleName so that isShakeThis can
	/// find it by name.
	/// </summary>
	private GameObject createCameraAnchor(GameObject parent, camera_hundles index, bool create_primitive){
		GameObject newObject;
		if(create_primitive){
			newObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			Destroy(newObject.GetComponent<SphereCollider>());
		}else{
			newObject = new GameObject();
		}
		newObject = FactoryPrefab.Initialize(newObject, null, parent.transform, getHundleName(index), true);

		return newObject;
	}
	/// <summary>
	/// Names follow "hundl:&lt;handle&gt;@&lt;camera name&gt;"; for example, the anchor of a camera
	/// named Main becomes hundl:anchor@Main.
	/// </summary>
	private string getHundleName(string index){ return string.Format("hundl:{0}@{1}", index.ToString(), camera_basename); }
	private string camera_basename { get{ return camera.name; } }
	private string getHundleName(camera_hundles index){ return getHundleName(index.ToString()); }
	/// <summary>
	/// Rebuilds moveFlags with a fresh ready entry for each of the five handles. Clear must come
	/// first because Add throws on an existing key. The handles must already exist and be distinct,
	/// since Add also rejects null and duplicate keys. Running tweens are destroyed on four of the
	/// handles; the rotate-root is not included.
	/// </summary>
	public override void Reset(){
		Debug.Log("moveFlags.Reset()");
		moveFlags.Clear();
		moveFlags.Add(c_root_rotate, new MoveFlag());
		moveFlags.Add(c_root, new MoveFlag());
		moveFlags.Add(c_rootanchor, new MoveFlag());
		moveFlags.Add(c_target, new MoveFlag());
		moveFlags.Add(c_anchor, new MoveFlag());
		resetTween();
		base.Reset();
	}
	private void resetTween(){
		destroyTween(c_root);
		destroyTween(c_anchor);
		destroyTween(c_target);
		destroyTween(c_rootanchor);
	}
	/// <summary>
	/// Uses a child Camera or adds one, then builds the rig under this object's parent, so a parent
	/// transform is required. The symbol, rotate-root and root are siblings, the root-anchor sits
	/// under the root, and the target and anchor sit under the root-anchor. Moving or rotating the
	/// root therefore carries the target/anchor pair with it.
	/// </summary>
	protected override ICameraEntity Initialize(){
		camera = GetComponentInChildren<Camera>();
		if(camera == null){
			camera = gameObject.AddComponent<Camera>();
		}
		// カメラコントロールシンボル
		c_camera_symbol = createCameraAnchor(transform.parent.gameObject, camera_hundles.camera_symbol, true);
		// ルート
		c_root_rotate = createCameraAnchor(transform.parent.gameObject, camera_hundles.rootrotate, false);
		c_root = createCameraAnchor(transform.parent.gameObject, camera_hundles.root, false);
		// 基本回転軸は原点にいるグルグルさせたい用のアンカー/ リグに沿わせた向き制御をするとき、原点にアンカーができてしまうので、それを防ぐ
		c_rootanchor = createCameraAnchor(c_root, camera_hundles.rootanchor, true);
		// 注視ポイント
		c_target = createCameraAnchor(c_rootanchor, camera_hundles.target, true);
		// カメラと注視ポイントを結ぶ線が貫くアンカー
		c_anchor = createCameraAnchor(c_rootanchor, camera_hundles.anchor, true);
		// 一旦カメラをオフにして、setting反映後に表示する
		camera.enabled = false;
		viewing = false;

		return base.Initialize();
	}

	/// <summary>
	/// Reset runs before the base activation so that the flag table exists before any tween call
	/// indexes it.
	/// </summary>
	public override void Activate(CameraEntity_TargetHolder t, CameraSetting s){
		Reset();
		base.Activate(t, s);
	}
	public override ICameraEntity setCameraTarget(GameObject t){
		return base.setCameraTarget(t);
	}
	public override ICameraEntity setCameraActive(bool b){
		return base.setCameraActive(b);
	}
	
	/**
	 *  ... isLocalがFalseの時は、目標となるワールド座標（根拠はSerilaizeField）をセットしてから呼ぶ
	 */
	public void forPlayMovePosition(GameObject moveTarget, Vector3 toPosition, Action act, bool isLocal = true){ forPlayMovePosition(moveTarget, toPosition, Quaternion.Euler(Vector3.zero), act, isLocal); }
	
	/// <summary>
	/// Marks the handle as moving, appends a step that marks it finished to the caller's action,
	/// and attaches a CallbackHolder holding that action. The holder also fires the action once no
	/// iTween remains on the object. The handle needs a moveFlags entry, or the first line throws.
	/// A handle named by setting.shake_target shakes by amount_vector instead of moving to
	/// toPosition.
	/// </summary>
	public void forPlayMovePosition(GameObject moveTarget, Vector3 toPosition, Quaternion toRotation, Action act, bool isLocal = true){
		moveFlags[moveTarget].start = true;
		act += () => { moveFlags[moveTarget].end = true; };// forPlayMovePosition経由で呼ばれた時のマーカーはここに追加
		CameraEntity_CallbackHolder callbackHolder = moveTarget.AddComponent<CameraEntity_CallbackHolder>();
		callbackHolder.callback = act;
		callbackHolder.startPosition = moveTarget.transform.position;
		callbackHolder.toPosition = toPosition;
		if(isShakeThis(moveTarget)){
			NGUIUtil_TweenController.BeginShake(getSetting(moveTarget, setting.amount_vector, toRotation, isLocal), "callbackAction");
		}else{
			NGUIUtil_TweenController.Begin(getSetting(moveTarget, toPosition, toRotation, isLocal), "callbackAction");
		}
	}
	/// <summary>
	/// Removes every iTween on the handle, skipping a null or destroyed handle. The handle's
	/// moveFlags entry is left unchanged.
	/// </summary>
	private void destroyTween(GameObject moveTarget){
		if(!moveTarget){ return; }

		iTween[] allTweeners = moveTarget.GetComponents<iTween>();
		if(allTweeners != null && allTweeners.Length > 0){
			foreach(iTween tweener in allTweeners){
				Destroy(tweener);
			}
		}
	}
	private void destroyHolder(GameObject moveTarget){
		CameraEntity_CallbackHolder[] allHolders = moveTarget.GetComponents<CameraEntity_CallbackHolder>();
		if(allHolders != null && allHolders.Length > 0){
			foreach(CameraEntity_CallbackHolder holder in allHolders){
				Destroy(holder);
			}
		}
	}
	/// <summary>
	/// Builds the tween request from the current setting. camera_move_time is the duration, and
	/// camera_move_easetype is parsed once and used for all three ease slots. isLocal chooses local
	/// rather than world coordinates.
	/// </summary>
	private NGUIUtil_TweenController.Setting getSetting(GameObject t, Vector3 p, Quaternion r, bool isLocal){ 
		iTween.EaseType easetype = ILoadJsonsUserConverter.ParseTweeneri(setting.camera_move_easetype);
		NGUIUtil_TweenController.Setting return_value =  new NGUIUtil_TweenController.Setting();
		return_value.localposition = isLocal;
		return_value.target = t;
		return_value.pos = p;
		return_value.rotation = r;
		return_value.time = (float)setting.camera_move_time;
		return_value.easetypes = new iTween.EaseType[]{easetype, easetype, easetype};

		return return_value;
	}
	/// <summary>
	/// Compares the handle name built from shake_target with the object's name, so shake_target
	/// must be a handle kind name such as anchor or target.
	/// </summary>
	private bool isShakeThis(GameObject target){
		return !string.IsNullOrEmpty(setting.shake_target) && getHundleName(setting.shake_target) == target.name;
	}

	public Quaternion lookRotation(GameObject targetObject, GameObject anchorObject){
		Vector3 dir = targetObject.transform.position - anchorObject.transform.position;
		return Quaternion.LookRotation(dir);
	}
	private void callLoopPlayMovePosition(){
		forPlayRotate(c_target, setting.loopRotateSpeed_vector, true);
	}
	/// <summary>
	/// Starts a looping iTween.RotateAdd by add over camera_move_time and marks the handle as
	/// started. No completion callback is attached, so the handle stays in the moving state until
	/// Reset rebuilds the flags.
	/// </summary>
	public void forPlayRotate(GameObject moveTarget, Vector3 add, bool isLocal = true){
		mlastForPlayRotateSetting = new lastForPlayRotateSetting();
		mlastForPlayRotateSetting.moveTarget  = moveTarget;
		mlastForPlayRotateSetting.add         = add;
		mlastForPlayRotateSetting.isLocal     = isLocal;
		mlastForPlayRotateSetting.time        = (float)setting.camera_move_time;
		mlastForPlayRotateSetting.easetype    = setting.camera_move_easetype;
		mlastForPlayRotateSetting.loopType	  = iTween.LoopType.loop;
	
		moveFlags[moveTarget].start = true;
		iTween.RotateAdd(moveTarget,
		                 iTween.Hash(
		                 	"x", mlastForPlayRotateSetting.add.x,
		                 	"y", mlastForPlayRotateSetting.add.y,
		                 	"z", mlastForPlayRotateSetting.add.z,
		                 	"time", mlastForPlayRotateSetting.time,
		                 	"loopType", mlastForPlayRotateSetting.loopType,
		                 	"easetype", mlastForPlayRotateSetting.easetype,
		                 	"islocal", mlastForPlayRotateSetting.isLocal));
	}
	
	private GameObject pushpos;
	private GameObject wallhit;
	/// <summary>
	/// Each fromChange flag records that the matching last value holds the value from before the
	/// override. Repeated overrides therefore keep the first original, and a rollback restores it.
	/// </summary>
	[SerializeField]    private bool fromChangeFieldofview;
	[SerializeField]    private float lastFieldofview;
	[SerializeField]    private bool fromChangeSceneRendersetting;
	[SerializeField]    private SceneRenderSettings lastSceneRendersetting;
	[SerializeField]    private bool fromChangeTimeScale;
	[SerializeField]    private float lastTimeScale;
	
	/// <summary>
	/// Applies the current setting in steps. It refreshes the transforms and passes the camera and
	/// setting to MyRefretion.convertRefrection, then tweens the root to the character. Next it
	/// moves the target/anchor in loop, zoom or standby mode and rotates the root-anchor. Last it
	/// applies field of view, render settings, time scale and trigger actions.
	/// </summary>
	protected override void executeStyle(){
		// setting.style反映時に、transformが更新されている可能性があるのでfind
		setTransform();
		Camera camera = this.camera;
		MyRefretion.convertRefrection(ref camera, setting);
		
		// デフォルトカメラはルートアンカーの座標をキャラ位置に合わせる（キャラの座標に合わせて、アンカーが追従する）
		Action act_root = () =>{ moveFlags[c_root].init = true; };
		// The root tweens to the character's current position, and its completion sets init on the
		// root's flags. Once finished, onUpdate keeps the root on the character.
		if(rootObject != null){
			forPlayMovePosition(c_root, rootObject_transform.position, transform.localRotation, act_root);
		}
		// デフォルトカメラはターゲットをアンカーからの相対位置（setting.target_pos）に持ってくる
		if(setting.loopRotate){//ターゲットを軸に回転させる
			callLoopPlayMovePosition();
		}else if(setting.zoom_vector != Vector3.zero){//ターゲットを相対移動
			// On completion, the resulting anchor position and target offset are written back into
			// the setting. For example, target at (2,1.5,5) with focus at (2,0,5) stores
			// target_pos (0,1.5,0).
			Action act_zoom = () => {
				setting.anchor_pos = c_anchor_transform.position;
				setting.target_pos = focusObject != null ? c_target_transform.position - focusObject_transform.position : c_target_transform.position;
			};
			// Until the tween completes, the setting already holds the current position of the
			// handle that is not being tweened.
			if(focusObject == null){
				forPlayMovePosition(c_anchor, c_anchor_transform.localPosition + setting.zoom_vector, act_zoom);
				setting.target_pos = c_target_transform.position;
			}else{
				forPlayMovePosition(c_target, c_target_transform.localPosition + setting.zoom_vector, act_zoom);
				setting.anchor_pos = c_anchor_transform.position;
			}
			setting.rootanchor_pos = c_rootanchor_transform.position;
		}else{//スタンバイ時の移動
			// Standby returns the root-anchor, target and anchor to the positions stored in the
			// setting. With a focus object, the target goes to a world position (focus plus
			// target_pos); otherwise target_pos is used as a local position.
			forPlayMovePosition(c_rootanchor, setting.rootanchor_pos, ()=>{});
			// Clears any rotation left by a loop style before the target is moved.
			c_target_transform.localRotation = Quaternion.Euler(Vector3.zero);
			if(focusObject == null){
				forPlayMovePosition(c_target, setting.target_pos, ()=>{});
			}else{
				forPlayMovePosition(c_target, focusObject_transform.position + setting.target_pos, ()=>{}, false);
			}
			forPlayMovePosition(c_anchor, setting.anchor_pos, ()=>{});
		}
		
		
		// カメラ回転の基準のアンカーの回転
		GameObject tgt = c_root;
		// The root-anchor's rotation is tweened, but its state is tracked under the rotate-root's
		// flags. Any holder left by an earlier style is removed first, so only this tween's
		// callback is attached.
		GameObject tgtRotate = c_rootanchor;
		CameraEntity_CallbackHolderRotate callbackHolder = tgtRotate.GetComponent<CameraEntity_CallbackHolderRotate>();
		if(callbackHolder != null){ Destroy(callbackHolder); }
		// Turns the root-anchor to the character's world yaw, truncated by the int cast (89.7
		// becomes 89), or to 0 without a character. On completion, the root-anchor's local angles
		// are zeroed and the rotate flags are marked finished, after which onUpdate copies the
		// character's rotation to the root.
		if(setting.rootRotate){
			moveFlags[c_root_rotate].start = true;
			Action actRotate = ()=>{
				Debug.Log("<color=#fff000>call callbackActionRotate @{0}</color>", new object[]{ tgt });
				tgtRotate.transform.localEulerAngles = Vector3.zero;
				moveFlags[c_root_rotate].end = true;
			};
			callbackHolder = tgtRotate.AddComponent<CameraEntity_CallbackHolderRotate>();
			callbackHolder.callback = actRotate;

			float rot = rootObject != null ? rootObject_transform.eulerAngles.y : 0f;
			float rot2 = rot;
			Debug.Log("<color=#fff000>to: {0}/ (tgt)from: {1}/ angle: {2}</color>", new object[]{ rot, tgt.transform.eulerAngles.y, rot2 });
			iTween.RotateTo(tgtRotate, iTween.Hash("y", (int)rot2, "time", setting.rootRotatetime, "easetype", setting.camera_move_easetype, "oncomplete", "callbackActionRotate")); 
		}
		// A positive fieldofview overrides the camera's value, and only the first override saves
		// the previous value. Example: FOV 60, a style sets 40, the next sets 30, and a rollback
		// returns to 60.
		if(setting.fieldofview > 0f){
			if(!fromChangeFieldofview){
				lastFieldofview = camera.fieldOfView;
			}
			camera.fieldOfView = (float)setting.fieldofview;
			fromChangeFieldofview = true;
		}else if(setting.fieldofview_rollback){
			fromChangeFieldofview = false;
			camera.fieldOfView = lastFieldofview;
		}
		// Same save-and-rollback pattern for the scene render settings.
		if(!string.IsNullOrEmpty(setting.rendersetting)){
			if(!fromChangeSceneRendersetting){
				lastSceneRendersetting = LoadJsons_SceneRenderSettings.GetLastSetting();
			}

			string rendersettingName = setting.rendersetting;
			// rendersetting_mapchange appends the first three characters of the field's map name,
			// so the map name needs at least three characters.
			if(setting.rendersetting_mapchange && FieldInterface.getInstance() != null){
				rendersettingName = setting.rendersetting + FieldInterface.getInstance().MapName.Substring(0, 3);
			}
			LoadJsons_SceneRenderSettings.Set(rendersettingName);
			fromChangeSceneRendersetting = true;
		}else if(setting.rendersetting_rollback){
			fromChangeSceneRendersetting = false;
			lastSceneRendersetting.Execute();
		}

		// Same save-and-rollback pattern for Time.timeScale. If the saved value is 0, as on a
		// rollback before any override, the quest menu's timeScale is used instead.
		if(setting.timescale > 0){
			if(!fromChangeTimeScale){
				lastTimeScale = Time.timeScale;
			}
			Time.timeScale = (float)setting.timescale;
			fromChangeTimeScale = true;
		}else if(setting.timescale_rollback){
			fromChangeTimeScale = false;
			if(lastTimeScale == 0){
				lastTimeScale = LocationEntityBase<QuestMainMenu>.getInstance().timeScale;
			}
			Time.timeScale = lastTimeScale;
		}
		
		// Each trigger action is started in array order; trigger_actions must be a non-null array.
		if(setting.trigger_actions.Length > 0){
			setting
			.trigger_actions
			.ToList<CameraTriggerAction>()
			.ForEach((s) => s.StartAction());
		}
	}
	
	/// <summary>
	/// On-wall values are read from the develop settings on every access. The y and z bounds are
	/// offsets from the root's current position; for example, y_min 4.5 with the root at height 2
	/// gives 6.5.
	/// </summary>
	public  float onwall_distance_y_rate{
		get{ return DevelopPlayerSettings.instance.battleCameraSetting.onwall_distance_y_rate; }
	}
	/**
	 *  ... カメラを動かすときのスムーズ度{ 0:即座に移動する <-> 1:まったく移動しない}
	 */
	public  float onwall_camera_smooth_rate{
		get{ return DevelopPlayerSettings.instance.battleCameraSetting.onwall_camera_smooth_rate; }
	}
	/**
	 *  ... カメラを下げられる壁の距離
	 */
	public  float onwall_camera_y_min{
		get{ return DevelopPlayerSettings.instance.battleCameraSetting.onwall_camera_y_min + this.c_root_transform.position.y; }
	}
	/**
	 *  ... カメラを上げられる壁の距離
	 */
	public  float onwall_camera_y_max{
		get{ return DevelopPlayerSettings.instance.battleCameraSetting.onwall_camera_y_max + this.c_root_transform.position.y; }
	}
	/**
	 *  ... カメラを奥にやられる壁の距離
	 */
	public  float onwall_camera_z_min{
		get{ return DevelopPlayerSettings.instance.battleCameraSetting.onwall_camera_z_min + this.c_root_transform.position.z; }
	}
	/**
	 *  ... カメラを手前に持ってこられる壁の距離
	 */
	public  float onwall_camera_z_max{
		get{ return DevelopPlayerSettings.instance.battleCameraSetting.onwall_camera_z_max + this.c_root_transform.position.z; }
	}
	public  bool onwall_y_use_distance{
		get{ return DevelopPlayerSettings.instance.battleCameraSetting.onwall_y_use_distance; }
	}
	public int onwall_action_buffer;
	public  int onwall_action_buffer_const{
		get{ return DevelopPlayerSettings.instance.battleCameraSetting.onwall_action_buffer_const; }
	}
	/// <summary>
	/// Flags written by onWallUpdate. All four are cleared at its start, so they describe only the
	/// most recent pass.
	/// </summary>
	public bool isUseOnWallCamera;
	public bool isUseOnPinchCamera;
	public bool isUseOnCameraSwitch;
	public bool isUseOnWallSmooth;

	/// <summary>
	/// Moves from the camera's current height toward t.y by (1 - smooth_rate) of the gap, then
	/// clamps to the y bounds. With rate 0.8, the camera at 10 and t.y at 5, the result is 5 -
	/// (5-10)*0.8 = 9, inside 4.5..15 when the root is at 0.
	/// </summary>
	private float onwallSmoothY(Vector3 t){
		return
			Mathf.Max( onwall_camera_y_min
					 , Mathf.Min( onwall_camera_y_max
					 		    , t.y - (t.y - camera.transform.position.y) * onwall_camera_smooth_rate
					 		    )
					 );
	}
	private float onwallSmoothZ(Vector3 t){
		return
			Mathf.Max( onwall_camera_z_min,
					  Mathf.Min( onwall_camera_z_max
					 	       , t.z - (t.z - camera.transform.position.z) * onwall_camera_smooth_rate
					 	       )
					 );
	}
	/// <summary>
	/// Clamps t.y to the y bounds without smoothing.
	/// </summary>
	private float onwallMinMaxY(Vector3 t){
		return
			Mathf.Max( onwall_camera_y_min,
					  Mathf.Min( onwall_camera_y_max,
					 		    t.y
					 		    )
					 );
	}
	private float onwallMinMaxZ(Vector3 t){
		return
			Mathf.Max( onwall_camera_z_min,
					  Mathf.Min( onwall_camera_z_max,
					 		    t.z
					 		    )
					 );
	}
	/// <summary>
	/// When a quest menu exists, its camera type is not Player, and a switch setting exists, the
	/// symbol is placed at the switch position. It is then aimed at the switch's focus point, or at
	/// the target plus addTargetPos. Otherwise the symbol is only re-aimed at the target. Because
	/// the flags are cleared first, the second branch runs whenever the first does not.
	/// </summary>
	private void onWallUpdate(Transform symbol){
		Vector3 targetpos = this.c_target_transform.position;
		Vector3 focuspos = this.c_target_transform.position;
		Vector3 anchorpos = this.c_anchor_transform.position;

		// onWallのフラグを翌frame用に更新しておく
		this.isUseOnWallCamera = false;
		this.isUseOnPinchCamera = false;
		this.isUseOnCameraSwitch = false;
		this.isUseOnWallSmooth = false;
		
		if((LocationEntityBase<QuestMainMenu>.getInstance() &&
				(int)LocationEntityBase<QuestMainMenu>.getInstance().current_camera_type != (int)BattleCameraModeTypes.Player) &&
				battleCameraSwitch != null){
			// The computed position is written into the shared switch setting. Example:
			// isCharacterFit on, symbol at (3,8,-12) and addCameraPos (0,10,-5) give (3,10,-17); y
			// never follows the symbol.
			this.battleCameraSwitch.position.x = (this.battleCameraSwitch.isCharacterFit ? symbol.position.x : 0) + this.battleCameraSwitch.addCameraPos.x;
			this.battleCameraSwitch.position.y =  this.battleCameraSwitch.addCameraPos.y;
			this.battleCameraSwitch.position.z = (this.battleCameraSwitch.isCharacterFit ? symbol.position.z : 0) + this.battleCameraSwitch.addCameraPos.z;
			symbol.position = this.battleCameraSwitch.position;
			if(this.battleCameraSwitch.LookRotation){
				symbol.rotation = Quaternion.LookRotation(this.battleCameraSwitch.focusposition - symbol.position);
			}else{
				targetpos += this.battleCameraSwitch.addTargetPos;
				symbol.rotation = Quaternion.LookRotation(targetpos - symbol.position);
			}
			this.isUseOnCameraSwitch = true;
		}else if(!this.isUseOnWallCamera && !this.isUseOnPinchCamera && !this.isUseOnCameraSwitch){
			// The action buffer is refilled to its configured size on each pass without a camera
			// switch.
			this.onwall_action_buffer = onwall_action_buffer_const;
			symbol.rotation = Quaternion.LookRotation(targetpos - symbol.position);

			this.isUseOnWallSmooth = true;
		}
	}
}
