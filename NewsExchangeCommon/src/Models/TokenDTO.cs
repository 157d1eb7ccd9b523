/*
 * User name, email, token string and role, as read from JSON.
 */
namespace NewsExchangeCommon.Models
{
    public class TokenDTO
    {
        public string username { get; set; }
        public string email { get; set; }
        public string token { get; set; }
        public string userRole { get; set; }
    }
}
