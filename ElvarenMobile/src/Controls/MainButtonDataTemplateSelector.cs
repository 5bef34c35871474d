/*
 * Chooses the view template for each MainButton item bound to a Xamarin.Forms list, based on the
 * item's LayoutType (grid or row) and its concrete button subtype. The constructor builds eight
 * templates once, and OnSelectTemplate hands back one of them. Items that are not MainButtons, or
 * are subtypes with no matching template, get null.
 */
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Views.MainButtons.Grid;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    public class MainButtonDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Grid templates come from the Views.MainButtons.Grid namespace imported above.
        /// </summary>
        private readonly DataTemplate _mainTransactionTypeButtonTemplate;
        private readonly DataTemplate _mainActiveTransactionsButtonTemplate;
        private readonly DataTemplate _mainListsButtonTemplate;
        private readonly DataTemplate _mainScanButtonTemplate;
        /// <summary>
        /// Row templates use the same type names from Views.MainButtons.Row, so they are written
        /// fully qualified to avoid clashing with the imported grid types.
        /// </summary>
        private readonly DataTemplate _mainRowTransactionTypeButtonTemplate;
        private readonly DataTemplate _mainRowActiveTransactionsButtonTemplate;
        private readonly DataTemplate _mainRowListsButtonTemplate;
        private readonly DataTemplate _mainRowScanButtonTemplate;

        /// <summary>
        /// Each template is created once here, so repeated calls for many items return the same
        /// DataTemplate instance instead of a new one per item.
        /// </summary>
        public MainButtonDataTemplateSelector()
        {
            _mainTransactionTypeButtonTemplate = new DataTemplate(typeof(MainTransactionTypeButtonTemplate));
            _mainActiveTransactionsButtonTemplate = new DataTemplate(typeof(MainActiveTransactionsButtonTemplate));
            _mainListsButtonTemplate = new DataTemplate(typeof(MainListsButtonTemplate));
            _mainScanButtonTemplate = new DataTemplate(typeof(MainScanButtonTemplate));

            _mainRowTransactionTypeButtonTemplate = new DataTemplate(typeof(Views.MainButtons.Row.MainTransactionTypeButtonTemplate));
            _mainRowActiveTransactionsButtonTemplate = new DataTemplate(typeof(Views.MainButtons.Row.MainActiveTransactionsButtonTemplate));
            _mainRowListsButtonTemplate = new DataTemplate(typeof(Views.MainButtons.Row.MainListsButtonTemplate));
            _mainRowScanButtonTemplate = new DataTemplate(typeof(Views.MainButtons.Row.MainScanButtonTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The as cast yields null both for a null item and for any non-MainButton object, so
            // both end here with no template.
            var mainButton = item as MainButton;
            if (mainButton == null)
            {
                return null;
            }

            switch (mainButton.LayoutType)
            {
                case MainButtonLayoutType.Grid:
                // default shares the Grid branch, so any LayoutType other than Row, including
                // values not listed, uses a grid template.
                default:
                    // Subtype checks run in order and the first matching is test wins.
                    if (mainButton is MainTransactionTypeButton)
                    {
                        return _mainTransactionTypeButtonTemplate;
                    }
                    else if (mainButton is MainActiveTransactionsButton)
                    {
                        return _mainActiveTransactionsButtonTemplate;
                    }
                    else if (mainButton is MainListsButton)
                    {
                        return _mainListsButtonTemplate;
                    }
                    else if (mainButton is MainScanButton)
                    {
                        return _mainScanButtonTemplate;
                    }
                    // A MainButton of an unlisted subtype leaves the switch and reaches the final
                    // null return.
                    break;
                case MainButtonLayoutType.Row:
                    if (mainButton is MainTransactionTypeButton)
                    {
                        return _mainRowTransactionTypeButtonTemplate;
                    }
                    else if (mainButton is MainActiveTransactionsButton)
                    {
                        return _mainRowActiveTransactionsButtonTemplate;
                    }
                    else if (mainButton is MainListsButton)
                    {
                        return _mainRowListsButtonTemplate;
                    }
                    else if (mainButton is MainScanButton)
                    {
                        return _mainRowScanButtonTemplate;
                    }
                    // Same unmatched-subtype case for the row layout.
                    break;
            }

            return null;
        }
    }
}
