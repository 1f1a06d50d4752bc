/*
 * Raises the static Tick event at a fixed rate driven by frame time, firing at most once per
 * frame.
 */
using UnityEngine;

public class GameTimer: MonoBehaviour
{
	public delegate void TickTimer();
	public static event TickTimer Tick;

	[SerializeField] private float _ticksPerSecond;
	private float _tickInterval;

	private float _timeSinceLastTick = 0f;
	private int _ticksPassed = 0;

	private void Awake()
	{
		_tickInterval = 1/_ticksPerSecond;
	}

	private void Update()
	{
		_timeSinceLastTick += Time.deltaTime;
		// Example: 4 ticks per second gives 0.25 s; an accumulated 0.3 s fires once and keeps 0.05
		// s.
		if (_timeSinceLastTick > _tickInterval)
		{
			TickPassed();
			_timeSinceLastTick -= _tickInterval;
		}
	}

	private void TickPassed()
	{
		_ticksPassed++;
		Tick?.Invoke();
	}
}
