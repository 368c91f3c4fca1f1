using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SmartLedgerAPP.Helpers;

/// <summary>
/// Base of every view model: observable (the [ObservableProperty]/[RelayCommand] generators need
/// an ObservableObject base) and able to validate a nested request model by its DataAnnotations.
/// </summary>
public abstract class ValidatableViewModel : ObservableValidator
{
    /// <summary>
    /// Validates every annotated property of <paramref name="model"/> (the view model's property
    /// <paramref name="propertyName"/>); true when all pass.
    /// </summary>
    protected bool ValidateModel(object model, string propertyName)
    {
        var results = new List<ValidationResult>();
        return Validator.TryValidateObject(model, new ValidationContext(model) { MemberName = propertyName }, results, validateAllProperties: true);
    }
}
