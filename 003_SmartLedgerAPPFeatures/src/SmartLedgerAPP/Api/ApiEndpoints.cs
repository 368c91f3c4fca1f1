/*
 * Central table of relative HTTP route strings for the back-end API, grouped by resource. Most
 * groups share the same Create, GetAll, getAllPaginated, GetById, Update and Delete set. Each
 * entry is a get-only static property with an initializer, fixed once the type initializes, and
 * read through the type name, for example ApiEndpoints.Login. None of the values starts with a
 * slash, and ids and query strings are not part of them.
 */
namespace SmartLedgerAPP.Api;

/// <summary>
/// The class is not marked static, yet every member is, so instances add nothing.
/// </summary>
public class ApiEndpoints
{
    /// <summary>
    /// Auth routes keep the exact casing written here; ResetforgotPassword is the ForgotPassword
    /// path with Reset prepended and the lower-case f kept.
    /// </summary>
    public static string Login { get; } = "api/auth/login";
    public static string RefreshToken { get; } = "api/auth/refresh";
    public static string Logout { get; } = "api/auth/logout";
    public static string ForgotPassword { get; } = "api/auth/forgotPassword";
    public static string ResetForgotPassword { get; } = "api/auth/ResetforgotPassword";
    public static string ResetLoginPassword { get; } = "api/auth/ResetLoginPassword";
    /// <summary>
    /// ReadToken points at the validate action, so search by property name rather than by path
    /// text.
    /// </summary>
    public static string ReadToken { get; } = "api/auth/validate";
    /// <summary>
    /// Profile routes sit under UserProfile; UserProfileImage is a separate path from
    /// UploadUserProfileImage and from UpdateUserProfile.
    /// </summary>
    public static string GetUserProfile { get; } = "api/UserProfile/GetProfile";
    public static string UpdateUserProfile { get; } = "api/UserProfile/UpdateProfile";
    public static string UploadUserProfileImage { get; } = "api/UserProfile/UploadProfileImage";
    public static string UserProfileImage { get; } = "api/UserProfile/ProfileImage";
    public static string UpdateUserPassword { get; } = "api/UserProfile/UpdatePassword";

    /// <summary>
    /// Shared helpers: the serial tracker's next-code route and the Nrc lookup and townships
    /// routes, each under its own controller.
    /// </summary>
    public static string SerialGetNextCode { get; } = "api/serialtracker/GetNextCode";
    public static string GetNrcLookup { get; } = "api/Nrc/lookup";
    public static string GetNrcTownships { get; } = "api/Nrc/townships";

    /// <summary>
    /// Category is the only group with both a GetNextCode and a GetDropdownListByType route, and
    /// its segment is all lower-case.
    /// </summary>
    public static string CategoryGetNextCode { get; } = "api/category/GetNextCode";
    public static string CreateCategory { get; } = "api/category/create";
    public static string GetAllCategories { get; } = "api/category/getAll";
    public static string GetCategoriesByType { get; } = "api/category/GetDropdownListByType";
    public static string GetCategoriesPaginated { get; } = "api/category/getAllPaginated";
    public static string GetCategoryById { get; } = "api/category/getById";
    public static string UpdateCategory { get; } = "api/category/update";
    public static string DeleteCategory { get; } = "api/category/delete";

    /// <summary>
    /// Position has only the six basic routes, with no next-code, lookup or dropdown entry.
    /// </summary>
    public static string CreatePosition { get; } = "api/position/create";
    public static string GetAllPositions { get; } = "api/position/getAll";
    public static string GetPositionsPaginated { get; } = "api/position/getAllPaginated";
    public static string GetPositionById { get; } = "api/position/getById";
    public static string UpdatePosition { get; } = "api/position/update";
    public static string DeletePosition { get; } = "api/position/delete";

    /// <summary>
    /// ExchangeRate capitalises every action except getAllPaginated, which is lower-case here as in
    /// most groups.
    /// </summary>
    public static string CreateExchangeRate { get; } = "api/ExchangeRate/Create";
    public static string GetAllExchangeRates { get; } = "api/ExchangeRate/GetAll";
    public static string GetExchangeRatesPaginated { get; } = "api/ExchangeRate/getAllPaginated";
    public static string GetExchangeRateById { get; } = "api/ExchangeRate/GetById";
    public static string UpdateExchangeRate { get; } = "api/ExchangeRate/Update";
    public static string DeleteExchangeRate { get; } = "api/ExchangeRate/Delete";

