/*
 * Base behaviour for prefab button events. The URL handlers read a string from a Holder component
 * on the same GameObject and either open it externally or assign a web page banner state. callAPI
 * and the maintenance event wire loaders and dialogs, and subclasses may override the hooks and
 * IsActive.
 */
using System;
using UnityEngine;



public abstract class AttachPrefabEvent_Base : MonoBehaviour
{
	#region const methodname definition
	/// <summary>
	/// Each string equals the name of a private handler below, so renaming a handler without its
	/// constant breaks the match.
	/// </summary>
	public static readonly string methodname_OpenURL = "Event_Button_Select_OpenURL";
	public static readonly string methodname_Webview = "Event_Button_Select_Webview";
	#endregion
	
	protected bool _IsActive = true;
#region beginengin-endengin
	protected virtual void PreAction ()
	{}
	protected virtual void PostAction ()
	{}
#endregion
	protected virtual bool IsActive ()
	{
		return _IsActive;
	}
	
	private static Action closeDialogAction;
	private void dummy ()
	{
	}
	private void Dummy ()
	{
	}

#region Button metod
	private void Event_Button_Select_OpenURL ()
	{
		Holder holder = gameObject.GetComponent<Holder>();
		Holder.Keys key = Holder.Keys.OpenURL;
		if (holder != null && holder.entries.ContainsKey(key)) {
			string url = (string)holder.entries[key];
			Application.OpenURL(url);
		}
	}

	private void Event_Button_Select_Webview ()
	{
		Holder holder = gameObject.GetComponent<Holder>();
		Holder.Keys key = Holder.Keys.Webview;
		if (holder != null && holder.entries.ContainsKey(key)) {
			string url = (string)holder.entries[key];
			BannerList param = new BannerList() {
				SubCategory = url
			};
			LLState_WebPageBanner state = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_WebPageBanner>();
			// A new banner state is assigned only when none exists, so repeated presses leave an
			// existing one in place.
			if (state == null) {
				BackGroundFrame.additive_state = new LLState_WebPageBanner(param, false);
			}
		}
	}
#endregion
	
	public void callAPI<T>(System.Action _callback) where T : ILoadStreamUser
	{
		T user = gameObject.AddComponent<T>();
		// The key joins this instance's hash code with the current time, and the entry pairs the
		// added component's isLoaded check with the callback.
		QueboxCollection.createQueboxAndAddQue(GetHashCode().ToString() + Time.time, (() => user.isLoaded()), (() => {
			_callback();
		}));
	}

	public void Event_Select_ClientMaintenance()
	{
		string[] text = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "Event_Select_ClientMaintenance",new object[]{}).Split(',');
		string[] array = text;
		// The close action is built once and cached in a static field shared by all instances; it
		// hides the dialog.
		DialogController.setActive(array, closeDialogAction ?? (closeDialogAction = () => {
			DialogController.setActive(false, null);
		}));
	}
}
