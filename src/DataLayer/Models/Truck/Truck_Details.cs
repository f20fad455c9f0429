/*
 * Stored truck row, owned by the user in UserId and linked to that account through the ForeignKey
 * on ApplicationUser. The tests fetch Truck_Image_Path with the HTTP client and get the uploaded
 * bytes back. Truck_Status is the active flag that the truck status route turns on and off.
 */
using DataLayer.Models.Authentication.User;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataLayer.Models.Truck
{
    public class Truck_Details
    {
        [Key]
        public int Truck_Id { get; set; }
        public int UserId { get; set; }
        public string? License_Plate { get; set; }
        public int OdoMeter { get; set; }
        public string? Model { get; set; }
        public string? Year { get; set; }
        public string? Vin_Number { get; set; }
        public string? Truck_Image { get; set; }
        public string? Truck_Image_Path { get; set; }
        public bool Truck_Status { get; set; }
        public string? Created_By { get; set; }
        public DateTime Created_On { get; set; }
        [ForeignKey(nameof(UserId))]
        public ApplicationUser? ApplicationUser { get; set; }
    }
}
