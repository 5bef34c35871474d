/*
 * Picks a list-row template per bound item. Data objects and transactions get their own templates
 * when they have display field values, and fall back to a bare template when they have none. The
 * three templates are built once in the constructor and reused for every item. Items of any other
 * type get null.
 */
using System.Linq;

using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Base;
using Elvaren.Mobile.Views.Templates.Lists;

using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    public class ItemDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _elementItemTemplate;
        private readonly DataTemplate _transactionItemTemplate;
        private readonly DataTemplate _bareItemDataTemplate;

        public ItemDataTemplateSelector()
        {
            _elementItemTemplate = new DataTemplate(typeof(ElementItemTemplate));
            _transactionItemTemplate = new DataTemplate(typeof(TransactionItemTemplate));
            _bareItemDataTemplate = new DataTemplate(typeof(BareItemDataTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is DataObjectBaseModel dataObjectItem)
            {
                // ToList enumerates DisplayFieldValues in full before Any runs. An empty sequence
                // selects the bare template.
                return dataObjectItem.DisplayFieldValues.ToList().Any()
                    ? _elementItemTemplate
                    : _bareItemDataTemplate;
            }

            if (item is TransactionModel transactionItem)
            {
                return transactionItem.DisplayFieldValues.ToList().Any()
                    ? _transactionItemTemplate
                    : _bareItemDataTemplate;
            }

            return null;
        }
    }
}
