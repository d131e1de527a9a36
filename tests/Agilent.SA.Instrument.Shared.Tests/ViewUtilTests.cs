using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Agilent.SA.View;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class ViewUtilTests
    {
        private class View : IVirtualView
        {
            public VirtualViewInfo ViewInfo { get; set; }
        }

        private class ViewManager : IVirtualViewManager
        {
            public IVirtualView ActiveView { get; set; }
        }

        [Fact]
        public void AUserOrClonedViewIsAUserView()
        {
            var views = new ViewManager();
            InstrumentServiceProvider.AddService<IVirtualViewManager>(views);
            try
            {
                Assert.False(ViewUtil.IsUserView());        // no active view
                views.ActiveView = new View { ViewInfo = new VirtualViewInfo() };
                Assert.False(ViewUtil.IsUserView());        // a predefined view
                views.ActiveView = new View { ViewInfo = new VirtualViewInfo { IsClonedForEdit = true } };
                // Either IsClonedForEdit or IsUserGen alone makes the view a user view.
                Assert.True(ViewUtil.IsUserView());
                views.ActiveView = new View { ViewInfo = new VirtualViewInfo { IsUserGen = true } };
                Assert.True(ViewUtil.IsUserView());
            }
            finally
            {
                InstrumentServiceProvider.AddService<IVirtualViewManager>(null);
            }
            Assert.False(ViewUtil.IsUserView());            // no view manager
        }

        [Fact]
        public void TraceZoomIsOnWhenItsMenuOrStateIsOrForTheWlan80211AcView()
        {
            var data = new DataDictionary("Meas");
            var menu = new BooleanParameter();
            var state = new BooleanParameter();
            data.Add("TraceZoom", menu);
            data.Add("TraceZoomState", state);

            // With no view given, the TraceZoom value decides. The 802.11ac view counts as zoomed
            // whether it is passed as a view type or a view menu, even with both booleans false.
            Assert.False(ViewUtil.IsTraceZoomOn(data));
            Assert.False(ViewUtil.IsTraceZoomOn(data, GpsaViewType.Normal));
            Assert.True(ViewUtil.IsTraceZoomOn(data, GpsaViewType.Wlan80211Ac));
            Assert.True(ViewUtil.IsTraceZoomOn(data, GpsaViewMenu.Wlan80211Ac));

            menu.Value = true;
            Assert.True(ViewUtil.IsTraceZoomOn(data));
            // The view menu form reads TraceZoomState rather than TraceZoom, so only setting the
            // state turns it on.
            Assert.False(ViewUtil.IsTraceZoomOn(data, GpsaViewMenu.Normal));
            state.Value = true;
            Assert.True(ViewUtil.IsTraceZoomOn(data, GpsaViewMenu.Normal));
        }
    }
}
