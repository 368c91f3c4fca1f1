/*
 * Empty message that makes the raw material issue list reload its grid.
 */
namespace SmartLedgerAPP.Features.InventoryFeatures.RawMaterialIssueFeatures;

public record RefreshRawMaterialIssuesMessage;
