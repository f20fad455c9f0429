/*
 * Top checklist level: a named section with an active flag, keyed by the Chk_Master_Id that items
 * refer to.
 */
using System.ComponentModel.DataAnnotations;

namespace DataLayer.Models.CheckList
{
    public class Checklist_Master
    {
        [Key]
        public int Chk_Master_Id { get; set; }
        public string? Checklist_Master_Value { get; set; }
        public bool Chk_Master_Status { get; set; }
    }
}
