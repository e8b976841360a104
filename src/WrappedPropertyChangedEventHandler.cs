using BELMENIA;
using Acc = System.Windows.Automation;
using INT = UIAutomationClient;

namespace BELMENIA
{
    /// <summary>
    /// Adapts the native property-changed callback to the managed
    /// UnmanagedPropertyChangedEventHandler delegate.
    /// </summary>
    internal class WrappedPropertyChangedEventHandler : INT.IUIAutomationPropertyChangedEventHandler
    {
        private UnmanagedPropertyChangedEventHandler _propertyHandler;

        #region Constructors

        public WrappedPropertyChangedEventHandler(Acc.AutomationEvent eventKind, UnmanagedAutomationElement element, UnmanagedPropertyChangedEventHandler handler)
        {
            _propertyHandler = handler;
        }
        #endregion Constructors


        #region Interfaces

        #region IUIAutomationPropertyChangedEventHandler Interface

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

        void INT.IUIAutomationPropertyChangedEventHandler.HandlePropertyChangedEvent(INT.IUIAutomationElement sender, int propertyId, object newValue)
        {
            // Only the sender reaches the delegate; propertyId and newValue are dropped, so the
            // handler has to read the property again from the element, which may already hold a
            // later value. The delegate must be non-null, or the call throws back into
            // UIAutomationCore.
            _propertyHandler.Invoke(UnmanagedAutomationElement.ConvertToUnmanagedAutomationElement(sender));
        }
        #endregion Interfaces
        #endregion Interfaces
    }
}
