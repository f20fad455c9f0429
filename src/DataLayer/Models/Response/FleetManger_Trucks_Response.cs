namespace DataLayer.Models.Response
{
    /// <summary>
    /// One row of a fleet manager's truck list: the truck id, plate and image path, together with
    /// the owner's name, licence number and company.
    /// </summary>
    public class FleetManger_Trucks_Response
    {
        public int Truck_Id { get; set; }
        public string? User_Name { get; set; }
        public string? LicenseNumber { get; set; }
        public string? CompanyName { get; set; }
        public string? License_Plate { get; set; }
        public string? Truck_Image_Path { get; set; }
    }
}
