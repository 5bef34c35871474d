using Elvaren.Mobile.Resources;

namespace Elvaren.Mobile.Controls.Components.Validations
{
    /// <summary>
    /// A missing value passes; a value passes when its text has at most the given length.
    /// </summary>
    public class IsMaxLengthRule : IValidationRule
    {
        private readonly int _maxLength;

        public IsMaxLengthRule(int maxLength)
        {
            _maxLength = maxLength;
        }

        public string ValidationMessage => string.Format(AppResources.ErrorMaxLength, _maxLength);

        public bool Check(object value)
        {
            return (value?.ToString().Length ?? 0) <= _maxLength;
        }
    }
}
