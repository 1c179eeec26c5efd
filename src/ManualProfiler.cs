using System.Diagnostics;


/// <summary>
/// Holds a fixed number of timers addressed by index; indices outside 0 to timerCount - 1 throw.
/// </summary>
public class ManualProfiler
{
	class Timer
	{
		/// <summary>
		/// The average covers the last 30 Stop calls.
		/// </summary>
		const int ELAPSED_TIME_HISTORY_COUNT = 30;

		public Stopwatch stopwatch;
		private long[] elapsedTimes;
		private int elapsedTimeIndex;

		// Constructor
		public Timer()
		{
			stopwatch = new Stopwatch();
			elapsedTimes = new long[ELAPSED_TIME_HISTORY_COUNT];
			elapsedTimeIndex = 0;
		}

		// Some methods
		public void Start()
		{
			stopwatch.Start();
		}

		public void Stop()
		{
			stopwatch.Stop();
			// Milliseconds are whole numbers, so sections shorter than 1 ms record 0.
			elapsedTimes[elapsedTimeIndex] = stopwatch.ElapsedMilliseconds;
			stopwatch.Reset();

			//until we have enough values to work with, average will be wrong and somewhat misleading.
			elapsedTimeIndex++;
			if(elapsedTimeIndex == ELAPSED_TIME_HISTORY_COUNT)
			{
				elapsedTimeIndex = 0; // loop around, overwriting old results and getting a rolling average.
			}
		}

		/// <summary>
		/// Divides by 30 even before 30 samples exist; e.g. 3 runs of 10 ms give 30 / 30 = 1 ms.
		/// </summary>
		public float GetAverageElapsedTime()
		{
			long totalTime = 0;
			foreach(long time in elapsedTimes)
			{
				totalTime += time;
			}
			return (float)totalTime / ManualProfiler.Timer.ELAPSED_TIME_HISTORY_COUNT;
		}
	}

	Timer[] timers;

	public ManualProfiler(int timerCount)
	{
		timers = new Timer[timerCount];

		for(int i = 0; i < timerCount; i++)
		{
			timers[i] = new Timer();
		}
	}

	public void Start(int timerIndex)
	{
		timers[timerIndex].Start();
	}

	public void Stop(int timerIndex)
	{
		timers[timerIndex].Stop();
	}

	public float GetAverageElapsedTime(int timerIndex)
	{
		return timers[timerIndex].GetAverageElapsedTime();
	}
}
