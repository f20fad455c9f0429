/*
 * Multipart form for POST /api/fleetmanager/trucks, bound with [FromForm] so that Truck_Image
 * arrives as an uploaded file. UserId names the account that owns the truck.
 */
using Microsoft.AspNetCore.Http;

namespace DataLayer.Models.Request.Truck
{
    public class CreateTruck_Details_Request
    {
        public int UserId { get; set; }
        public string? Vin_Number { get; set; }
        public string? Model { get; set; }
        public string? Year { get; set; }
        public string? License_Plate { get; set; }
        public int OdoMeter { get; set; }
        public IFormFile? Truck_Image { get; set; }
        public bool Truck_Status { get; set; }
        public DateTime Created_On { get; set; }
    }
}
