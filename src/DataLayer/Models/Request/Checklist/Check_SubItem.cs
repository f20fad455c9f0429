/*
 * Request body naming the item whose sub-items POST /api/checklist/subitems returns.
 */
namespace DataLayer.Models.Request.Checklist
{
    public class Check_SubItem
    {
        public int ItemId { get; set; }
    }
}
