/*
 * Business logic for truck records on top of a shared EF Core context, used by the admin and fleet
 * manager paths. Reads either load whole tables and filter in memory or run filtered queries.
 * Updates first load a tracked entity, change its fields, then call SaveChangesAsync. Creating a
 * fleet manager's truck first checks the user, then optionally writes the uploaded image to disk,
 * and only then adds the database row. Callers that are not fleet managers are expected to check
 * CheckFleetManager first.
 */
using BusinessRepository.IServices.ITruck_Details;
using DataLayer;
using DataLayer.Models.Authentication.User;
using DataLayer.Models.Request.Truck;
using DataLayer.Models.Response;
using DataLayer.Models.Truck;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace BusinessRepository.Services.Truck_Detail
{
    public class Truck_Service : ITruck_Service
    {
        /// <summary>
        /// The one context for every method, supplied through the constructor; each write goes
        /// through its change tracker and SaveChangesAsync.
        /// </summary>
        private readonly TruckDbContext _truckContext;

        public Truck_Service(TruckDbContext truckDbContext)
        {
            _truckContext = truckDbContext;
        }

        //Truck Table List
        public async Task<IEnumerable<Truck_Details>> GetTruckDetails()
        {
            return await _truckContext.Truck_Details.ToListAsync();
        }

        //Trucks- Admin
        public async Task<Truck_Update_Request> GetTruckDetailId(int TruckId)
        {
            // Loads every truck and then searches the list in memory, so the cost grows with the
            // table size. A missing id gives null.
            var trucks = await _truckContext.Truck_Details.ToListAsync();
            if (trucks != null)
            {
                var truck = trucks.FirstOrDefault(t => t.Truck_Id == TruckId);
                if (truck != null)
                {
                    // Null text columns become empty strings, so callers always get strings.
                    // Truck_Image_Path is copied as it is and may be null.
                    return new Truck_Update_Request
                    {
                        License_Plate = truck.License_Plate ?? "",
                        OdoMeter = truck.OdoMeter,
                        Model = truck.Model ?? "",
                        Year = truck.Year ?? "",
                        Vin_Number = truck.Vin_Number ?? "",
                        Truck_Id = truck.Truck_Id,
                        Truck_Image_Path = truck.Truck_Image_Path,

                    };
                }

            }

            return null;
        }

        //Admin -Trucks
        public async Task<Truck_User_Request> GetTruckId(int Userid, int TruckId)
        {
            // Loads both tables in full. The user must exist, or the result is null, even if the
            // truck exists.
            var users = await _truckContext.Users.ToListAsync();
            var trucks = await _truckContext.Truck_Details.ToListAsync();
            var user = users.FirstOrDefault(u => u.Id == Userid);

            if (user != null)
            {
                // The truck must belong to Userid. If no truck matches, the user fields are still
                // returned and the truck fields keep their defaults: empty strings, OdoMeter
                // default, Truck_Status false, Truck_Id 0.
                var truck = trucks.FirstOrDefault(t => t.UserId == Userid && t.Truck_Id == TruckId);
                return new Truck_User_Request
                {
                    ID = user.Id,
                    User_Name = user.UserName,
                    Email = user.Email,
                    Phone_Number = user.PhoneNumber,
                    License_Number = user.LicenseNumber,
                    License_Plate = truck?.License_Plate ?? "",
                    OdoMeter = truck != null ? truck.OdoMeter : default,
                    Company_Name = user.CompanyName,
                    Roles = "User",
                    Model = truck?.Model ?? "",
                    Truck_Status = truck?.Truck_Status ?? false,
                    Year = truck?.Year ?? "",
                    Created_By = truck?.Created_By ?? "",
                    Vin_Number = truck?.Vin_Number ?? "",
                    Truck_Id = truck?.Truck_Id ?? 0

                };
            }

            return null;
        }

        //Trucks -Admin
        public async Task<Truck_Details> GetUpdateTruck(int Userid, int TruckId, Truck_Update_Request update_Request)
        {
            // The truck is matched on both owner and id, so a truck that belongs to another user
            // gives null.
            var truck = await _truckContext.Truck_Details.FirstOrDefaultAsync(t => t.UserId == Userid && t.Truck_Id == TruckId);

            if (truck != null)
            {
                // The ?? fallbacks keep the stored value when a request field is null. OdoMeter is
                // always overwritten, and Truck_Image_Path is not changed here even when
                // Truck_Image is.
                truck.License_Plate = update_Request?.License_Plate ?? truck.License_Plate;
                truck.OdoMeter = update_Request.OdoMeter;
                truck.Model = update_Request?.Model ?? truck.Model;
                truck.Year = update_Request?.Year ?? truck.Year;
                truck.Truck_Image = update_Request?.Truck_Image ?? truck.Truck_Image;
                truck.Vin_Number = update_Request?.Vin_Number ?? truck.Vin_Number;

                await _truckContext.SaveChangesAsync();
                return truck;
            }

            return null;
        }

        // Update the truck operational status
        public async Task<bool> UpdateTruckStatus(int truckId, bool isActive)
        {
            // FindAsync looks the row up by primary key and can return an entity the context
            // already tracks without querying.
            var truck = await _truckContext.Truck_Details.FindAsync(truckId);
            if (truck == null)
            {
                return false; // Truck not found
            }

            truck.Truck_Status = isActive;
            await _truckContext.SaveChangesAsync();
            return true;
        }
        // Get Truck by FleetManager Id
        public async Task<List<FleetManger_Trucks_Response>> GetFleetManagerTruckDetails(int userId)
        {
            // Runs as one query that projects straight to the response type. The role check uses
            // Contains, so it matches any Roles string that includes "FleetManager". The result is
            // an empty list when the user has no matching trucks.
            return await _truckContext.Truck_Details
                .Include(t => t.ApplicationUser)
                .Where(t => t.UserId == userId && t.ApplicationUser.Roles.Contains("FleetManager"))
                .Select(t => new FleetManger_Trucks_Response
                {
                    Truck_Id = t.Truck_Id,
                    User_Name = t.ApplicationUser.UserName, // From ApplicationUser
                    LicenseNumber = t.ApplicationUser.LicenseNumber,
                    CompanyName = t.ApplicationUser.CompanyName,
                    License_Plate = t.License_Plate,       // From Truck_Details
                    Truck_Image_Path = t.Truck_Image_Path  // From Truck_Details
                })
                .ToListAsync();
        }

        public async Task<(bool Success, Truck_Details? TruckDetail)> CreateFleetManagerTruckDetail(CreateTruck_Details_Request request)
        {
            try
            {
                // The role is checked in the database before anything is written to disk. A failed
                // check returns (false, null) and nothing else.
                var fleetManager = await _truckContext.Users
                    .FirstOrDefaultAsync(u => u.Id == request.UserId && u.Roles.Contains("FleetManager"));

                if (fleetManager == null)
                {
                    return (false, null);
                }

                // Handle image upload
                string? imagePath = null;
                if (request.Truck_Image != null && request.Truck_Image.Length > 0)
                {
                    var uploadsFolder = Path.Combine(Directory.GetCurrentDirectory(), "Images");
                    // A new GUID name keeps the original extension, for example "cab.png" becomes
                    // "<guid>.png", so two uploads never overwrite each other.
                    var fileName = Guid.NewGuid().ToString() + Path.GetExtension(request.Truck_Image.FileName);
                    var filePath = Path.Combine(uploadsFolder, fileName);

                    // Ensure directory exists
                    Directory.CreateDirectory(uploadsFolder);

                    // Retry mechanism for file saving
                    int attempt = 0;
                    // Up to three attempts, numbered 0, 1 and 2. An IOException on the third
                    // attempt is thrown again with its message, and earlier failures wait 100 ms
                    // before the next try.
                    while (attempt < 3)
                    {
                        try
                        {
                            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                await request.Truck_Image.CopyToAsync(stream);
                            }
                            // Leaves the loop after the first good copy. The using block has
                            // already closed the stream, so the file is complete.
                            break;
                        }
                        catch (IOException ex)
                        {
                            if (attempt == 2)
                                throw new IOException("Error saving image: " + ex.Message);
                            await Task.Delay(100); // Wait before retrying
                        }
                        attempt++;
                    }

                    // A URL-style path relative to the site, not the disk path, and it is what
                    // gets stored in the row.
                    imagePath = "/Images/" + fileName; // Path to serve in API
                }

                var truckDetail = new Truck_Details
                {
                    UserId = request.UserId,
                    Vin_Number = request.Vin_Number,
                    Model = request.Model,
                    Year = request.Year,
                    License_Plate = request.License_Plate,
                    OdoMeter = request.OdoMeter,
                    Truck_Image_Path = imagePath, // Store the relative path
                    Created_By = fleetManager.Id.ToString(),
                    Truck_Status = request.Truck_Status,
                    Created_On = request.Created_On
                };

                _truckContext.Truck_Details.Add(truckDetail);
                await _truckContext.SaveChangesAsync();

                return (true, truckDetail);
            }
            catch (Exception ex)
            {
                // Any failure, including the image IOException, reaches the caller wrapped in this
                // generic exception, with the cause kept as InnerException.
                throw new Exception("Failed to create truck details", ex);
            }
        }




        //check fleet magner

        public async Task<bool> CheckFleetManager(int userId)
        {
            // Unlike the Contains checks above, this requires Roles to equal "FleetManager"
            // exactly.
            return _truckContext.Users.Any(x => x.Id == userId && x.Roles == "FleetManager");
        }


    }
}
