using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The background location's save: settings read back on the next boot from a file that hides
	/// them, a broken file, and a save that holds a date.
	/// </summary>
	public class SaveDataTests : EngineTest
	{
		const string Target = "SaveDataTests";

		/// <summary>
		/// The host's boot scene with saves kept under target and the servers on server, started up
		/// to the background location (OnBoot.Start), after the statics of an earlier boot are cleared
		/// as OnBoot.Reboot clears them. set changes the settings before anything reads them.
		/// </summary>
		internal static void Boot(string target, GameServer server, Action<LoaderSetting> set = null)
		{
			LocationEntityBase<BackGroundFrame>.ClearLocation();
			Singleton<QueboxCollection>.ClearInstance();
			ABundleHundler.caching_root_remove();
			AssetBundleDLFromXML.Reset();
			LoaderAttatch.Reset();
			Host.BootScene.ApiRoot = server.Root;
			var boot = Host.BootScene.Build();
			boot.urltarget.CurrentName = target;
			boot.urltarget.S3 = server.Root;
			if (set != null) set(boot.loadersetting);
			EngineLoop.Step();
		}

		/// <summary>
		/// Removes what earlier runs saved under target.
		/// </summary>
		internal static void ClearSaves(string target)
		{
			var dir = Path.Combine(Application.persistentDataPath, target);
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}

		static SaveGame NextRunSave()
		{
			return new SaveGame("BackGroundFrame", LoaderSetting.instance.SAVEGAME_VERSION);
		}

		static string SettingsFile()
		{
			var save = BackGroundFrame.getSaveInstance();
			return Path.Combine(Application.persistentDataPath, save.directory,
				LoaderSetting_Method.getHash(save.save_key_name) + "." + LoaderSetting_Method.getHash(typeof(Savedata_OtherSettings).ToString()) + ".xml");
		}

		static void StoreNickName(GameServer server)
		{
			ClearSaves(Target);
			Boot(Target, server);
			BackGroundFrame.data_other_settings.NickName = "Pilot Alice";
			BackGroundFrame.data_other_settings.bgm_volume = 0.25f;
			BackGroundFrame.SaveOtherSettings();
			EngineLoop.Run(1f);
		}

		[Fact]
		public void SettingsComeBackOnTheNextBootFromAFileThatHidesThem()
		{
			using (var server = new GameServer())
			{
				StoreNickName(server);
				Assert.DoesNotContain("Pilot Alice", File.ReadAllText(SettingsFile()));
				// A new save version starts from a fresh directory.
				Assert.Null(new SaveGame("BackGroundFrame", "next version").Read<Savedata_OtherSettings>());

				EngineLoop.Reset();
				Boot(Target, server);
				Assert.Equal("Pilot Alice", BackGroundFrame.data_other_settings.NickName);
				Assert.Equal(0.25f, BackGroundFrame.data_other_settings.bgm_volume);
			}
		}

		[Theory]
		[InlineData("")]
		[InlineData("not a save")]
		[InlineData("<EncryptBrinenex><enc_key>BackGroundFrame</enc_key><data>AAAA</data></EncryptBrinenex>")]
		public void ABrokenSettingsFileGivesTheDefaultsAndIsWrittenAgain(string text)
		{
			using (var server = new GameServer())
			{
				StoreNickName(server);
				File.WriteAllText(SettingsFile(), text);

				EngineLoop.Reset();
				Boot(Target, server);
				Assert.Equal(string.Empty, BackGroundFrame.data_other_settings.NickName);
				Assert.Equal(1f, BackGroundFrame.data_other_settings.bgm_volume);
				EngineLoop.Run(1f);
				Assert.NotNull(NextRunSave().Read<Savedata_OtherSettings>());
			}
		}

		/// <summary>
		/// A save that holds a date (the issued takeover ID's expiry) comes back on the next run.
		/// </summary>
		[Fact]
		public void AnIssuedIdComesBackWithItsExpiry()
		{
			using (var server = new GameServer())
			{
				ClearSaves(Target);
				Boot(Target, server);
				BackGroundFrame.getSaveInstance().Store(new Savedata_OtherIdIssued { code = "ID-1", expiration = new MyDateTime { date = "2030-01-02 03:04:05" } });
				EngineLoop.Run(1f);
				var issued = NextRunSave().Read<Savedata_OtherIdIssued>();
				Assert.Equal("ID-1", issued.code);
				Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), issued.expiration.datetime);
			}
		}
	}
}
