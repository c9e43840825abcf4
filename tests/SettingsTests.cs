using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The settings screen (APEvent_Lobby_OtherSettings on each of its controls) and the key config
	/// screen (OtherKeyConfigTop, KeyConfig), opened in the lobby against the test's own server.
	/// </summary>
	public class SettingsTests : EngineTest
	{
		readonly GameServer server = new GameServer();

		public override void Dispose()
		{
			server.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// The lobby with its parts (LobbyParts), then the screen of state opened; returns the
		/// screen's location.
		/// </summary>
		internal static GameObject Screen<T>(GameServer server, Type state, IDictionary<string, string> replies = null) where T : class
		{
			LobbyParts.Lobby(server, replies);
			Assert.True(GameFlow.OpenLobbyScreen(state));
			return (LocationEntityBase<T>.getInstance() as Component).gameObject;
		}

		internal static void Attach(Component target, string message, GameObject part, string parameter = null)
		{
			target.SendMessage(message, new VALVORIASendMessageTelegram { gameObject = part, Parameter = parameter });
		}

		internal static Savedata_OtherSettings Saved { get { return BackGroundFrame.getSaveInstance().Read<Savedata_OtherSettings>(); } }

		/// <summary>
		/// A control of the settings screen: its widget and the handler that its name drives, filled
		/// from the save.
		/// </summary>
		internal static T Control<T>(string name) where T : Component
		{
			var go = LobbyParts.Parts(LocationEntityBase<Lobby_OtherSettings>.getInstance().gameObject, name + ":" + typeof(T).Name + ",APEvent_Lobby_OtherSettings");
			Assert.True(RunUntil(() => go.GetComponent<APEvent_Lobby_OtherSettings>().isSetObjectValues));
			return go.GetComponent<T>();
		}

		/// <summary>
		/// The settings entry of the other tab that the footer's button opens (which plays the home
		/// music): the screen's controls are filled from the save.
		/// </summary>
		[Fact]
		public void TheSettingsOpenedFromTheFootersOtherTabFillTheirControls()
		{
			LobbyParts.Lobby(server);
			LobbyParts.Send("APEvent_Lobby", "OnSelect_Other");
			BattleMenuTests.Reach<LLState_Lobby_Other>();
			LobbyParts.Send("APEvent_Lobby_Other", "Event_Select_Settings");
			BattleMenuTests.Reach<LLState_Lobby_OtherSettings>();
			Assert.Equal(Saved.bgm_volume, Control<UISlider>("Slider_bgm").value);
		}

		[Theory]
		[InlineData(0.4f, true)]
		[InlineData(0f, false)]
		public void TheBgmSliderSetsTheSoundManagersVolumeWhichIsSavedForTheNextStart(float volume, bool on)
		{
			Screen<Lobby_OtherSettings>(server, typeof(LLState_Lobby_OtherSettings));
			var toggle = Control<UIToggle>("btn_bgm");
			var slider = Control<UISlider>("Slider_bgm");

			slider.value = volume;
			Assert.Equal(volume, SystemBase<AudioManager2>.Instance.GetCustomVolume(AudioManager2.eOptionKind.BGM));
			Assert.Equal(volume, AudioManager3D.BGMCustomVolume);
			// Zero switches the BGM off.
			Assert.Equal(on, toggle.value);
			Assert.Equal(volume, Saved.bgm_volume);
			Assert.Equal(on, Saved.on_bgm);

			// The next start sets the saved volume (the sound manager's volumes are in memory only).
			EngineLoop.Run(1f, true);
			GameFlow.NewProcess();
			Singleton<AudioManager_DefineSetting>.ClearInstance();
			Assert.True(GameFlow.BootToTitle(server));
			Assert.Equal(volume, SystemBase<AudioManager2>.Instance.GetCustomVolume(AudioManager2.eOptionKind.BGM));
		}

		/// <summary>
		/// The voice slider's volume is saved; zero switches the voice off.
		/// </summary>
		[Fact]
		public void TheVoiceSliderIsSavedAndZeroSwitchesTheVoiceOff()
		{
			Screen<Lobby_OtherSettings>(server, typeof(LLState_Lobby_OtherSettings));
			var toggle = Control<UIToggle>("btn_voice");
			var slider = Control<UISlider>("Slider_voice");

			slider.value = 0f;
			Assert.False(toggle.value);
			Assert.Equal(0f, Saved.voice_volume);
			Assert.False(Saved.on_voice);
		}

		[Fact]
		public void ThePushSwitchIsSaved()
		{
			Screen<Lobby_OtherSettings>(server, typeof(LLState_Lobby_OtherSettings));
			var off = Control<UIToggle>("btn_push_off");
			off.onChange.Add(new EventDelegate(off.GetComponent<APEvent_Lobby_OtherSettings>(), "Event_Push_Off"));

			UICamera.Notify(off.gameObject, "OnClick", null);
			Assert.False(Saved.on_push);
		}

		/// <summary>
		/// The key config screen with its list template (a row: label and button), grid and scroll
		/// view, its keyboard list built.
		/// </summary>
		OtherKeyConfigTop KeyConfigScreen()
		{
			var top = LobbyParts.Parts(Screen<Lobby_OtherKeyConfig>(server, typeof(LLState_Lobby_OtherKeyConfig)), "top:OtherKeyConfigTop").GetComponent<OtherKeyConfigTop>();
			var parts = LobbyParts.Parts(top.gameObject, "item", "item/Label:UILabel", "item/btn:UIButton,APEvent_Lobby_OtherKeyConfig", "item/btn/btn_Label:UILabel", "grid:UIGrid", "scroll:UIScrollView").transform;
			Attach(top, "Attach_ListItem", parts.gameObject);
			Attach(top, "Attach_Grid", top.transform.Find("grid").gameObject);
			Attach(top, "Attach_ScrollView", top.transform.Find("scroll").gameObject);
			Assert.True(RunUntil(() => top.transform.Find("grid/MoveF") != null));
			return top;
		}

		/// <summary>
		/// A touch on the row of an action, then a key pressed for the next frame.
		/// </summary>
		static void Bind(OtherKeyConfigTop top, string action, KeyCode key)
		{
			top.transform.Find("grid/" + action + "/btn").SendMessage("Event_ListItem_Touch");
			Input.PressKey(key);
			EngineLoop.Step();
		}

		static KeyCode Bound(KeyConfig config, KeyConfigName action, bool pad)
		{
			return pad ? config.padConfigDic[action]._Key : config.keyconfigDic[action][0];
		}

		static KeyConfig Loaded()
		{
			var config = new KeyConfig();
			config.LoadKeyConfigFile();
			return config;
		}

		[Fact]
		public void AKeyBoundToAnActionIsSavedAndLoadedAgain()
		{
			var top = KeyConfigScreen();
			Bind(top, "MoveF", KeyCode.DownArrow);
			Assert.Equal(KeyCode.W, Bound(Loaded(), KeyConfigName.MoveF, false));

			top.GetComponentInChildren<APEvent_Lobby_OtherKeyConfig>().SendMessage("Event_Btn_SaveConfig");
			Assert.Equal(KeyCode.DownArrow, Bound(Loaded(), KeyConfigName.MoveF, false));
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			DialogController.ActionOfYes();
			Assert.True(RunUntil(() => !GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_OtherKeyConfig>().isActive()));
		}

		[Fact]
		public void TheResetPutsBackAndSavesTheDefaultKeys()
		{
			var top = KeyConfigScreen();
			Bind(top, "MoveF", KeyCode.LeftAlt);
			// Either alt key.
			Assert.Equal(new[] { KeyCode.LeftAlt, KeyCode.RightAlt }, top.mKeyConfig.keyconfigDic[KeyConfigName.MoveF]);

			top.GetComponentInChildren<APEvent_Lobby_OtherKeyConfig>().SendMessage("Event_Btn_InitConfig");
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			DialogController.ActionOfNo();
			Assert.Equal(KeyCode.W, Bound(top.mKeyConfig, KeyConfigName.MoveF, false));
			Assert.Equal(KeyCode.W, Bound(Loaded(), KeyConfigName.MoveF, false));
			Assert.NotNull(top.transform.Find("grid/MoveF"));
		}

		/// <summary>
		/// The automatic graphic check applies, saves and reports the quality for what it measured:
		/// the low spec setting's when enough frames are slow, else the normal setting's.
		/// </summary>
		[Theory]
		[InlineData(1000f, APEvent_Lobby_OtherSettings.GraphicQuality.Middle)]
		[InlineData(0f, APEvent_Lobby_OtherSettings.GraphicQuality.High)]
		public void TheGraphicCheckAppliesTheQualityForTheFramesItMeasured(float fpsBorder, APEvent_Lobby_OtherSettings.GraphicQuality quality)
		{
			LobbyParts.Lobby(server);
			var setting = LoaderSetting.instance.graphicPerformanceSetting;
			setting.fps_border = fpsBorder;
			setting.setting_normal.graphic = APEvent_Lobby_OtherSettings.GraphicQuality.High;
			setting.setting_lowspec.graphic = APEvent_Lobby_OtherSettings.GraphicQuality.Middle;
			var screen = SingletonByMonoBehaviour<ScreenResolution>.Instance;
			screen.checkGraphicPerformance();
			Assert.True(RunUntil(() => screen.autocheck_step == ScreenResolution.checkGraphicPerformanceStep.Stop));
			Assert.Equal(quality, screen.autocheck_quality);
			Assert.Equal((int)quality, screen.current);
			Assert.Equal((int)quality, Saved.graphic_quality);
			Assert.True(Saved.quality_checked);
		}

		/// <summary>
		/// A key that another action has: the keyboard list keeps both as they were, the pad list
		/// swaps the two.
		/// </summary>
		[Theory]
		[InlineData(false, KeyConfigName.MoveF, KeyCode.A, KeyCode.W, KeyConfigName.MoveL, KeyCode.A)]
		[InlineData(true, KeyConfigName.Attack1, KeyCode.JoystickButton0, KeyCode.JoystickButton0, KeyConfigName.Attack3, KeyCode.JoystickButton2)]
		public void AKeyThatAnotherActionHasIsRefusedOnTheKeyboardAndSwappedOnThePad(bool pad, KeyConfigName action, KeyCode key, KeyCode gets, KeyConfigName other, KeyCode otherGets)
		{
			var top = KeyConfigScreen();
			if (pad)
			{
				top.GetComponentInChildren<APEvent_Lobby_OtherKeyConfig>().SendMessage("Event_On_Pad");
				Assert.NotNull(top.transform.Find("grid/Attack1"));
			}
			Bind(top, action.ToString(), key);
			Assert.Equal(gets, Bound(top.mKeyConfig, action, pad));
			Assert.Equal(otherGets, Bound(top.mKeyConfig, other, pad));
		}
	}
}
