/*
 * Manages staff records through EF Core. Reads go through GetQuery and the paging extensions.
 * Create, update and delete normalize and validate the request, write the staff row, and keep its
 * emergency contact, job history and audit log in step. Create runs in an explicit transaction and
 * saves twice, because the new staff Id is needed for the contact and first job history rows.
 * Update and delete only stage changes on the context until one SaveChangesAsync at the end, and
 * deletes flag rows with DelFg instead of removing them.
 */
using System.Text.RegularExpressions;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    public partial class StaffService : IStaffService
    {
        /// <summary>
        /// The shared context. Helpers such as UpsertEmergencyContactAsync,
        /// RecordPositionChangeAsync and AddAuditLogIfChanged only stage changes on it, so the
        /// calling method's SaveChangesAsync decides when they are written.
        /// </summary>
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        private readonly ISerialTrackerService _serialTrackerService;

        public StaffService(AppDbContext context, IBaseService baseService, ISerialTrackerService serialTrackerService)
        {
            _context = context;
            _baseService = baseService;
            _serialTrackerService = serialTrackerService;
        }

        public async Task<Result<List<StaffResponseModel>>> GetAllAsync()
        {
            // Passes false to GetQuery, the same flag GetByIdAsync uses, while GetPagination takes
            // the flag from the request.
            var staff = await GetQuery(false).ToListAsync();
            return Result<List<StaffResponseModel>>.Success(staff, "Success");
        }

        /// <summary>
        /// Runs synchronously and wraps the page in a completed task. The search only looks at the
        /// column names returned by GetSearchableColumns.
        /// </summary>
        public Task<Result<PagingResponse<StaffResponseModel>>> GetPagination(StaffListRequestModel request)
        {
            var response = GetQuery(request.IncludeDeleted)
                .Search(request.PageSetting, GetSearchableColumns())
                .Sort(request.PageSetting)
                .ToPageResponse(request.PageSetting);

            return Task.FromResult(response);
        }

        public async Task<Result<StaffResponseModel>> GetByIdAsync(int id)
        {
            var staff = await GetQuery(false).FirstOrDefaultAsync(x => x.Id == id);
            if (staff is null)
            {
                return Result<StaffResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
            }

            return Result<StaffResponseModel>.Success(staff, "Success");
        }

        public async Task<Result<StaffResponseModel>> CreateAsync(StaffRequestModel request)
        {
            // Early returns below leave the transaction uncommitted, and disposing it through the
            // using declaration rolls it back. The catch rolls back explicitly and rethrows on any
            // exception.
            using var transaction = await _context.Database.BeginTransactionAsync();

            try
            {
                // Normalization must come before validation, because the NRC pattern expects upper
                // case and the phone check expects the 09 form that NormalizePhone produces.
                NormalizeRequest(request);
                var validationResult = ValidateRequest(request);
                if (validationResult is not null)
                {
                    return validationResult;
                }

                // The predicate lets the serial tracker reject any candidate already stored as a
                // staff code. Whatever code came in the request is replaced by the generated one.
                var nextCode = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                    "ST",
                    async code => await _context.Staff.AnyAsync(x => x.StaffCode == code));

                if (string.IsNullOrEmpty(nextCode))
                {
                    return Result<StaffResponseModel>.BadRequestError("Invalid serial tracker code.");
                }

                request.StaffCode = nextCode;

                var entity = request.Adapt<Staff>();
                entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
                entity.DelFg = false;

                await _context.Staff.AddAsync(entity);
                // Saved before the contact and job history are built, because entity.Id is only
                // known after this insert.
                await _context.SaveChangesAsync();

                // Only stages the contact, and the second SaveChangesAsync writes it together with
                // the job history.
                await UpsertEmergencyContactAsync(entity.Id, request);

                var today = DateOnly.FromDateTime(_baseService.CurrentMyanmarDateTime);
                // Job history is kept by month. A join date on the 17th gives an effective start
                // on the 1st of that month, and a default join date falls back to the current
                // month.
                var historyStart = request.JoinDate != default ? request.JoinDate : today;
                var initialJobHistory = new StaffJobHistory
                {
                    StaffId = entity.Id,
                    Position = entity.Position,
                    BaseSalary = request.BaseSalary,
                    EffectiveStartDate = new DateOnly(historyStart.Year, historyStart.Month, 1),
                    EffectiveEndDate = null,
                    Remark = request.Remark,
                    DelFg = false,
                    CreatedDate = _baseService.CurrentMyanmarDateTime,
                    CreatedBy = request.CreatedBy
                };
                await _context.StaffJobHistories.AddAsync(initialJobHistory);
                await _context.SaveChangesAsync();

                await transaction.CommitAsync();

                return Result<StaffResponseModel>.Success("{0} is created successfully.".Format("Staff"));
            }
            catch (Exception)
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        public async Task<Result<StaffResponseModel>> UpdateAsync(StaffRequestModel request)
        {
            NormalizeRequest(request);
            var validationResult = ValidateRequest(request);
            if (validationResult is not null)
            {
                return validationResult;
            }

            // Soft-deleted staff count as not found, so they cannot be updated.
            var entity = await _context.Staff.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
            if (entity is null)
            {
                return Result<StaffResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
            }

            // Position and code are read before Adapt overwrites the entity with request values.
            // The stored code is then put back, so an update never changes it.
            var oldPosition = entity.Position;
            var staffCode = entity.StaffCode;
            request.Adapt(entity);
            entity.StaffCode = staffCode;
            entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            _context.Staff.Update(entity);

            await UpsertEmergencyContactAsync(entity.Id, request);

            // The comparison is ordinal, so a change only in letter case still counts as a new
            // position.
            if (!string.Equals(oldPosition, entity.Position, StringComparison.Ordinal))
            {
                await RecordPositionChangeAsync(entity, request.ModifiedBy);
            }

            // Uses the same ordinal check as the branch above, so a log row is only added when the
            // position differs.
            AddAuditLogIfChanged(entity.Id, "Position Change", oldPosition, entity.Position, request.ModifiedBy);
            await _context.SaveChangesAsync();

            return Result<StaffResponseModel>.Success("{0} is updated successfully.".Format("Staff"));
        }

        /// <summary>
        /// Keeps one open job history per position change per month. If the newest open row starts
        /// in the current month or later, its position is rewritten in place, so several changes
        /// within a month leave a single row. Otherwise every open row is closed and a new row
        /// starts on the 1st of the current month. It carries the newest row's base salary, or 0
        /// when no open row exists.
        /// </summary>
        private async Task RecordPositionChangeAsync(Staff entity, int? modifiedBy)
        {
            var now = _baseService.CurrentMyanmarDateTime;
            var thisMonth = new DateOnly(now.Year, now.Month, 1);

            var openHistories = await _context.StaffJobHistories
                .Where(x => x.StaffId == entity.Id && !x.DelFg && x.EffectiveEndDate == null)
                .OrderByDescending(x => x.EffectiveStartDate)
                .ToListAsync();

            var latestOpen = openHistories.FirstOrDefault();
            if (latestOpen != null && latestOpen.EffectiveStartDate >= thisMonth)
            {
                latestOpen.Position = entity.Position;
                latestOpen.ModifiedDate = now;
                latestOpen.ModifiedBy = modifiedBy;
                _context.StaffJobHistories.Update(latestOpen);
            }
            else
            {
                foreach (var history in openHistories)
                {
                    // AddDays(-1) from the 1st of the current month gives the last day of the
                    // previous month, whatever that month's length.
                    history.EffectiveEndDate = thisMonth.AddDays(-1);
                    history.ModifiedDate = now;
                    history.ModifiedBy = modifiedBy;
                    _context.StaffJobHistories.Update(history);
                }

                await _context.StaffJobHistories.AddAsync(new StaffJobHistory
                {
                    StaffId = entity.Id,
                    Position = entity.Position,
                    BaseSalary = latestOpen?.BaseSalary ?? 0,
                    EffectiveStartDate = thisMonth,
                    EffectiveEndDate = null,
                    ChangeReason = "Position Change",
                    DelFg = false,
                    CreatedDate = now,
                    CreatedBy = modifiedBy ?? 0
                });
            }
        }

        public async Task<Result<StaffResponseModel>> DeleteAsync(int id)
        {
            var entity = await _context.Staff.FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);
            if (entity is null)
            {
                return Result<StaffResponseModel>.NotFoundError("{0} is not found.".Format("Staff"));
            }

            // Check if there are any pending advances before deleting
            var hasPendingAdvance = await _context.StaffSalaryAdvances
                .AnyAsync(x => x.StaffId == id && !x.DelFg && !x.IsSettled && x.RemainingAmount > 0);

            if (hasPendingAdvance)
            {
                return Result<StaffResponseModel>.ValidationError(
                    "ကျန်ငွေရှိသော ကြိုတင်ထုတ်ငွေ ရှိနေသောကြောင့် ဝန်ထမ်းကို ဖျက်၍မရပါ။");
            }

            // Soft delete: the row stays, and DelFg hides it from the lookups that filter on it.
            entity.DelFg = true;
            entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            _context.Staff.Update(entity);

            // Every active contact of the staff is flagged here, not only the lowest-Id one that
            // UpsertEmergencyContactAsync works with.
            var emergencyContacts = await _context.EmergencyContacts
                .Where(x => x.StaffId == id && !x.DelFg)
                .ToListAsync();

            foreach (var contact in emergencyContacts)
            {
                contact.DelFg = true;
                _context.EmergencyContacts.Update(contact);
            }

            await _context.SaveChangesAsync();

            return Result<StaffResponseModel>.Success("{0} is deleted successfully.".Format("Staff"));
        }

        /// <summary>
        /// Keeps the lowest-Id active contact in sync with the request. When all four contact
        /// fields are blank, that contact is soft-deleted. Otherwise the contact is updated, or a
        /// new one is added, and its fields are overwritten from the request. Changes are only
        /// tracked here and never saved.
        /// </summary>
        private async Task UpsertEmergencyContactAsync(int staffId, StaffRequestModel request)
        {
            var hasContact =
                !string.IsNullOrWhiteSpace(request.EmergencyContactName) ||
                !string.IsNullOrWhiteSpace(request.EmergencyContactPhone) ||
                !string.IsNullOrWhiteSpace(request.EmergencyContactRelationship) ||
                !string.IsNullOrWhiteSpace(request.EmergencyContactAddress);

            var contact = await _context.EmergencyContacts
                .Where(x => x.StaffId == staffId && !x.DelFg)
                .OrderBy(x => x.Id)
                .FirstOrDefaultAsync();

            if (!hasContact)
            {
                if (contact is not null)
                {
                    contact.DelFg = true;
                    _context.EmergencyContacts.Update(contact);
                }

                return;
            }

            if (contact is null)
            {
                contact = new EmergencyContact
                {
                    StaffId = staffId,
                    CreatedAt = _baseService.CurrentMyanmarDateTime,
                    DelFg = false
                };
                await _context.EmergencyContacts.AddAsync(contact);
            }
            else
            {
                _context.EmergencyContacts.Update(contact);
            }

            contact.ContactName = request.EmergencyContactName ?? string.Empty;
            // Running NormalizePhone again is harmless, because a number already starting with 0
            // matches neither rewrite rule.
            contact.Phone = NormalizePhone(request.EmergencyContactPhone ?? string.Empty);
            contact.Relationship = request.EmergencyContactRelationship;
            contact.Address = request.EmergencyContactAddress;
        }

        /// <summary>
        /// Trims text fields and turns nulls into empty strings, so later checks and Regex calls
        /// never see null. Code and NRC are also upper-cased with the invariant culture.
        /// </summary>
        private static void NormalizeRequest(StaffRequestModel request)
        {
            request.StaffCode = request.StaffCode?.Trim().ToUpperInvariant() ?? string.Empty;
            request.Name = request.Name?.Trim() ?? string.Empty;
            request.Gender = request.Gender?.Trim() ?? string.Empty;
            request.Nrc = request.Nrc?.Trim().ToUpperInvariant() ?? string.Empty;
            request.Position = request.Position?.Trim() ?? string.Empty;
            request.Address = request.Address?.Trim() ?? string.Empty;
            request.Phone = NormalizePhone(request.Phone);
            request.EmergencyContactName = request.EmergencyContactName?.Trim() ?? string.Empty;
            request.EmergencyContactPhone = NormalizePhone(request.EmergencyContactPhone);
            request.EmergencyContactRelationship = request.EmergencyContactRelationship?.Trim() ?? string.Empty;
            request.EmergencyContactAddress = request.EmergencyContactAddress?.Trim() ?? string.Empty;
        }

        private Result<StaffResponseModel>? ValidateRequest(StaffRequestModel request)
        {
            var nrcPattern = @"^\d{1,2}/[A-Z]+\((N|P|E)\)\d{6}$";
            // A null or blank NRC becomes an empty string in NormalizeRequest and fails this
            // match, so the NRC is required. The pattern needs one or two digits, a slash, capital
            // letters, N, P or E in parentheses, then exactly six digits.
            if (!Regex.IsMatch(request.Nrc, nrcPattern))
            {
                return Result<StaffResponseModel>.ValidationError(
                    "မှတ်ပုံတင် ပုံစံ မမှန်ပါ။ ဥပမာ - 12/YAGANA(N)123456");
            }

            // The main phone is required, because an empty string fails the pattern. The emergency
            // phone is only checked when one is present.
            if (!IsValidMyanmarPhone(request.Phone) ||
                (!string.IsNullOrEmpty(request.EmergencyContactPhone) && !IsValidMyanmarPhone(request.EmergencyContactPhone)))
            {
                return Result<StaffResponseModel>.ValidationError(
                    "ဖုန်းနံပါတ် ပုံစံ မမှန်ပါ။ 09 ဖြင့် စတင်သော နံပါတ် ထည့်ပါ။");
            }

            return null;
        }

        /// <summary>
        /// Keeps digits only, then rewrites a leading 959 or 9 to 09. For example, "+95 9 123 456
        /// 789" gives 959123456789, and dropping the first two digits before prefixing 0 gives
        /// 09123456789. The input 912345678 becomes 0912345678, and anything else comes back as
        /// digits only.
        /// </summary>
        private static string NormalizePhone(string phone)
        {
            var digitsOnly = Regex.Replace(phone ?? string.Empty, @"\D", string.Empty);

            // 959XXXXXXXX -> 09XXXXXXXX
            if (digitsOnly.StartsWith("959"))
            {
                digitsOnly = "0" + digitsOnly[2..];
            }
            // 9XXXXXXXX -> 09XXXXXXXX
            else if (digitsOnly.StartsWith('9'))
            {
                digitsOnly = "0" + digitsOnly;
            }

            return digitsOnly;
        }

        private static bool IsValidMyanmarPhone(string phone)
        {
            // Accepts 09 followed by 7 to 9 digits, so a number is 9 to 11 digits in all.
            return Regex.IsMatch(phone, @"^09\d{7,9}$");
        }

        private void AddAuditLogIfChanged(int staffId, string fieldChanged, string oldValue, string newValue, int? changedBy)
        {
            if (string.Equals(oldValue, newValue, StringComparison.Ordinal))
            {
                return;
            }

            // Only added to the context; the caller's SaveChangesAsync writes it.
            _context.StaffAuditLogs.Add(new StaffAuditLog
            {
                StaffId = staffId,
                FieldChanged = fieldChanged,
                OldValue = oldValue,
                NewValue = newValue,
                ChangedAt = DevCode.CurrentMyanmarDateTime,
                ChangedBy = changedBy
            });
        }

        /// <summary>
        /// Using nameof keeps these entries in step with renamed response properties, and only
        /// these columns are matched by the paging search.
        /// </summary>
        private static List<string> GetSearchableColumns()
        {
            return new List<string>
            {
                nameof(StaffResponseModel.StaffCode),
                nameof(StaffResponseModel.Name),
                nameof(StaffResponseModel.Gender),
                nameof(StaffResponseModel.Nrc),
                nameof(StaffResponseModel.Position),
                nameof(StaffResponseModel.Phone),
                nameof(StaffResponseModel.Address),
                nameof(StaffResponseModel.EmergencyContactName),
                nameof(StaffResponseModel.EmergencyContactPhone)
            };
        }
    }
}
