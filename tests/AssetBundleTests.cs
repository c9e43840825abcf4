using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The package list read at boot, its preload package downloaded from the resource server,
	/// kept in the cache and taken from there on the next boot.
	/// </summary>
	public class AssetBundleTests : EngineTest
	{
		const string Target = "AssetBundleTests";
		const string Bundle = "AssetTest_Preload";

		static string CacheFile
		{
			get { return Path.Combine(Application.persistentDataPath, "Cache", LoaderSetting_Method.getHash(Bundle) + "."); }
		}

		static byte[] Zip(string name, byte[] data)
		{
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			using (var entry = zip.CreateEntry(name).Open()) entry.Write(data, 0, data.Length);
			return ms.ToArray();
		}

		/// <summary>
		/// A package as the server keeps it: its main asset holds the package of Tips.txt, encrypted
		/// with the package name.
		/// </summary>
		static byte[] Package(string tips)
		{
			return Zip(Bundle + ".bytes", BRINENEX_Encryption.Encryption(Zip("Tips.txt", Encoding.UTF8.GetBytes(tips)), Bundle));
		}

		/// <summary>
		/// The list in StreamingAssets: the preload package, downloaded once and read from memory.
		/// </summary>
		static void WriteList(string items)
		{
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "AssetBundle"));
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "AssetBundle", "AssetBundleList_AssetTest.xml"),
				"<AssetBundleList><content index='Default'>" + items + "</content></AssetBundleList>");
		}

		static string Item(int version)
		{
			return "<item value='" + Bundle + "' version='" + version + "' onetime='true' readtype='Memory' category='Preload' CRC_WebPlayer='0'"
				+ " CONTENTS_CRC_WebPlayer='0' CRC_Android='0' CONTENTS_CRC_Android='0' CRC_iPhone='0' CONTENTS_CRC_iPhone='0'/>";
		}

		static void Fresh()
		{
			SaveDataTests.ClearSaves(Target);
			if (File.Exists(CacheFile)) File.Delete(CacheFile);
			SaveGameList<ABSettingFormat, ABSettingSaveJsonData>.cache = null;
		}

		/// <summary>
		/// Boots with the test's list and packages from the server, and returns how the preload
		/// package came and the text it holds.
		/// </summary>
		static string BootAndLoad(GameServer server, ABundleHundler.downloadType how, string bundleVersion = null)
		{
			SaveDataTests.Boot(Target, server, ls => {
				ls.bundleVersion = bundleVersion;
				ls.Current_AssetBundleList_NameString = "AssetTest";
				ls.setting_AssetBundleFilename.preload_asset = Bundle;
				ls.setting_AssetBundleLoad.USING_DLFROM_WWW = true;
			});
			Func<ABundleHundler> hundle = () => AssetBundleDLFromXML.instance ? AssetBundleDLFromXML.instance.hundle(Bundle) : null;
			Assert.True(RunUntil(() => hundle() != null && hundle().isDownloaded != ABundleHundler.downloadType.none));
			Assert.Equal(how, hundle().isDownloaded);
			var bundle = hundle().assetbundle;
			return bundle ? bundle.LoadAsset<TextAsset>("Tips").text : null;
		}

		[Fact]
		public void PreloadIsDownloadedOnceAndTakenFromTheCacheOnTheNextBoot()
		{
			using (var server = new GameServer())
			{
				Fresh();
				WriteList(Item(1));
				server.Reply(Bundle + ".unity3d", Package("hello tips"));
				Assert.Equal("hello tips", BootAndLoad(server, ABundleHundler.downloadType.download));
				Assert.True(File.Exists(CacheFile));

				EngineLoop.Reset();
				Assert.Equal("hello tips", BootAndLoad(server, ABundleHundler.downloadType.locaCache));
				Assert.Single(server.Requests);
			}
		}

		/// <summary>
		/// A package that is not one-time is kept in the engine's cache and taken from there too.
		/// </summary>
		[Fact]
		public void ACachedPackageIsTakenFromTheEnginesCacheOnTheNextBoot()
		{
			using (var server = new GameServer())
			{
				Fresh();
				Caching.CleanCache();
				WriteList(Item(1).Replace("onetime='true'", "onetime='false'").Replace("readtype='Memory'", "readtype='WWW'"));
				server.Reply(Bundle + ".unity3d", Package("cached tips"));
				Assert.Equal("cached tips", BootAndLoad(server, ABundleHundler.downloadType.download));

				EngineLoop.Reset();
				Assert.Equal("cached tips", BootAndLoad(server, ABundleHundler.downloadType.locaCache));
				Assert.Single(server.Requests);
			}
		}

		/// <summary>
		/// An entry that names only some platforms' CRCs is still read, the others counting as 0.
		/// </summary>
		[Fact]
		public void AnEntryWithoutTheOtherPlatformsCrcsIsStillDownloaded()
		{
			using (var server = new GameServer())
			{
				Fresh();
				WriteList(Item(1).Replace(" CRC_WebPlayer='0' CONTENTS_CRC_WebPlayer='0'", "").Replace(" CRC_iPhone='0' CONTENTS_CRC_iPhone='0'", ""));
				server.Reply(Bundle + ".unity3d", Package("hello tips"));
				Assert.Equal("hello tips", BootAndLoad(server, ABundleHundler.downloadType.download));
			}
		}

		[Theory]
		[InlineData(2, "1.1", false, "v2")]
		[InlineData(2, null, false, "v1")]
		[InlineData(1, null, true, "v2")]
		public void NextBootKeepsTheCachedPreloadUntilANewAppVersionOrAfterAnErrorReply(int version, string bundleVersion, bool errorFirst, string tips)
		{
			using (var server = new GameServer())
			{
				Fresh();
				WriteList(Item(1));
				if (!errorFirst) server.Reply(Bundle + ".unity3d", Package("v1"));
				Assert.Equal(errorFirst ? null : "v1", BootAndLoad(server, ABundleHundler.downloadType.download));
				Assert.Equal(!errorFirst, File.Exists(CacheFile));

				EngineLoop.Reset();
				WriteList(Item(version));
				server.Reply(Bundle + ".unity3d", Package("v2"));
				bool again = tips == "v2";
				Assert.Equal(tips, BootAndLoad(server, again ? ABundleHundler.downloadType.download : ABundleHundler.downloadType.locaCache, bundleVersion));
				Assert.Equal(again ? 2 : 1, server.Requests.Count);
			}
		}
	}
}
