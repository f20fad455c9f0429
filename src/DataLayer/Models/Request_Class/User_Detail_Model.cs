/*
 * Body of PUT /api/users/{userId}: an Id, a user name and a phone number.
 */
namespace DataLayer.Models.Request_Class
{
    public class User_Detail_Model
    {
        public int Id { get; set; }
        public string? User_Name { get; set; }
        public string? Phone_Number { get; set; }
    }
}
