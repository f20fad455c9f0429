/*
 * Reads and writes checklist data through one Entity Framework Core context: master checklists,
 * their items and sub-items, and transaction rows that record a check result per sub-item for a
 * user and truck. The lookup methods filter one table by a parent or transaction id. The summary
 * and truck views group transaction rows, and the truck view first joins them to master, item and
 * sub-item rows. Create_CheckTransactions saves a batch and then reads back only those new rows to
 * build its reply. Both grouped replies are reshaped into lists of dictionaries with a "Head"
 * entry and an "items" list, so they serialize with fixed key names.
 */
using BusinessRepository.IServices.IChecklist;
using DataLayer;
using DataLayer.Models.CheckList;
using DataLayer.Models.Request.Checklist;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BusinessRepository.Services.Checklist
{
    public class Checklist_Service : IChecklist_Service
    {
        /// <summary>
        /// Every query and save in this class goes through this single injected context.
        /// </summary>
        private readonly TruckDbContext _truckDbContext;

        public Checklist_Service(TruckDbContext truckDbContext)
        {
            _truckDbContext = truckDbContext;
        }

        /// <summary>
        /// Returns every master row, whatever its Chk_Master_Status, since no filter is applied.
        /// </summary>
        public async Task<IEnumerable<Checklist_Master>> GetChecklist()
        {

            return await _truckDbContext.Checklist_Master.ToListAsync();
        }

        public async Task<List<Checklist_Items>> GetChecklistItem(Check_Item check_Item)
        {
            // Yields an empty list when no item belongs to the given master id.
            return await _truckDbContext.Checklist_Items.Where(item => item.Chk_Master_Id == check_Item.MasterId).ToListAsync();
        }

        public async Task<List<Checklist_Transaction>> GetChecklistTransactions(int transactionId)
        {
            // One submitted checklist is stored as many rows that share a Transaction_Id, one per
            // sub-item answered, so all of them are returned here.
            return await _truckDbContext.checklist_mas_transaction.Where(t => t.Transaction_Id == transactionId).ToListAsync();
        }

        public async Task<List<Checklist_Sub_Items>> GetChecklist_subItem(Check_SubItem check_SubItem)
        {
            return await _truckDbContext.Checklist_Subitems.Where(item => item.Chk_Items_Id == check_SubItem.ItemId).ToListAsync();
        }

        /// <summary>
        /// Rows are grouped on both Transaction_Id and Trans_CreatedOn, so one id saved with two
        /// timestamps gives two summaries. Count is the number of rows in the group; for example,
        /// 12 rows with id 5 and one timestamp give one summary with Count 12. Plate and user
        /// fields come from the first row's navigations, and the filter makes all rows in a group
        /// share one user and truck.
        /// </summary>
        public async Task<List<TransactionSummary>> GetTransactionSummaryAsync(int UserId,int TruckID)
        {
            // Fetch transactions and group them by transaction_id + createdAt
            return await _truckDbContext.checklist_mas_transaction
                .Where(t => t.UserId== UserId  && t.TruckId == TruckID)
                .GroupBy(t => new { t.Transaction_Id, t.Trans_CreatedOn }) // Dynamically group by transaction_id and createdAt
                .Select(g => new TransactionSummary
                {
                    TransactionId = g.Key.Transaction_Id,
                    Count = g.Count(),
                    License_Plate= g.FirstOrDefault().Truck.License_Plate,
                    CompanyName= g.FirstOrDefault().ApplicationUser.CompanyName,
                    Username= g.FirstOrDefault().ApplicationUser.UserName

                })
                .ToListAsync();
        }

        /// <summary>
        /// FindAsync looks among tracked entities before querying, and returns null when no row has
        /// this key, giving false. Only the status is changed; true is returned even if the value
        /// was already the same.
        /// </summary>
        public async Task<bool> UpdateCheckStatus(int master_id, bool isActive)
        {
            var checklist_Master = await _truckDbContext.Checklist_Master.FindAsync(master_id);
            if (checklist_Master == null)
            {
                return false;
            }

            checklist_Master.Chk_Master_Status = isActive; 
            await _truckDbContext.SaveChangesAsync();

            return true;
        }

        public async Task<List<object>> GetTransactionTruck(int transaction_id, int master_id)
        {
            
            // Inner joins drop any transaction row whose master, item or sub-item id has no match.
            // The filter on transaction and master id runs after projection. Grouping yields one
            // group per check item, ordered by item id, and each group's nested list holds that
            // item's sub-item answers.
            var result = await _truckDbContext.checklist_mas_transaction
      .Join(_truckDbContext.Checklist_Master, // Join CheckList_Transaction with CheckList_master
          transaction => transaction.Chk_Master_Id, // Key from CheckList_Transaction
          master => master.Chk_Master_Id, // Key from CheckList_master
          (transaction, master) => new { transaction, master }) // Tuple of joined entities
      .Join(_truckDbContext.Checklist_Items, // Join with the third table
          join1 => join1.transaction.Chk_Items_Id, // Key from CheckList_Transaction
          item => item.Chk_Items_Id, // Key from CheckList_Items
          (join1, item) => new { join1.transaction, join1.master, item }) // Add the third table to the result
       .Join(_truckDbContext.Checklist_Subitems, // Join with the fourth table
          join2 => join2.transaction.Chk_Subitems_Id, // Key from CheckList_Transaction
          subItem => subItem.Chk_Subitems_Id, // Key from CheckList_Subitems
          (join2, subItem) => new { join2.transaction, join2.master, join2.item, subItem }) // Add the fourth table to the result

      .Select(x => new // Project the result into a custom shape
      {
          MasterId = x.master.Chk_Master_Id,
          MasterItem = x.master.Checklist_Master_Value,
          CheckItem = x.item.Checklist_Item,
          SubHeadItem = x.subItem.Sub_HeadItem,
          SubItem = x.subItem.Sub_Item,
          TransactionsId = x.transaction.Transaction_Id,
          IsChecked = x.transaction.Chk_Status,
          TruckId = x.transaction.TruckId,
          CheckItemID = x.transaction.Chk_Items_Id
      })
        .Where(x => x.TransactionsId == transaction_id && x.MasterId == master_id)
      .GroupBy(g => new { g.MasterId, g.MasterItem, g.TransactionsId, g.TruckId, g.CheckItem, g.CheckItemID })
      .OrderBy(g => g.Key.CheckItemID)
      .Select(g => new
      {
          master_id = g.Key.MasterId,
          masteritem = g.Key.MasterItem,
          checkitem = g.Key.CheckItem,
          checkitemid= g.Key.CheckItemID,
          items = g.Select(x => new // Nested items
          {
              Check_Item = x.CheckItem,
              sub_HeadItem = x.SubHeadItem,
              sub_Item = x.SubItem,
              isChecked = x.IsChecked
          }).ToList(),
          transactionsid= g.Key.TransactionsId,
          truckid = g.Key.TruckId,
      })
      .ToListAsync();
            // Only the item text and the nested entries reach the reply; the ids and truck id
            // computed above are not copied.
            List<object> response = new List<object>();

            foreach (var item in result)
            {
                // Here "Head" holds the check item text, unlike Create_CheckTransactions, where it
                // holds a master id.
                var temp_item = new Dictionary<string, Object>
                {
                    { "Head", item.checkitem  }, // Group Key (CheckItem)
                };

                var nested_item = new List<Object>();
                foreach (var nestedItem in item.items)
                {
                    var temp = new Dictionary<string, Object>
                    {
                       { "sub_HeadItem", nestedItem.sub_HeadItem},
                        { "sub_Item", nestedItem.sub_Item},
                        { "isChecked", nestedItem.isChecked}
                    };
                    nested_item.Add(temp);
                }

                temp_item.Add("items", nested_item);

                response.Add(temp_item);
            }
            return response;
        }

        /// <summary>
        /// Each DTO becomes one row with no validation or duplicate check, so repeated DTOs are
        /// stored as repeated rows.
        /// </summary>
        public async Task<List<object>> Create_CheckTransactions(List<Checklist_Transaction_DTO> checklist_Transactions)
        {
            try
            {
                // Insert data into the checklist_transactions table
                var added = new List<Checklist_Transaction>();
                foreach (var transaction in checklist_Transactions)
                {
                    var dbTransaction = new Checklist_Transaction
                    {
                        UserId = transaction.UserId,
                        TruckId = transaction.TruckId,
                        Transaction_Id = transaction.Transaction_Id,
                        Chk_Master_Id = transaction.Chk_Master_Id,
                        Chk_Items_Id = transaction.Chk_Items_Id,
                        Chk_Subitems_Id = transaction.Chk_Subitems_Id,
                        Chk_Status = transaction.Chk_Status,
                        Chk_Comments = transaction.Chk_Comments,
                        Trans_CreatedOn = transaction.Trans_CreatedOn,
                        Trans_CreatedBy = transaction.Trans_CreatedBy
                    };
                    _truckDbContext.checklist_mas_transaction.Add(dbTransaction);
                    // Entities are kept so their database-generated Id values, filled in by the
                    // save below, can be read back.
                    added.Add(dbTransaction);
                }

                // The whole batch is saved in one call, and this is where the new Id values are
                // assigned.
                await _truckDbContext.SaveChangesAsync();

                // The summary is built over the rows added in this call only.
                var addedIds = added.Select(t => t.Id).ToList();
                // Contains is translated to an IN list, which limits the summary to this batch. An
                // empty input saves nothing and yields an empty response. Groups are per master
                // and item, so two items under one master give two entries with the same Head: for
                // example, 3 rows for master 1 and item 4 plus 2 rows for master 1 and item 7 give
                // two entries headed 1, holding 3 and 2 nested entries.
                var result = await _truckDbContext.checklist_mas_transaction
                    .Where(t => addedIds.Contains(t.Id))
                    .GroupBy(g => new { g.Chk_Master_Id, g.Chk_Items_Id })
                    .OrderBy(g => g.Key.Chk_Master_Id)
                    .Select(g => new
                    {
                        master_id = g.Key.Chk_Master_Id,
                        items = g.Select(x => new
                        {
                            Sub_ItemId = x.Chk_Subitems_Id,
                            Check_Status = x.Chk_Status,
                            Check_Comments = x.Chk_Comments
                        }).ToList()
                    })
                    .ToListAsync();
                List<object> response = new List<object>();

                foreach (var item in result)
                {
                    // "Head" is the master id, because the item id used in grouping is not carried
                    // into the projection.
                    var temp_item = new Dictionary<string, Object>
                {
                    { "Head", item.master_id },
                };

                    var nested_item = new List<Object>();
                    foreach (var nestedItem in item.items)
                    {
                        var temp = new Dictionary<string, Object>
                    {
                       { "sub_itemid", nestedItem.Sub_ItemId},
                        { "check_status", nestedItem.Check_Status},
                        { "check_comments", nestedItem.Check_Comments}
                    };
                        nested_item.Add(temp);
                    }

                    temp_item.Add("items", nested_item);

                    response.Add(temp_item);
                }
                return response;
            }
            catch (Exception ex)
            {
                // Handle any other exceptions
                Console.WriteLine($"Error creating checklist transactions: {ex.Message}");
                // A bare throw rethrows the same exception with its stack trace, after its message
                // is written to the console.
                throw;
            }
        }
    }
}
