/*
 * Request body naming the section whose items POST /api/checklist/items returns.
 */
namespace DataLayer.Models.Request.Checklist
{
    public class Check_Item
    {
        public int MasterId { get; set; }
    }
}
