/*
 * Checks passcode mailing and validation end to end, with a bare TCP listener on a free loopback
 * port acting as the SMTP server. The constructor points Email:Port at that listener. The test
 * starts accepting mail before it triggers the send, reads the code out of the captured message,
 * and then validates wrong, foreign, correct and repeated inputs.
 */
using Microsoft.AspNetCore.Hosting;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace TruckInspection.Tests
{
    public class OtpTests : IClassFixture<TestApp>
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port; the real port is read from
        /// LocalEndpoint after Start.
        /// </summary>
        private readonly TcpListener _smtp = new TcpListener(IPAddress.Loopback, 0);
        private readonly HttpClient _client;

        public OtpTests(TestApp app)
        {
            _smtp.Start();
            // WithWebHostBuilder derives a host whose Email:Port is the listener's port, while
            // Host and From still come from the app's configuration.
            _client = app.WithWebHostBuilder(b => b.UseSetting("Email:Port", ((IPEndPoint)_smtp.LocalEndpoint).Port.ToString())).CreateClient();
        }

        // Takes one SMTP session and returns what the client sent.
        private async Task<string> ReceiveMail()
        {
            // Each call accepts one connection, so each mail needs its own ReceiveMail.
            using var connection = await _smtp.AcceptTcpClientAsync();
            var stream = connection.GetStream();
            var reader = new StreamReader(stream);
            // SMTP lines end in CRLF, and every reply must reach the client at once, hence the
            // NewLine and AutoFlush settings.
            var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
            var transcript = new StringBuilder();
            // The client waits for a 220 greeting before it sends any command.
            await writer.WriteLineAsync("220 ready");
            // Every command before QUIT is logged and answered with 250, which covers EHLO, MAIL
            // FROM and RCPT TO without parsing them.
            while (await reader.ReadLineAsync() is { } line && !line.StartsWith("QUIT"))
            {
                transcript.AppendLine(line);
                if (line.StartsWith("DATA"))
                {
                    // After DATA the client waits for 354 and then sends the message up to a line
                    // holding a single dot. Those lines go into the transcript, and the 250 below
                    // acknowledges the message.
                    await writer.WriteLineAsync("354 go on");
                    while (await reader.ReadLineAsync() is { } data && data != ".")
                    {
                        transcript.AppendLine(data);
                    }
                }
                await writer.WriteLineAsync("250 ok");
            }
            // 221 answers QUIT, so the client can close the session.
            await writer.WriteLineAsync("221 bye");
            return transcript.ToString();
        }

        private async Task<bool> Validate(int userId, string otp) =>
            await (await _client.PostAsync($"/api/users/{userId}/otp/validate?otp={otp}", null)).Content.ReadFromJsonAsync<bool>();

        [Fact]
        public async Task Mails_a_passcode_to_the_user_that_validates_once_and_for_that_user_only()
        {
            var userId = await TestApp.CreateUser(_client, "otpuser");
            var otherId = await TestApp.CreateUser(_client, "otpother");

            // ReceiveMail must run while the request is in flight. SendEmail blocks the request
            // until the SMTP exchange ends, so awaiting the HTTP call first would stall both
            // sides.
            var mail = ReceiveMail();
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsync($"/api/users/{userId}/otp", null)).StatusCode);
            var transcript = await mail;
            Assert.Contains("RCPT TO:<otpuser@example.com>", transcript);
            var otp = Regex.Match(transcript, @"passcode is (\d{6})").Groups[1].Value;

            // Worked example: for 000123 this sends 000124, and 999999 wraps to 000000, so the
            // value is always six digits and never the real code.
            Assert.False(await Validate(userId, ((int.Parse(otp) + 1) % 1000000).ToString("D6")));
            // The right code under another user's id fails, because the store matches both the
            // user id and the code.
            Assert.False(await Validate(otherId, otp));
            // The first correct try passes and removes the code, so the same code fails on the
            // second try.
            Assert.True(await Validate(userId, otp));
            Assert.False(await Validate(userId, otp));

            // An unknown user gets a 404, and no mail is sent.
            Assert.Equal(HttpStatusCode.NotFound, (await _client.PostAsync("/api/users/9999/otp", null)).StatusCode);
        }
    }
}
