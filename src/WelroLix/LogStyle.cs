/*
 * Ranks log emphasis, with None at zero, which both log methods use as their default style.
 */
namespace WelroLix {
	public enum LogStyle { None = 0, Emphasis, StrongEmphasis }
}
