/*
 * Read-only history grid for one staff member. The staff Id is fixed into one request object at
 * construction, and ServerReloadAsync only swaps that object's PageSetting before calling the
 * paginated job-history API. The header values come from the caller, and a failure or exception
 * gives an empty page.
 */
using Admin.App.Apis;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using Microsoft.Extensions.DependencyInjection;
using Shared;
using SmartLedgerAPP.Features.Reusable.DataList;
using SmartLedgerAPP.ViewModels;
using System;
using System.Threading.Tasks;

namespace SmartLedgerAPP.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;

/// <summary>The position and salary records of one staff member, newest first as the server sorts them.</summary>
public partial class EmployeeDetailHistoryViewModel : ViewModelBase
{
    private readonly ApiService _apiService;
    private readonly StaffJobHistoryListRequestModel _request;

    public string StaffCode { get; }
    public string StaffName { get; }
    public string CurrentPosition { get; }

    public DataListViewModel<StaffJobHistoryResponseModel> DataGrid { get; }

    public EmployeeDetailHistoryViewModel(int staffId, string staffCode, string staffName, string currentPosition)
    {
        _apiService = App.Current.Services.GetRequiredService<ApiService>();
        _request = new StaffJobHistoryListRequestModel { StaffId = staffId };
        StaffCode = staffCode;
        StaffName = staffName;
        CurrentPosition = currentPosition;

        DataGrid = new DataListViewModel<StaffJobHistoryResponseModel>(ServerReloadAsync);
    }

    private async Task<PagedResult<StaffJobHistoryResponseModel>> ServerReloadAsync(PageSettingModel pageSetting)
    {
        try
        {
            _request.PageSetting = pageSetting;
            var serviceResponse = await _apiService.StaffJobHistoryListPaginated(_request);
            // A null response, a failure flag or missing data all end in the empty result below,
            // the same as an exception.
            if (serviceResponse is not null && serviceResponse.IsSuccess && serviceResponse.Data is not null)
            {
                return new PagedResult<StaffJobHistoryResponseModel>
                {
                    Items = serviceResponse.Data.DataList,
                    TotalCount = serviceResponse.Data.TotalCount
                };
            }
        }
        catch (Exception)
        {
        }

        return new PagedResult<StaffJobHistoryResponseModel>();
    }
}
