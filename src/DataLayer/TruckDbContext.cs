/*
 * Puts the int-keyed Identity tables and the checklist and truck tables in one EF Core context,
 * and seeds the three roles and a small checklist. Sections, items and sub-items nest through
 * Chk_Master_Id and Chk_Items_Id, and inspection answers point back at all three ids. At startup
 * Program.cs calls EnsureCreated on this context. When the database is new, that call builds the
 * schema and inserts the seed rows.
 */
using DataLayer.Models.Authentication.User;
using DataLayer.Models.CheckList;
using DataLayer.Models.Truck;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace DataLayer
{
    /// <summary>
    /// Choosing IdentityRole&lt;int&gt; with int as the key type makes user and role ids integers,
    /// which matches ApplicationUser and the int UserId columns of the truck and answer tables.
    /// </summary>
    public class TruckDbContext : IdentityDbContext<ApplicationUser, IdentityRole<int>, int>
    {
        /// <summary>
        /// The options come from AddDbContext in Program.cs, which picks SQLite and the TruckDb
        /// connection string.
        /// </summary>
        public TruckDbContext(DbContextOptions<TruckDbContext> options) : base(options)
        {
        }

        public DbSet<Checklist_Master> Checklist_Master { get; set; }
        public DbSet<Checklist_Items> Checklist_Items { get; set; }
        /// <summary>
        /// By EF Core convention the table takes the DbSet property name, so sub-items are stored
        /// in Checklist_Subitems, not in a table named after the entity.
        /// </summary>
        public DbSet<Checklist_Sub_Items> Checklist_Subitems { get; set; }
        /// <summary>
        /// Answer rows go into a table named after this property, checklist_mas_transaction.
        /// </summary>
        public DbSet<Checklist_Transaction> checklist_mas_transaction { get; set; }
        public DbSet<Truck_Details> Truck_Details { get; set; }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // The base call sets up the keys and tables of the Identity entities, so it must run
            // before the role seed. The roles use fixed ConcurrencyStamp values because HasData
            // rows must come out identical on every model build.
            base.OnModelCreating(builder);

            // The roles the code names, and a small truck inspection checklist.
            builder.Entity<IdentityRole<int>>().HasData(
                new IdentityRole<int> { Id = 1, Name = "Admin", NormalizedName = "ADMIN", ConcurrencyStamp = "1" },
                new IdentityRole<int> { Id = 2, Name = "FleetManager", NormalizedName = "FLEETMANAGER", ConcurrencyStamp = "2" },
                new IdentityRole<int> { Id = 3, Name = "User", NormalizedName = "USER", ConcurrencyStamp = "3" });

            // HasData needs explicit key values. The tests use these ids directly; for example,
            // one test turns section 2 off and checks it through the section list.
            builder.Entity<Checklist_Master>().HasData(
                new Checklist_Master { Chk_Master_Id = 1, Checklist_Master_Value = "Cab", Chk_Master_Status = true },
                new Checklist_Master { Chk_Master_Id = 2, Checklist_Master_Value = "Engine", Chk_Master_Status = true },
                new Checklist_Master { Chk_Master_Id = 3, Checklist_Master_Value = "Tyres and wheels", Chk_Master_Status = true });

            // Each item names its section: items 1 and 2 fall under section 1. That is why the
            // section-detail test reads Lights and then Mirrors for transaction 50 in section 1.
            builder.Entity<Checklist_Items>().HasData(
                new Checklist_Items { Chk_Items_Id = 1, Chk_Master_Id = 1, Checklist_Item = "Lights" },
                new Checklist_Items { Chk_Items_Id = 2, Chk_Master_Id = 1, Checklist_Item = "Mirrors" },
                new Checklist_Items { Chk_Items_Id = 3, Chk_Master_Id = 2, Checklist_Item = "Fluids" },
                new Checklist_Items { Chk_Items_Id = 4, Chk_Master_Id = 2, Checklist_Item = "Belts" },
                new Checklist_Items { Chk_Items_Id = 5, Chk_Master_Id = 3, Checklist_Item = "Tyres" },
                new Checklist_Items { Chk_Items_Id = 6, Chk_Master_Id = 3, Checklist_Item = "Wheels" });

            // Every seeded item has at least one sub-item. Item 1 has sub-items 1 and 2, and item
            // 2 has sub-item 3, which are the combinations the inspection test answers.
            builder.Entity<Checklist_Sub_Items>().HasData(
                new Checklist_Sub_Items { Chk_Subitems_Id = 1, Chk_Items_Id = 1, Sub_HeadItem = "Headlights", Sub_Item = "Low and high beam work" },
                new Checklist_Sub_Items { Chk_Subitems_Id = 2, Chk_Items_Id = 1, Sub_HeadItem = "Brake lights", Sub_Item = "Light up when braking" },
                new Checklist_Sub_Items { Chk_Subitems_Id = 3, Chk_Items_Id = 2, Sub_HeadItem = "Side mirrors", Sub_Item = "Clean, not cracked" },
                new Checklist_Sub_Items { Chk_Subitems_Id = 4, Chk_Items_Id = 3, Sub_HeadItem = "Engine oil", Sub_Item = "Between min and max" },
                new Checklist_Sub_Items { Chk_Subitems_Id = 5, Chk_Items_Id = 3, Sub_HeadItem = "Coolant", Sub_Item = "No leaks" },
                new Checklist_Sub_Items { Chk_Subitems_Id = 6, Chk_Items_Id = 4, Sub_HeadItem = "Fan belt", Sub_Item = "Tight, not frayed" },
                new Checklist_Sub_Items { Chk_Subitems_Id = 7, Chk_Items_Id = 5, Sub_HeadItem = "Tread", Sub_Item = "Depth above the legal minimum" },
                new Checklist_Sub_Items { Chk_Subitems_Id = 8, Chk_Items_Id = 5, Sub_HeadItem = "Pressure", Sub_Item = "As on the door plate" },
                new Checklist_Sub_Items { Chk_Subitems_Id = 9, Chk_Items_Id = 6, Sub_HeadItem = "Wheel nuts", Sub_Item = "None loose or missing" });
        }
    }
}
