namespace SmartLedgerAPP.Features.ExpenseFeatures.ExpenseRecordFeatures;

/// <summary>
/// One expense type of the form's list: Code is what the record stores, Label is what the ComboBox
/// shows (it has no item template, so it shows ToString()).
/// </summary>
public record ExpenseTypeChoice(string Code, string Label)
{
    public override string ToString() => Label;
}
