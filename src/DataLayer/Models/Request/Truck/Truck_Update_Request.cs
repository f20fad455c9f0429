/*
 * JSON body of PUT /api/users/{userId}/trucks/{truckId}. The tests send only the plate and
 * odometer, and they expect the stored model to stay unchanged.
 */
namespace DataLayer.Models.Request.Truck
{
    public class Truck_Update_Request
    {
        public int Truck_Id { get; set; }
        public string? License_Plate { get; set; }
        public int OdoMeter { get; set; }
        public string? Model { get; set; }
        public string? Year { get; set; }
        public string? Vin_Number { get; set; }
        public string? Truck_Image { get; set; }
        public string? Truck_Image_Path { get; set; }
    }
}