    /// <summary>
    /// Raw material segments and actions are all lower-case apart from GetNextCode.
    /// </summary>
    public static string RawMaterialGetNextCode { get; } = "api/rawmaterial/GetNextCode";
    public static string CreateRawMaterial { get; } = "api/rawmaterial/create";
    public static string GetAllRawMaterials { get; } = "api/rawmaterial/getAll";
    public static string GetRawMaterialsPaginated { get; } = "api/rawmaterial/getAllPaginated";
    public static string GetRawMaterialById { get; } = "api/rawmaterial/getById";
    public static string UpdateRawMaterial { get; } = "api/rawmaterial/update";
    public static string DeleteRawMaterial { get; } = "api/rawmaterial/delete";

    /// <summary>
    /// TownshipList is its own controller, separate from the Nrc townships route above.
    /// </summary>
    public static string CreateTownshipList { get; } = "api/TownshipList/Create";
    public static string GetAllTownshipLists { get; } = "api/TownshipList/GetAll";
    public static string GetTownshipListsPaginated { get; } = "api/TownshipList/getAllPaginated";
    public static string GetTownshipListById { get; } = "api/TownshipList/GetById";
    public static string UpdateTownshipList { get; } = "api/TownshipList/Update";
    public static string DeleteTownshipList { get; } = "api/TownshipList/Delete";

    /// <summary>
    /// Purified water products add a lookup route beside the standard six.
    /// </summary>
    public static string CreatePurifiedWaterProduct { get; } = "api/PurifiedWaterProduct/Create";
    public static string GetAllPurifiedWaterProducts { get; } = "api/PurifiedWaterProduct/GetAll";
    public static string GetPurifiedWaterProductsPaginated { get; } = "api/PurifiedWaterProduct/getAllPaginated";
    public static string GetPurifiedWaterProductById { get; } = "api/PurifiedWaterProduct/GetById";
    public static string UpdatePurifiedWaterProduct { get; } = "api/PurifiedWaterProduct/Update";
    public static string DeletePurifiedWaterProduct { get; } = "api/PurifiedWaterProduct/Delete";
    public static string GetPurifiedWaterProductLookup { get; } = "api/PurifiedWaterProduct/lookup";

    /// <summary>
    /// Product units have both a lookup route and GetDropdownListByType, the same action name the
    /// category group uses.
    /// </summary>
    public static string CreateProductUnit { get; } = "api/ProductUnits/Create";
    public static string GetAllProductUnits { get; } = "api/ProductUnits/GetAll";
    public static string GetProductUnitsPaginated { get; } = "api/ProductUnits/getAllPaginated";
    public static string GetProductUnitById { get; } = "api/ProductUnits/GetById";
    public static string UpdateProductUnit { get; } = "api/ProductUnits/Update";
    public static string DeleteProductUnit { get; } = "api/ProductUnits/Delete";
    public static string GetProductUnitLookup { get; } = "api/ProductUnits/lookup";
    public static string GetProductUnitsByType { get; } = "api/ProductUnits/GetDropdownListByType";

    /// <summary>
    /// Pricing terms have the standard six routes only.
    /// </summary>
    public static string CreatePricingTerm { get; } = "api/PricingTerm/Create";
    public static string GetAllPricingTerms { get; } = "api/PricingTerm/GetAll";
    public static string GetPricingTermsPaginated { get; } = "api/PricingTerm/getAllPaginated";
    public static string GetPricingTermById { get; } = "api/PricingTerm/GetById";
    public static string UpdatePricingTerm { get; } = "api/PricingTerm/Update";
    public static string DeletePricingTerm { get; } = "api/PricingTerm/Delete";

    /// <summary>
    /// Attendance bonus settings define no paginated route; GetAll is their only list path.
    /// </summary>
    public static string CreateAttendanceBonusSetting { get; } = "api/AttendanceBonusSetting/Create";
    public static string UpdateAttendanceBonusSetting { get; } = "api/AttendanceBonusSetting/Update";
    public static string GetAttendanceBonusSettingById { get; } = "api/AttendanceBonusSetting/GetById";
    public static string GetAllAttendanceBonusSettings { get; } = "api/AttendanceBonusSetting/GetAll";
    public static string DeleteAttendanceBonusSetting { get; } = "api/AttendanceBonusSetting/Delete";

