/*
 * Builds the web host: an SQLite-backed EF Core context with ASP.NET Identity on top, scoped
 * checklist, truck, user and email services, and a singleton passcode service. At startup it
 * creates the database if it is missing and serves the Images folder. It then maps minimal API
 * routes under /api, most of which pass route, query and body values straight to a service method
 * and return its result. Only truck creation, user creation, role assignment and passcode sending
 * shape their own HTTP replies.
 */
using BusinessRepository.IServices.IChecklist;
using BusinessRepository.IServices.IEmailNotification;
using BusinessRepository.IServices.ITruck_Details;
using BusinessRepository.IServices.IUserManagement;
using BusinessRepository.IServices.Otp;
using BusinessRepository.Services.Checklist;
using BusinessRepository.Services.EmailNotification;
using BusinessRepository.Services.Otp;
using BusinessRepository.Services.Truck_Detail;
using BusinessRepository.Services.UserManagement;
using DataLayer;
using DataLayer.Models.Authentication.SignUp;
using DataLayer.Models.Authentication.User;
using DataLayer.Models.Email;
using DataLayer.Models.Request.Checklist;
using DataLayer.Models.Request.Truck;
using DataLayer.Models.Request_Class;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);

// The connection string comes from TruckDb in configuration; TestApp overrides it with a temporary
// file for each fixture.
builder.Services.AddDbContext<TruckDbContext>(options => options.UseSqlite(builder.Configuration.GetConnectionString("TruckDb")));
// Identity keeps users and int-keyed roles in TruckDbContext and also registers the default token
// providers.
builder.Services.AddIdentity<ApplicationUser, IdentityRole<int>>()
    .AddEntityFrameworkStores<TruckDbContext>()
    .AddDefaultTokenProviders();
builder.Services.AddScoped<IChecklist_Service, Checklist_Service>();
builder.Services.AddScoped<ITruck_Service, Truck_Service>();
builder.Services.AddScoped<IUser_Management, User_Management>();
// A singleton means one instance, and therefore one in-memory passcode store, serves every
// request. If it were scoped, a passcode made in the sending request would be gone by the time the
// validate request arrives.
builder.Services.AddSingleton<IOTPService, OTPService>();
builder.Services.AddScoped<IEmail_Notification, Email_Notification>();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema and seed rows only when the database doesn't exist yet, and
    // it leaves an existing one alone. The scope is needed because the context is registered as
    // scoped.
    scope.ServiceProvider.GetRequiredService<TruckDbContext>().Database.EnsureCreated();
}

// Truck images are saved under Images by Truck_Service and served from /Images.
var imagesFolder = Directory.CreateDirectory(Path.Combine(Directory.GetCurrentDirectory(), "Images")).FullName;
// CreateDirectory returns the folder even when it already exists, so startup works on both the
// first run and later ones. Files in the folder are served under the /Images URL prefix.
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(imagesFolder), RequestPath = "/Images" });

app.MapGet("/api/checklist", (IChecklist_Service service) => service.GetChecklist());
app.MapPost("/api/checklist/items", (Check_Item item, IChecklist_Service service) => service.GetChecklistItem(item));
app.MapPost("/api/checklist/subitems", (Check_SubItem subItem, IChecklist_Service service) => service.GetChecklist_subItem(subItem));
// isActive isn't part of the route, so it binds from the query string, as in ?isActive=false. The
// tests expect true for a known section and false for an unknown id.
app.MapPut("/api/checklist/{masterId}/status", (int masterId, bool isActive, IChecklist_Service service) => service.UpdateCheckStatus(masterId, isActive));
// The body is a JSON array of answers. The tests expect a reply grouped into entries, each with an
// items array, that holds only the answers of this call.
app.MapPost("/api/checklist/transactions", (List<Checklist_Transaction_DTO> transactions, IChecklist_Service service) => service.Create_CheckTransactions(transactions));
app.MapGet("/api/checklist/transactions/{transactionId}", (int transactionId, IChecklist_Service service) => service.GetChecklistTransactions(transactionId));
// For the given section, the tests expect one group per item, each with a Head and the isChecked
// values of its answers in posted order.
app.MapGet("/api/checklist/transactions/{transactionId}/{masterId}", (int transactionId, int masterId, IChecklist_Service service) => service.GetTransactionTruck(transactionId, masterId));
// The tests expect one row per transaction id for this user and truck, with its entry count, plate
// and user name.
app.MapGet("/api/checklist/summary/{userId}/{truckId}", (int userId, int truckId, IChecklist_Service service) => service.GetTransactionSummaryAsync(userId, truckId));

