/*
 * Declares the asynchronous checklist contract: reading checklist masters, items, sub-items and
 * transactions, summarising transactions for a user and truck pair, setting a master's active
 * flag, and creating transactions from a list of DTOs.
 */
using DataLayer.Models.CheckList;
using DataLayer.Models.Request.Checklist;
using DataLayer.Models.Response;

namespace BusinessRepository.IServices.IChecklist
{
    public interface IChecklist_Service
    {
        Task<IEnumerable<Checklist_Master>>  GetChecklist();
        Task<List<Checklist_Items>> GetChecklistItem(Check_Item check_Item);
        Task<List<Checklist_Sub_Items>> GetChecklist_subItem(Check_SubItem check_SubItem);
        Task<List<Checklist_Transaction>> GetChecklistTransactions(int transactionId);
        Task<List<TransactionSummary>> GetTransactionSummaryAsync(int UserId,int TruckID);
        /// <summary>
        /// Results are typed as plain objects, so callers must know the element shape the
        /// implementation returns before they use the values.
        /// </summary>
        Task<List<Object>> GetTransactionTruck(int transaction_id, int master_id);
        Task<bool> UpdateCheckStatus(int master_id, bool isActive);
        Task<List<Object>> Create_CheckTransactions(List<Checklist_Transaction_DTO> checklist_Transaction);
    }
}
