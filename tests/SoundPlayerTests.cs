using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The sound player (LLState_SoundPlayer, APEvent_SoundPlayer) of a development build, opened
	/// from the title's debug menu: it loads the BGM, SE and voice packages of the asset list and
	/// plays their clips in turn through the sound manager (AudioManager2).
	/// </summary>
	public class SoundPlayerTests : EngineTest
	{
		const string List = "SoundPlayerTests";

		public override void Dispose()
		{
			Screens.Cleanup();
			base.Dispose();
		}

		/// <summary>
		/// A package in StreamingAssets holding the clips.
		/// </summary>
		static void Package(string name, params string[] clips)
		{
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				foreach (var clip in clips)
					using (var s = zip.CreateEntry(clip + ".ogg").Open()) s.WriteByte(0);
			Screens.File("AssetBundle/" + name + ".unity3d", ms.ToArray());
		}

		/// <summary>
		/// The title of a development build whose asset list names the preload and the three sound
		/// packages, which hold the clips given.
		/// </summary>
		static bool BootToTitle(GameServer server, string[] bgm, string[] se)
		{
			var items = "";
			foreach (var package in new[] { "UI_Preload", "Sound_BGM", "Sound_SE", "Sound_Voice" })
				items += "<item value='" + package + "' version='1' CRC_WebPlayer='0' CONTENTS_CRC_WebPlayer='0' CRC_Android='0' CONTENTS_CRC_Android='0' CRC_iPhone='0' CONTENTS_CRC_iPhone='0'/>";
			Screens.File("AssetBundle/AssetBundleList_" + List + ".xml", "<AssetBundleList><content index='Default'>" + items + "</content></AssetBundleList>");
			Package("Sound_BGM", bgm);
			Package("Sound_SE", se);
			Package("Sound_Voice", "vo_Hello");

			GameFlow.NewDevice();
			UnityEngine.Debug.isDebugBuild = true;
			return GameFlow.BootToTitle(server, null, boot => boot.loadersetting.Current_AssetBundleList_NameString = List);
		}

		/// <summary>
		/// A row of the sound player's prefab (BGM or SE): the clip's label, the package and intro
		/// inputs (empty: the package of the sound's kind) and its next button.
		/// </summary>
		static GameObject Row(string name)
		{
			var row = LobbyParts.Child(LocationEntityBase<SoundPlayer>.getInstance().gameObject, name);
			LobbyParts.Child(row, "Label").AddComponent<UILabel>();
			LobbyParts.Child(row, "AssetBundle").AddComponent<UIInput>();
			LobbyParts.Child(row, "BGMIntro").AddComponent<UIInput>();
			LobbyParts.Child(row, "Next").AddComponent(typeof(OnBoot).Assembly.GetType("APEvent_SoundPlayer"));
			return row;
		}

		/// <summary>
		/// The clips on the sound manager's sources of the kind.
		/// </summary>
		static string[] Played(string kind)
		{
			return SystemBase<AudioManager2>.Instance.GetComponentsInChildren<AudioSource>().Where(s => s.name.StartsWith(kind + "@") && s.clip != null).Select(s => s.clip.name).ToArray();
		}

		[Fact]
		public void TheSoundPlayerPlaysTheBgmAndSeOfItsPackagesInTurn()
		{
			using (var server = new GameServer())
			{
				Assert.True(BootToTitle(server, new[] { "M01_title" }, new[] { "se_Decide", "se_Cancel" }));
				Assert.True(ViewerTests.OpenTitleDebugMenu());
				ViewerTests.TitleDebugMenuButton("Event_Select_SoundPlayer");
				Screens.Config("SoundPlayer", "<item name=\"player\" APEvent=\"APEvent_SoundPlayer\" SendMessage=\"Initialize\"/>");
				Assert.True(RunUntil(() => LocationEntityBase<SoundPlayer>.getInstance() != null && GameFlow.Frame.state is LLState_SoundPlayer));
				var bgm = Row("BGM");
				var se = Row("SE");
				EngineLoop.Run(1f, true);

				bgm.transform.Find("Next").SendMessage("Event_Next");
				Assert.True(RunUntil(() => Played("BGM").Contains("M01_title")));
				Assert.Equal("M01_title", bgm.GetComponentInChildren<UILabel>().text);

				se.transform.Find("Next").SendMessage("Event_Next");
				Assert.True(RunUntil(() => Played("SE").Contains("se_Decide")));
				Assert.DoesNotContain("se_Cancel", Played("SE"));
				se.transform.Find("Next").SendMessage("Event_Next");
				Assert.True(RunUntil(() => Played("SE").Contains("se_Cancel")));
				Assert.Equal("se_Cancel", se.GetComponentInChildren<UILabel>().text);
			}
		}
	}
}
