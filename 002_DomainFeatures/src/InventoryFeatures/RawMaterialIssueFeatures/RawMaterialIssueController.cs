/*
 * Routes raw material issue requests to IRawMaterialIssueService and defines the models they
 * exchange. Every action reads its payload with GetData as the type it needs: a search string, an
 * integer id or a request model. It then awaits one service call and returns the Result through
 * Execute. The request model carries create and update input, the response model carries the
 * joined display data built by the service, and the list model carries paging input.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;

public class RawMaterialIssueController : BaseController
{
    private readonly IRawMaterialIssueService _rawMaterialIssueService;

    public RawMaterialIssueController(
        IOptionsMonitor<CustomSettingModel> setting,
        IRawMaterialIssueService rawMaterialIssueService)
        : base(setting)
    {
        _rawMaterialIssueService = rawMaterialIssueService;
    }

    [HttpPost("GetAll")]
    public async Task<IActionResult> GetAllAsync([FromBody] object request)
    {
        // The whole payload is read as the search string. A blank or whitespace-only value means
        // GetListAsync applies no filter.
        var searchTerm = GetData<string>();
        var result = await _rawMaterialIssueService.GetListAsync(searchTerm);
        return Execute(result);
    }

    [HttpPost("getAllPaginated")]
    public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
    {
        var req = GetData<RawMaterialIssueListRequestModel>();
        var result = await _rawMaterialIssueService.GetPagination(req);
        return Execute(result);
    }

    [HttpPost("GetById")]
    public async Task<IActionResult> GetByIdAsync([FromBody] object request)
    {
        // GetById and Delete both read the payload as a bare integer id rather than as a model.
        var id = GetData<int>();
        var result = await _rawMaterialIssueService.GetByIdAsync(id);
        return Execute(result);
    }

    [HttpPost("Create")]
    public async Task<IActionResult> CreateAsync([FromBody] object request)
    {
        // Create and Update share one request model. Update finds its row by Id, while Create
        // takes its IssueNo from the serial tracker instead of the request.
        var req = GetData<RawMaterialIssueRequestModel>();
        var result = await _rawMaterialIssueService.CreateAsync(req);
        return Execute(result);
    }

    [HttpPost("Update")]
    public async Task<IActionResult> UpdateAsync([FromBody] object request)
    {
        var req = GetData<RawMaterialIssueRequestModel>();
        var result = await _rawMaterialIssueService.UpdateAsync(req);
        return Execute(result);
    }

    [HttpPost("Delete")]
    public async Task<IActionResult> DeleteAsync([FromBody] object request)
    {
        var id = GetData<int>();
        var result = await _rawMaterialIssueService.DeleteAsync(id);
        return Execute(result);
    }

    [HttpPost("GetCurrentStock")]
    public async Task<IActionResult> GetCurrentStockAsync([FromBody] object request)
    {
        // Returns the current balance of one raw material. An id of zero or less comes back as a
        // validation error with a balance of 0.
        var rawMaterialId = GetData<int>();
        var result = await _rawMaterialIssueService.GetCurrentStockAsync(rawMaterialId);
        return Execute(result);
    }
}

/// <summary>
/// Input for both creating and updating an issue. The service's ValidateRequestAsync checks the
/// ids, the issued quantity and the date again, so a payload is judged by those rules as well as by
/// these annotations.
/// </summary>
public class RawMaterialIssueRequestModel
{
    public int Id { get; set; }

    public string? IssueNo { get; set; }

    /// <summary>
    /// A missing value binds as 0, and ValidateRequestAsync rejects ids of zero or less with this
    /// same message.
    /// </summary>
    [Required(ErrorMessage = "ကုန်ကြမ်း ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int RawMaterialId { get; set; }

    public int? RawMaterialCategoryId { get; set; }

    public int? ProductId { get; set; }

    /// <summary>
    /// Zero is allowed here. IssuedQuantity below has a minimum of 0.0001, so any positive amount
    /// passes and 0 fails.
    /// </summary>
    [Range(0, double.MaxValue, ErrorMessage = "လိုအပ် ပမာဏ သည် ၀ ထက် နည်း၍ မရပါ။")]
    public decimal RequiredQuantity { get; set; }

    [Range(0.0001, double.MaxValue, ErrorMessage = "ထုတ်ယူသည့် ပမာဏ ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
    public decimal IssuedQuantity { get; set; }

    /// <summary>
    /// If this is left at its default, ValidateRequestAsync rejects the request, so both create and
    /// update need it.
    /// </summary>
    public DateOnly IssueDate { get; set; }

    [Required(ErrorMessage = "တောင်းခံသူ ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
    public int RequestedByStaffId { get; set; }

    public int? IssuedByStaffId { get; set; }

    public string? Remark { get; set; }

    /// <summary>
    /// On create, a CreatedBy of 0 is stored as null; on update, ModifiedBy is copied as is.
    /// </summary>
    public int CreatedBy { get; set; }

    public int? ModifiedBy { get; set; }
}

/// <summary>
/// Read model for an issue that combines the withdrawal row with raw material, category, product
/// and staff names. The three display-text properties are computed when read.
/// </summary>
public class RawMaterialIssueResponseModel
{
    public int Id { get; set; }
    public string IssueNo { get; set; } = string.Empty;
    public DateOnly IssueDate { get; set; }
    public int? RawMaterialCategoryId { get; set; }
    public string? RawMaterialCategoryName { get; set; }
    public int RawMaterialId { get; set; }
    public string RawMaterialCode { get; set; } = string.Empty;
    public string RawMaterialName { get; set; } = string.Empty;
    public string? Unit { get; set; }
    public decimal RequiredQuantity { get; set; }
    public decimal IssuedQuantity { get; set; }
    public decimal RemainingQuantity { get; set; }
    public int? ProductId { get; set; }
    public string? ProductCode { get; set; }
    public string? ProductionProductName { get; set; }
    /// <summary>
    /// Joins code and name: code P01 with name Bottle gives "P01 - Bottle". A blank code yields
    /// just the name, or empty text when the name is null too. The two staff display texts below
    /// follow the same rule.
    /// </summary>
    public string ProductDisplayText => string.IsNullOrWhiteSpace(ProductCode)
        ? ProductionProductName ?? string.Empty
        : $"{ProductCode} - {ProductionProductName}";
    public int RequestedByStaffId { get; set; }
    public string? RequestedByStaffCode { get; set; }
    public string? RequestedByStaffName { get; set; }
    public string RequestedByDisplayText => string.IsNullOrWhiteSpace(RequestedByStaffCode)
        ? RequestedByStaffName ?? string.Empty
        : $"{RequestedByStaffCode} - {RequestedByStaffName}";
    public int? IssuedByStaffId { get; set; }
    public string? IssuedByStaffCode { get; set; }
    public string? IssuedByStaffName { get; set; }
    public string IssuedByDisplayText => string.IsNullOrWhiteSpace(IssuedByStaffCode)
        ? IssuedByStaffName ?? string.Empty
        : $"{IssuedByStaffCode} - {IssuedByStaffName}";
    public string? Remark { get; set; }
    /// <summary>
    /// True for soft-deleted issues, which GetByIdAsync reports as not found.
    /// </summary>
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}

/// <summary>
/// Paging input for getAllPaginated. IncludeDeleted is handed to the service's GetQuery, and
/// PageSetting drives search, sort and paging.
/// </summary>
public class RawMaterialIssueListRequestModel
{
    public string? SearchKeyword { get; set; }
    public bool IncludeDeleted { get; set; }
    public PageSettingModel PageSetting { get; set; } = new();
}
