/*
 * Shows the countdown to the next stamina point and raises stamina when its due time passes.
 * Attach sets the due time from the last stamina update and starts viewloop on the Lobby instance,
 * which calls View once a second until the label is gone. ViewLabel recomputes the countdown from
 * elapsed seconds and feeds the notification settings. After a pause, it reloads the profile if
 * the device and UTC clocks have drifted apart.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UserProfile_lp_time_text : UserProfile_Base
{
	public int stamina_addtime_;
	private float TestTime = 0.0f;
	private float realtime, utc;
	private float test;
	public UserProfile_lp_time_text()
	{
	}

	public override void Attach( GameObject g)
	{
		//飞ばしても回復しきれるようにしておく
		if(ParameterUserProfile.OwnerProfile.lastUpdateStaminaDate != null)
		{
			// Seconds past the last whole recovery interval give the time left in the current one.
			// With recoverTime 300 and 1000 seconds elapsed, 100 have passed, so stamina_attime is
			// set 200 seconds ahead.
			double secondsAfterRecoverTime = (ParameterUserProfile.OwnerProfile.NowDateTime - ParameterUserProfile.OwnerProfile.getLastUpdateStaminaDate.datetime).TotalSeconds % ParameterUserProfile.OwnerProfile.recoverTime;
			double secondsBeforeRecoverTime = ParameterUserProfile.OwnerProfile.recoverTime - secondsAfterRecoverTime;
			ParameterUserProfile.OwnerProfile.stamina_attime = ParameterUserProfile.OwnerProfile.NowDateTime.AddSeconds(secondsBeforeRecoverTime);
		}
		labelObject = g;
		Value = 0.0f;
		LocationEntityBase<Lobby>.getInstance().StartCoroutine(viewloop());
	}

	public override void ViewLabel()
	{
		if(profile.StartDateTime!=DateTime.MinValue)
		{
			if(ParameterUserProfile.pause == true)
			{
				// Compares elapsed real time with elapsed UTC time since the stored marks. A gap
				// of 5 seconds or more reloads the owner profile.
				realtime = UnityEngine.Time.realtimeSinceStartup - ParameterUserProfile._RealTime;
				utc = (float)(DateTime.UtcNow - ParameterUserProfile._UtcTime).TotalSeconds;
				test = realtime - utc;
				TestTime = (Math.Abs(test));
				if(TestTime >= 5.0f)
				{
					OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noitem);
				}
				ParameterUserProfile.pause = false;
			}
			if(profile.maxStamina != profile.stamina)
			{
				TimeSpan span = profile.getLastUpdateStaminaDate.elapsedTime;
				profile.recoverElapsedTime = (int)span.TotalSeconds;
				var temp = profile.maxStamina == profile.stamina ? 0 : 1;
				// temp is always 1 in this branch, so stamina_addtime_ is the next multiple of
				// recoverTime above the elapsed seconds. With recoverTime 300 and 420 elapsed it
				// is 600, and the label shows the remaining 180 seconds.
				stamina_addtime_ = (int)(temp + (profile.recoverElapsedTime / profile.recoverTime)) * profile.recoverTime;
				// Same formula with the missing stamina count in place of 1, giving the seconds
				// until full. With 3 missing at 420 elapsed, (3 + 1) * 300 - 420 = 780 goes to
				// maxLifeTime. Negative differences are clamped to 0 below.
				int stamina_addtime = (int)(profile.maxStamina-profile.stamina + (profile.recoverElapsedTime / profile.recoverTime))* profile.recoverTime;
				var stamina_addtime_lct = new Func<int> (() => { return stamina_addtime;});
				var current_stamina_time_lct = new Func<int> (() => { return profile.recoverElapsedTime;});
				var stamina_addtime_test = new Func<int> (() => { return stamina_addtime_lct() - current_stamina_time_lct();});
				if (stamina_addtime_test() < 0)
					stamina_addtime_test = () => { return 0; };
				var stamina_addtime_f = new Func<int> (() => { return stamina_addtime_;});
				var current_stamina_time_f = new Func<int> (() => { return profile.recoverElapsedTime;});
				var stamina_addtime_test_f = new Func<int> (() => { return stamina_addtime_f() - current_stamina_time_f();});
				if (stamina_addtime_test_f() < 0)
					stamina_addtime_test_f = () => { return 0; };
				if (viewlabel != null)
				{

					viewlabel.text = (stamina_addtime_test_f() <= 0 ) ? string.Empty : string.Format("あと {0}", TimeSpan.FromSeconds(stamina_addtime_test_f()));
					LocalPush.CancelStaminaPushNotify = false;
					LocalPush.maxLifeTime = stamina_addtime_test();
					
				}
				
				var targetAddTimeSec = (profile.stamina_attime - profile.NowDateTime).TotalSeconds;
				if (targetAddTimeSec <= 0 && (profile.maxStamina - profile.stamina) > 0 ) 
				{
					// targetAddTimeSec is zero or negative here, so subtracting its whole
					// intervals adds one point per extra interval overdue. For example, 650
					// seconds late with recoverTime 300 gives 1 + 2 = 3, capped at maxStamina.
					profile.stamina = profile.stamina + 1 - (int)(targetAddTimeSec/profile.recoverTime);
					if (profile.stamina > profile.maxStamina)
					{
						profile.stamina = profile.maxStamina;
					}
					if (ParameterUserProfile.instance.parameter_collection.ContainsKey(ParameterUserProfile.Parameters.lp_slider))
					{
						ParameterUserProfile.instance.parameter_collection[ParameterUserProfile.Parameters.lp_slider].Value =  (float)profile.stamina / (float)profile.maxStamina;
					}
					profile.stamina_attime = profile.NowDateTime.AddSeconds(profile.recoverTime);
					ParameterUserProfile.OwnerProfile = profile;
				}
			}
			else
			{
				stamina_addtime_ = 0;
				if (viewlabel != null)
				{
					viewlabel.text = string.Empty;
				}
			}
		}
	}
	private IEnumerator viewloop()
	{
		while (true)
		{
			if (viewlabel == null)
			{
				yield break;
			}
			this.View();
			yield return new WaitForSeconds(1.0f);
		}
	}
}
