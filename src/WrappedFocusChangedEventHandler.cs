using BELMENIA;
using Acc = System.Windows.Automation;
using INT = UIAutomationClient;


namespace BELMENIA
{
    /// <summary>
    /// Adapts the native focus-changed callback to the managed UnmanagedFocusChangedEventHandler
    /// delegate, wrapping the sender before passing it on.
    /// </summary>
    internal class WrappedFocusChangedEventHandler : INT.IUIAutomationFocusChangedEventHandler
    {
        private UnmanagedFocusChangedEventHandler _focusHandler;
        private int _eventId;

        #region Constructors

        public WrappedFocusChangedEventHandler(UnmanagedFocusChangedEventHandler handler)
        {
            _focusHandler = handler;
            _eventId = Acc.AutomationElementIdentifiers.AutomationFocusChangedEvent.Id;
        }
        #endregion Constructors

        #region IUIAutomationFocusChangedEventHandler Interface

        // This method is called by UIA on the subscribing thread.
        /// <SecurityNote>
        /// This method is called by UIAutomationCore
        /// We invoke an event handler with elements from providers that we didn't register.
        /// 
        /// There is no control over what the handler can do with these elements: call Reference pattern
        /// with no cross-domain checking.  The only mitigation is that they are representing
        /// patterns that its identity has already been made known by UIA.  If the provider prevented
        /// UIA from accessing it, it won't be in this notification list unless the client explicitly
        /// registers for it.
        /// </SecurityNote>

        void INT.IUIAutomationFocusChangedEventHandler.HandleFocusChangedEvent(INT.IUIAutomationElement sender)
        {
            // A wrapper built with a null delegate can still be registered and simply drops every
            // focus notification.
            if (_focusHandler != null)
            {
                // The native sender is converted on every call, so the handler never sees the raw
                // COM element.
                _focusHandler(UnmanagedAutomationElement.ConvertToUnmanagedAutomationElement(sender));
            }
        }
        #endregion Interfaces
    }
}
