/*
 * Chooses which Xamarin.Forms filter editor template to show for each Filter item. The choice
 * comes from the field type of the filter's data property, falling back to its display property
 * type and then to a plain text editor. A new DataTemplate is built on every call.
 */
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Views.Templates.Filters;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls {
	public class FilterDataTemplateSelector : DataTemplateSelector {
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container) {
			// Items that are not Filter objects get no template (null).
			if (!(item is Filter filter))
				return null;

			// When DataPropertyType is set, this switch returns in every case, so
			// DisplayPropertyType is never consulted.
			if (filter.DataPropertyType != null) {
				switch (filter.DataPropertyType.FieldType) {
					case UiPresentation.Checkbox:
					case UiPresentation.Switch:
					case UiPresentation.Image:
					case UiPresentation.File:
					case UiPresentation.Select:
					case UiPresentation.Radio:
					case UiPresentation.Signature:
						// Choice-style presentations such as Checkbox or Radio all share the
						// picker template.
						return new DataTemplate(typeof(PickerEditorDataTemplate));
					case UiPresentation.Date:
						return new DataTemplate(typeof(DateRangeFilterDataTemplate));
					case UiPresentation.Time:
						return new DataTemplate(typeof(TimeRangeFilterDataTemplate));
					case UiPresentation.Integer:
					case UiPresentation.Decimal:
						return new DataTemplate(typeof(NumericRangeFilterDataTemplate));
					case UiPresentation.Text:
					case UiPresentation.TextArea:
					case UiPresentation.CurrentUser:
					case UiPresentation.PreviousUser:
					case UiPresentation.Position:
					case UiPresentation.Html:
					case UiPresentation.Url:
					case UiPresentation.LinkedImage:
					case UiPresentation.Email:
					case UiPresentation.PhoneNo:
					case UiPresentation.Group:
					case UiPresentation.StatusGroup:
					case UiPresentation.MultiSelect:
					case UiPresentation.Segmented:
					case UiPresentation.DateTime:
					case UiPresentation.Scanner:
					case UiPresentation.Collection:
					// The listed cases and any unlisted enum value fall through to the text
					// editor, so a DateTime field gets free text rather than a date range.
					default:
						return new DataTemplate(typeof(TextEditorDataTemplate));
				}
			}

			if (filter.DisplayPropertyType != null) {
				switch (filter.DisplayPropertyType.FieldType) {
					case DisplayFieldType.Number:
						return new DataTemplate(typeof(NumericRangeFilterDataTemplate));
					case DisplayFieldType.Toggle:
						return new DataTemplate(typeof(PickerEditorDataTemplate));
					case DisplayFieldType.Date:
						return new DataTemplate(typeof(DateRangeFilterDataTemplate));
					case DisplayFieldType.Time:
						return new DataTemplate(typeof(TimeRangeFilterDataTemplate));
					case DisplayFieldType.Text:
					case DisplayFieldType.LocalizedText:
					case DisplayFieldType.DateTime:
					default:
						// Text-like display fields get a picker when the filter has any options,
						// otherwise free text.
						return filter.Options.HasAny()
							? new DataTemplate(typeof(PickerEditorDataTemplate))
							: new DataTemplate(typeof(TextEditorDataTemplate));
				}
			}

			// Neither property type is set, so the filter gets a text editor.
			return new DataTemplate(typeof(TextEditorDataTemplate));
		}
	}
}
