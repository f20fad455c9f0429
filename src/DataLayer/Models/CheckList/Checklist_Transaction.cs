/*
 * Stores one answered checklist line of an inspection: the user, the truck, the section, item and
 * sub-item, whether it passed, and a comment. The rows of one inspection share Transaction_Id, so
 * reading by that id gathers them. For example, the tests post three rows with id 50 and read all
 * three back.
 */
using DataLayer.Models.Authentication.User;
using DataLayer.Models.Truck;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataLayer.Models.CheckList
{
    public class Checklist_Transaction
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int TruckId { get; set; }
        public int Transaction_Id { get; set; }
        public int Chk_Master_Id { get; set; }
        public int Chk_Items_Id { get; set; }
        public int Chk_Subitems_Id { get; set; }
        public bool Chk_Status { get; set; }
        public string? Chk_Comments { get; set; }
        public DateTime Trans_CreatedOn { get; set; }
        public string? Trans_CreatedBy { get; set; }
        public Truck_Details? Truck { get; set; }
        [ForeignKey(nameof(UserId))]
        public ApplicationUser? ApplicationUser { get; set; }
    }
}
