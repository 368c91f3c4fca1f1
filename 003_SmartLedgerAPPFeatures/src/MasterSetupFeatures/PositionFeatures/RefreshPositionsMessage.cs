/*
 * Carries no data; receiving it signals that the position list should reload.
 */
namespace SmartLedgerAPP.Features.MasterSetupFeatures.PositionFeatures;

public record RefreshPositionsMessage;
