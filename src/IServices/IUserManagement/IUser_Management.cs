/*
 * Declares the asynchronous user-management contract: registering a user together with a token,
 * giving an Identity user roles, listing users, reading and updating one user by id, and setting a
 * user's active flag.
 */
using DataLayer.Models.Authentication.SignUp;
using DataLayer.Models.Authentication.User;
using DataLayer.Models.Request.Truck;
using DataLayer.Models.Request_Class;
using DataLayer.Models.Response;
using Microsoft.AspNetCore.Identity;

namespace BusinessRepository.IServices.IUserManagement
{

    public interface IUser_Management
    {
        Task<Api_Response<Create_User_Response>> CreateUserWithTokenAsync(Register_User registerUser);
        /// <summary>
        /// Roles come in as one string rather than a collection, so the implementation decides how
        /// that string is read.
        /// </summary>
        Task<API_Response_Data> AssignRoleToUserAsync(string roles, ApplicationUser user);
        Task<IEnumerable<Register_User>> Getusermgnt();
        Task<Truck_User_Request> GetusermgntId(int UserId);
        Task<User_Detail_Model> Updateusermgnt(int userId, User_Detail_Model detail);         
        Task<bool> UpdateUserStatus(int UserId, bool isActive);
    }
}
