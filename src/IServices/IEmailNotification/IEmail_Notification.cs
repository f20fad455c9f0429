/*
 * Declares one synchronous method that sends an email Message and returns nothing.
 */
using DataLayer.Models.Email;

namespace BusinessRepository.IServices.IEmailNotification
{
    public interface IEmail_Notification
    {
        void SendEmail(Message message);
    }
}
