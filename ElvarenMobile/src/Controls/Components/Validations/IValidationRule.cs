/*
 * Check returns true to pass; ValidationMessage is the error otherwise.
 */
namespace Elvaren.Mobile.Controls.Components.Validations
{
    public interface IValidationRule
    {
        string ValidationMessage { get; }

        bool Check(object value);
    }
}
