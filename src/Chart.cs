using UnityEngine;

/// <summary>
/// Base of the mesh charts. mData holds the series (one array of values each); the chart builds its
/// mesh from them on Start and again whenever UpdateData gives new ones.
/// </summary>
public abstract class Chart : MonoBehaviour
{
	protected float[][] mData;

	protected abstract void CreateChartData();

	public void UpdateData(float[][] data)
	{
		mData = data;
		CreateChartData();
	}

	void Start()
	{
		CreateChartData();
	}
}
