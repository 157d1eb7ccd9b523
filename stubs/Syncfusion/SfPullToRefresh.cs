// Stand-in for Syncfusion's SfPullToRefresh control (no Syncfusion package is served here): holds the pullable content and raises Refreshing when pulled.
using System;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public enum TransitionType { SlideOnTop }

    public class SfPullToRefresh : ContentView
    {
        public SfPullToRefresh() { SyncfusionLicenseProvider.ControlCreated(); }

        public View PullableContent { get => Content; set => Content = value; }
        public bool IsRefreshing { get; set; }
        public Color ProgressBackgroundColor { get; set; }
        public double RefreshContentHeight { get; set; }
        public double RefreshContentWidth { get; set; }
        public TransitionType TransitionMode { get; set; }

        public event EventHandler Refreshing;

        /// <summary>
        /// The person pulls the content down.
        /// </summary>
        public void Pull()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
        }
    }
}
