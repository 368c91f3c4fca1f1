/*
 * Contract for prefix-based serial codes. It can format a code from a number and a digit count,
 * generate or fetch the next code, and read or increment a prefix's tracker.
 */
using System;
using Database.AppDbContextModels;
using Shared;

namespace Domain.Features.SerialTrackerFeatures;

public interface ISerialTrackerService
{
    string FormatSerialCode(string prefix, int number, sbyte digitCount);
    Task<string> GenerateSerialCodeAsync(string prefix, bool increment = false);
    /// <summary>
    /// The caller supplies the check that tells whether a candidate code is already taken.
    /// </summary>
    Task<string> GenerateUniqueSerialCodeAsync(string prefix, Func<string, Task<bool>> isCodeTakenAsync);
    Task<int?> GetLastNumberByPrefixAsync(string prefix);
    Task<Result<string?>> GetNextCodeAsync(string prefix);
    Task<SerialTracker?> GetSerialTrackerByPrefixAsync(string prefix);
    Task<bool> IncrementSerialNumberAsync(string prefix);
}
