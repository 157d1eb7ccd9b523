/*
 * Shows a video full screen and hands the player back when done. The first constructor places a
 * given MediaElement in the relative layout so it fills the page, overlays a button at (5,5) that
 * pops this page, and seeks the element to the given position. GetMediaElement later takes that
 * element back out of the layout and returns it. The second constructor only stores the uri and
 * position.
 */
using System;
using System.Collections.Generic;
using InTheHand.Forms;
using NewsExchangeCommon.Models.Realm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsExchangeCommon.Pages
{
    public partial class FullScreenVideoPlayer : ContentPage
    {
        public News NewsItem
        { get; set; }

        public Uri Uri
        {
            get; set;
        }

        public TimeSpan Position
        {
            get; set;
        }

        public FullScreenVideoPlayer(MediaElement mediaElement, TimeSpan position)
        {
            InitializeComponent();
            // Null x and y put the element at the layout's origin, and its width and height follow
            // the parent.
            this.rLayoutMedia.Children.Add(
                mediaElement,
                null,
                null,
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));
            var button = new Button { Text = "--" };
            button.Clicked += Handle_Clicked;
            rLayoutMedia.Children.Add(button, Constraint.Constant(5), Constraint.Constant(5));
            mediaElement.Position = position;
        }

        public MediaElement GetMediaElement()
        {
            MediaElement result = null;
            // If the layout holds more than one MediaElement, the last one found is returned.
            foreach(View item in rLayoutMedia.Children)
            {
                if(item is MediaElement)
                {
                    result = item as MediaElement;
                }                
            }
            if(result != null)
            {
                // The element is detached before it is returned; when none is found, the layout is
                // left unchanged and null is returned.
                rLayoutMedia.Children.Remove(result);
            }            
            return result;
        }

        public FullScreenVideoPlayer(Uri uri, TimeSpan position)
        {
            // This constructor adds nothing to the layout, so GetMediaElement returns null for a
            // page built this way.
            Uri = uri;
            Position = position;
            InitializeComponent();
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
