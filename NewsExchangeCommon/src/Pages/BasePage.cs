/*
 * Base page that, only on tablets, applies a control template from an overridable hook during
 * construction; other devices get no template.
 */
using Xamarin.Forms;

using NewsExchangeCommon.Core;
using NewsExchangeCommon.Pages.Templates;

namespace NewsExchangeCommon.Pages
{
    public abstract class BasePage : ContentPage
    {
        // Template Properties
        public ControlTemplate DefaultTemplate { get; set; } = new ControlTemplate(typeof(TabletDefaultTemplate));

        protected BasePage()
        {
            ApplyTemplate();
        }

        public void ApplyTemplate()
        {
            if(ContextHelper.IsTablet)
            {
                this.ControlTemplate = GetTemplate();
            }
        }

        /// <summary>
        /// Runs from the base constructor, so an override executes before the derived constructor
        /// body and cannot rely on state that body sets.
        /// </summary>
        protected virtual ControlTemplate GetTemplate()
        {
            return DefaultTemplate;
        }
    }
}
