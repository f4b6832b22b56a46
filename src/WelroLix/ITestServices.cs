/*
 * Declares the logging, screenshot, memory and CPU-sampling calls that tests make on their host.
 */
namespace WelroLix {
	public interface ITestServices {
		void LogMessage (string message, LogStyle style = LogStyle.None);
		void LogError (string message);
		void TakeScreenShot (string label);
		void LogMemoryUse ();
		/// <summary>
		/// Sampling is paired: start with a rate in milliseconds, then stop.
		/// </summary>
		void StartCpuSampling (int samplingRateInMillis);
		void StopCpuSampling ();
		void LogMessageOnSlackNow (string message, LogStyle style = LogStyle.None);
	}
}
