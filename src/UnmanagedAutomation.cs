/*
 * Holds one shared COM CUIAutomation instance, which UnmanagedAutomationElement reaches through
 * Core, and registers UI Automation event handlers on it. For each event kind (automation, focus,
 * property and structure), one static field holds the single wrapped handler that is currently
 * registered. An Add call returns without registering while that field is set. A COMException
 * during an Add clears the field. A COMException during a Remove is swallowed and leaves the field
 * set, so the removal can be tried again. After ReleaseIUIAutomation, Core is null.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using UIAutomationClient;
using TreeScope = System.Windows.Automation.TreeScope;

namespace BELMENIA
{
	public static class UnmanagedAutomation
	{
		/// <summary>
		/// Created by the static initializer, before the class is first used.
		/// </summary>
		static IUIAutomation _core = (IUIAutomation)(new CUIAutomation());

		/// <summary>
		/// Releases the COM reference once and swallows any exception.
		/// </summary>
		public static void ReleaseIUIAutomation()
		{
			try {
				if(_core != null)
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(_core);
					_core = null;
				}
			} catch (Exception) {
				
			}
		}
		internal static IUIAutomation Core { get { return _core; } }
		/// <summary>
		/// A second registration is ignored while one is held, so only the first handler receives
		/// events. Each registration builds a fresh cache request.
		/// </summary>
		public static void AddAutomationEventHandler(AutomationEvent eventId, UnmanagedAutomationElement element, TreeScope scope, UnmanagedAutomationEventHandler handler)
		{
			try {
				if (wrappedEventHandler != null) return;

				wrappedEventHandler = new WrappedAutomationEventHandler(eventId, element, handler);
				_core.AddAutomationEventHandler(eventId.Id, element.IUIAutomationElement, (UIAutomationClient.TreeScope)scope, _core.CreateCacheRequest(), wrappedEventHandler);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				wrappedEventHandler = null;
			}
		}
		
		/// <summary>
		/// Returns true only when a new registration is made, and false when one is already held or
		/// the COM call fails.
		/// </summary>
		public static bool AddFocusChangedEventHandler(UnmanagedFocusChangedEventHandler handler)
		{
			try {
				if (wrappedFocusHandler != null) return false;

				wrappedFocusHandler = new WrappedFocusChangedEventHandler(handler);
				// A null cache request registers the focus handler without cached properties.
				_core.AddFocusChangedEventHandler(null, wrappedFocusHandler);
				return true;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				wrappedFocusHandler = null;
				return false;
			}
		}

		static WrappedFocusChangedEventHandler wrappedFocusHandler;

		static WrappedPropertyChangedEventHandler wrappedPropertyHandler;
		public static void AddPropertyChangedEventHandler(UnmanagedAutomationElement element, TreeScope scope, UnmanagedPropertyChangedEventHandler handler, params AutomationProperty[] properties)
		{
			// Rejects an empty list before any state changes or COM call.
			if (properties.Length == 0) {
				throw new ArgumentException("AtLeastOnePropertyMustBeSpecified");
			}
			// Converts each managed property into its numeric id, the form that the COM method
			// takes.
			int[] propertiesArray = new int[properties.Length];
			for (int i = 0; i < properties.Length; i++) {
				propertiesArray[i] = properties[i].Id;
			}
			try {
				if (wrappedPropertyHandler != null) return;

				wrappedPropertyHandler = new WrappedPropertyChangedEventHandler(AutomationElement.AutomationPropertyChangedEvent, element, handler);
				_core.AddPropertyChangedEventHandler(element.IUIAutomationElement, (UIAutomationClient.TreeScope)scope, _core.CreateCacheRequest(), wrappedPropertyHandler, propertiesArray);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				wrappedPropertyHandler = null;
			}
		}

		static WrappedStructureChangedEventHandler wrappedStructureHandler;
		public static void AddStructureChangedEventHandler(UnmanagedAutomationElement element, TreeScope scope, UnmanagedStructureChangedEventHandler handler)
		{
				try {
					if (wrappedStructureHandler != null) return;

					wrappedStructureHandler = new WrappedStructureChangedEventHandler(AutomationElement.StructureChangedEvent, element, handler);
					_core.AddStructureChangedEventHandler(element.IUIAutomationElement, (UIAutomationClient.TreeScope)scope, _core.CreateCacheRequest(), wrappedStructureHandler);
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					wrappedStructureHandler = null;
				}
		}

		/// <summary>
		/// Clears the fields only after the COM call succeeds. If the call fails, the fields stay
		/// set and later Add calls keep returning early.
		/// </summary>
		public static void RemoveAllEventHandlers()
		{
			try
			{
				Core.RemoveAllEventHandlers();
				wrappedEventHandler = null;
				wrappedFocusHandler = null;
				wrappedPropertyHandler = null;
				wrappedStructureHandler = null;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
		}

		static WrappedAutomationEventHandler wrappedEventHandler;

		public static void RemoveAutomationEventHandler(AutomationEvent eventId, UnmanagedAutomationElement element, UnmanagedAutomationEventHandler handler)
		{
			try
			{
				if (wrappedEventHandler == null) return;

				// Passes the stored wrapper, because that object is the one the COM side
				// registered.
				_core.RemoveAutomationEventHandler(eventId.Id, element.IUIAutomationElement, wrappedEventHandler);
				wrappedEventHandler = null;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
		}

		public static void RemoveFocusChangedEventHandler(UnmanagedFocusChangedEventHandler handler)
		{
			try {
				if (wrappedFocusHandler == null) return;

				// Clears the field only after the COM removal succeeds, so a failed call leaves
				// the handler recorded.
				_core.RemoveFocusChangedEventHandler(wrappedFocusHandler);
				wrappedFocusHandler = null;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
		}

		public static void RemovePropertyChangedEventHandler(UnmanagedAutomationElement element, UnmanagedPropertyChangedEventHandler handler)
		{
			try
			{
				if (wrappedPropertyHandler == null) return;

				_core.RemovePropertyChangedEventHandler(element.IUIAutomationElement, wrappedPropertyHandler);
				wrappedPropertyHandler = null;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
		}

		public static void RemoveStructureChangedEventHandler(UnmanagedAutomationElement element, UnmanagedStructureChangedEventHandler handler)
		{
			try
			{
				if (wrappedStructureHandler == null) return;

				// The field is cleared only after the COM call returns, so a later Add can
				// register again.
				_core.RemoveStructureChangedEventHandler(element.IUIAutomationElement, wrappedStructureHandler);
				wrappedStructureHandler = null;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
		}
	}
}
