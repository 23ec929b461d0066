using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	// We do not derive from KeyedCollection because it violates the
	// behavior contract of collections regarding the Clear() method.
	//
	// Clear() should:
	//   - Only remove items
	//   - Never delete and add items to/from the underlying list
	//   - Trigger only the Cleared handlers
	//
	// For us the safest solution is to add new interfaces which allow
	// our collections to implement all required operations with a
	// proper event contract. We could implement these as instance methods
	// but doing so would take the new behaviors into the public API.
	// Since it's not clear whether these can/will be generally useful
	// there's no reason to implement them as instance methods.
	internal interface INotifyingCollection
	{
		void ClearWithNotify();

		/// <summary>
		/// Items are typed object, so there is no compile-time check on what is added.
		/// </summary>
		void AddWithNotify(object item);

		void RemoveWithNotify(object item);

		/// <summary>
		/// Takes a non-generic IEnumerable, so items of any element type are accepted.
		/// </summary>
		void ReplaceAllWithNotify(System.Collections.IEnumerable items);
	}
}
