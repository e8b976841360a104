/*
 * Wraps a COM IUIAutomationElement. Instances come from FromHandle, FromPoint, FocusedElement and
 * RootElement, which query the shared UnmanagedAutomation.Core with a fresh cache request and
 * return null on a COMException or when no element is found. Equality is decided by the COM
 * CompareElements call rather than by reference. The COM reference is released either explicitly
 * or by the finalizer. Cached and Current expose the element's properties through
 * AutomationElementInformation, with a flag set to true for Cached and false for Current.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using UIAutomationClient;

namespace BELMENIA
{
    public sealed class UnmanagedAutomationElement
    {
        /// <summary>
        /// An object that is not this type becomes null, so it compares unequal to a live instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            UnmanagedAutomationElement element = obj as UnmanagedAutomationElement;
            return (this == element);
        }
        /// <summary>
        /// A constant hash fits equality that COM decides: two wrappers around the same UI element
        /// must hash alike, and no per-instance value guarantees that.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public static bool operator ==(UnmanagedAutomationElement left, UnmanagedAutomationElement right)
 		{
			try
			{
				// Object.Equals is used here because == on this type would call this operator
				// again.
				if (Object.Equals(left, null) || Object.Equals(right, null))
				{
					return ( Object.Equals(left, null) && Object.Equals(right, null) );
				}
				// CompareElements returns a nonzero BOOL when both wrappers refer to the same UI
				// element.
				return ( UnmanagedAutomation.Core.CompareElements(left.IUIAutomationElement, right.IUIAutomationElement) != 0 );
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw e;
			}
 		}
		
		public static bool operator !=(UnmanagedAutomationElement left, UnmanagedAutomationElement right)
		{
			try
			{
				return !(left == right);
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw e;
			}
		}

		internal UnmanagedAutomationElement(IUIAutomationElement arg_iuiElement)
		{
			iuiElement = arg_iuiElement;
		}
		/// <summary>
		/// Releases the COM reference if nothing released it explicitly.
		/// </summary>
		~UnmanagedAutomationElement()
		{
			ReleaseIUIAutomationElement();
		}
		/// <summary>
		/// Afterwards iuiElement is null. Any exception during the release is swallowed, and
		/// calling this twice does nothing the second time.
		/// </summary>
		public void ReleaseIUIAutomationElement()
		{
			try {
				if(iuiElement != null)
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(iuiElement);
					iuiElement = null;
				}
			} catch (Exception) {
				
			}
		}
		/// <summary>
		/// Catches every exception, including one from an already released element, and reports
		/// failure with the flag set to false.
		/// </summary>
		public bool TryHasKeyboardFocus(out bool flag_focused)
		{
			try
			{
				flag_focused = ( iuiElement.CurrentHasKeyboardFocus != 0 );
				return true;
			}
			catch (System.Exception)
			{
				flag_focused = false;
				return false;
			}
		}
		internal static UnmanagedAutomationElement ConvertToUnmanagedAutomationElement(IUIAutomationElement arg_iuiElement)
		{
			// Maps a null COM result to a null wrapper instead of a wrapper holding null.
			return ( arg_iuiElement == null ) ? null : new UnmanagedAutomationElement(arg_iuiElement);
		}
		public static UnmanagedAutomationElement FromHandle(IntPtr hwnd)
		{
			try
			{
				IUIAutomationElement iuiElement = UnmanagedAutomation.Core.ElementFromHandleBuildCache(hwnd, UnmanagedAutomation.Core.CreateCacheRequest());
				return ConvertToUnmanagedAutomationElement(iuiElement);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return null;
			}
		}
		public static UnmanagedAutomationElement FromPoint(Point arg_point)
		{
			try
			{
				UIAutomationClient.tagPOINT point;
				point = default(UIAutomationClient.tagPOINT);
				// The int casts truncate toward zero, so a screen point of (10.7, 5.2) is queried
				// as (10, 5).
				point.x = (int)arg_point.X;
				point.y = (int)arg_point.Y;
				IUIAutomationElement iuiElement = UnmanagedAutomation.Core.ElementFromPointBuildCache(point, UnmanagedAutomation.Core.CreateCacheRequest());
				return ConvertToUnmanagedAutomationElement(iuiElement);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return null;
			}
		}
		/// <summary>
		/// Throws NoClickablePointException whenever TryGetClickablePoint reports false, including
		/// on a COM failure.
		/// </summary>
		public Point GetClickablePoint()
		{
			if (!TryGetClickablePoint(out var pt))
			{
				throw new NoClickablePointException();
			}
			return pt;
		}
		public void SetFocus()
		{
			try
			{
				iuiElement.SetFocus();
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// The caller must learn that focus did not move.
				throw;
			}
		}
		public bool TryGetClickablePoint( out Point pt)
		{
			// The point stays at (0, 0) when the element is not clickable or the call fails.
			pt = new Point(0.0,0.0);

			UIAutomationClient.tagPOINT clickablePt;
			clickablePt = default(UIAutomationClient.tagPOINT);
			try
			{
				bool isClickable = ( iuiElement.GetClickablePoint(out clickablePt) != 0 );
				if (isClickable)
				{
					pt.X = clickablePt.x;
					pt.Y = clickablePt.y;
				}
				return isClickable;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return false;
			}
		}
		public AutomationElementInformation Cached
		{
			get
			{
				// Each read builds a new AutomationElementInformation over the same COM element.
				return new AutomationElementInformation(iuiElement, true);
			}
		}
		public AutomationElementInformation Current
		{
			get
			{
				return new AutomationElementInformation(iuiElement, false);
			}
		}
		internal IUIAutomationElement IUIAutomationElement
		{
			get
			{
				return iuiElement;
			}
		}
		public static UnmanagedAutomationElement FocusedElement
		{
			get
			{
				try
				{
					IUIAutomationElement iuiElement = UnmanagedAutomation.Core.GetFocusedElement();
					return ConvertToUnmanagedAutomationElement(iuiElement);
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					return null;
				}
			}
		}
		public static UnmanagedAutomationElement RootElement
		{
			get
			{
				try
				{
					IUIAutomationElement iuiElement = UnmanagedAutomation.Core.GetRootElementBuildCache(UnmanagedAutomation.Core.CreateCacheRequest());
					return ConvertToUnmanagedAutomationElement(iuiElement);
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					return null;
				}
			}
		}
		
		private IUIAutomationElement iuiElement;
    }
}
