/*
 * Drives the checklist routes over HTTP against a TestApp whose SQLite file is shared by every
 * test in this class, relying on the seeded sections, items and sub-items. The tests cover reads
 * at each level, turning a section off, and posting an inspection. The posted inspection is then
 * read back by transaction id, as a summary and per section. Tests that write data use their own
 * user names, plates and transaction ids, so they don't see each other's rows.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace TruckInspection.Tests
{
    public class ChecklistTests : IClassFixture<TestApp>
    {
        private readonly HttpClient _client;

        public ChecklistTests(TestApp app)
        {
            _client = app.CreateClient();
        }

        /// <summary>
        /// Builds one answer as an anonymous object whose property names match
        /// Checklist_Transaction_DTO, so it binds on the server. The comment carries the user id,
        /// which lets a reply entry be traced to its sender.
        /// </summary>
        private static object Entry(int userId, int truckId, int transactionId, int masterId, int itemId, int subItemId, bool status) => new
        {
            UserId = userId,
            TruckId = truckId,
            Transaction_Id = transactionId,
            Chk_Master_Id = masterId,
            Chk_Items_Id = itemId,
            Chk_Subitems_Id = subItemId,
            Chk_Status = status,
            Chk_Comments = $"user {userId}",
            Trans_CreatedOn = new DateTime(2026, 12, 1, 8, 0, 0)
        };

        [Fact]
        public async Task Reads_the_sections_the_items_of_one_section_and_the_sub_items_of_one_item()
        {
            var sections = await _client.GetFromJsonAsync<JsonElement>("/api/checklist");
            // Server replies use camel-cased JSON names, so Chk_Master_Id is read as
            // chk_Master_Id.
            Assert.Contains(sections.EnumerateArray(), s => s.GetProperty("chk_Master_Id").GetInt32() == 1);

            var items = await TestApp.Json(await _client.PostAsJsonAsync("/api/checklist/items", new { MasterId = 1 }));
            Assert.NotEmpty(items.EnumerateArray());
            // Every item returned for section 1 must belong to section 1, so the filter lets
            // nothing else through.
            Assert.All(items.EnumerateArray(), i => Assert.Equal(1, i.GetProperty("chk_Master_Id").GetInt32()));

            var subItems = await TestApp.Json(await _client.PostAsJsonAsync("/api/checklist/subitems", new { ItemId = 1 }));
            Assert.NotEmpty(subItems.EnumerateArray());
            Assert.All(subItems.EnumerateArray(), s => Assert.Equal(1, s.GetProperty("chk_Items_Id").GetInt32()));

            // Section 999 doesn't exist, and the reply is an empty array rather than an error.
            var none = await TestApp.Json(await _client.PostAsJsonAsync("/api/checklist/items", new { MasterId = 999 }));
            Assert.Empty(none.EnumerateArray());
        }

        [Fact]
        public async Task Sets_a_sections_status_and_answers_false_for_an_unknown_section()
        {
            // Section 2 is seeded active. The call returns true, and the section list then shows
            // section 2 as inactive.
            Assert.True(await (await _client.PutAsync("/api/checklist/2/status?isActive=false", null)).Content.ReadFromJsonAsync<bool>());
            var sections = await _client.GetFromJsonAsync<JsonElement>("/api/checklist");
            Assert.False(sections.EnumerateArray().Single(s => s.GetProperty("chk_Master_Id").GetInt32() == 2).GetProperty("chk_Master_Status").GetBoolean());

            // An unknown section id gets false, not an error status.
            Assert.False(await (await _client.PutAsync("/api/checklist/999/status?isActive=false", null)).Content.ReadFromJsonAsync<bool>());
        }

        [Fact]
        public async Task Records_an_inspection_and_reads_back_its_entries_summary_and_section_detail()
        {
            // The FleetManager role is needed because truck creation refuses plain users, as the
            // truck tests show.
            var userId = await TestApp.CreateUser(_client, "inspector", "FleetManager");
            var truckId = await TestApp.CreateTruckId(_client, userId, "INS-100");
            // Three answers under transaction 50, all in section 1. Two are for item 1 (sub-item 1
            // passing, sub-item 2 failing) and one is for item 2 (sub-item 3 passing).
            var entries = new[]
            {
                Entry(userId, truckId, 50, 1, 1, 1, true),
                Entry(userId, truckId, 50, 1, 1, 2, false),
                Entry(userId, truckId, 50, 1, 2, 3, true)
            };

            var reply = await TestApp.Json(await _client.PostAsJsonAsync("/api/checklist/transactions", entries));
            // The reply is grouped, and summing the items arrays across the groups gives back all
            // three answers.
            Assert.Equal(3, reply.EnumerateArray().Sum(g => g.GetProperty("items").GetArrayLength()));

            var stored = await _client.GetFromJsonAsync<JsonElement>("/api/checklist/transactions/50");
            Assert.Equal(3, stored.GetArrayLength());

            // Single() checks that this user and truck have exactly one transaction; the count of
            // 3 is the number of rows stored under id 50.
            var summary = (await _client.GetFromJsonAsync<JsonElement>($"/api/checklist/summary/{userId}/{truckId}")).EnumerateArray().Single();
            Assert.Equal(50, summary.GetProperty("transactionId").GetInt32());
            Assert.Equal(3, summary.GetProperty("count").GetInt32());
            Assert.Equal("INS-100", summary.GetProperty("license_Plate").GetString());
            Assert.Equal("inspector", summary.GetProperty("username").GetString());

            // Groups follow item order, Lights then Mirrors, and the Lights answers keep their
            // posted order: true, then false.
            var detail = await _client.GetFromJsonAsync<JsonElement>("/api/checklist/transactions/50/1");
            Assert.Equal(new[] { "Lights", "Mirrors" }, detail.EnumerateArray().Select(g => g.GetProperty("Head").GetString()));
            Assert.Equal(new[] { true, false }, detail[0].GetProperty("items").EnumerateArray().Select(i => i.GetProperty("isChecked").GetBoolean()));
        }

        /// <summary>
        /// A first inspection is stored before the second one is posted. The reply to the second
        /// post must contain only its own single answer.
        /// </summary>
        [Fact]
        public async Task The_reply_to_an_inspection_holds_only_the_entries_of_that_call()
        {
            var first = await TestApp.CreateUser(_client, "inspector1", "FleetManager");
            var second = await TestApp.CreateUser(_client, "inspector2", "FleetManager");
            // The ids form a consistent chain from the seed: item 3 lies under section 2 and has
            // sub-item 4. The same holds for item 5 under section 3 with sub-item 8 below.
            await _client.PostAsJsonAsync("/api/checklist/transactions", new[] { Entry(first, await TestApp.CreateTruckId(_client, first, "INS-1"), 60, 2, 3, 4, true) });

            var secondTruck = await TestApp.CreateTruckId(_client, second, "INS-2");
            var reply = await TestApp.Json(await _client.PostAsJsonAsync("/api/checklist/transactions", new[] { Entry(second, secondTruck, 61, 3, 5, 8, false) }));
            // Single() fails if the reply carried the row from the earlier post, and the comment
            // confirms that the one entry came from the second user.
            var entry = reply.EnumerateArray().SelectMany(g => g.GetProperty("items").EnumerateArray()).Single();
            Assert.Equal($"user {second}", entry.GetProperty("check_comments").GetString());
        }
    }
}
