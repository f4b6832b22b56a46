/*
 * Selects debug or release analytics, with Unknown at zero as the default value.
 */
namespace NorvoRa {
	public enum AnalyticsMode { Unknown = 0, Debug, Release }
}
