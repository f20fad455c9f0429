/*
 * Declares the asynchronous truck contract: listing trucks, reading and updating a truck by user
 * and truck ids, setting its active flag, and listing, creating and checking fleet managers'
 * trucks.
 */
using DataLayer.Models.Request.Truck;
using DataLayer.Models.Response;
using DataLayer.Models.Truck;

namespace BusinessRepository.IServices.ITruck_Details
{
    public interface ITruck_Service
    {
        public Task<IEnumerable<Truck_Details>> GetTruckDetails();
        public Task<Truck_User_Request> GetTruckId(int Userid, int TruckId);
        public Task<Truck_Update_Request> GetTruckDetailId(int TruckId);
        public Task<Truck_Details> GetUpdateTruck(int Userid, int TruckId, Truck_Update_Request update_Request);         
        public Task<bool> UpdateTruckStatus(int truckId, bool isActive);

        Task<List<FleetManger_Trucks_Response>> GetFleetManagerTruckDetails(int userId);
        /// <summary>
        /// Creation returns a success flag together with a nullable detail, so the detail may be
        /// null and callers must check for it.
        /// </summary>
        Task<(bool Success, Truck_Details? TruckDetail)> CreateFleetManagerTruckDetail(CreateTruck_Details_Request request);
        Task<bool> CheckFleetManager(int userId);
    }
}
