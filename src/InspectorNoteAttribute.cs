using UnityEngine;


/// <summary>
/// Holds a header and a message for a note in the inspector.
/// </summary>
public class InspectorNoteAttribute : PropertyAttribute {
	public readonly string header;
	public readonly string message;
	
	/// <summary>
	/// Data only; the inspector drawer reads header and message.
	/// </summary>
	public InspectorNoteAttribute(string header, string message = "") {
		this.header = header;
		this.message = message;
	}
}
