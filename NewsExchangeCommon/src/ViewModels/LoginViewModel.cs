/*
 * Login screen view model. It holds the entered credentials and logs in by password or by stored
 * token through LoginWrapper. It can also fetch categories, sources and transmission types and
 * save them in their local repositories.
 */
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Realm;
using NewsExchangeCommon.Repositories;
using NewsExchangeCommon.Wrappers;
using System.Linq;
using System.Threading.Tasks;

namespace NewsExchangeCommon.ViewModels
{
    /// <summary>
    /// Login screen; IsLogin shows the busy overlay while a login runs.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        public LoginWrapper Wrapper { get; set; }

        private string _username;
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// A plain property without change notification, so bindings only push values into it.
        /// </summary>
        public string Password { get; set; }

        private bool _isLogin;
        public bool IsLogin
        {
            get => _isLogin;
            set
            {
                _isLogin = value;
                NotifyPropertyChanged();
            }
        }

        public LoginViewModel()
        {
            Wrapper = new LoginWrapper();
        }

        public async Task<TokenDTO> Login()
        {
            // IsLogin is reset in finally, so the overlay hides even when the wrapper throws, and
            // the exception still reaches the caller.
            IsLogin = true;
            try
            {
                return await Wrapper.Login(Username, Password);
            }
            finally
            {
                IsLogin = false;
            }
        }

        public async Task<TokenDTO> LoginWithToken()
        {
            IsLogin = true;
            try
            {
                return await Wrapper.LoginWithToken();
            }
            finally
            {
                IsLogin = false;
            }
        }

        /// <summary>
        /// Saves the categories, sources and transmission types that the search form reads. async
        /// void, so the caller goes on before they are saved.
        /// </summary>
        public async void LoadInitialState()
        {
            var wrapper = new NamedObjectsWrapper();
            // The three lists are fetched one after another, and nothing is saved until all three
            // have arrived. A failure in any fetch stops the method before any save.
            var categories = await wrapper.GetCategories();
            var sources = await wrapper.GetSources();
            var transmissionTypes = await wrapper.GetTransmissionTypes();

            // Each DTO is wrapped in its model type before SaveAll. An empty list still reaches
            // SaveAll.
            new CategoryRepository().SaveAll(categories.Select(dto => new Category(dto)).ToList());
            new SourceRepository().SaveAll(sources.Select(dto => new Source(dto)).ToList());
            new TransmissionTypeRepository().SaveAll(transmissionTypes.Select(dto => new TransmissionType(dto)).ToList());
        }
    }
}
