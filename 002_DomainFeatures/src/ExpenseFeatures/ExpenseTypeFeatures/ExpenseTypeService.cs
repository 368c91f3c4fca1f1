/*
 * Manages expense types through the EF Core context: listing, paging, lookup, create, rename and
 * soft delete, all returning Result wrappers. Both list paths first seed five default types when
 * the table has no rows. They then build on one projected query of response models, so filters,
 * sorting and paging run in the database. Writes reject a name that matches another non-deleted
 * type after trimming and lowercasing, and new records get a date-prefixed code from the serial
 * tracker. Deleting checks through raw SQL whether an expense table with an expense_type_id column
 * exists, and refuses while active rows there still point at the type.
 */
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Microsoft.EntityFrameworkCore;
using MySqlConnector;
using Mapster;
using Shared.Base;
using Shared.Extensions;
using Shared;
using Shared.Models;

namespace Domain.Features.ExpenseFeatures.ExpenseTypeFeatures
{
    public class ExpenseTypeService : IExpenseTypeService
    {
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        private readonly ISerialTrackerService _serialTrackerService;

        public ExpenseTypeService(
            AppDbContext context,
            IBaseService baseService,
            ISerialTrackerService serialTrackerService)
        {
            _context = context;
            _baseService = baseService;
            _serialTrackerService = serialTrackerService;
        }

        /// <summary>
        /// Soft-deleted rows are always left out. A term matches when it appears anywhere in the
        /// code, the name or a non-null remark, after trimming, so "  fuel " searches for "fuel".
        /// </summary>
        public async Task<Result<List<ExpenseTypeResponseModel>>> GetListAsync(string? searchTerm = null)
        {
            await SeedDefaultsIfEmptyAsync();
            var query = GetQuery();

            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                var term = searchTerm.Trim();
                query = query.Where(x =>
                    x.ExpenseTypeCode.Contains(term) ||
                    x.ExpenseTypeName.Contains(term) ||
                    (x.Remark != null && x.Remark.Contains(term)));
            }

            var data = await query.OrderBy(x => x.ExpenseTypeName).ToListAsync();
            return Result<List<ExpenseTypeResponseModel>>.Success(data, "Success");
        }

        /// <summary>
        /// Unlike GetListAsync, the caller chooses whether soft-deleted rows appear. Search runs on
        /// the projected query, so the column names from GetSearchableColumns must be
        /// response-model properties.
        /// </summary>
        public async Task<Result<PagingResponse<ExpenseTypeResponseModel>>> GetPagination(ExpenseTypeListRequestModel request)
        {
            await SeedDefaultsIfEmptyAsync();
            var query = GetQuery(request.IncludeDeleted);
            query = query.Search(request.PageSetting, GetSearchableColumns());
            query = query.Sort(request.PageSetting);

            // With no sort column, rows are ordered by name and then Id. Rows sharing a name keep
            // a fixed order, so pages neither repeat nor skip them.
            if (string.IsNullOrWhiteSpace(request.PageSetting.SortColumn))
                query = query.OrderBy(x => x.ExpenseTypeName).ThenBy(x => x.Id);

            return query.ToPageResponse(request.PageSetting);
        }

        public async Task<Result<ExpenseTypeResponseModel>> GetByIdAsync(long id)
        {
            // GetQuery(true) is followed by an explicit !DelFg check, so a soft-deleted id still
            // returns NotFound.
            var entity = await GetQuery(true)
                .FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);

