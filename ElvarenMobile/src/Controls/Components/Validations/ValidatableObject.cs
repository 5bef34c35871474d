using System.Collections.Generic;
using System.Linq;
using Elvaren.Mobile.Controls.Components.Base;
using Prism.Mvvm;

namespace Elvaren.Mobile.Controls.Components.Validations
{
    /// <summary>
    /// A value bound to a field outside a form, with the rules it must pass; Message shows the
    /// first failed rule after Validate.
    /// </summary>
    public class ValidatableObject : BindableBase
    {
        private object _value;
        private string _message;

        public object Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public IList<IValidationRule> ValidationRules { get; } = new List<IValidationRule>();

        public ValidationResult Validate()
        {
            var result = new ValidationResult();
            foreach (var rule in ValidationRules.Where(r => !r.Check(Value)))
            {
                result.Errors.Add(rule.ValidationMessage);
            }

            Message = result.Errors.FirstOrDefault();
            return result;
        }

        public void Clear()
        {
            Value = null;
            Message = null;
        }
    }
}
