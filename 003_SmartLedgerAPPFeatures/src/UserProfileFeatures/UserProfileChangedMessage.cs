namespace SmartLedgerAPP.Features.UserProfileFeatures;

/// <summary>
/// Sent by UserProfileViewModel after TokenStore holds the new profile; the header reads the new
/// name and picture from TokenStore when it arrives.
/// </summary>
public record UserProfileChangedMessage;
