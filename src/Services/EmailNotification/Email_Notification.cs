/*
 * Sends plain-text mail through SmtpClient, using the Host, Port and From values of the Email
 * configuration section.
 */
using BusinessRepository.IServices.IEmailNotification;
using DataLayer.Models.Email;
using Microsoft.Extensions.Configuration;
using System.Net.Mail;

namespace BusinessRepository.Services.EmailNotification
{
    public class Email_Notification : IEmail_Notification
    {
        /// <summary>
        /// Holds the configuration section itself, so the values are read at each send rather than
        /// when the object is built.
        /// </summary>
        private readonly IConfigurationSection _settings;

        public Email_Notification(IConfiguration configuration)
        {
            _settings = configuration.GetSection("Email");
        }

        // Sends over SMTP to the server, port and sender of the "Email" settings.
        public void SendEmail(Message message)
        {
            using (var mail = new MailMessage { From = new MailAddress(_settings["From"]!), Subject = message.Subject, Body = message.Content })
            using (var client = new SmtpClient(_settings["Host"], int.Parse(_settings["Port"]!)))
            {
                // Every address in To is added. With an empty list the mail has no recipients, and
                // Send throws.
                message.To.ForEach(mail.To.Add);
                client.Send(mail);
            }
        }
    }
}
