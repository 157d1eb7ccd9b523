// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity, PageRenderer, ExportRenderer), run headless.
using System;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Screen.Init();
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// The application goes to the headless Screen, which sends its start, rather than to
        /// native renderers on an Android view tree.
        /// </summary>
        protected void LoadApplication(Application application) => Screen.Load(this, application);

        /// <summary>
        /// This only clears the Screen's pages and dialogs, whereas Android also ends the
        /// activity's lifecycle.
        /// </summary>
        public void Finish() => Screen.Unload();

        /// <summary>An open dialog takes the back key first, then the top page; otherwise the activity goes to the background.</summary>
        public override void OnBackPressed()
        {
            if (Screen.CancelDialog() || Screen.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class PageRenderer : global::Android.Views.ViewGroup, IRegisterable
    {
        public PageRenderer(Context context) : base(context)
        {
        }

        public Page Element { get; private set; }

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (Page)element;
            OnElementChanged(new ElementChangedEventArgs<Page>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
        }
    }
}