app.MapGet("/api/trucks", (ITruck_Service service) => service.GetTruckDetails());
app.MapGet("/api/trucks/{truckId}", (int truckId, ITruck_Service service) => service.GetTruckDetailId(truckId));
app.MapPut("/api/trucks/{truckId}/status", (int truckId, bool isActive, ITruck_Service service) => service.UpdateTruckStatus(truckId, isActive));
app.MapGet("/api/users/{userId}/trucks/{truckId}", (int userId, int truckId, ITruck_Service service) => service.GetTruckId(userId, truckId));
app.MapPut("/api/users/{userId}/trucks/{truckId}", (int userId, int truckId, Truck_Update_Request request, ITruck_Service service) => service.GetUpdateTruck(userId, truckId, request));
// Form binding needs [FromForm] on the request type. DisableAntiforgery removes the antiforgery
// requirement that form-bound minimal API endpoints otherwise carry.
app.MapPost("/api/fleetmanager/trucks", async ([FromForm] CreateTruck_Details_Request request, ITruck_Service service) =>
{
    // The service returns a success flag together with the truck. Failure maps to a 400 with no
    // body, which the truck tests get for a user who isn't a fleet manager.
    var (success, truck) = await service.CreateFleetManagerTruckDetail(request);
    return success ? Results.Ok(truck) : Results.BadRequest();
}).DisableAntiforgery();
app.MapGet("/api/fleetmanager/{userId}/trucks", (int userId, ITruck_Service service) => service.GetFleetManagerTruckDetails(userId));
app.MapGet("/api/fleetmanager/{userId}", (int userId, ITruck_Service service) => service.CheckFleetManager(userId));

app.MapPost("/api/users", async (Register_User user, IUser_Management service) =>
{
    var response = await service.CreateUserWithTokenAsync(user);
    // Results.Json passes the StatusCode from the service reply through as the HTTP status, so a
    // failed sign-up returns the code the service chose rather than 200.
    return Results.Json(response, statusCode: response.StatusCode);
});
// roles binds from the query. The account is looked up first, so an unknown id returns 404 without
// calling the service.
app.MapPost("/api/users/{userId}/roles", async (int userId, string roles, UserManager<ApplicationUser> userManager, IUser_Management service) =>
    await userManager.FindByIdAsync(userId.ToString()) is { } user ? Results.Ok(await service.AssignRoleToUserAsync(roles, user)) : Results.NotFound());
app.MapGet("/api/users", (IUser_Management service) => service.Getusermgnt());
app.MapGet("/api/users/{userId}", (int userId, IUser_Management service) => service.GetusermgntId(userId));
// detail is a complex type, so it binds from the JSON body.
app.MapPut("/api/users/{userId}", (int userId, User_Detail_Model detail, IUser_Management service) => service.Updateusermgnt(userId, detail));
app.MapPut("/api/users/{userId}/status", (int userId, bool isActive, IUser_Management service) => service.UpdateUserStatus(userId, isActive));
// Mails a fresh passcode. An unknown user gets a 404 before any passcode is made, so the store
// only gains entries for existing accounts.
app.MapPost("/api/users/{userId}/otp", async (int userId, UserManager<ApplicationUser> userManager, IOTPService otpService, IEmail_Notification email) =>
{
    var user = await userManager.FindByIdAsync(userId.ToString());
    if (user == null)
    {
        return Results.NotFound();
    }
    // A new passcode overwrites any earlier one for this user in the singleton store.
    var otp = await otpService.GenerateOTPAsync(userId);
    // The mail is sent inside the request before the 200 is returned. The address comes from the
    // Identity account, and the body embeds the six-digit code that the OTP test pulls out with a
    // regex.
    email.SendEmail(new Message { To = { user.Email! }, Subject = "Your one-time passcode", Content = $"Your one-time passcode is {otp}." });
    return Results.Ok();
});
// otp binds from the query. The reply is true only when the code matches the one stored for this
// same user, and a true answer removes that code.
app.MapPost("/api/users/{userId}/otp/validate", (int userId, string otp, IOTPService otpService) => otpService.ValidateOTPAsync(userId, otp));

app.Run();
