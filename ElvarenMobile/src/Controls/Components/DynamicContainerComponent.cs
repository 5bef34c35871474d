using System.Collections.Generic;
using System.Linq;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Components
{
    /// <summary>
    /// A group of fields: the button opens the group's own form (Form) in a popup; the filled
    /// values are listed below it. The values belong to the fields, not to the group.
    /// </summary>
    public class DynamicContainerComponent : BaseComponent
    {
        private readonly Label _summary = new Label();

        public DynamicContainerComponent(IFormMediator mediator, DataPropertyModel dataProperty, IEnumerable<DataPropertyModel> dataProperties = null) : base(mediator, dataProperty)
        {
            Form = new FormMediator(mediator?.AppServiceFacade, DataPropertyType?.DataPropertyTypes, dataProperties);

            var button = CreateCommandButton("DisplayDynamicContainerCommand");
            button.SetBinding(Button.TextProperty, new Binding(nameof(LabelText), source: this));
            _summary.SetDynamicResource(StyleProperty, "SmallTextStyle");

            var layout = new StackLayout { Spacing = 4 };
            layout.Children.Add(button);
            layout.Children.Add(_summary);
            layout.Children.Add(CreateMessageLabel());
            Content = layout;

            UpdateSummary();
        }

        public FormMediator Form { get; }

        /// <summary>
        /// Checks the group's fields and shows what they hold; run when the popup is submitted.
        /// </summary>
        public override ValidationResult Validate(bool displayErrorMessages = true)
        {
            var result = new ValidationResult();
            if (Form.Validate().Any())
            {
                result.Errors.Add(AppResources.ErrorFormValidation);
            }

            UpdateSummary();
            return DisplayResult(result, displayErrorMessages);
        }

        public override void Clear()
        {
            base.Clear();
            Form.Clear();
            UpdateSummary();
        }

        private void UpdateSummary()
        {
            _summary.Text = string.Join("\n", Form.VisibleComponents
                .Where(c => c.GetComponentValue() != null && !(c is DynamicContainerComponent))
                .Select(c => $"{c.LabelText}: {c.GetComponentValue()}"));
            _summary.IsVisible = _summary.Text.Length > 0;
        }
    }
}
