using BELMENIA;
using Acc = System.Windows.Automation;
using INT = UIAutomationClient;

namespace BELMENIA
{
    /// <summary>
    /// Adapts the native automation-event callback to the managed UnmanagedAutomationEventHandler
    /// delegate.
    /// </summary>
    internal class WrappedAutomationEventHandler : INT.IUIAutomationEventHandler
    {
        private UnmanagedAutomationEventHandler _eventHandler;

        #region Constructors

        public WrappedAutomationEventHandler(Acc.AutomationEvent eventKind, UnmanagedAutomationElement element, UnmanagedAutomationEventHandler handler)
        {
            _eventHandler = handler;
        }
        #endregion Constructors

        #region IUIAutomationEventHandler Interface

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
        void INT.IUIAutomationEventHandler.HandleAutomationEvent(INT.IUIAutomationElement sender, int eventId)
        {
            // The delegate must be non-null, or the NullReferenceException goes back to
            // UIAutomationCore as a failed callback. eventId is not forwarded, so one delegate
            // shared across event kinds cannot tell them apart.
            _eventHandler.Invoke(UnmanagedAutomationElement.ConvertToUnmanagedAutomationElement(sender));
        }
        #endregion Interfaces
    }
}
