/*
 * An email to send: recipients, subject and plain body; To starts as an empty list.
 */
namespace DataLayer.Models.Email
{
    public class Message
    {
        public List<string> To { get; set; } = new List<string>();
        public string? Subject { get; set; }
        public string? Content { get; set; }
    }
}
