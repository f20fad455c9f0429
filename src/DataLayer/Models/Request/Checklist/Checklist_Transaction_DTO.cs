/*
 * One checklist answer as posted in the array body of POST /api/checklist/transactions. It mirrors
 * Checklist_Transaction without the row Id and navigation properties, and the entries of one
 * inspection share Transaction_Id.
 */
namespace DataLayer.Models.Request.Checklist
{
    public class Checklist_Transaction_DTO
    {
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
    }
}
