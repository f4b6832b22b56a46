// Stand-in for the few Json.NET names that the game's Newtonsoft fragment names and no package serves
// in this form: only the types, since the fragment uses none of their members.
using System;

namespace Newtonsoft.Json.Converters {
	public interface IXmlNode {
	}
}

namespace Newtonsoft.Json.ObservableSupport {
	public class PropertyChangingEventArgs : EventArgs {
	}

	public class NotifyCollectionChangedEventArgs : EventArgs {
	}

	public class AddingNewEventArgs : EventArgs {
	}
}
