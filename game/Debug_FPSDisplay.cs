/*
 * Shows a moving average of the frame rate, and optionally its frame time in milliseconds, over a
 * ring buffer of the last _fps_buffer_size frames, refreshed every frame.
 */
using UnityEngine;
using TMPro;

public class Debug_FPSDisplay : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI _ms_text;
	[SerializeField] private TextMeshProUGUI _fps_text;
	[SerializeField] private bool _display_ms = true;

	[Range(1, 30)]
	[SerializeField] private int _fps_buffer_size;
	private int[] _fps_buffer;
	private int _fps_buffer_index;
	private float _average_FPS;


	private void Start()
	{
		InitialiseBuffer();
	}

	private void InitialiseBuffer()
	{
		_fps_buffer = new int[_fps_buffer_size];
		_fps_buffer_index = 0;
	}

	private void Update()
	{
		UpdateBuffer();
		DisplayAverageFPS();
		DisplayAverageMS();
	}

	private void DisplayAverageFPS()
	{
		int summedFPS = 0;
		foreach (int fps in _fps_buffer)
		{
			summedFPS += fps;
		}
		// Dividing by the full buffer size lets unfilled zero slots pull the average down at
		// first: with size 10 and three frames at 60 fps, it shows 18.0 fps.
		_average_FPS = (float)summedFPS / _fps_buffer_size;
		_fps_text.text = string.Format("({0:0.0} fps)", _average_FPS);
	}

	private void DisplayAverageMS()
	{
		if (_display_ms)
		{
			// Example: an average of 50 fps shows 20.00 ms.
			float ms = 1000 / _average_FPS;
			_ms_text.text = string.Format("{0:0.00} ms", ms);
		}
		else
		{
			_ms_text.text = string.Empty;
		}
	}

	private void UpdateBuffer()
	{
		// The cast truncates: a 0.016 s frame gives 62.5, stored as 62.
		_fps_buffer[_fps_buffer_index] = (int)(1 / Time.unscaledDeltaTime);
		// The index wraps to 0 after the last slot, overwriting the oldest sample.
		_fps_buffer_index = (_fps_buffer_index + 1) % _fps_buffer_size;
	}
}
