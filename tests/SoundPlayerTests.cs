using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The sound player (LLState_SoundPlayer, APEvent_SoundPlayer) is opened from the title's debug
	/// menu, which stays closed in this build (ViewerTests). What it rests on is the sound manager
	/// (AudioManager2): a sound that a screen chooses is asked of it by name and package, loaded from
	/// that package and played on a source of its kind.
	/// </summary>
	public class SoundPlayerTests : EngineTest
	{
		public override void Dispose()
		{
			Screens.Cleanup();
			base.Dispose();
		}

		static byte[] Zip(params string[] entries)
		{
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				foreach (var entry in entries)
					using (var s = zip.CreateEntry(entry).Open()) s.WriteByte(0);
			return ms.ToArray();
		}

		/// <summary>
		/// The common package of the preload (UI_Preload, read from StreamingAssets) holding the
		/// clips.
		/// </summary>
		static void Preload(params string[] clips)
		{
			Screens.File("AssetBundle/UI_Preload.unity3d", Zip(clips));
		}

		static AudioSource[] Playing(string kind)
		{
			return SystemBase<AudioManager2>.Instance.GetComponentsInChildren<AudioSource>().Where(s => s.name.StartsWith(kind + "@") && s.clip != null).ToArray();
		}

		/// <summary>
		/// The page's window sound, asked for from the common package: played on a sound effect
		/// source, or nothing played when the package has no such clip.
		/// </summary>
		[Theory]
		[InlineData("se_Window.ogg", new[] { "se_Window" })]
		[InlineData("se_Other.ogg", new string[0])]
		public void OpeningAWebPagePlaysItsWindowSoundFromTheCommonPackage(string clip, string[] played)
		{
			using (var server = new GameServer())
			{
				Preload(clip);
				Screens.WebPage();
				Assert.True(Screens.Other(server));
				Screens.Click("Lobby_Other/copyright");
				Assert.True(RunUntil(() => Screens.Page != null && Screens.Page.Url != null));
				EngineLoop.Run(0.5f, true);
				Assert.Equal(played, Playing("SE").Select(s => s.clip.name));
			}
		}
	}
}