    /// <summary>
    /// The staff lookup is served by a StaffLookup controller, while every other staff route uses
    /// Staff.
    /// </summary>
    public static string GetStaffLookup { get; } = "api/StaffLookup/lookup";
    public static string CreateStaff { get; } = "api/Staff/Create";
    public static string GetAllStaff { get; } = "api/Staff/GetAll";
    public static string GetStaffPaginated { get; } = "api/Staff/getAllPaginated";
    public static string GetStaffById { get; } = "api/Staff/GetById";
    public static string UpdateStaff { get; } = "api/Staff/Update";
    public static string DeleteStaff { get; } = "api/Staff/Delete";

    /// <summary>
    /// Job history has both Update and Correct as separate routes, plus a per-staff summaries read.
    /// </summary>
    public static string CreateStaffJobHistory { get; } = "api/StaffJobHistory/Create";
    public static string GetAllStaffJobHistories { get; } = "api/StaffJobHistory/GetAll";
    public static string GetStaffJobHistoriesPaginated { get; } = "api/StaffJobHistory/getAllPaginated";
    public static string GetStaffJobHistoryById { get; } = "api/StaffJobHistory/GetById";
    public static string UpdateStaffJobHistory { get; } = "api/StaffJobHistory/Update";
    public static string CorrectStaffJobHistory { get; } = "api/StaffJobHistory/Correct";
    public static string DeleteStaffJobHistory { get; } = "api/StaffJobHistory/Delete";
    public static string GetStaffJobHistoryStaffSummaries { get; } = "api/StaffJobHistory/GetStaffSummaries";

    /// <summary>
    /// Salary advances can be read by advance id or by staff id, and repayment changes have their
    /// own route apart from Update.
    /// </summary>
    public static string CreateStaffSalaryAdvance { get; } = "api/StaffSalaryAdvance/Create";
    public static string GetAllStaffSalaryAdvances { get; } = "api/StaffSalaryAdvance/GetAll";
    public static string GetStaffSalaryAdvancesPaginated { get; } = "api/StaffSalaryAdvance/getAllPaginated";
    public static string GetStaffSalaryAdvanceById { get; } = "api/StaffSalaryAdvance/GetById";
    public static string GetStaffSalaryAdvanceByStaffId { get; } = "api/StaffSalaryAdvance/GetByStaffId";
    public static string UpdateStaffSalaryAdvance { get; } = "api/StaffSalaryAdvance/Update";
    public static string UpdateStaffSalaryAdvanceRepayment { get; } = "api/StaffSalaryAdvance/UpdateRepayment";
    public static string DeleteStaffSalaryAdvance { get; } = "api/StaffSalaryAdvance/Delete";

    /// <summary>
    /// Attendance has no create, update or delete routes; Mark is its only write, and reads are the
    /// weekly grid, monthly payroll and per-staff detail.
    /// </summary>
    public static string GetStaffAttendanceWeeklyGrid { get; } = "api/StaffAttendance/GetWeeklyGrid";
    public static string GetStaffAttendanceMonthlyPayroll { get; } = "api/StaffAttendance/GetMonthlyPayroll";
    public static string MarkStaffAttendance { get; } = "api/StaffAttendance/Mark";
    public static string GetStaffAttendanceDetail { get; } = "api/StaffAttendance/GetStaffDetail";

    /// <summary>
    /// Benefit and deduction entries have no GetById or paginated route; reads go through lines,
    /// staff summaries and totals, and SettleStaff is a separate action.
    /// </summary>
    public static string CreateStaffBenefitDeduction { get; } = "api/StaffBenefitDeduction/Create";
    public static string UpdateStaffBenefitDeduction { get; } = "api/StaffBenefitDeduction/Update";
    public static string DeleteStaffBenefitDeduction { get; } = "api/StaffBenefitDeduction/Delete";
    public static string GetStaffBenefitDeductionLines { get; } = "api/StaffBenefitDeduction/GetLines";
    public static string GetStaffBenefitDeductionStaffSummaries { get; } = "api/StaffBenefitDeduction/GetStaffSummaries";
    public static string GetStaffBenefitDeductionTotals { get; } = "api/StaffBenefitDeduction/GetTotals";
    public static string SettleStaffBenefitDeduction { get; } = "api/StaffBenefitDeduction/SettleStaff";

