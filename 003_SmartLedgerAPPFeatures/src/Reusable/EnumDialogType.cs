/*
 * Names the three kinds of result dialog: success, error and warning.
 */
namespace SmartLedgerAPP.Features.Reusable;

public enum EnumDialogType
{
    Success,
    Error,
    Warning
}
