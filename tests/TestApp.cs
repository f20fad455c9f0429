/*
 * Hosts the program in memory for the tests. Static helpers post a sign-up and return the new user
 * id. They also post a truck as multipart form data with an image, returning either the raw reply
 * or just the new truck id.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using System.Net.Http.Json;
using System.Text.Json;

namespace TruckInspection.Tests
{
    /// <summary>
    /// The program as Program.cs joins it, on a temporary SQLite file of its own.
    /// </summary>
    public class TestApp : WebApplicationFactory<Program>
    {
        /// <summary>
        /// A new GUID per instance gives every fixture its own database file, which EnsureCreated
        /// builds on first start.
        /// </summary>
        private readonly string _database = Path.Combine(Path.GetTempPath(), $"truck-{Guid.NewGuid():N}.db");

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // Overrides the TruckDb connection string that Program.cs reads when it registers the
            // context.
            builder.UseSetting("ConnectionStrings:TruckDb", $"Data Source={_database}");
        }

        /// <summary>
        /// Reads any reply body as a JsonElement, whatever the status code.
        /// </summary>
        public static async Task<JsonElement> Json(HttpResponseMessage response) =>
            await response.Content.ReadFromJsonAsync<JsonElement>();

        /// <summary>
        /// roles defaults to User, a plain account; tests pass FleetManager for accounts that must
        /// create trucks.
        /// </summary>
        public static async Task<int> CreateUser(HttpClient client, string name, string roles = "User")
        {
            var response = await client.PostAsJsonAsync("/api/users", new
            {
                User_Name = name,
                Email = $"{name}@example.com",
                Password = "Passw0rd!",
                Roles = roles,
                Company_Name = "Acme Haulage",
                User_Status = true
            });
            // The id sits at response.user.id in the reply envelope. A reply without that path
            // makes GetProperty throw KeyNotFoundException here.
            return (await Json(response)).GetProperty("response").GetProperty("user").GetProperty("id").GetInt32();
        }

        /// <summary>
        /// The part names match CreateTruck_Details_Request, so [FromForm] binds them. The image
        /// part carries a file name, so it binds as the uploaded file.
        /// </summary>
        public static Task<HttpResponseMessage> CreateTruck(HttpClient client, int userId, string plate, byte[] image) =>
            client.PostAsync("/api/fleetmanager/trucks", new MultipartFormDataContent
            {
                { new StringContent(userId.ToString()), "UserId" },
                { new StringContent(plate), "License_Plate" },
                { new StringContent("FH16"), "Model" },
                { new StringContent("2021"), "Year" },
                { new StringContent("120000"), "OdoMeter" },
                { new StringContent("true"), "Truck_Status" },
                { new ByteArrayContent(image), "Truck_Image", "truck.png" }
            });

        /// <summary>
        /// Three placeholder bytes serve as the image, and the new id is read from truck_Id in the
        /// reply.
        /// </summary>
        public static async Task<int> CreateTruckId(HttpClient client, int userId, string plate) =>
            (await Json(await CreateTruck(client, userId, plate, new byte[] { 1, 2, 3 }))).GetProperty("truck_Id").GetInt32();
    }
}
