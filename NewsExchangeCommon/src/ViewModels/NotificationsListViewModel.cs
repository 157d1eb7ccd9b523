/*
 * Fetches alerts through a NotificationsWrapper and exposes them, with settings-bar flags, as
 * bindable properties that raise change notifications. GetELTATIAAlerts sets IsLoading around the
 * fetch, assigns Items, then raises the Items change by name. A timeout reaches the caller only
 * through the optional onTimeOut callback. Eltatia, Evf and the settings-bar properties notify on
 * every set, even when the value is unchanged.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Exceptions;
using NewsExchangeCommon.Wrappers;


namespace NewsExchangeCommon.ViewModels
{
    /// <summary>
    /// Alerts screen; Items is replaced as a whole on each fetch, and stays unchanged after a
    /// timeout.
    /// </summary>
    public class NotificationsListViewModel : BaseViewModel
    {
        public NotificationsWrapper Wrapper { get; set; }

        /// <summary>
        /// Null until the first fetch succeeds, as it has no initializer.
        /// </summary>
        public List<ELTATIAAlertDTO> Items { get; set; }
        
        private bool _eltatia;

        public bool Eltatia
        {
            get => _eltatia;
            set
            {
                _eltatia = value;
                NotifyPropertyChanged();
            }
        }

        private bool _evf;

        public bool Evf
        {
            get => _evf;
            set
            {
                _evf = value;
                NotifyPropertyChanged();
            }
        }
        
        private bool _isSettingsBarVisible;

        public bool IsSettingsBarVisible
        {
            get => _isSettingsBarVisible;
            set
            {
                _isSettingsBarVisible = value;
                NotifyPropertyChanged();
            }
        }
        
        /// <summary>
        /// Starts true, so IsWarningVisible starts false and no warning shows.
        /// </summary>
        private bool _isSettingsBarEnabled = true;
        public bool IsSettingsBarEnabled
        {
            get => _isSettingsBarEnabled;
            set
            {
                _isSettingsBarEnabled = value;
                NotifyPropertyChanged();
                // IsWarningVisible is derived from this field and has no setter, so its change is
                // raised here for bindings to refresh.
                NotifyPropertyChanged(nameof(IsWarningVisible));
            }
        }

        public bool IsWarningVisible => !_isSettingsBarEnabled;
        
        public NotificationsListViewModel()
        {
            Wrapper = new NotificationsWrapper();
        }

        /// <summary>
        /// IsLoading is cleared however the fetch ends; any exception other than a timeout is
        /// passed on.
        /// </summary>
        public async Task GetELTATIAAlerts(Action onTimeOut = null)
        {
            IsLoading = true;

            try
            {
                Items = await Wrapper.GetNotifications();
                // Raised by hand because the auto-property setter of Items notifies nothing.
                NotifyPropertyChanged(nameof(Items));
            }
            catch (AppTimeoutException)
            {
                // Without a callback, a timeout ends silently and looks like success to the
                // caller.
                onTimeOut?.Invoke();
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
