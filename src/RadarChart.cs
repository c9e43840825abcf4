/*
 * Animates a radar chart of one five-value series: callers store values per axis, and after a
 * delay in seconds every value grows from zero to its stored value. Each frame Update scales the
 * stored values by a shared factor and pushes them to the CobwebChart, and RadarChartOff zeroes
 * and hides it.
 */
using UnityEngine;

public class RadarChart : UIControllBase 
{
    public enum RadarChartStep
    {
        None,
        Init,
        limitWait,
        Wait,
        Stop,
    }

    RadarChartStep step;
	/// <summary>
	/// One series (data[0]) of five axis values; Update shows these scaled by _operating_num.
	/// </summary>
	float[][] data;
	
	public CobwebChart _CobwebChart;

    private float _wait_time;
    private float _operating_num;
    private float _operating_count;

    protected override void awakeControll()
    {
        Debug.Log("RadarChart.awakeControll");

		var trans = findObject<Transform>("detail_window/CobwebChart_Filled_Standard/Data");

		if(trans)
		{
			_CobwebChart = trans.GetComponent<CobwebChart>();
		}

		// データの数を決める
		int length = 5;

		// デバッグ用の初期化
		data = new float[1][];
		
		for (int i = 0; i < data.Length; i++)
		{
			data[i] = new float[length];
			
			for (int j = 0; j < length; j++)
			{
				data[i][j] = 0f;
			}
		}
		
		step = RadarChartStep.Stop;
		_operating_num = 0f;

        if (_CobwebChart != null)
        {
            _CobwebChart.alpha = 0f;
			_CobwebChart.UpdateData(data);
        }
    }

	public void SetRadarChartNum(int Pos,float Num)
    {
		// Pos at or past the end is ignored and values above 1 are clamped, but negative Pos and
		// negative Num are not checked.
		int maxLength = data[0].Length;

		if (Pos < maxLength)
        {
			if (Num > 1f)
			{
				Num = 1f;
			}
			data[0][Pos] = Num;
        }
    }

    public void RadarChartInit(float wait_time = 0.5f, float operating_time = 1f)
    {
        step = RadarChartStep.Init;
        _wait_time = wait_time;
        _operating_num = 0;
        // Added once per frame, not per second, so operating_time counts frames: 10 gives 0.1 per
        // frame and about ten frames to full size; the default 1 jumps to full at once.
        _operating_count = 1 / operating_time;
        _CobwebChart.alpha = 1f;
    }

    public void RadarChartOff()
    {
        step = RadarChartStep.Stop;
        _wait_time = 0;
        _operating_num = 0f;
        _operating_count = 0f;

		int maxLength = data[0].Length;

		for (int i = 0; i < maxLength; i++)
        {
			data[0][i] = 0f;
		}

        if (_CobwebChart != null)
        {
            _CobwebChart.alpha = 0f;
            _CobwebChart.UpdateData(data);
		}
	}

	private void Update()
	{
        int length = data[0].Length;
        float[] num = new float[length];

        switch (step)
        {
            case RadarChartStep.None:
                break;
            case RadarChartStep.Init:
                // Init holds one frame before the delay countdown starts.
                step = RadarChartStep.limitWait;
                break;
            case RadarChartStep.limitWait:
                _wait_time -= Time.deltaTime;
                if (_wait_time < 0) step = RadarChartStep.Wait;
                break;
            case RadarChartStep.Wait:
                _operating_num += _operating_count;
                if (_operating_num > 1f)
                {
                    _operating_num = 1f;
                    step = RadarChartStep.Stop;
                }
                break;
            case RadarChartStep.Stop:
                break;
        }

        // Runs in every step, so once stopped at full size later SetRadarChartNum changes show at
        // once, and after RadarChartOff all values stay zero.
        for (int i = 0; i < num.Length; i++)
        {
            num[i] = data[0][i] * _operating_num;
        }

        if (_CobwebChart != null)
        {
            _CobwebChart.UpdateData(new float[][] { num });
        }
    }
}