            return entity == null
                ? Result<ExpenseTypeResponseModel>.NotFoundError("{0} is not found.".Format("Expense Type"))
                : Result<ExpenseTypeResponseModel>.Success(entity, "Success");
        }

        /// <summary>
        /// The duplicate check runs before a code is generated, so a rejected name never reaches
        /// the serial tracker. A blank code stops the create with BadRequest. The success result
        /// carries only a message, not the new record.
        /// </summary>
        public async Task<Result<ExpenseTypeResponseModel>> CreateAsync(ExpenseTypeRequestModel request)
        {
            if (await IsDuplicateAsync(request))
            {
                return Result<ExpenseTypeResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Expense Type Name"));
            }

            var expenseTypeCode = await GenerateExpenseTypeCodeAsync();
            
            if (string.IsNullOrWhiteSpace(expenseTypeCode))
            {
                return Result<ExpenseTypeResponseModel>.BadRequestError("အသုံးစရိတ် အမျိုးအစား ကုတ် ထုတ်ယူခြင်း မအောင်မြင်ပါ။");
            }

            // The name is stored trimmed, matching how IsDuplicateAsync compares. The remark is
            // stored as sent, and ModifiedDate stays unset on a new row.
            var entity = new ExpenseType
            {
                ExpenseTypeCode = expenseTypeCode,
                ExpenseTypeName = request.ExpenseTypeName.Trim(),
                Remark = request.Remark,
                DelFg = false,
                CreatedDate = _baseService.CurrentMyanmarDateTime,
                CreatedBy = request.CreatedBy
            };

            await _context.ExpenseTypes.AddAsync(entity);
            await _context.SaveChangesAsync();

            return Result<ExpenseTypeResponseModel>.Success("{0} is created successfully.".Format("Expense Type"));
        }

        /// <summary>
        /// IsDuplicateAsync excludes request.Id, so saving a type under its own name, or a case
        /// change of it, is allowed. Only the name, remark and modification fields change; the code
        /// is kept. Soft-deleted ids return NotFound.
        /// </summary>
        public async Task<Result<ExpenseTypeResponseModel>> UpdateAsync(ExpenseTypeRequestModel request)
        {
            if (await IsDuplicateAsync(request))
            {
                return Result<ExpenseTypeResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Expense Type Name"));
            }

            var entity = await _context.ExpenseTypes
                .FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);

            if (entity == null)
            {
                return Result<ExpenseTypeResponseModel>.NotFoundError("{0} is not found.".Format("Expense Type"));
            }

            entity.ExpenseTypeName = request.ExpenseTypeName.Trim();
            entity.Remark = request.Remark;
            entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            entity.ModifiedBy = request.ModifiedBy;

            _context.ExpenseTypes.Update(entity);
            await _context.SaveChangesAsync();

            return Result<ExpenseTypeResponseModel>.Success("{0} is updated successfully.".Format("Expense Type"));
        }

        /// <summary>
        /// Soft delete keeps the row with DelFg set, so its code still counts as taken when new
        /// codes are generated. GetPagination with IncludeDeleted can still show it.
        /// </summary>
        public async Task<Result<ExpenseTypeResponseModel>> DeleteAsync(long id)
        {
            var entity = await _context.ExpenseTypes
                .FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);

            if (entity == null)
            {
                return Result<ExpenseTypeResponseModel>.NotFoundError("{0} is not found.".Format("Expense Type"));
            }

            // When no expense table is found the check returns false, and the delete goes ahead.
            if (await IsUsedInActiveExpensesAsync(id))
            {
                return Result<ExpenseTypeResponseModel>.BadRequestError("ဤ အသုံးစရိတ် အမျိုးအစားကို အသုံးပြုထားသော အသုံးစရိတ် စာရင်းများ ရှိနေသဖြင့် ဖျက်၍မရပါ။");
            }

            entity.DelFg = true;
            entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;

            _context.ExpenseTypes.Update(entity);
            await _context.SaveChangesAsync();

            return Result<ExpenseTypeResponseModel>.Success("{0} is deleted successfully.".Format("Expense Type"));
        }

        /// <summary>
        /// AnyAsync runs on the unfiltered set, so seeding happens only when the table has no rows
        /// at all; a table whose rows are all soft-deleted is left alone. All defaults are added
        /// and then saved in one SaveChangesAsync call. A default whose code comes back blank is
        /// skipped instead of failing the request.
        /// </summary>
        private async Task SeedDefaultsIfEmptyAsync()
        {
            if (await _context.ExpenseTypes.AnyAsync())
            {
                return;
            }

            var defaults = new[]
            {
                "Production Expense",
                "Selling Expense",
                "Administrative Expense",
                "Transportation Expense",
                "Maintenance Expense"
            };

            foreach (var typeName in defaults)
            {
                var expenseTypeCode = await GenerateExpenseTypeCodeAsync();
                if (string.IsNullOrWhiteSpace(expenseTypeCode))
                    continue;

                await _context.ExpenseTypes.AddAsync(new ExpenseType
                {
                    ExpenseTypeCode = expenseTypeCode,
                    ExpenseTypeName = typeName,
                    DelFg = false,
                    CreatedDate = _baseService.CurrentMyanmarDateTime
                });
            }

            await _context.SaveChangesAsync();
        }

        private Task<string> GenerateExpenseTypeCodeAsync()
        {
            // The prefix is "EP-" followed by the current Myanmar date as eight digits, year then
            // month then day. The callback checks every ExpenseTypes row, soft-deleted ones
            // included, when the tracker tests a candidate code.
            var prefix = $"EP-{_baseService.CurrentMyanmarDateTime:yyyyMMdd}";
            return _serialTrackerService.GenerateUniqueSerialCodeAsync(
                prefix,
                code => _context.ExpenseTypes.AnyAsync(x => x.ExpenseTypeCode == code));
        }

        /// <summary>
        /// Both sides are trimmed and lowercased, so " Fuel " and "fuel" collide. Only non-deleted
        /// rows count, so a deleted type's name can be reused. On update, Id is above zero and the
        /// record itself is excluded. On create, Id is 0, so every active row is checked.
        /// </summary>
        private async Task<bool> IsDuplicateAsync(ExpenseTypeRequestModel request)
        {
            var normalizedName = request.ExpenseTypeName.Trim().ToLower();

            var query = _context.ExpenseTypes
                .Where(x => !x.DelFg && x.ExpenseTypeName.Trim().ToLower() == normalizedName);

            if (request.Id > 0)
            {
                query = query.Where(x => x.Id != request.Id);
            }

            return await query.AnyAsync();
        }

        /// <summary>
        /// If the table has del_flg, only rows with del_flg = 0 count; otherwise every row
        /// referencing the type counts. A null scalar is read as zero, so the answer is false
        /// rather than an exception.
        /// </summary>
        private async Task<bool> IsUsedInActiveExpensesAsync(long expenseTypeId)
        {
            var tableName = await ResolveExpenseTableNameAsync();
            if (string.IsNullOrWhiteSpace(tableName))
            {
                return false;
            }

            var hasDelFlag = await TableHasColumnAsync(tableName, "del_flg");
            // The table name is interpolated because identifiers cannot be bound as parameters,
            // and it can only be one of the literals from ResolveExpenseTableNameAsync. The id
            // goes in as @expenseTypeId.
            var sql = hasDelFlag
                ? $"SELECT COUNT(*) FROM `{tableName}` WHERE `expense_type_id` = @expenseTypeId AND `del_flg` = 0"
                : $"SELECT COUNT(*) FROM `{tableName}` WHERE `expense_type_id` = @expenseTypeId";

            var count = await ExecuteScalarAsync(sql, ("@expenseTypeId", expenseTypeId));
            return Convert.ToInt64(count ?? 0) > 0;
        }

        /// <summary>
        /// Tries "expenses" before "expense" and returns the first that has an expense_type_id
        /// column; null means neither qualifies.
        /// </summary>
        private async Task<string?> ResolveExpenseTableNameAsync()
        {
            string[] candidates =
            {
                "expenses",
                "expense"
            };

            foreach (var tableName in candidates)
            {
                if (await TableHasColumnAsync(tableName, "expense_type_id"))
                {
                    return tableName;
                }
            }

            return null;
        }

        private async Task<bool> TableHasColumnAsync(string tableName, string columnName)
        {
            // DATABASE() limits the lookup to the connection's current schema, so same-named
            // tables in other schemas do not count.
            const string sql = @"SELECT COUNT(*)
FROM INFORMATION_SCHEMA.COLUMNS
WHERE TABLE_SCHEMA = DATABASE()
  AND TABLE_NAME = @tableName
  AND COLUMN_NAME = @columnName";

            var count = await ExecuteScalarAsync(
                sql,
                ("@tableName", tableName),
                ("@columnName", columnName));

            return Convert.ToInt64(count ?? 0) > 0;
        }

        /// <summary>
        /// Runs raw SQL on the connection EF Core already holds. It opens the connection only if it
        /// was not open and closes it only in that case, so a connection that was already open
        /// stays open. Null parameter values become DBNull.Value, which ADO.NET needs to send SQL
        /// NULL.
        /// </summary>
        private async Task<object?> ExecuteScalarAsync(string sql, params (string Name, object? Value)[] parameters)
        {
            var connection = _context.Database.GetDbConnection();
            var shouldClose = connection.State != System.Data.ConnectionState.Open;

            if (shouldClose)
            {
                await connection.OpenAsync();
            }

            object? result;
            try
            {
                using var command = connection.CreateCommand();
                command.CommandText = sql;

                foreach (var (name, value) in parameters)
                {
                    var dbParameter = command.CreateParameter();
                    dbParameter.ParameterName = name;
                    dbParameter.Value = value ?? DBNull.Value;
                    command.Parameters.Add(dbParameter);
                }

                result = await command.ExecuteScalarAsync();
            }
            finally
            {
                if (shouldClose)
                {
                    await connection.CloseAsync();
                }
            }

            return result;
        }

        private static List<string> GetSearchableColumns()
        {
            return new List<string>
            {
                nameof(ExpenseTypeResponseModel.ExpenseTypeCode),
                nameof(ExpenseTypeResponseModel.ExpenseTypeName),
                nameof(ExpenseTypeResponseModel.Remark)
            };
        }

        /// <summary>
        /// Returns an IQueryable that has not run yet, so callers' filters, ordering and paging
        /// become one SQL query. includeDeleted only toggles the DelFg filter.
        /// </summary>
        private IQueryable<ExpenseTypeResponseModel> GetQuery(bool includeDeleted = false)
        {
            IQueryable<ExpenseType> query = _context.ExpenseTypes.AsQueryable();

            if (!includeDeleted)
            {
                query = query.Where(x => !x.DelFg);
            }

            return query.Select(x => new ExpenseTypeResponseModel
            {
                Id = x.Id,
                ExpenseTypeCode = x.ExpenseTypeCode,
                ExpenseTypeName = x.ExpenseTypeName,
                Remark = x.Remark,
                DelFg = x.DelFg,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                ModifiedDate = x.ModifiedDate,
                ModifiedBy = x.ModifiedBy
            });
        }
    }
}
