/*
 * Payload for a created account: the stored Identity user and a token string.
 */
using DataLayer.Models.Authentication.User;

namespace DataLayer.Models.Response
{
    public class Create_User_Response
    {
        public ApplicationUser? User { get; set; }
        public string? Token { get; set; }
    }
}
