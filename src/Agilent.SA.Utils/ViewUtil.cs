/*
 * Answers view-state questions from the instrument's service provider and data dictionary.
 */
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;
using Agilent.SA.View;
using Keysight.SA.Data;

namespace Agilent.SA.Utils
{
    public static class ViewUtil
    {
        public static bool IsUserView()
        {
            IVirtualViewManager virtualViewManager = InstrumentServiceProvider.GetService<IVirtualViewManager>();
            // False when the view manager, active view or its ViewInfo is missing; true for a
            // user-generated view or one cloned for editing.
            return (virtualViewManager != null && virtualViewManager.ActiveView != null && virtualViewManager.ActiveView.ViewInfo != null &&
                (virtualViewManager.ActiveView.ViewInfo.IsUserGen || virtualViewManager.ActiveView.ViewInfo.IsClonedForEdit));
        }

        public static bool IsTraceZoomOn(IDataDictionary data, GpsaViewType enumValue)
        {
            IBooleanParameter traceZoomState = data.SafeGet<IBooleanParameter>("TraceZoomState");
            // The Wlan80211Ac view counts as zoomed whatever TraceZoomState holds.
            return (enumValue == GpsaViewType.Wlan80211Ac) || traceZoomState.Value;
        }

        public static bool IsTraceZoomOn(IDataDictionary data, GpsaViewMenu enumValue)
        {
            IBooleanParameter traceZoomState = data.SafeGet<IBooleanParameter>("TraceZoomState");
            // Same rule as the GpsaViewType overload, keyed on the menu enum.
            return (enumValue == GpsaViewMenu.Wlan80211Ac) || traceZoomState.Value;
        }

        public static bool IsTraceZoomOn(IDataDictionary data)
        {
            IBooleanParameter traceZoomMenu = data.SafeGet<IBooleanParameter>("TraceZoom");
            IBooleanParameter traceZoomState = data.SafeGet<IBooleanParameter>("TraceZoomState");
            // Zoom counts as on if either the TraceZoom or the TraceZoomState parameter is true.
            return traceZoomMenu.Value || traceZoomState.Value;

        }

    }

}
