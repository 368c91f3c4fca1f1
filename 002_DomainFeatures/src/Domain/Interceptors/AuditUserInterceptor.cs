using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Shared.Extensions;

namespace Domain.Interceptors;

/// <summary>
/// Stamps the audit columns (<c>CreatedBy</c> / <c>ChangedBy</c> / <c>ModifiedBy</c>) with the current
/// request user's id, so every write path is covered without each call site doing it by hand.
///
/// Rules:
///   - Added entities: set <c>CreatedBy</c> AND <c>ChangedBy</c> to the caller's id.
///   - Modified entities: set <c>ModifiedBy</c> to the caller's id, and mark <c>CreatedBy</c> as
///     unmodified so the original creator is never overwritten on UPDATE.
///   - Anonymous callers: do nothing.
/// </summary>
public class AuditUserInterceptor : SaveChangesInterceptor
{
    private readonly IHttpContextAccessor _httpContextAccessor;

    public AuditUserInterceptor(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
    {
        StampUser(eventData.Context);
        return base.SavingChanges(eventData, result);
    }

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(
        DbContextEventData eventData,
        InterceptionResult<int> result,
        CancellationToken cancellationToken = default)
    {
        StampUser(eventData.Context);
        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }

    private void StampUser(DbContext? context)
    {
        // Runs outside a request too, such as in background work; there HttpContext is null and
        // nothing is stamped.
        var userId = _httpContextAccessor.HttpContext?.User.GetUserId();
        // A missing context or a caller with no user id leaves every entry as it is.
        if (context == null || userId == null) return;

        // Changes are detected explicitly before stamping, so entities edited through plain
        // property writes are seen in their current state.
        context.ChangeTracker.DetectChanges();

        // Entries in Deleted or Unchanged state are skipped; only inserts and updates are stamped.
        foreach (var entry in context.ChangeTracker.Entries())
        {
            switch (entry.State)
            {
                case EntityState.Added:
                    // An added row gets both columns, so ChangedBy is filled in from the first
                    // insert.
                    SetUserId(entry, "CreatedBy", userId.Value);
                    SetUserId(entry, "ChangedBy", userId.Value);
                    break;
                case EntityState.Modified:
                    SetUserId(entry, "ModifiedBy", userId.Value);
                    var createdBy = entry.Metadata.FindProperty("CreatedBy");
                    if (createdBy != null)
                    {
                        // Stops CreatedBy being written on an update, even when an attached entity
                        // carries a default or empty value there.
                        entry.Property(createdBy).IsModified = false;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Entities without the named column are skipped, so one interceptor can serve every table.
    /// </summary>
    private static void SetUserId(Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry entry, string propertyName, int userId)
    {
        var property = entry.Metadata.FindProperty(propertyName);
        if (property == null) return;

        // Handles int, int?, long and long? columns; any other column type is left untouched.
        var type = Nullable.GetUnderlyingType(property.ClrType) ?? property.ClrType;
        if (type == typeof(int))
        {
            entry.Property(property).CurrentValue = userId;
        }
        else if (type == typeof(long))
        {
            entry.Property(property).CurrentValue = (long)userId;
        }
    }
}
