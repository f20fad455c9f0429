/*
 * Third checklist level: a sub-item with a heading and a text, tied to its parent item through
 * Chk_Items_Id.
 */
using System.ComponentModel.DataAnnotations;

namespace DataLayer.Models.CheckList
{
    public class Checklist_Sub_Items
    {
        [Key]
        public int Chk_Subitems_Id { get; set; }
        public int Chk_Items_Id { get; set; }
        public string? Sub_HeadItem { get; set; }
        public string? Sub_Item { get; set; }
    }
}