    /// <summary>
    /// Raw-material stock balances have no create, update or delete; RecordDamage and Rebuild are
    /// their only writes, and GetLedger is a separate read.
    /// </summary>
    public static string GetAllRmStockBalances { get; } = "api/RmStockBalance/GetAll";
    public static string GetRmStockBalancesPaginated { get; } = "api/RmStockBalance/getAllPaginated";
    public static string RecordRmManualDamage { get; } = "api/RmStockBalance/RecordDamage";
    public static string GetRmStockLedger { get; } = "api/RmStockBalance/GetLedger";
    public static string RebuildRmStockBalances { get; } = "api/RmStockBalance/Rebuild";

    /// <summary>
    /// Product stock balances have the same list and damage routes as raw materials, but no ledger
    /// or rebuild route.
    /// </summary>
    public static string GetAllProductStockBalances { get; } = "api/ProductStockBalance/GetAll";
    public static string GetProductStockBalancesPaginated { get; } = "api/ProductStockBalance/getAllPaginated";
    public static string RecordProductManualDamage { get; } = "api/ProductStockBalance/RecordDamage";

    /// <summary>
    /// Suppliers and, below, agent setups each have the standard six routes.
    /// </summary>
    public static string CreateSupplier { get; } = "api/Supplier/Create";
    public static string GetAllSuppliers { get; } = "api/Supplier/GetAll";
    public static string GetSuppliersPaginated { get; } = "api/Supplier/getAllPaginated";
    public static string GetSupplierById { get; } = "api/Supplier/GetById";
    public static string UpdateSupplier { get; } = "api/Supplier/Update";
    public static string DeleteSupplier { get; } = "api/Supplier/Delete";

    public static string CreateAgentSetup { get; } = "api/AgentSetup/Create";
    public static string GetAllAgentSetups { get; } = "api/AgentSetup/GetAll";
    public static string GetAgentSetupsPaginated { get; } = "api/AgentSetup/getAllPaginated";
    public static string GetAgentSetupById { get; } = "api/AgentSetup/GetById";
    public static string UpdateAgentSetup { get; } = "api/AgentSetup/Update";
    public static string DeleteAgentSetup { get; } = "api/AgentSetup/Delete";

    /// <summary>
    /// Purchases define no GetAll; receipts use the RmPurchaseReceipt controller with only a
    /// summary route and a create route.
    /// </summary>
    public static string CreateRmPurchase { get; } = "api/RmPurchase/Create";
    public static string GetRmPurchasesPaginated { get; } = "api/RmPurchase/getAllPaginated";
    public static string GetRmPurchaseById { get; } = "api/RmPurchase/GetById";
    public static string UpdateRmPurchase { get; } = "api/RmPurchase/Update";
    public static string DeleteRmPurchase { get; } = "api/RmPurchase/Delete";
    public static string GetRmPurchaseReceiptSummary { get; } = "api/RmPurchaseReceipt/GetSummary";
    public static string CreateRmPurchaseReceipt { get; } = "api/RmPurchaseReceipt/Create";
    /// <summary>
    /// Sale invoices and expense records follow with no blank line between groups, and neither
    /// defines a GetAll route.
    /// </summary>
    public static string CreateSaleInvoice { get; } = "api/SaleInvoice/Create";
    public static string GetSaleInvoicesPaginated { get; } = "api/SaleInvoice/getAllPaginated";
    public static string GetSaleInvoiceById { get; } = "api/SaleInvoice/GetById";
    public static string UpdateSaleInvoice { get; } = "api/SaleInvoice/Update";
    public static string DeleteSaleInvoice { get; } = "api/SaleInvoice/Delete";
    public static string CreateExpenseRecord { get; } = "api/ExpenseRecord/Create";
    public static string GetExpenseRecordsPaginated { get; } = "api/ExpenseRecord/getAllPaginated";
    public static string GetExpenseRecordById { get; } = "api/ExpenseRecord/GetById";
    public static string UpdateExpenseRecord { get; } = "api/ExpenseRecord/Update";
    public static string DeleteExpenseRecord { get; } = "api/ExpenseRecord/Delete";

    /// <summary>
    /// Raw-material issues add GetCurrentStock to the standard six.
    /// </summary>
    public static string CreateRawMaterialIssue { get; } = "api/RawMaterialIssue/Create";
    public static string GetAllRawMaterialIssues { get; } = "api/RawMaterialIssue/GetAll";
    public static string GetRawMaterialIssuesPaginated { get; } = "api/RawMaterialIssue/getAllPaginated";
    public static string GetRawMaterialIssueById { get; } = "api/RawMaterialIssue/GetById";
    public static string UpdateRawMaterialIssue { get; } = "api/RawMaterialIssue/Update";
    public static string DeleteRawMaterialIssue { get; } = "api/RawMaterialIssue/Delete";
    public static string GetRawMaterialIssueCurrentStock { get; } = "api/RawMaterialIssue/GetCurrentStock";

