using Database.AppDbContextModels;
using Shared;

namespace Domain.Features.SerialTrackerFeatures;

/// <summary>
/// Each prefix has its own stored counter, and codes are the prefix plus the counter zero-padded.
/// In SerialTrackerService an unknown prefix gets a tracker created on first lookup, so even the
/// read-only methods can write a row.
/// </summary>
public interface ISerialTrackerService
{
    /// <summary>
    /// Get the next serial code for a given prefix (preview - no increment)
    /// Returns the code that will be generated next without incrementing the counter
    /// </summary>
    Task<Result<string>> GetNextCodeAsync(string prefix);
    /// <summary>
    /// Generate the next serial code for a given prefix
    /// </summary>
    /// <param name="prefix">The code prefix (e.g., "PSH-", "ITM-")</param>
    /// <param name="increment">Whether to increment the last number (true when actually creating a record)</param>
    /// <returns>The formatted serial code</returns>
    Task<string?> GenerateSerialCodeAsync(string prefix, bool increment = false);

    /// <summary>
    /// Generate a unique serial code by checking if it already exists
    /// </summary>
    Task<string?> GenerateUniqueSerialCodeAsync(string prefix, Func<string, Task<bool>> isCodeTakenAsync);

    /// <summary>
    /// Format a serial code with prefix and zero-padded number
    /// </summary>
    string FormatSerialCode(string prefix, int number, sbyte digitCount);

    /// <summary>
    /// Get the last used number for a prefix
    /// </summary>
    Task<int?> GetLastNumberByPrefixAsync(string prefix);

    /// <summary>
    /// Manually increment the serial number for a prefix
    /// </summary>
    Task<bool> IncrementSerialNumberAsync(string prefix);

    /// <summary>
    /// Get SerialTracker by prefix
    /// </summary>
    Task<SerialTracker?> GetSerialTrackerByPrefixAsync(string prefix);
}
