/*
 * Implements category reads, paging and writes against the EF Core context. Reads filter on DelFg,
 * and deletion sets DelFg instead of removing the row. Create rejects a duplicate name, asks the
 * serial tracker for a "CAT" code unique among stored CateCode values, stamps the creation time
 * from the base service and saves inside a transaction. Update and delete stamp only the modified
 * time. Entities become response models through Mapster's Adapt or explicit projections.
 * Not-found, duplicate and bad-code cases return Result failures, while exceptions propagate to
 * the caller.
 */
using Shared.Base;
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Extensions;
using Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Domain.Features.MasterSetupFeatures.CategoryFeatures
{
    public class CategoryService : ICategoryService
    {
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        private readonly ISerialTrackerService _serialTrackerService;
        public CategoryService(AppDbContext context, IBaseService baseService, ISerialTrackerService serialTrackerService)
        {
            _context = context;
            _baseService = baseService;
            _serialTrackerService = serialTrackerService;
        }
        public async Task<Result<List<CategoryResponseModel>>> GetAllCategoriesAsync()
        {
            try
            {
                // Loads whole live entities ordered by CateCode, then maps them in memory with
                // Adapt.
                var result = await _context.Categories
                    .Where(r => !r.DelFg)
                    .OrderBy(r => r.CateCode)
                    .ToListAsync();

                var data = result.Adapt<List<CategoryResponseModel>>();
                return Result<List<CategoryResponseModel>>.Success(data, "Success");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public async Task<Result<List<CategoryResponseModel>>> GetCategoryDropdownListByTypeAsync(string type)
        {
            try
            {
                // Type is compared by equality in the query, and the projection fills only the
                // four fields a dropdown needs, leaving Description, Remark and the audit fields
                // at their defaults.
                var result = await _context.Categories
                    .Where(x => !x.DelFg && x.Type == type)
                    .OrderBy(x => x.CateCode)
                    .Select(x => new CategoryResponseModel
                    {
                        Id = x.Id,
                        CateCode = x.CateCode,
                        Name = x.Name,
                        Type = x.Type
                    })
                    .ToListAsync();
                return Result<List<CategoryResponseModel>>.Success(result, "Success");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public async Task<Result<PagingResponse<CategoryResponseModel>>> GetPagination(CategoryListRequestModel request)
        {
            try
            {
                // Steps run in this order: optional deleted-row filter, keyword search over the
                // listed columns, sort, then paging, all driven by the same PageSetting.
                var query = GetQuery(request.IncludeDeleted);
                var searchableColumns = GetSearchableColumns();
                query = query.Search(request.PageSetting, searchableColumns);
                query = query.Sort(request.PageSetting);
                return query.ToPageResponse(request.PageSetting);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task<Result<CategoryResponseModel>> GetCategoryByIdAsync(int id)
        {
            try
            {
                // A soft-deleted row matches nothing here, so it is reported as not found, just
                // like a missing id.
                var result = await _context.Categories.FirstOrDefaultAsync(r => r.Id == id && r.DelFg == false);

                if (result == null)
                {
                    return Result<CategoryResponseModel>.NotFoundError($"{"{0} is not found.".Format("Category")}", null);
                }

                var data = result.Adapt<CategoryResponseModel>();

                return Result<CategoryResponseModel>.Success(data, "Success");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public async Task<Result<CategoryResponseModel>> CreateCategoryAsync(CategoryRequestModel request)
        {
            // The transaction covers the duplicate check, code generation and insert; an early
            // return disposes it without commit, and an exception rolls it back.
            using var transaction = await _context.Database.BeginTransactionAsync();
            try
            {
                // Duplicates are rejected before any serial code is requested.
                if (await IsDuplicate(request))
                {
                    return Result<CategoryResponseModel>.DuplicateRecordError($"{"{0} is already existed.".Format("Category Name")}", null);
                }
                // The callback lets the serial service test each candidate against every stored
                // CateCode, deleted rows included, since it applies no DelFg filter.
                var generatedCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                    "CAT",
                    code => _context.Categories.AnyAsync(x => x.CateCode == code));

                // An empty or null code from the generator ends the create with a bad-request
                // result and no insert.
                if (string.IsNullOrEmpty(generatedCode))
                    return Result<CategoryResponseModel>.BadRequestError("Invalid serial tracker code.", null);
                // Adapt copies the request fields, then CateCode is overwritten with the generated
                // code and DelFg forced false, so the client cannot set either.
                var data = request.Adapt<Category>();
                data.CateCode = generatedCode;
                data.CreatedDate = _baseService.CurrentMyanmarDateTime;
                data.DelFg = false;
                await _context.Categories.AddAsync(data);
                await _context.SaveChangesAsync();
                await transaction.CommitAsync();
                // The success result carries only a message, not the created record or its new
                // code.
                return Result<CategoryResponseModel>.Success($"{"{0} is created successfully.".Format("Category")}");
            }
            catch (Exception ex)
            {
                await transaction.RollbackAsync();
                throw;
            }
        }
        public async Task<Result<CategoryResponseModel>> UpdateCategoryAsync(CategoryRequestModel request)
        {

            try
            {

                // Update requests carry a positive Id, so the duplicate check skips the record
                // itself and keeping the same name passes.
                if (await IsDuplicate(request))
                {
                    return Result<CategoryResponseModel>.DuplicateRecordError($"{"{0} is already existed.".Format("Category Name")}", null);
                }
                var response = await _context.Categories.FirstOrDefaultAsync(r => r.Id == request.Id && r.DelFg == false);
                if (response == null)
                {
                    return Result<CategoryResponseModel>.NotFoundError($"{"{0} is not found.".Format("Category")}", null);
                }
                // Adapt overwrites the tracked entity's matching properties with request values,
                // CateCode and CreatedBy included, so the request must carry the current values of
                // fields meant to stay unchanged.
                request.Adapt(response);
                response.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                _context.Categories.Update(response);
                await _context.SaveChangesAsync();
                return Result<CategoryResponseModel>.Success($"{"{0} is updated successfully.".Format("Category")}");

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public async Task<Result<CategoryResponseModel>> DeleteCategoryAsync(int id)
        {
            try
            {
                var response = await _context.Categories.FirstOrDefaultAsync(r => r.Id == id && r.DelFg == false);
                if (response == null)
                {
                    return Result<CategoryResponseModel>.NotFoundError($"{"{0} is not found.".Format("Category")}", null);
                }
                // Soft delete: the row stays in the table, and later GetById, Update and Delete
                // calls treat it as not found.
                response.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                response.DelFg = true;
                _context.Categories.Update(response);
                await _context.SaveChangesAsync();
                return Result<CategoryResponseModel>.Success($"{"{0} is deleted successfully.".Format("Category")}");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private async Task<bool> IsDuplicate(CategoryRequestModel requestModel)
        {
            // Names are compared trimmed and lowercased on both sides, so " Rice " and "rice"
            // collide; deleted rows never count as duplicates.
            var query = _context.Categories.Where(x => !x.DelFg && x.Name.Trim().ToLower() == requestModel.Name.Trim().ToLower());
            // An Id of 0 marks a create, where every live row is checked; a positive Id excludes
            // that record from the check.
            if (requestModel.Id > 0)
            {
                query = query.Where(x => x.Id != requestModel.Id);
            }
            return await query.AnyAsync();
        }
        private List<string> GetSearchableColumns()
        {
            // These names refer to CategoryResponseModel properties, because the search runs on
            // the projected query from GetQuery.
            return new List<string>() { "CateCode"
                                        , "Name"
                                        , "Description" };
        }
        private IQueryable<CategoryResponseModel> GetQuery(bool includeDeleted = false)
        {
            var query = _context.Categories.AsQueryable();
            if (!includeDeleted)
            {
                query = query.Where(x => !x.DelFg);
            }

            // The projection runs in the database; CreatedBy ?? 0 maps a null stored creator to 0
            // for the non-nullable response field.
            return query.Select(x => new CategoryResponseModel
            {
                Id = x.Id,
                Type = x.Type,
                CateCode = x.CateCode,
                Name = x.Name,
                Description = x.Description,
                Remark = x.Remark,
                DelFg = x.DelFg,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy ?? 0,
                ModifiedDate = x.ModifiedDate,
                ModifiedBy = x.ModifiedBy
            });
        }
    }
}
