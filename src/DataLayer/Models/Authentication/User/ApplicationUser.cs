/*
 * Identity user keyed by int, adding roles text, company, licence number and an active flag to
 * each stored account.
 */
using Microsoft.AspNetCore.Identity;

namespace DataLayer.Models.Authentication.User
{
    public class ApplicationUser : IdentityUser<int>
    {
        public string? Roles { get; set; }
        public string? CompanyName { get; set; }
        public string? LicenseNumber { get; set; }
        public bool User_Status { get; set; }
    }
}
