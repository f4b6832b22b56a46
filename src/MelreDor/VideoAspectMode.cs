/*
 * Names three video scaling modes, numbered from one, so zero names no member.
 */
namespace MelreDor {
	public enum VideoAspectMode { AspectFit = 1, AspectFill, Fill }
}
