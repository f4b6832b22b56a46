/*
 * Enumerates the platforms a build can target, numbered implicitly from Unknown at zero, so
 * inserting a member mid-list shifts every later value.
 */
namespace NorvoRa {
	public enum Platform {
		Unknown = 0,
		iOS,
		GooglePlay,
		Kindle,
		KindleFreeTime,
		AmazonTeal,
		SmartEducation,
		Leapfrog,
		Putao,
		Thales,
		WindowsStore,
		WindowsPhone,
		Bemobi,
		Fingerprint,
		Ziosk,
		Panasonic,
		SamsungStore,
		Vanilla,
		Timwe,
		Appland,
		Renxo,
		Hatch,
		Nextbook,
		Turkcell
	}
}
