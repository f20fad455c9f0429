/*
 * Exercises the truck routes against a TestApp of its own. It covers creating a truck with an
 * uploaded image as a fleet manager, refusing the same request from a plain user, listing trucks,
 * and reading a truck by id and by user. It also covers a partial update and the status switch.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace TruckInspection.Tests
{
    public class TruckTests : IClassFixture<TestApp>
    {
        private readonly HttpClient _client;

        public TruckTests(TestApp app)
        {
            _client = app.CreateClient();
        }

        [Fact]
        public async Task A_fleet_manager_creates_a_truck_with_an_image_and_a_plain_user_cannot()
        {
            var managerId = await TestApp.CreateUser(_client, "manager1", "FleetManager");
            // These bytes make a round trip through the upload and the static /Images route, so
            // the stored file must match them byte for byte.
            var image = new byte[] { 137, 80, 78, 71, 1, 2, 3 };

            var created = await TestApp.CreateTruck(_client, managerId, "FM-1", image);
            Assert.Equal(HttpStatusCode.OK, created.StatusCode);
            var imagePath = (await TestApp.Json(created)).GetProperty("truck_Image_Path").GetString();
            // The returned path is fetched as a URL from the same server and must give back
            // exactly the uploaded bytes.
            Assert.Equal(image, await _client.GetByteArrayAsync(imagePath));

            var trucks = await _client.GetFromJsonAsync<JsonElement>($"/api/fleetmanager/{managerId}/trucks");
            // Single() also shows that the list holds only this manager's one truck.
            Assert.Equal("FM-1", trucks.EnumerateArray().Single().GetProperty("license_Plate").GetString());
            // true marks the account as a fleet manager; the plain user below gets false.
            Assert.True(await _client.GetFromJsonAsync<bool>($"/api/fleetmanager/{managerId}"));

            var userId = await TestApp.CreateUser(_client, "plainuser");
            // The same form from a user with the User role is refused with a 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await TestApp.CreateTruck(_client, userId, "U-1", image)).StatusCode);
            Assert.False(await _client.GetFromJsonAsync<bool>($"/api/fleetmanager/{userId}"));
        }

        [Fact]
        public async Task Lists_reads_updates_and_sets_the_status_of_a_truck()
        {
            var managerId = await TestApp.CreateUser(_client, "manager2", "FleetManager");
            var truckId = await TestApp.CreateTruckId(_client, managerId, "TR-2");

            var trucks = await _client.GetFromJsonAsync<JsonElement>("/api/trucks");
            Assert.Contains(trucks.EnumerateArray(), t => t.GetProperty("truck_Id").GetInt32() == truckId);
            Assert.Equal("TR-2", (await _client.GetFromJsonAsync<JsonElement>($"/api/trucks/{truckId}")).GetProperty("license_Plate").GetString());
            var forUser = await _client.GetFromJsonAsync<JsonElement>($"/api/users/{managerId}/trucks/{truckId}");
            Assert.Equal("manager2", forUser.GetProperty("user_Name").GetString());
            Assert.Equal("TR-2", forUser.GetProperty("license_Plate").GetString());

            // Only the plate and odometer are sent. The reply still carries the model FH16 from
            // creation, so fields left out of the body are expected to keep their stored values.
            var updated = await TestApp.Json(await _client.PutAsJsonAsync($"/api/users/{managerId}/trucks/{truckId}", new { License_Plate = "TR-2B", OdoMeter = 130000 }));
            Assert.Equal(130000, updated.GetProperty("odoMeter").GetInt32());
            Assert.Equal("FH16", updated.GetProperty("model").GetString());

            Assert.True(await (await _client.PutAsync($"/api/trucks/{truckId}/status?isActive=false", null)).Content.ReadFromJsonAsync<bool>());
            forUser = await _client.GetFromJsonAsync<JsonElement>($"/api/users/{managerId}/trucks/{truckId}");
            // After the truck is turned off, the per-user view shows the new status together with
            // the updated plate.
            Assert.False(forUser.GetProperty("truck_Status").GetBoolean());
            Assert.Equal("TR-2B", forUser.GetProperty("license_Plate").GetString());
            // An unknown truck id returns false, not an error status.
            Assert.False(await (await _client.PutAsync("/api/trucks/9999/status?isActive=false", null)).Content.ReadFromJsonAsync<bool>());
        }
    }
}
