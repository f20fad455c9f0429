/*
 * Shape of one summary row per transaction id: its entry count, plus the truck plate, the company
 * and the user name.
 */
namespace DataLayer.Models.CheckList
{
    public class TransactionSummary
    {
        public int TransactionId { get; set; }
        public int Count { get; set; }
        public string? License_Plate { get; set; }
        public string? CompanyName { get; set; }
        public string? Username { get; set; }
    }
}
