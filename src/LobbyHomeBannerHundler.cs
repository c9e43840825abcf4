/*
 * Keeps a static reference to this banner component while it exists and, on request, waits a
 * configured delay before asking its UIScrollView to update its position.
 */
using UnityEngine;
using System.Collections;

public class LobbyHomeBannerHundler : MonoBehaviour {

    public static LobbyHomeBannerHundler instance;
    private UIScrollView m_scrollview;
    public UIScrollView scrollview
    {
        get
        {
            if(m_scrollview == null)
            {
                m_scrollview = instance.gameObject.GetComponent<UIScrollView>();
            }
            return m_scrollview;
        }
    }

    #region unity callback

    private void Awake()
    {
        instance = this;        
    }

	private void OnDestroy()
	{
		instance = null;
	}

    #endregion

    public void UpdateScrollView()
    {
        if (instance != null && scrollview != null)
        {
			instance.StartCoroutine(UpdateScrollViewCorutine());
        }
    }

	private IEnumerator UpdateScrollViewCorutine()
    {
		// The coroutine runs on instance, so destroying that object stops a pending update; the
		// delay is Define._update_scrollbar_waittime.
		yield return new WaitForSeconds(Define._update_scrollbar_waittime);
		scrollview.UpdatePosition();
    }

}
