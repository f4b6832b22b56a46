/// <summary>
/// The parental lock screen; while it is visible the back key is left to it.
/// </summary>
public class ParentalLock {

	public static bool visible;
}
