/*
 * Names the promo API modes, with Local ahead of Debug and Release and Unknown at zero.
 */
namespace NorvoRa {
	public enum PromoAPIMode { Unknown = 0, Local, Debug, Release }
}
