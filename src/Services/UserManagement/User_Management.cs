/*
 * Wraps ASP.NET Core Identity and the truck database to register users, assign roles, list or edit
 * users together with their trucks, and fetch a fleet manager's trucks. Creation and role checks
 * go through UserManager and RoleManager. The list, detail and update methods read and write the
 * context's Users and Truck_Details sets directly and join them in memory by UserId. The single
 * shared state is the injected managers and context, so changes made through either path land in
 * the same store.
 */
using BusinessRepository.IServices.IUserManagement;
using DataLayer;
using DataLayer.Models.Authentication.SignUp;
using DataLayer.Models.Authentication.User;
using DataLayer.Models.Request.Truck;
using DataLayer.Models.Request_Class;
using DataLayer.Models.Response;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace BusinessRepository.Services.UserManagement
{
    public class User_Management : IUser_Management
    {
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly SignInManager<ApplicationUser> _signInManager;
        private readonly RoleManager<IdentityRole<int>> _roleManager;
        /// <summary>
        /// Exposes Users rows carrying the ApplicationUser fields, so the read and update methods
        /// here can bypass the managers.
        /// </summary>
        private readonly TruckDbContext _truckContext;

        public User_Management(
            UserManager<ApplicationUser> userManager,
            RoleManager<IdentityRole<int>> roleManager,
            SignInManager<ApplicationUser> signInManager,
            TruckDbContext truckDbContext)
        {
            _userManager = userManager;
            _roleManager = roleManager;
            _signInManager = signInManager;
            _truckContext = truckDbContext;
        }



        public async Task<API_Response_Data> AssignRoleToUserAsync(string roles, ApplicationUser user)
        {
            string AssignedRole = "";

            // Three cases fall through to the same 400 response with an empty Response: the role
            // is missing, the user already holds it, or AddToRoleAsync fails. Only a newly added
            // role sets AssignedRole.
            if (await _roleManager.RoleExistsAsync(roles))
            {
                if (!await _userManager.IsInRoleAsync(user, roles))
                {
                    if ((await _userManager.AddToRoleAsync(user, roles)).Succeeded)
                        AssignedRole = roles;
                }
            }

            if (AssignedRole == "")
                return new API_Response_Data { IsSuccess = false, StatusCode = 400, Message = "Roles has not been assigned", Response = AssignedRole };

            return new API_Response_Data { IsSuccess = true, StatusCode = 200, Message = "Roles has been assigned", Response = AssignedRole };
        }

        //User Management
        public async Task<Api_Response<Create_User_Response>> CreateUserWithTokenAsync(Register_User registerUser)
        {
            // Duplicate detection is by email alone, so two different user names with one email
            // are rejected with 403.
            var userExist = await _userManager.FindByEmailAsync(registerUser.Email);
            if (userExist != null)
            {
                return new Api_Response<Create_User_Response>
                {
                    IsSuccess = false,
                    StatusCode = 403,
                    Message = "User already exists!"

                };
            }

            // Roles is only copied onto the user record here; Identity role membership is not
            // created and needs a separate AssignRoleToUserAsync call.
            ApplicationUser user = new ApplicationUser
            {
                Email = registerUser.Email,
                SecurityStamp = Guid.NewGuid().ToString(),
                UserName = registerUser.User_Name,
                PhoneNumber = registerUser.Phone_Number,
                TwoFactorEnabled = true,
                Roles = registerUser.Roles,
                CompanyName = registerUser.Company_Name,
                LicenseNumber = registerUser.License_Number,
                User_Status = registerUser.User_Status
            };

            var createUserResult = await _userManager.CreateAsync(user, registerUser.Password);

            // The IdentityResult errors, such as password rule violations, are not passed on, so
            // every creation failure reports the same 500 message.
            if (!createUserResult.Succeeded)
            {
                return new Api_Response<Create_User_Response>
                {
                    IsSuccess = false,
                    StatusCode = 500,
                    Message = "User creation failed"
                };
            }

            // The token is returned to the caller rather than sent anywhere, so whoever calls this
            // must deliver it for email confirmation.
            var token = await _userManager.GenerateEmailConfirmationTokenAsync(user);

            return new Api_Response<Create_User_Response>
            {
                Response = new Create_User_Response
                {
                    User = user,
                    Token = token
                },
                IsSuccess = true,
                StatusCode = 201,
                Message = "User created successfully!"
            };
        }

        //User Management List
        public async Task<IEnumerable<Register_User>> Getusermgnt()
        {
            // Both tables are loaded fully and matched in memory. Cost grows with the number of
            // users times the number of trucks, because each user scans the truck list once per
            // truck field.
            var users = await _truckContext.Users.ToListAsync();
            var trucks = await _truckContext.Truck_Details.ToListAsync();

            // Each user yields exactly one entry, and Roles is fixed to "User" whatever is stored.
            // If user 5 owns two trucks, every truck field comes from the first one in list order.
            // A user with no truck gets empty strings, a false Truck_Status and a null image.
            return users.Select(u => new Register_User
            {
                ID = u.Id,
                User_Name = u.UserName,
                Email = u.Email,
                Phone_Number = u.PhoneNumber,
                Roles = "User",
                Model = trucks.FirstOrDefault(t => t.UserId == u.Id)?.Model ?? "",
                License_Plate = trucks.FirstOrDefault(t => t.UserId == u.Id)?.License_Plate ?? "",
                License_Number = u.LicenseNumber,
                Company_Name = u.CompanyName,
                Truck_Status = trucks.FirstOrDefault(t => t.UserId == u.Id)?.Truck_Status ?? false,
                User_Status = u.User_Status,
                Year = trucks.FirstOrDefault(t => t.UserId == u.Id)?.Year ?? "",
                Truck_Image = trucks.FirstOrDefault(t => t.UserId == u.Id)?.Truck_Image ?? null,
                Created_By = trucks.FirstOrDefault(t => t.UserId == u.Id)?.Created_By ?? "",
                Vin_Number = trucks.FirstOrDefault(t => t.UserId == u.Id)?.Vin_Number ?? "",
            }).ToList();
        }

        //User Management 
        public async Task<Truck_User_Request> GetusermgntId(int UserId)
        {
            var users = await _truckContext.Users.ToListAsync();
            var trucks = await _truckContext.Truck_Details.ToListAsync();
            // The user is picked out after loading all users, so an unknown UserId only returns
            // null after the full table read.
            var user = users.FirstOrDefault(u => u.Id == UserId);

            if (user != null)
            {
                var truck = trucks.FirstOrDefault(t => t.UserId == UserId);
                return new Truck_User_Request
                {
                    ID = user.Id,
                    User_Name = user.UserName,
                    Email = user.Email,
                    Phone_Number = user.PhoneNumber,
                    License_Number = user.LicenseNumber,
                    Company_Name = user.CompanyName,
                    Roles = "User",
                    License_Plate = truck?.License_Plate ?? "",
                    Model = truck?.Model ?? "",
                    Truck_Status = truck?.Truck_Status ?? false,
                    User_Status = user.User_Status,
                    Year = truck?.Year ?? "",
                    Truck_Image = truck?.Truck_Image ?? null,
                    Created_By = truck?.Created_By ?? "",
                    Vin_Number = truck?.Vin_Number ?? "",
                    Truck_Id = truck?.Truck_Id ?? 0

                };
            }

            return null;
        }
        //User Management
        public async Task<User_Detail_Model> Updateusermgnt(int Id, User_Detail_Model detail)
        {
            var update = await _truckContext.Users.FirstOrDefaultAsync(x => x.Id == Id);
            if (update != null)
            {
                update.UserName = detail.User_Name;
                update.PhoneNumber = detail.Phone_Number;
                // The normalized name is set by hand because this write skips UserManager. Without
                // it, lookups by user name would still match the old name.
                update.NormalizedUserName = _userManager.NormalizeName(detail.User_Name);
                // Only the user name and phone number change; email, status and truck data are
                // left as they were.
                await _truckContext.SaveChangesAsync();

                return new User_Detail_Model
                {
                    Id = update.Id,
                    User_Name = update.UserName,
                    Phone_Number = update.PhoneNumber
                };


            }

            return null;
        }

        public async Task<bool> UpdateUserStatus(int UserId, bool isActive)
        {
            // FindAsync searches by primary key, so UserId must be the user's integer Id. A
            // missing row returns false without saving.
            var user = await _truckContext.Users.FindAsync(UserId);
            if (user == null)
            {
                return false;
            }

            user.User_Status = isActive;
            await _truckContext.SaveChangesAsync();
            return true;
        }

        // fleet manager 
        public async Task<List<FleetManger_Trucks_Response>> GetFleetManagerTrucksAsync(string id)
        {
            var user = await _userManager.FindByIdAsync(id);

            // This returns null, not an empty list, when the id is unknown or the user lacks the
            // FleetManager role. A valid fleet manager with no trucks gets an empty list.
            if (user == null || !await _userManager.IsInRoleAsync(user, "FleetManager"))
            {
                return null;
            }

            // The user's values are captured into the query, so the database filters trucks by
            // UserId and each row copies the same user name, license number and company.
            return await _truckContext.Truck_Details.Where(t => t.UserId == user.Id)
                    .Select(t => new FleetManger_Trucks_Response
                    {
                        Truck_Id = t.Truck_Id,
                        User_Name = user.UserName,          // From ApplicationUser via user
                        LicenseNumber = user.LicenseNumber,
                        CompanyName = user.CompanyName,
                        License_Plate = t.License_Plate,        // From Truck_Details
                        Truck_Image_Path = t.Truck_Image_Path   // From Truck_Details
                    })
                    .ToListAsync();
        }



    }


}
