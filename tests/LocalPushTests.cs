using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The present box reminder: scheduled when the app goes to the background or quits after a box
	/// was unlocked, cancelled on return and by the settings screen's switch.
	/// </summary>
	public class LocalPushTests : EngineTest
	{
		const string Target = "LocalPushTests";
		const string Key = "containerOpenKey";

		static void BootWithLocalPush(GameServer server)
		{
			SaveDataTests.ClearSaves(Target);
			SaveDataTests.Boot(Target, server);
			AddLocalPush();
		}

		/// <summary>
		/// The background messages read from this test's own message file, then LocalPush added as
		/// the background prefab holds it.
		/// </summary>
		static void AddLocalPush()
		{
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "Message"));
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Message", "Message_LocalPushTests.xml"),
				"<root><text index='LocalPush.Setting'>[{{\"pushkey\":\"" + Key + "\",\"messagekey\":\"LocalPush.BoxOpen\",\"day\":0,\"pushid\":7}}]</text>"
				+ "<text index='LocalPush.BoxOpen'>Your box is open</text></root>");
			Messages.Remove("BackGroundFrame");
			Messages.setTable("BackGroundFrame", new Message_ja("LocalPushTests"));
			Assert.True(RunUntil(() => Messages.isLoaded("BackGroundFrame")));
			LocationEntityBase<BackGroundFrame>.getInstance().gameObject.AddComponent<LocalPush>();
		}

		public override void Dispose()
		{
			// The next boot reads the background's own messages again.
			Messages.Remove("BackGroundFrame");
			base.Dispose();
		}

		/// <summary>
		/// The setting as an earlier run's settings screen saved it.
		/// </summary>
		static void SaveLocalPush(bool on)
		{
			BackGroundFrame.data_other_settings.on_local_push = on;
			BackGroundFrame.SaveOtherSettings();
		}

		[Fact]
		public void BoxReminderIsScheduledInTheBackgroundAndCancelledOnReturn()
		{
			using (var server = new GameServer())
			{
				BootWithLocalPush(server);
				// As the container unlock reply sets them.
				LocalPush.nextOpenedTime = DateTime.Now.AddHours(1);
				LocalPush.updateOpenedTime = true;
				EngineLoop.Pause(true);
				Assert.True(LocalNotificationHelper.CheckScheduledNotification(Key));
				EngineLoop.Pause(false);
				Assert.False(LocalNotificationHelper.CheckScheduledNotification(Key));
			}
		}

		/// <summary>
		/// The settings screen's local push switch (a pair of toggles, as its prefab holds them):
		/// on schedules the reminder of a box unlocked, off cancels it; each is saved.
		/// </summary>
		[Fact]
		public void SettingsSwitchSchedulesAndCancelsTheReminder()
		{
			using (var server = new GameServer())
			{
				SettingsTests.Screen<Lobby_OtherSettings>(server, typeof(LLState_Lobby_OtherSettings));
				AddLocalPush();
				var on = SettingsTests.Control<UIToggle>("btn_container_on");
				var off = SettingsTests.Control<UIToggle>("btn_container_off");
				on.group = off.group = 1;
				on.onChange.Add(new EventDelegate(on.GetComponent<APEvent_Lobby_OtherSettings>(), "Event_Container_On"));
				off.onChange.Add(new EventDelegate(off.GetComponent<APEvent_Lobby_OtherSettings>(), "Event_Container_Off"));

				UICamera.Notify(off.gameObject, "OnClick", null);
				Assert.False(SettingsTests.Saved.on_local_push);
				// As the container unlock reply sets them.
				LocalPush.nextOpenedTime = DateTime.Now.AddHours(1);
				LocalPush.updateOpenedTime = true;
				UICamera.Notify(on.gameObject, "OnClick", null);
				Assert.True(SettingsTests.Saved.on_local_push);
				Assert.True(LocalNotificationHelper.CheckScheduledNotification(Key));

				UICamera.Notify(off.gameObject, "OnClick", null);
				Assert.False(SettingsTests.Saved.on_local_push);
				Assert.False(LocalNotificationHelper.CheckScheduledNotification(Key));
				Assert.False(LocalPush.updateOpenedTime);
			}
		}

		[Theory]
		[InlineData(true, true, 60, true)]
		[InlineData(false, true, 60, false)]
		[InlineData(true, false, 60, false)]
		[InlineData(true, true, -60, false)]
		public void QuitSchedulesTheReminderOnlyWhenOnUnlockedAndAhead(bool on, bool unlocked, int minutes, bool scheduled)
		{
			using (var server = new GameServer())
			{
				BootWithLocalPush(server);
				SaveLocalPush(on);
				LocalPush.nextOpenedTime = DateTime.Now.AddMinutes(minutes);
				LocalPush.updateOpenedTime = unlocked;
				Application.Quit();
				EngineLoop.Step();
				Assert.Equal(scheduled, LocalNotificationHelper.CheckScheduledNotification(Key));
			}
		}
	}
}
