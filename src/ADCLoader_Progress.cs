using UnityEngine;
using System.Linq;

/// <summary>
/// Shows, on the object's label, how many loads are still running while an ADCLoader waits for
/// them; Stop clears it and removes the component.
/// </summary>
public class ADCLoader_Progress : MonoBehaviour
{
	bool isPlaying;
	UILabel label;

	public void Load()
	{
		label = GetComponentInChildren<UILabel>();
		isPlaying = true;
	}

	void Update()
	{
		if (isPlaying && label != null)
		{
			label.text = LoadBase.getLoadingStatus().Count().ToString();
		}
	}

	public void Stop()
	{
		isPlaying = false;
		if (label != null)
		{
			label.text = null;
		}
		Destroy(this);
	}
}
