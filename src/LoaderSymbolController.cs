/*
 * Shows or hides this UIPanel through an Attach_UIPanel_Fader that is created on first use. The
 * static View reaches it only while an instance is alive, set in Awake and cleared in OnDestroy,
 * and only while isVisible is true.
 */
using UnityEngine;


/// <summary>
/// ローダー画面のシンボルコントローラー(残骸)、デバッグの時の処理飛ばし用
/// </summary>
public class LoaderSymbolController : MonoBehaviour
{

	#region static variables

	static LoaderSymbolController instanse; // このクラスのインスタンスが生成されたかどうかを確認する

	 public Attach_UIPanel_Fader fade;  // フェード管理

	#endregion

	#region static public methods

	public static bool isVisible = true;
	public static void View(bool bl){

		if (instanse != null && isVisible) {
			instanse._View (bl);
		}

	}

	void _View(bool bl){

		if (!fade) {

			fade = gameObject.AddComponent<Attach_UIPanel_Fader> ();
			(fade).location = LocationEntityBase<BackGroundFrame>.getInstance();
			(fade).panel = GetComponent<UIPanel> ();
			(fade).time = 0.1f;
			(fade).starttime = 0f;
			(fade).isStop = true;
			fade.Init ();
		
		}


		if (fade) {
	
			// Pending Timer components are destroyed first, so a show cancels a hide that is still
			// waiting to deactivate the object.
			ResetTimer ();

			if (bl) {
				if (gameObject.activeInHierarchy) {
					fade.panel.alpha = 1.0f;
				}
				gameObject.SetActive (true);
			} else {

				if (gameObject.activeInHierarchy) {
					// Hiding runs Close and deactivates the object after fade.time, which is 0.1 s
					// when the fader was created here; an object already inactive is left
					// untouched.
					var t = gameObject.AddComponent<Timer>();
					t.WaitForCallback(fade.time,()=>{
						gameObject.SetActive (false);
					});
					(fade).Close ();
				}
			}

		}

	}

	void Awake()
	{
		instanse = this;
	}

	void OnEnable()
	{
		ResetTimer ();
	}

	void OnDisable()
	{
		ResetTimer ();
	}

	void ResetTimer()
	{
		var timers = gameObject.GetComponentsInChildren<Timer>(true);

		foreach (var item in timers) 
		{
			Destroy(item);
		}
	}

	void OnDestroy()
	{
		instanse = null;
	}

	#endregion

}
