/*
 * Boots the app from one scene object and can restart it. Awake checks the two required settings,
 * stores the static instance and builds the splash objects. Start initializes the settings and
 * loads the background frame location. The splash runs as a chain of fades linked by Timer
 * callbacks: DeleteAwakePrefab, then LogoMaskFadeCoroutine, CompanyLogoFadeCoroutine, and a last
 * mask fade that starts the title music and animation. Reboot tears things down over two delayed
 * steps and then reloads the active scene.
 */
using regexFct = System.Text.RegularExpressions.Regex;
using cameraFct = UnityEngine.Camera;
using canvasFct = UnityEngine.Canvas;
using screenFct = UnityEngine.Screen;


using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using System.Threading;
using System.Linq;
using System.IO;

using xmlFct = System.Security.SecurityElement;

using System.Text.RegularExpressions;


	public class OnBoot : MonoBehaviour
	{
		/// <summary>
		/// Set only after Awake finds both required settings, and cleared in OnDestroy.
		/// </summary>
		public static OnBoot instance;


		public LoaderSetting		loadersetting;
		public UrlTarget 				urltarget;
		public DevelopPlayerSettings		developPlayerSettings;
		public GrowthPushManager			growthpush;

		public GameObject andAppObject;


		#region MyRegion_



		public string				ApplicationAwakePrefabPath;
		public string				ApplicationAwakePrefabLayoutPath;
		public string				ApplicationAwakeCompanyLayoutPath;
		public string				ApplicationAwakeLogoMask;

		public GameObject			ApplicationAwakePrefab;
		public GameObject			ApplicationAwakeBGPrefab;
		public GameObject			ApplicationThreadObject;

		#endregion


		[SerializeField]
		GameObject					_ApplicationAwakeBGPrefab;
		[SerializeField]
		public GameObject			logoinstance;

		[SerializeField]
		public GameObject			CompanyLogo;
		[SerializeField]
		public GameObject			 LogMask;

		/// <summary>
		/// Seconds each logo fade lasts. log_viewTime is how long a logo waits before it is
		/// removed.
		/// </summary>
		[SerializeField]
		private float logo_fadeout = 1f;								// フェード時間	

		public float log_viewTime = 3f;									// 再生時間


		[SerializeField]
		public UIPanel LogoMaskPanel;
		

		public bool bgm;


		public bool AsatIsSandBox = true;


		private static readonly string bootmessage = string.Format( "Awake of URIL v{0}\n  Powerd By Evnodor.Co.,Ltd. .WelriLin",LoaderSetting.library_version );

		void Awake ()
		{
			Debug.Log(bootmessage);


			// Without both settings, Awake returns before setting instance or building the splash.
			if( !loadersetting || !urltarget ){
				Debug.LogWarning( "missing define object . {0} / {1}", loadersetting, urltarget );
				return;
			}

			instance = this;

			instance.bgm = false;

			hierarchyInit();
		}

		/// <summary>
		/// Set by Reboot. step2 passes it the scene reload action, so the caller decides when the
		/// reload runs.
		/// </summary>
		System.Action<System.Action> callback;

		void Start ()
		{
			System.Action setup = () => {

				// LoaderSetting をセットアップするよ！
				loadersetting.Init();

				// Request/Responseで送受信するドメインだよ
				urltarget.Init();

				// 後付け・・・のもの
				developPlayerSettings.Init();

				//オーバーレイエリアにバックグラウンドプレハブを読み込む
				LocationEntityBase<BackGroundFrame>.LoadLocation( () => {} );

				GrowthPushStart();

				AsatPlugin.sandbox = AsatIsSandBox;
				AsatPlugin.Track();


			}; setup();
		}

		void OnDestroy()
		{
			instance = null;
		}

		public void ClearAwakeBGPrefab()
		{
		}





		/// <summary>
		/// タイトル会社ロゴをフェードさせるの為のコルーチン
		/// </summary>
		/// <returns>The logo fade coroutine.</returns>
		public IEnumerator CompanyLogoFadeCoroutine()
		{
			while( LocationEntityBase<BootFrame>.getInstance() == null || LocationEntityBase<BootFrame>.getInstance()._TitleAnimator == null ) yield return 0;

			// Reached only once the boot frame and its title animator exist. If there is no
			// company logo, nothing more happens.
			if( CompanyLogo == null ) yield break;

			yield return new WaitForSeconds(log_viewTime);
			var fade = CompanyLogo.AddComponent<Attach_UIPanel_Fader>();
			fade.panel = CompanyLogo.GetComponentInChildren<UIPanel>();
			fade.time = logo_fadeout;
			fade.starttime = 0;
			fade.isStop = true;
			fade.Close ();
			instance.bgm = true;

			// Strips fade and tween components left by the previous mask fade and sets the mask
			// back to full alpha before it fades again. The first child panel, if any, gets depth
			// 5.
			LogoMaskPanel.gameObject.RemoveComponentImmediate<Attach_UIPanel_Fader>();
			LogoMaskPanel.gameObject.RemoveComponentImmediate<TweenAlpha>();
			LogoMaskPanel.alpha = 1;

			var panel = LogoMaskPanel.GetComponentsInChildrenWithoutSelf<UIPanel>(true).FirstOrDefault();
			if( panel != null ) 
			{
				panel.depth = 5;
			}

			LogoMaskPanel.Refresh ();
			// After logo_fadeout, the logo is destroyed and the mask fades with changeBootFrame
			// set to true, which ends the splash chain.
			Action companyLog = ()=> {

				//logo もといカンパニーロゴを削除！
				CompanyLogo.RemoveSelfImmediate();

				CompanyLogo = null;

				LogoMaskFadeCoroutine(true);
			
			};


			CompanyLogo.AddComponent<Timer> ().setTaskName ("DeleteAwakePefab")
				.WaitForCallback (logo_fadeout, companyLog);

		}


		public void LogoMaskFadeCoroutine(bool changeBootFrame = false)
		{

			if( LogMask == null ){
				return;
			}

			// Each call adds a new fader to the mask and points LogoMaskPanel at the mask's panel.
			// Both the fade and the wait before the follow-up take 0.5 s.
			var fade = LogMask.AddComponent<Attach_UIPanel_Fader>();
			LogoMaskPanel = LogMask.GetComponentInChildren<UIPanel>();
			fade.panel = LogoMaskPanel;
			fade.time = 0.5f;
			fade.starttime = 0;
			fade.isStop = true;
			fade.Close ();

			Action logomaskaction = ()=> {
			
				// When true, the mask is removed and the title starts. When false, the company
				// logo sequence follows.
				if( changeBootFrame )
				{



					LogMask.RemoveSelfImmediate();
					LogMask = null;

					AssetBundleDLFromXML.GCCollect(2 );


					// If the boot frame or its animator is gone by now, the music and title
					// animation are skipped.
					if( LocationEntityBase<BootFrame>.getInstance() == null ||
						LocationEntityBase<BootFrame>.getInstance()._TitleAnimator == null )
					{
						return;
					}
					SystemBase<AudioManager2>.Instance.ReqBGM( "M01_title", true,null,"UI_Preload");

					LocationEntityBase<BootFrame>.getInstance()._IsTileAnime = true;
					LocationEntityBase<BootFrame>.getInstance()._TitleAnimator.SetTrigger( "IN" );

				}
				else
				{
					base.StartCoroutine( CompanyLogoFadeCoroutine() );
				}
			};

			this.LogMask.AddComponent<Timer> ().setTaskName ("LogoMaskFadeCoroutine")
				.WaitForCallback (0.5f, logomaskaction );

		}





		public void DeleteAwakePrefab()
		{
			// With no logo, for example when the splash was skipped on a later boot, this chain
			// never starts.
			if( logoinstance != null )
			{
				Action logoaction = ()=> {
					GameObject.DestroyImmediate( logoinstance );

					logoinstance = null;

					AssetBundleDLFromXML.GCCollect(2 );

					LogoMaskFadeCoroutine();
				};

				var fade = logoinstance.AddComponent<Attach_UIPanel_Fader>();
				fade.panel = logoinstance.GetComponentInChildren<UIPanel>();
				fade.time = logo_fadeout;
				fade.starttime = 0;
				fade.isStop = true;
				fade.Close ();

				// The timer waits log_viewTime, not logo_fadeout, before it destroys the logo and
				// moves on to the mask fade.
				this.logoinstance.AddComponent<Timer>().setTaskName( "logo fadeout" ).WaitForCallback( log_viewTime, logoaction );
			}

		}

		public void Reboot( System.Action<System.Action> act = null )
		{
            Debug.Log("********************* Reboot start *********************");
            // Invoke calls the steps by method name after 1.5 s and then 0.5 s, so step1 and step2
            // must keep these names.
            LLState_BootFrame.ExecBootInitial();
			this.callback = act;

			Invoke( "step1", 1.5f );
		}

		void step1 ()
		{
			Debug.Log( "step1" );

			// Closes the additive states before the main state, skipping null entries, and then
			// unloads all asset bundles.
			LocationEntityBase<AssetBundleTutorialLoading>.ClearLocation();
			UtilityAssetBundleLoading.ClearLocation();
			LocationEntityBase<MonsterManager>.ClearLocation();
			LocationEntityBase<OwnerProfileManager>.ClearLocation();
			
		
			for( int j = 0; j < LocationEntityBase<BackGroundFrame>.getInstance().additive_state_collect.Count; j++ )
			{
				var jsc = LocationEntityBase<BackGroundFrame>.getInstance().additive_state_collect[ j ];
				if( jsc == null ) continue;
				jsc.Close();
			}
			{
				var s = LocationEntityBase<BackGroundFrame>.getInstance().state;
				if( s != null ) s.Close();
			}

			
			AssetBundleDLFromXML.UnloadAll( false, true );
			
			if( NGUITools.FindCameraForLayer(LayerMask.NameToLayer( "UINGUI" )) != null )
			{
				// Disables the camera on the UINGUI layer, when one exists, before the reload.
				NGUITools.FindCameraForLayer(LayerMask.NameToLayer( "UINGUI" )).enabled = false;
			}

			Invoke( "step2", 0.5f );
		}

		void step2()
		{
			Debug.Log( "step2" );
            
			Singleton<QueboxCollection>.ClearInstance();
			
			LocationEntityBase<BackGroundFrame>.getInstance().gameObject.SetActive( false );
			LocationEntityBase<BackGroundFrame>.ClearLocation();
			
			ABundleHundler.caching_root_remove();
			AssetBundleDLFromXML.Reset();
			LoaderAttatch.Reset();
			
			Action a = () => {
				Debug.Log("... LoadLevel");
				// Reloading the active scene by name runs the scene's Awake and Start again.
				UnityEngine.SceneManagement.SceneManager.LoadScene( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name );
			};
			
			if ( callback != null )
				callback( a );
			else 
				a();
		}



		void hierarchyInit ()
		{
			if( loadersetting ){
				loadersetting.gameObject.SetActive(true);
			}
			
			// Creates the background prefab and drops the reference, so a second call does not
			// create it again.
			if( ApplicationAwakeBGPrefab )
			{
				_ApplicationAwakeBGPrefab = FactoryPrefab.Create( ApplicationAwakeBGPrefab );
				ApplicationAwakeBGPrefab = null;
			}
			
			// SkipAwakePrefab is static and is set true here. The splash objects are therefore
			// built only on the first boot, not after Reboot reloads the scene.
			if( !LoaderSetting.SkipAwakePrefab )
			{
				LoaderSetting.SkipAwakePrefab = true;

				// All three splash roots come from the same prefab path. Each gets a different
				// layout child.
				logoinstance = FactoryPrefab.Create( ApplicationAwakePrefabPath );
				CompanyLogo = FactoryPrefab.Create( ApplicationAwakePrefabPath );
				LogMask = FactoryPrefab.Create( ApplicationAwakePrefabPath );

				FactoryPrefab.Create( ApplicationAwakePrefabLayoutPath    , logoinstance );
				FactoryPrefab.Create( ApplicationAwakeCompanyLayoutPath    , CompanyLogo);
				FactoryPrefab.Create( ApplicationAwakeLogoMask    , LogMask);

				// Without height fitting, the logo camera gets aspect correction. With it, the
				// camera covers the full viewport and the scalable UI root is replaced by a new
				// one.
				if( !LoaderSetting.instance.screen_fit_height ){
					logoinstance.GetComponentInChildren<Camera>().gameObject.AddComponent<AspectUtility> ();
				}
				else{
					Destroy( logoinstance.GetComponentInChildren<AspectUtility>() );
					logoinstance.GetComponentInChildren<Camera>().rect = new Rect( 0,0, 1, 1 );

					Destroy( logoinstance.GetComponent<NGUIUtil_ScalableUIRoot> ());
					logoinstance.AddComponent<NGUIUtil_ScalableUIRoot> ();

				}
				ApplicationAwakePrefab = null;
			}
			
			if( ApplicationThreadObject )
			{
				ApplicationThreadObject.SetActive( true );
			}

		}

		void GrowthPushStart()
		{
			if( growthpush )
			{
				growthpush.gameObject.SetActive( true );
			}
		}

		public void AndAppStart(){
			SingletonByMonoBehaviour<AndAppManager>.AttachToObject(this.andAppObject.gameObject, true);
			LoaderSetting.instance.UseAndApp = false;

			if (LoaderSetting.instance.UseAndApp) {
				SingletonByMonoBehaviour<AndAppManager>.Instance.Enable = true;
				SingletonByMonoBehaviour<AndAppManager>.Instance.Initialize();
				andAppObject.gameObject.SetActive( true );
			}
		}

	}
