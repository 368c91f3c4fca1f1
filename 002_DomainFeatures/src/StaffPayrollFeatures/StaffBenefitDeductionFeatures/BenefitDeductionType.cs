/*
 * Upper-case string codes that separate benefits from deductions.
 */
namespace Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;

public static class BenefitDeductionType
{
    public const string Benefit = "BENEFIT";
    public const string Deduction = "DEDUCTION";
}
