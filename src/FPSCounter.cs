/*
 * Debug overlay that shows an averaged frame rate, a fill-rate estimate and a resolution figure in
 * the top-left corner of the screen.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	private void Awake()
	{
		this._style = new GUIStyle();
		this._style.normal.textColor = Color.white;
		// Integer division: any screen taller than 100 pixels gives 0, which GUIStyle treats as
		// the default font size.
		this._style.fontSize = 100 / Screen.height;
	}

	private void Start()
	{
		this.timeleft = this.updateInterval;
		this.GetLevel();
	}

	private void Update()
	{
		this.timeleft -= Time.deltaTime;
		// Sums per-frame rates scaled by timeScale, and dividing by frames gives their mean.
		// Example: 30 frames of 1/60 s at timeScale 1 sum to 1800, shown as FPS : 60.00.
		this.accum += Time.timeScale / Time.deltaTime;
		this.frames += 1f;
		if (this.timeleft <= 0f)
		{
			this._text = string.Format("FPS : {0:f2}", this.accum / this.frames);
			this.timeleft = this.updateInterval;
			this.accum = 0f;
			this.frames = 0f;
		}
	}

	private void OnGUI()
	{
		// Before the first interval ends the FPS text is null, which string concatenation treats
		// as empty.
		GUI.Label(new Rect(0f, 0f, 100f, 50f), this._text + "\nFillrate " + this._level + "\nRes " + this._resolution, this._style);
	}

	private void GetLevel()
	{
		int graphicsPixelFillrate = SystemInfo.graphicsPixelFillrate;
		int graphicsShaderLevel = SystemInfo.graphicsShaderLevel;
		int graphicsMemorySize = SystemInfo.graphicsMemorySize;
		int processorCount = SystemInfo.processorCount;
		// A negative fill rate is replaced by an estimate. Example: shader level 30, 4 cores and
		// 256 MB give 3000, doubled to 6000, then quartered to 1500, since only 65 to 128 MB
		// halves and every other size under 512 quarters.
		if (graphicsPixelFillrate < 0)
		{
			if (graphicsShaderLevel < 10)
			{
				graphicsPixelFillrate = 1000;
			}
			else if (graphicsShaderLevel < 20)
			{
				graphicsPixelFillrate = 1300;
			}
			else if (graphicsShaderLevel < 30)
			{
				graphicsPixelFillrate = 2000;
			}
			else
			{
				graphicsPixelFillrate = 3000;
			}
			if (processorCount >= 6)
			{
				graphicsPixelFillrate *= 3;
			}
			else if (processorCount >= 3)
			{
				graphicsPixelFillrate *= 2;
			}
			else if (processorCount == 1)
			{
				graphicsPixelFillrate /= 2;
			}
			if (graphicsMemorySize >= 512)
			{
				graphicsPixelFillrate *= 2;
			}
			else if (graphicsMemorySize <= 128 && graphicsMemorySize > 64)
			{
				graphicsPixelFillrate /= 2;
			}
			else
			{
				graphicsPixelFillrate /= 4;
			}
		}
		this._level = graphicsPixelFillrate;
		// Geometric mean of the screen size; 1920 by 1080 gives 1440.
		this._resolution = Mathf.Sqrt(Screen.width * Screen.height);
	}

	private float updateInterval = 0.5f;

	private float accum;

	private float frames;

	private float timeleft;

	private GUIStyle _style;

	private string _text;

	private int _level;

	private float _resolution;
}
