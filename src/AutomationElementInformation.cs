using BELMENIA;
using System;
using System.Windows;
using SWA = System.Windows.Automation;
using INT = UIAutomationClient;

namespace BELMENIA
{
    /// <summary>
    /// Read-only view over one native UI Automation element. Each property makes a fresh
    /// cross-process query through GetCurrentPropertyValueEx, so two reads of the same property can
    /// differ, and a read can fail with a COM exception once the element's UI is gone.
    /// </summary>
    public struct AutomationElementInformation
    {
        /// <summary>
        /// Set only by the constructor. On a default-initialized struct this stays null, so every
        /// property getter throws NullReferenceException; instances must come from the internal
        /// constructor.
        /// </summary>
        private INT.IUIAutomationElement iuiElement;
        private bool isCached;

        #region Constructors

        // The struct can just be zero-inited.

        internal AutomationElementInformation(INT.IUIAutomationElement arg_iuiElement, bool arg_isCached)
        {
            iuiElement = arg_iuiElement;
            isCached = arg_isCached;
        }
        #endregion Constructors

        #region Public Properties

        ///<summary>
        /// Description of the control used to prompt the user.
        ///</summary>

        public String LocalizedControlType
        {
            // The managed identifier's Id goes straight to the native call because both APIs use
            // the same property id numbers. The second argument 0 (FALSE for ignoreDefaultValue)
            // makes an unsupported property return its default value instead of the not-supported
            // marker, so the cast gets the expected type. The other getters follow the same
            // pattern.
            get { return (String)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.LocalizedControlTypeProperty.Id, 0); }
        }

        ///<summary>
        /// Most descriptive text associated with the element.
        /// If you cannot use both a name and a label, use the name
        ///</summary>
        public String Name
        {
            get { return (String)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.NameProperty.Id, 0); }
        }

        ///<summary>
        /// Accelerator key
        ///</summary>
        public String AcceleratorKey
        {
            get { return (String)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.AcceleratorKeyProperty.Id, 0); }
        }

        ///<summary>
        /// Access keys
        ///</summary>
        public String AccessKey
        {
            get { return (String)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.AccessKeyProperty.Id, 0); }
        }

        ///<summary>
        /// True if the element has the keyboard focus.
        ///</summary>
        public Boolean HasKeyboardFocus
        {
            get { return (Boolean)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.HasKeyboardFocusProperty.Id, 0); }
        }

        ///<summary>
        /// True if the element can receive keyboard focus.
        ///</summary>
        public Boolean IsKeyboardFocusable
        {
            get { return (Boolean)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id, 0); }
        }

        ///<summary>
        /// True if the corresponding control is enabled and can respond to user interactions.
        ///</summary>
        public Boolean IsEnabled
        {
            get { return (Boolean)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.IsEnabledProperty.Id, 0); }
        }

        ///<summary>
        /// Location of the element specified using desktop coordinates.
        ///</summary>
        public Rect BoundingRectangle
        {
            get
            {
                // The native value is a four-element double array ordered left, top, width,
                // height; 'as' yields null for anything else instead of throwing.
                Double[] rect = iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.BoundingRectangleProperty.Id, 0) as Double[];
                // A missing or malformed value becomes a zero-size rectangle at the origin, which
                // callers cannot tell apart from a real empty rectangle there.
                if (rect == null || rect.Length != 4)
                    return new Rect(0, 0, 0, 0);

                // Rect takes x, y, width, height in that order, so {10, 20, 300, 40} gives a 300
                // by 40 box whose top-left corner is at (10, 20) in desktop coordinates.
                return new Rect(rect[0], rect[1], rect[2], rect[3]);
            }
        }

        ///<summary>
        /// Additional information about how to use an element.
        ///</summary>
        public String HelpText
        {
            get { return (String)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.HelpTextProperty.Id, 0); }
        }

        ///<summary>
        /// Indicates whether the element could be
        /// of interest to a client application or a user.
        /// This property is False if the element is used to
        /// format or lay out other elements.
        ///</summary>
        public Boolean IsControlElement
        {
            get { return (Boolean)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.IsControlElementProperty.Id, 0); }
        }

        ///<summary>
        /// Indicates whether the element contains data that is presented to
        /// the user. The opposite of control element, whcih is involved in
        /// the functioning of the user interface.
        ///</summary>
        public Boolean IsContentElement
        {
            get { return (Boolean)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.IsContentElementProperty.Id, 0); }
        }

        ///<summary>
        /// Element that contains the text label for this element.
        ///</summary>
        public UnmanagedAutomationElement LabeledBy
        {
            get { return (UnmanagedAutomationElement)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.LabeledByProperty.Id, 0); }
        }

        ///<summary>
        /// Unique identifier of the element.
        ///</summary>
        public String AutomationId
        {
            get { return (String)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.AutomationIdProperty.Id, 0); }
        }

        ///<summary>
        /// Description of the item, in a physical context.
        ///</summary>
        public String ItemType
        {
            get { return (String)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.ItemTypeProperty.Id, 0); }
        }

        ///<summary>
        /// True if the element contains protected content.
        ///</summary>
        public Boolean IsPassword
        {
            get { return (Boolean)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.IsPasswordProperty.Id, 0); }
        }

        ///<summary>
        /// The class name of the element as assigned by the control developer.
        /// This property is not localized.
        ///</summary>
        public String ClassName
        {
            get { return (String)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.ClassNameProperty.Id, 0); }
        }

        ///<summary>
        /// Window handle of the element.
        ///</summary>
        public int NativeWindowHandle
        {
            get { return (int)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.NativeWindowHandleProperty.Id, 0); }
        }

        ///<summary>
        /// Process ID of the process that provides the element.
        ///</summary>
        public int ProcessId
        {
            get { return (int)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.ProcessIdProperty.Id, 0); }
        }

        ///<summary>
        /// True if the element is scrolled out of view in its logical container.
        ///</summary>
        public Boolean IsOffscreen
        {
            get { return (Boolean)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.IsOffscreenProperty.Id, 0); }
        }

        ///<summary>
        /// Gets a value indicating whether the AutomationElement is
        /// oriented horizontally, vertically, or unknown.
        ///</summary>
        public System.Windows.Automation.OrientationType Orientation
        {
            // The value arrives as a boxed int; it unboxes directly to OrientationType because
            // that enum's underlying type is int and its values match the native ones.
            get { return (System.Windows.Automation.OrientationType)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.OrientationProperty.Id, 0); }
        }

        ///<summary>
        /// Gets the identifier of the underlying UI framework.
        ///</summary>
        public String FrameworkId
        {
            get { return (String)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.FrameworkIdProperty.Id, 0); }
        }

        ///<summary>
        /// True if user input is required to complete an action is a UI element.
        ///</summary>
        public Boolean IsRequiredForForm
        {
            get { return (Boolean)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.IsRequiredForFormProperty.Id, 0); }
        }

        ///<summary>
        /// Status of an item, such as "Busy", "Printing", or "Offline".
        /// Can be a null value if there is no current element status.
        ///</summary>
        public String ItemStatus
        {
            get { return (String)iuiElement.GetCurrentPropertyValueEx(SWA.AutomationElementIdentifiers.ItemStatusProperty.Id, 0); }
        }

        #endregion Public Properties

    }
}
