// Stand-in for the Unity engine: the small UnityEngine.Scripting and UnityEngine.Events namespaces.
using System;

namespace UnityEngine.Scripting {
	/// <summary>Marks code the engine's stripping must keep; nothing is stripped here.</summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public class PreserveAttribute : Attribute {}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();
}
