/*
 * Second checklist level: an item row that names its section through Chk_Master_Id.
 */
using System.ComponentModel.DataAnnotations;

namespace DataLayer.Models.CheckList
{
    public class Checklist_Items
    {
        [Key]
        public int Chk_Items_Id { get; set; }
        public int Chk_Master_Id { get; set; }
        public string? Checklist_Item { get; set; }
    }
}
