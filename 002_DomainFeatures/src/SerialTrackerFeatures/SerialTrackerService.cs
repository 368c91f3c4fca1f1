using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;

namespace Domain.Features.SerialTrackerFeatures;

public class SerialTrackerService(AppDbContext context, IBaseService baseService) : ISerialTrackerService
{
    /// <summary>
    /// Get the next serial code for a given prefix (preview - no increment)
    /// Returns the code that will be generated next without incrementing the counter
    /// </summary>
    public async Task<Result<string>> GetNextCodeAsync(string prefix)
    {
        var code = await GenerateSerialCodeAsync(prefix, false);
        if (string.IsNullOrEmpty(code))
        {
            return Result<string>.Error($"Prefix '{prefix}' မတွေ့ရှိပါ/မရှိပါ။", null);
        }
        return Result<string>.Success(code, "Success");
    }

    /// <summary>
    /// Generate the next serial code for a given prefix
    /// </summary>
    /// <param name="prefix">The code prefix (e.g., "PSH-", "ITM-")</param>
    /// <param name="increment">Whether to increment the last number (true when actually creating a record)</param>
    /// <returns>The formatted serial code</returns>
    public async Task<string?> GenerateSerialCodeAsync(string prefix, bool increment = false)
    {
        // This lookup creates and saves a tracker for a missing or deleted prefix, so the first
        // code for a new prefix is numbered 1.
        var tracker = await GetSerialTrackerByPrefixAsync(prefix);
        if (tracker == null)
        {
            return null;
        }

        if (increment)
        {
            // Actually increment the number (for creation) in the database and read it back in one transaction
            var modifiedDate = baseService.CurrentMyanmarDateTime;
            // A transaction is opened only when none is active. Otherwise the update and the
            // read-back join the caller's transaction, and the caller commits. A transaction
            // opened here and never committed, because the update or read threw, is rolled back on
            // dispose.
            await using var transaction = context.Database.CurrentTransaction == null
                ? await context.Database.BeginTransactionAsync()
                : null;
            // The increment runs as one UPDATE in the database, so concurrent callers each get a
            // distinct number. It goes around the change tracker, so the tracked tracker instance
            // keeps its old LastNumber.
            var trackerRow = context.SerialTrackers.Where(x => x.Id == tracker.Id);
            await trackerRow.ExecuteUpdateAsync(s => s
                .SetProperty(x => x.LastNumber, x => x.LastNumber + 1)
                .SetProperty(x => x.ModifiedDate, modifiedDate));
            // Reads back the stored value. For example, 41 becomes 42, and with prefix "PSH-" and
            // 4 digits the code is "PSH-0042".
            var lastNumber = await trackerRow.Select(x => x.LastNumber).FirstAsync();
            if (transaction != null)
            {
                await transaction.CommitAsync();
            }
            return FormatSerialCode(tracker.Prefix, lastNumber, tracker.DigitCount);
        }
        else
        {
            // Just preview the next code without incrementing
            return FormatSerialCode(tracker.Prefix, tracker.LastNumber + 1, tracker.DigitCount);
        }
    }

    /// <summary>
    /// Generate a unique serial code by checking if it already exists
    /// </summary>
    public async Task<string?> GenerateUniqueSerialCodeAsync(string prefix, Func<string, Task<bool>> isCodeTakenAsync)
    {
        string? code;
        // Every pass uses up a number even when the code is taken, so skipped numbers are never
        // handed out again.
        do
        {
            // Each number is taken by the database's own increment, as for creation above
            code = await GenerateSerialCodeAsync(prefix, true);
        } while (code != null && await isCodeTakenAsync(code));

        return code;
    }

    /// <summary>
    /// Format a serial code with prefix and zero-padded number
    /// </summary>
    public string FormatSerialCode(string prefix, int number, sbyte digitCount)
    {
        // PadLeft only pads and never truncates: 12345 with 4 digits stays "12345". A negative
        // digitCount makes PadLeft throw.
        var numberString = number.ToString().PadLeft(digitCount, '0');
        return prefix + numberString;
    }

    /// <summary>
    /// Get the last used number for a prefix
    /// </summary>
    public async Task<int?> GetLastNumberByPrefixAsync(string prefix)
    {
        var tracker = await GetSerialTrackerByPrefixAsync(prefix);
        return tracker?.LastNumber;
    }

    /// <summary>
    /// Manually increment the serial number for a prefix
    /// </summary>
    public async Task<bool> IncrementSerialNumberAsync(string prefix)
    {
        var tracker = await GetSerialTrackerByPrefixAsync(prefix);
        if (tracker == null)
        {
            return false;
        }

        // This change goes through the change tracker, not the single atomic UPDATE used in
        // GenerateSerialCodeAsync.
        tracker.LastNumber += 1;
        tracker.ModifiedDate = baseService.CurrentMyanmarDateTime;
        context.SerialTrackers.Update(tracker);
        return await context.SaveChangesAsync() > 0;
    }

    /// <summary>
    /// Get SerialTracker by prefix
    /// </summary>
    public async Task<SerialTracker?> GetSerialTrackerByPrefixAsync(string prefix)
    {
        // Tracked, so a second code for the same prefix in one request gets the instance already
        // updated instead of a copy that Update could not attach.
        var tracker = await context.SerialTrackers
            .AsTracking()
            .FirstOrDefaultAsync(x => x.Prefix == prefix && !x.DelFg);

        if (tracker == null)
        {
            // Create a new serial tracker if it doesn't exist
            tracker = new SerialTracker
            {
                Prefix = prefix,
                LastNumber = 0,
                DigitCount = 4,
                CreatedDate = baseService.CurrentMyanmarDateTime,
                DelFg = false
            };
            // Saved at once so the new row has an Id, which the increment's UPDATE filters on.
            await context.SerialTrackers.AddAsync(tracker);
            await context.SaveChangesAsync();
        }

        return tracker;
    }
}
