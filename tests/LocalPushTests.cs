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

		/// <summary>
		/// Boots with the background messages read from this test's own message file, then adds
		/// LocalPush as the background prefab holds it.
		/// </summary>
		static void BootWithLocalPush(GameServer server)
		{
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "Message"));
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Message", "Message_LocalPushTests.xml"),
				"<root><text index='LocalPush.Setting'>[{{\"pushkey\":\"" + Key + "\",\"messagekey\":\"LocalPush.BoxOpen\",\"day\":0,\"pushid\":7}}]</text>"
				+ "<text index='LocalPush.BoxOpen'>Your box is open</text></root>");
			SaveDataTests.ClearSaves(Target);
			SaveDataTests.Boot(Target, server);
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
		/// As the settings screen's local push switch saves it.
		/// </summary>
		static void SwitchLocalPush(bool on)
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

		[Fact]
		public void SettingsSwitchSchedulesAndCancelsTheReminder()
		{
			using (var server = new GameServer())
			{
				BootWithLocalPush(server);
				LocalPush.nextOpenedTime = DateTime.Now.AddHours(1);
				LocalPush.updateOpenedTime = true;
				// Event_Container_On, then Event_Container_Off.
				SwitchLocalPush(true);
				SystemBase<LocalPush>.Instance.CallResetLocalNotifications();
				Assert.True(LocalNotificationHelper.CheckScheduledNotification(Key));
				SwitchLocalPush(false);
				LocalPush.updateOpenedTime = false;
				SystemBase<LocalPush>.Instance.CallResetLocalNotifications();
				Assert.False(LocalNotificationHelper.CheckScheduledNotification(Key));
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
				SwitchLocalPush(on);
				LocalPush.nextOpenedTime = DateTime.Now.AddMinutes(minutes);
				LocalPush.updateOpenedTime = unlocked;
				Application.Quit();
				EngineLoop.Step();
				Assert.Equal(scheduled, LocalNotificationHelper.CheckScheduledNotification(Key));
			}
		}
	}
}
