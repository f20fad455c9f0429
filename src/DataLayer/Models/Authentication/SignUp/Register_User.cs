/*
 * Carries the sign-up body that POST /api/users binds and passes to the user service. Besides
 * account fields (name, email, password, roles, company, licence number and active flag) it also
 * holds truck fields such as plate, model, year, VIN and image name.
 */
namespace DataLayer.Models.Authentication.SignUp
{
    public class Register_User
    {
        public int ID { get; set; }
        public string? User_Name { get; set; }
        public string? Email { get; set; }
        public string? Password { get; set; }
        public string? Phone_Number { get; set; }
        public string? Roles { get; set; }
        public string? Company_Name { get; set; }
        public string? License_Number { get; set; }
        public bool User_Status { get; set; }
        public string? Model { get; set; }
        public string? License_Plate { get; set; }
        public bool Truck_Status { get; set; }
        public string? Year { get; set; }
        public string? Truck_Image { get; set; }
        public string? Created_By { get; set; }
        public string? Vin_Number { get; set; }
    }
}
