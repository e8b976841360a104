/*
 * Bridges the UI Automation structure-changed COM callback to a managed delegate: the constructor
 * stores only the handler, and when UIA calls HandleStructureChangedEvent, the sender is converted
 * to an UnmanagedAutomationElement and passed on.
 */
using BELMENIA;
using System;
using Acc = System.Windows.Automation;
using INT = UIAutomationClient;

namespace BELMENIA
{
    internal class WrappedStructureChangedEventHandler : INT.IUIAutomationStructureChangedEventHandler
    {
        private UnmanagedStructureChangedEventHandler _structureHandler;

        #region Constructors

        /// <summary>
        /// The event kind and element arguments are not stored.
        /// </summary>
        public WrappedStructureChangedEventHandler(Acc.AutomationEvent eventKind, UnmanagedAutomationElement element, UnmanagedStructureChangedEventHandler handler)
        {
            _structureHandler = handler;
        }
        #endregion Constructors


        #region IUIAutomationStructureChangedEventHandler Interface

        // This method is called by UIA on the subscribing thread.
        void INT.IUIAutomationStructureChangedEventHandler.HandleStructureChangedEvent(INT.IUIAutomationElement sender, INT.StructureChangeType changeType, Array runtimeId)
        {
            // The change type and runtime ID are dropped; the delegate sees only the sender.
            _structureHandler.Invoke(UnmanagedAutomationElement.ConvertToUnmanagedAutomationElement(sender));
        }

        #endregion Interfaces
    }
}
