using System.Threading.Tasks;

namespace NewsExchangeCommon.Interfaces
{
    /// <summary>
    /// Device services, implemented by each platform head and found through DependencyService.
    /// </summary>
    public interface IDeviceUtils
    {
        Task<bool> AreNotificationsEnabled();
        void OpenApplicationSettings();
        void OpenNotificationSettings();
        void SaveToAlbum(string folder, string file);
        string VideosPath();
    }
}
