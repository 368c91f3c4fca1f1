/*
 * Holds constant strings: user-facing response messages, raw-material movement type and source
 * codes, and prefixes for generated serial numbers. Messages containing {0} are templates filled
 * by string formatting, for example through the Format extension, so NotFound formatted with
 * "Role" gives "Role is not found.". The serial prefixes are inputs to CreateSerialNumber, which
 * joins the prefix, a hyphen and a zero-padded number.
 */
namespace Shared.Constants
{
    /// <summary> the constant strings. </summary>
    public class ConstantResponseCode
    {

        /// <summary>The message success.</summary>
        public const string Success = "Success";

        /// <summary>The message create success.</summary>
        public const string CreateSuccess = "{0} is created successfully.";

        /// <summary>The message update success.</summary>
        public const string UpdateSuccess = "{0} is updated successfully.";

        /// <summary>The message delete success.</summary>
        public const string DeleteSuccess = "{0} is deleted successfully.";

        /// <summary>The message duplicate.</summary>
        public const string Duplicate = "{0} is already existed.";

        /// <summary>The message error.</summary>
        public const string Error = "Something went wrong. Please try again later.";

        /// <summary>The not found message.</summary>
        public const string NotFound = "{0} is not found.";

        /// <summary>The invalid credentials message.</summary>
        public const string InvalidCredentials = "Invalid credentials.";

        /// <summary>
        /// Each message from here to the end of the class is complete text with no {0} placeholder,
        /// so it needs no formatting.
        /// </summary>
        public const string RoleIsUsedByUsers = "This role can't be deleted as it is used by some user.";

        public const string SystemDefinedDeleteError = "This data is system defined and cannot be deleted.";

        public const string SendPasswordResetLink = "Reset password link is successfully sent to your email address.";

        public const string InvalidToken = "Invalid token.";

        public const string FirstTimePasswordAlreadyChanged = "Your first time password has already changed.";

        public const string PasswordResetSuccess = "Your password has been reset successfully. Please login with the new password.";

        public const string ReactivatedRequest = "Your account will be activated soon.";

        public const string Deactivated = "Your account has been deactivated. Please contact to administrator.";

        public const string TempSaveSuccess = "Your data is successfully saved as temp data.";

        public const string Submitted = "Record is successfully submitted.";

        public const string PaymentConfirmed = "Record is successfully confirmed for payment.";

        public const string PaymentDeclined = "Record is successfully declined for payment.";

        public const string PaymentExpired = "Your payment is expired. Please retry payment to continue.";
    }

    /// <summary>
    /// Movement type codes for raw material stock, all in upper case, unlike the lower-case source
    /// codes below.
    /// </summary>
    public class ConstantRmMovementType
    {
        public const string Receipt     = "RECEIPT";
        public const string Withdrawal  = "WITHDRAWAL";
        public const string Damage      = "DAMAGE";
        public const string Replacement = "REPLACEMENT";
    }

    /// <summary>
    /// Source codes for raw material movements, written in lower case with underscores.
    /// </summary>
    public class ConstantRmMovementSource
    {
        public const string PurchaseReceipt     = "rm_purchase_receipt";
        public const string Withdrawal          = "rm_withdrawal";
        public const string ManualDamage        = "rm_manual_damage";
        public const string Adjustment          = "rm_adjustment";
        public const string AdjustmentReplacement = "rm_adjustment_replacement";
    }

    /// <summary>
    /// Prefixes passed to CreateSerialNumber; with the default length of 6, Supplier and a last
    /// number of 7 give "SUP-000007".
    /// </summary>
    public class ConstantSerialPrefix
    {
        public const string Category = "CAT";
        public const string RawMaterial = "RM";
        public const string Staff = "ST";
        public const string PurifiedWaterProduct = "WP";
        public const string ProductUnit = "PU";
        public const string Village = "V";

        public const string RmPurchase = "PO";
        public const string RmIssue = "RM";
        public const string RmAdjustment = "ADJ";
        public const string FinishedGoodsProduction = "PRD";
        public const string AgentSetup = "AGT";
        public const string Supplier = "SUP";
    }
}
