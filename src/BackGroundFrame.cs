using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#if ANDAPP_NEW_PATCH_FRAMEWORK
	public class BackGroundFrame
		: LocationDefault<BackGroundFrame>
	{
        public static bool isChangeLocation;
        public bool IsDestroyEventTriggerRunning;

		/**
		 * <summary>
		 *  init objectがCompornent化していないので永続的に使うContainer系のフラグを立てる
		 *  基本的にはBattle側で参照するものもBack側で一つにフラグ管理するようにしたいので
		 *  静的で登録するようにしている
		 *  フレームごとに参照するにはStream系の解析を用意する必要がある
		 * </summary>
		 */
		public static bool GoToContainerRoom = false;

		public static bool IsGetNewContainer = false;

		public static int IndexGetNewContainerPlace = -1;

		public static bool IsTutorialBattle = false;

		public static bool GoToTrainingMenu = false;

		public static bool ComeFromVsOrCoop = false;

        [SerializeField]
        private ILocationLoaderOnState _next_state;
        private ILocationLoaderOnState _additive_state_single;

        [SerializeField]
        private bool isPreActionFinish;

        private List<ILocationLoaderOnState> _additive_state_list = new List<ILocationLoaderOnState>();

        public UILabel progress_view_object;
        public ThreadAction mthread;

        private List<IEnumerator> enumlators = new List<IEnumerator>();

        #region debug

        [ContextMenu("additive_state_collect")]
        private void debugadditive_state_collect()
        {
            foreach (var s in additive_state_collect)
            {
                Debug.LogError("s : {0}", s);
            }
        }
        #endregion

        #region static-getter-setter

        public static ILocationLoaderOnState next_state
		{
			get	{
				return getInstance()._next_state;
			}
			set	{	
				if (value != null) {
                    value.OnSetNextState();
					value.OnStateEntry();
				}
				getInstance()._next_state = value;
			}
		}
		
		public static List<ILocationLoaderOnState> additive_state_list
		{
			get	{
                return getInstance()._additive_state_list;
			}
			set	{							
				if (!isChangeLocation)
                    value.ForEach((ILocationLoaderOnState v) =>
                    {
                        v.OnStateEntry();
                        getInstance()._additive_state_list.Add(v);
                    });
			}
		}

		/** 
		 *  Locationが変わったときに削除されるステート
		 */
		public static ILocationLoaderOnState additive_state
		{
			get	{
                return (getInstance()._additive_state_list.Count > 0) ? getInstance()._additive_state_list.ElementAt(0) : null;
			}
			set	{	
				if((getInstance() && !isChangeLocation)) {
					if (value != null) {
						value.OnStateEntry();
					}
                    getInstance()._additive_state_list.Add(value);
				}
			}
		}

		/** 
		 *  Locationが変わったときに削除されるステート
		 *  単発のもの
		 */
		public static ILocationLoaderOnState additive_state_single
		{
			get	{
                return getInstance()._additive_state_single;
			}
			set	{	
				if (!isChangeLocation) {
                    if (value != null)
                    {
                        value.OnStateEntry();
                    }
                    getInstance()._additive_state_single = value;
				}
			}
		}
    
        #endregion

        private string asset_preload
        {
            get
            {
                return LoaderSetting.instance.setting_AssetBundleFilename.preload_asset;
            }
        }

		void Start()
		{
			isChangeLocation = false;
           	foreach(IMainframeUpdateTask IMUT in LoaderSetting.mainframe_update_task)
				enumlators.Add(IMUT.play(null));
		}
		
        void Update(){
			for (int i = 0; i < enumlators.Count; i++) 
				enumlators[i].MoveNext();
        }
        
        
		void OnDestroy(){
			instances.Clear();
		}
		
        #region screen-filter

		public List<ScreenFilterContainer> screenfiler = new List<ScreenFilterContainer>();
        
        /// <summary>
        /// Screens to alpha.
        /// </summary>
        /// <param name='set'>
        /// Set.
        /// </param>
		public static void ScreenAlpha(float set)
        {
            getScreenMaskObject(ScreenFilter.ScreenBlack).GetComponentInChildren<TweenAlpha>().value = set;
        }

        /// <summary>
        /// Screens to alpha.
        /// </summary>
        /// <param name='time'>
        /// Time.
        /// </param>
        /// <param name='set'>
        /// Set.
        /// </param>
        public static void ScreenAlpha(float time, float set)
        {
            TweenAlpha.Begin(getScreenMaskObject(ScreenFilter.ScreenBlack).gameObject, time, set);
        }

        public static ACIFader getScreenMaskObject(ScreenFilter filter = ScreenFilter.ScreenBlack)
        {
            if (!getInstance())  return null;
            foreach (ScreenFilterContainer pair in getInstance().screenfiler) {
                if (pair.Key == filter.ToString())
                    return pair.fader;
            }
            return null;
        }
        
        public enum ScreenFilter
		{
			ScreenFilter,
			ScreenBlack,
			ScreenWhite,
		}
		
        public static ACIFader getScreenFader(ScreenFilter filter = ScreenFilter.ScreenBlack)
        {
            return getScreenMaskObject(filter);
        }
		
		[Serializable]
        public class ScreenFilterContainer
        {
            public ACIFader fader;
            public string Key;
        }

        #endregion

		/// <summary>
		/// Reset this instance.
		/// next_state をnull
		/// screenfilter をClear
		/// </summary>
        public static void Reset()
        {
            next_state = null;
            getInstance().screenfiler.Clear();
        }
		
		public override string AutoComponentName ()
		{
			return this.name;
		}
		
		public override bool AutoComponentPreActionFinished ()
		{
			return isPreActionFinish;
		}
		
		public override void AutoComponentPreAction ()
		{
            PluginInterface.Initialize (null);
            var pls = new PlayerSetting_Android();
            pls.execute();
            Debug.Log("load PlayerSetting  ...{0}", pls);
            
			base.AutoComponentPreAction ();
			
			AssetBundleCacheIO.ClearNow (false);
            LocationEntityBase<AssetBundleLoading>.ClearLocation();
			
            LLState_BootFrame.ExecBootInitial();
            var param = Account.Param;
            Debug.Log("<color=#999999>...ExecBootInitial After / Account.isAccount {0}| Account.isLogin {1}</color>", Account.isAccount, Account.isLogin);
			AssetBundleLoading.StartPreload (	delegate() {
                isPreActionFinish = true;
            } );
			
			
			
			this.OnMaincall += () => {
                LLState_BootFrame.ExecLoadEndpointAndBootLocation();
            };
            this.OnLoaded += () =>
            {
                next_state = new LLState_BootFrame(false);
            };
            ScreenResolution.CreateInstance(true);
		}
		
		public static void checkState()
		{
            if (getInstance() == null)
                return;
			
            
            
            if (next_state != null) {
				
				if (next_state.GetType() == typeof(LLState_BootFrame) && getInstance().state != null) {                   
                    Logger.Write(LoaderSetting.LoggerType.LOGOUT, next_state);
				}else{
                    Logger.Write(LoaderSetting.LoggerType.CHANGESTATE, next_state);
				}
				
                ChangeLocation(next_state);
                next_state = null;
                if(additive_state_list != null) additive_state_list.Clear();
                if(additive_state_single != null) additive_state_single = null;
            } else if (additive_state_list != null && additive_state_list.Count > 0) {
                for (int i=0 ; i<additive_state_list.Count ; i++ ) {
                    AdditiveLocation(additive_state_list[i]);
                }
                additive_state_list.Clear();
            }else if (additive_state_single != null) {
                AdditiveLocationSingle(additive_state_single);
                additive_state_single = null;
            }
        }

        [SerializeField]
        public List<string> queuentries = new List<string>();

        #region savedata

        private SaveGame _save_other_setting;

        public static SaveGame save_other_setting
        {
			get
            {
                if (getInstance()._save_other_setting == null) {
                    getInstance()._save_other_setting = getSaveInstance();
				}
				return getInstance()._save_other_setting;
			}
        }

        private Savedata_OtherSettings _data_other_settings;

        public static Savedata_OtherSettings data_other_settings
        {
			get
            {
                if (getInstance()._data_other_settings == null) {
                    Savedata_OtherSettings old = save_other_setting.Read<Savedata_OtherSettings>();
                    if (old == null) {
						old = new Savedata_OtherSettings();
					}
                    getInstance()._data_other_settings = old;
                    SaveOtherSettings();
                }
                return getInstance()._data_other_settings;
			}
            set
            {
                getInstance()._data_other_settings = value;
                SaveOtherSettings();
			}
        }

        public static void SaveOtherSettings()
        {
            save_other_setting.Store(data_other_settings);
        }

        private Savedata_BattleSettings _data_battle_settings;

        public static Savedata_BattleSettings data_battle_settings
        {
			get
            {
                if (getInstance()._data_battle_settings == null) {
                    Savedata_BattleSettings old = save_other_setting.Read<Savedata_BattleSettings>();
                    if (old == null) {
						old = new Savedata_BattleSettings();
					}
                    getInstance()._data_battle_settings = old;
                    SaveBattleSettings();
                }
                return getInstance()._data_battle_settings;
			}
            set
            {
                getInstance()._data_battle_settings = value;
                SaveBattleSettings();
			}
        }

        public static void SaveBattleSettings()
        {
            save_other_setting.Store(data_battle_settings);
        }

        #endregion

        List<Camera> offCameras = new List<Camera>();

        /// <summary>
        /// Offs the camera.
        /// </summary>
        public void OffCamera()
        {
            offCameras.Clear();

            var cameras = GameObject.FindObjectsOfType<Camera>();

            foreach (var c in cameras) {

                if (c.cullingMask == Define._layer_Screen) continue;

                if (c.cullingMask == Define._layer_Default) continue;

                Debug.LogWarning("camera continue @ {0}", c.cullingMask);

                offCameras.Add(c);
                c.enabled = false;
            }
        }

        /// <summary>
        /// Ons the camera.
        /// </summary>
        public void OnCamera()
        {
            foreach (var c in offCameras) {
                c.enabled = true;
            }
        }
        
	}
#endif
