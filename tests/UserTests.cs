/*
 * Exercises the user endpoints over HTTP through a client from the shared TestApp fixture,
 * checking status codes and JSON bodies. Most tests create their own user through TestApp helpers
 * and then act on the id returned. Each test uses a distinct user name and email, so data one test
 * creates does not clash with another's.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace TruckInspection.Tests
{
    /// <summary>
    /// xUnit builds one TestApp for the whole class and passes that same instance to every test's
    /// constructor.
    /// </summary>
    public class UserTests : IClassFixture<TestApp>
    {
        private readonly HttpClient _client;

        public UserTests(TestApp app)
        {
            _client = app.CreateClient();
        }

        [Fact]
        public async Task Creates_a_user_with_a_confirmation_token_and_refuses_an_email_that_exists()
        {
            // The second request reuses this object with only the user name changed, so the email
            // repeats.
            var user = new { User_Name = "driver1", Email = "driver1@example.com", Password = "Passw0rd!", Roles = "User" };
            var created = await _client.PostAsJsonAsync("/api/users", user);
            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            // The confirmation token is read from the body at response.token and only has to be
            // non-empty.
            Assert.False(string.IsNullOrEmpty((await TestApp.Json(created)).GetProperty("response").GetProperty("token").GetString()));

            var again = await _client.PostAsJsonAsync("/api/users", user with { User_Name = "driver1b" });
            // A repeated email gets 403 Forbidden, while the repeated user name further down gets
            // 500.
            Assert.Equal(HttpStatusCode.Forbidden, again.StatusCode);
        }

        [Fact]
        public async Task Assigns_only_a_role_that_exists_to_a_user_that_exists()
        {
            var userId = await TestApp.CreateUser(_client, "driver2");

            var assigned = await TestApp.Json(await _client.PostAsync($"/api/users/{userId}/roles?roles=FleetManager", null));
            Assert.Equal("FleetManager", assigned.GetProperty("response").GetString());
            // An unknown role is not rejected by status code; the body's response field comes back
            // as an empty string instead.
            var unknownRole = await TestApp.Json(await _client.PostAsync($"/api/users/{userId}/roles?roles=Pilot", null));
            Assert.Equal("", unknownRole.GetProperty("response").GetString());

            // The test assumes no user has id 9999, so the endpoint should answer 404.
            Assert.Equal(HttpStatusCode.NotFound, (await _client.PostAsync("/api/users/9999/roles?roles=User", null)).StatusCode);
        }

        [Fact]
        public async Task Lists_reads_and_updates_a_user()
        {
            var userId = await TestApp.CreateUser(_client, "driver3");

            var users = await _client.GetFromJsonAsync<JsonElement>("/api/users");
            Assert.Contains(users.EnumerateArray(), u => u.GetProperty("email").GetString() == "driver3@example.com");
            var user = await _client.GetFromJsonAsync<JsonElement>($"/api/users/{userId}");
            // The JSON properties come back with a lower-case first letter, as in user_Name and
            // phone_Number.
            Assert.Equal("driver3", user.GetProperty("user_Name").GetString());

            // The PUT's own response is not checked; the two GETs that follow confirm the update
            // took effect.
            await _client.PutAsJsonAsync($"/api/users/{userId}", new { User_Name = "driver3x", Phone_Number = "555-0100" });
            user = await _client.GetFromJsonAsync<JsonElement>($"/api/users/{userId}");
            Assert.Equal("driver3x", user.GetProperty("user_Name").GetString());
            Assert.Equal("555-0100", user.GetProperty("phone_Number").GetString());
            var sameName = await _client.PostAsJsonAsync("/api/users", new { User_Name = "driver3x", Email = "driver3x@example.com", Password = "Passw0rd!", Roles = "User" });
            Assert.Equal(HttpStatusCode.InternalServerError, sameName.StatusCode);
        }

        [Fact]
        public async Task Sets_a_users_status_and_leaves_every_trucks_status_as_it_was()
        {
            var userId = await TestApp.CreateUser(_client, "manager4", "FleetManager");
            await TestApp.CreateTruckId(_client, userId, "ST-4");

            Assert.True(await (await _client.PutAsync($"/api/users/{userId}/status?isActive=false", null)).Content.ReadFromJsonAsync<bool>());
            Assert.False((await _client.GetFromJsonAsync<JsonElement>($"/api/users/{userId}")).GetProperty("user_Status").GetBoolean());
            var trucks = await _client.GetFromJsonAsync<JsonElement>("/api/trucks");
            // Assert.All checks every truck in the list, not only ST-4.
            Assert.All(trucks.EnumerateArray(), t => Assert.True(t.GetProperty("truck_Status").GetBoolean()));
        }
    }
}
