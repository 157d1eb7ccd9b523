/*
 * Shows each ContentPage's title in a two-line TextView set as the action bar's custom view. When
 * a page is attached, the renderer subscribes to its Appearing event and, if the page has a title
 * and no custom view exists yet, creates and installs that view. Later appearances only overwrite
 * its text.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using NewsExchange.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(ContentPage), typeof(CustomPageRenderer))]
namespace NewsExchange.Droid.Renderers
{
    public class CustomPageRenderer : PageRenderer
    {
        public CustomPageRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// An empty title leaves the previous page's text showing, because the view is overwritten,
        /// never cleared.
        /// </summary>
        private void Element_Appearing(object sender, EventArgs e)
        {
            var ThisPage = (ContentPage)Element;

            // The cast assumes the renderer's Context is an Activity.
            var ab = ((Activity)Context).ActionBar;

            if (!string.IsNullOrEmpty(ThisPage.Title) && ab != null && ab.CustomView != null)
            {
                ((TextView)ab.CustomView).Text = ThisPage.Title;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // The old page no longer holds this renderer through its Appearing event.
            if (e.OldElement != null)
            {
                e.OldElement.Appearing -= Element_Appearing;
            }

            // Element is null when the renderer is detached, so nothing is subscribed.
            if (Element == null)
            {
                return;
            }

            Element.Appearing += Element_Appearing;

            var ThisPage = (ContentPage)Element;

            if (!string.IsNullOrEmpty(ThisPage.Title))
            {
                var ab = ((Activity)Context).ActionBar;

                // Only the first titled page creates the view; later pages reuse it through
                // Element_Appearing.
                if (ab != null && ab.CustomView == null)
                {
                    var tv = new TextView(Context);
                    tv.SetMaxLines(2);
                    tv.Gravity = GravityFlags.CenterVertical;

                    // Without this the action bar would not display the custom view.
                    ab.SetDisplayShowCustomEnabled(true);

                    ab.SetCustomView(tv, new ActionBar.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));

                    ((TextView)ab.CustomView).Text = ThisPage.Title;
                }

            }
        }
    }
}