    /// <summary>
    /// Finished goods production defines no Delete route; consumptions and available raw-material
    /// issues are extra reads.
    /// </summary>
    public static string CreateFinishedGoodsProduction { get; } = "api/FinishedGoodsProduction/Create";
    public static string UpdateFinishedGoodsProduction { get; } = "api/FinishedGoodsProduction/Update";
    public static string GetAllFinishedGoodsProductions { get; } = "api/FinishedGoodsProduction/GetAll";
    public static string GetFinishedGoodsProductionsPaginated { get; } = "api/FinishedGoodsProduction/getAllPaginated";
    public static string GetFinishedGoodsProductionById { get; } = "api/FinishedGoodsProduction/GetById";
    public static string GetFinishedGoodsProductionConsumptions { get; } = "api/FinishedGoodsProduction/GetConsumptions";
    public static string GetAvailableFinishedGoodsProductionRawMaterialIssues { get; } = "api/FinishedGoodsProduction/GetAvailableRawMaterialIssues";

    /// <summary>
    /// Adjustments add a purchase-receipt lookup and separate routes to create and list
    /// replacements.
    /// </summary>
    public static string CreateRmAdjustment { get; } = "api/RmAdjustment/Create";
    public static string GetAllRmAdjustments { get; } = "api/RmAdjustment/GetAll";
    public static string GetRmAdjustmentsPaginated { get; } = "api/RmAdjustment/getAllPaginated";
    public static string GetRmAdjustmentById { get; } = "api/RmAdjustment/GetById";
    public static string UpdateRmAdjustment { get; } = "api/RmAdjustment/Update";
    public static string DeleteRmAdjustment { get; } = "api/RmAdjustment/Delete";
    public static string GetRmAdjustmentPurchaseReceiptLookup { get; } = "api/RmAdjustment/GetPurchaseReceiptLookup";
    public static string CreateRmAdjustmentReplacement { get; } = "api/RmAdjustment/CreateReplacement";
    public static string GetRmAdjustmentReplacements { get; } = "api/RmAdjustment/GetReplacements";

    /// <summary>
    /// Salary payout spells its paginated action GetAllPaginated with a capital G, unlike the other
    /// groups, and keeps Calculate and CalculateAll as separate routes.
    /// </summary>
    public static string GetSalaryPayoutListPaginated { get; } = "api/SalaryPayout/GetAllPaginated";
    public static string GetSalaryPayoutDetail { get; } = "api/SalaryPayout/GetDetail";
    public static string CalculateSalaryPayout { get; } = "api/SalaryPayout/Calculate";
    public static string CalculateAllSalaryPayout { get; } = "api/SalaryPayout/CalculateAll";
    public static string PayOutSalaryPayout { get; } = "api/SalaryPayout/PayOut";

    /// <summary>
    /// Accounts receivable has the standard six routes.
    /// </summary>
    public static string CreateAccountsReceivable { get; } = "api/AccountsReceivable/Create";
    public static string GetAllAccountsReceivables { get; } = "api/AccountsReceivable/GetAll";
    public static string GetAccountsReceivablesPaginated { get; } = "api/AccountsReceivable/getAllPaginated";
    public static string GetAccountsReceivableById { get; } = "api/AccountsReceivable/GetById";
    public static string UpdateAccountsReceivable { get; } = "api/AccountsReceivable/Update";
    public static string DeleteAccountsReceivable { get; } = "api/AccountsReceivable/Delete";

    /// <summary>
    /// Expense types have their own controller, separate from the expense record routes above.
    /// </summary>
    public static string CreateExpenseType { get; } = "api/ExpenseType/Create";
    public static string GetAllExpenseTypes { get; } = "api/ExpenseType/GetAll";
    public static string GetExpenseTypesPaginated { get; } = "api/ExpenseType/getAllPaginated";
    public static string GetExpenseTypeById { get; } = "api/ExpenseType/GetById";
    public static string UpdateExpenseType { get; } = "api/ExpenseType/Update";
    public static string DeleteExpenseType { get; } = "api/ExpenseType/Delete";
}
