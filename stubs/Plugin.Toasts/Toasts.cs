// Stand-in for Plugin.Toasts (not served here): a toast is shown on the device's screen through ToastNotification.Shown.
using System;
using System.Threading.Tasks;

namespace Plugin.Toasts
{
    public class NotificationOptions
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public interface IToastNotificator
    {
        Task Notify(NotificationOptions options);
    }

    public class ToastNotification : IToastNotificator
    {
        public static event Action<string> Shown;

        public Task Notify(NotificationOptions options)
        {
            Shown?.Invoke("Toast: " + (string.IsNullOrEmpty(options.Title) ? "" : options.Title + ": ") + options.Description);
            return Task.CompletedTask;
        }
    }
}
