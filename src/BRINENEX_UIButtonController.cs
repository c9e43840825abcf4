using UnityEngine;

/// <summary>
/// Turns the buttons of its object on and off together with itself: while the component is enabled
/// the buttons can be pressed, while it is disabled (or its object inactive) they cannot.
/// </summary>
public class BRINENEX_UIButtonController : MonoBehaviour
{
	public void Enable()
	{
		enabled = true;
	}

	public void Disable()
	{
		enabled = false;
	}

	public void ActivationButton()
	{
		Enable();
	}

	public void DisabletionButton()
	{
		Disable();
	}

	void OnEnable()
	{
		SetButtons(true);
	}

	void OnDisable()
	{
		SetButtons(false);
	}

	void SetButtons(bool flag)
	{
		foreach (UIButton button in GetComponents<UIButton>())
		{
			button.isEnabled = flag;
		}
	}
}
