/*
 * Contract for sale invoices keyed by int id, with CRUD and paging. SaleInvoicePaymentStatus holds
 * the payment-state strings.
 */
using Shared;
using Shared.Models;

namespace Domain.Features.SalesFeatures.SaleInvoiceFeatures;

public interface ISaleInvoiceService
{
    Task<Result<SaleInvoiceResponseModel>> CreateSaleInvoiceAsync(SaleInvoiceRequestModel request);
    Task<Result<SaleInvoiceResponseModel>> UpdateSaleInvoiceAsync(SaleInvoiceRequestModel request);
    Task<Result<SaleInvoiceResponseModel>> DeleteSaleInvoiceAsync(int id);
    Task<Result<SaleInvoiceResponseModel>> GetSaleInvoiceByIdAsync(int id);
    Task<Result<PagingResponse<SaleInvoiceResponseModel>>> GetPagination(SaleInvoiceListRequestModel request);
}

/// <summary>
/// Title-case values, unlike the upper-case statuses of the purchase and payroll features, so don't
/// compare them against those constants.
/// </summary>
public static class SaleInvoicePaymentStatus
{
    public const string Unpaid = "Unpaid";
    public const string Paid = "Paid";
}
