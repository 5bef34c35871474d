/*
 * A toolbar item whose visibility is expressed by membership: showing it inserts it into its
 * parent page's ToolbarItems and hiding it removes it. When the item gains a parent, OnParentSet
 * applies the current IsVisible. Later changes go through OnIsVisibleChanged, which ignores
 * unparented items and defers the update to the main thread. Reinsertion keeps the collection
 * ordered by Priority.
 */
using System;
using System.Linq;

using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    public class HidableToolBarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(HidableToolBarItem), true, BindingMode.TwoWay, null, OnIsVisibleChanged);

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            SetVisibility(IsVisible);
        }

        private void SetVisibility(bool isVisible)
        {
            // The parent is taken to be a ContentPage.
            var parentToolbarItems = ((ContentPage)Parent).ToolbarItems;

            // The Contains checks make repeated calls with the same value no-ops, so the item is
            // never added twice or removed when absent.
            if (isVisible && !parentToolbarItems.Contains(this))
            {
                // Inserts before the first item with strictly higher Priority, e.g. priorities
                // [0,2,5] and this item at 2 gives index 2 and [0,2,2,5]; with none higher it is
                // appended.
                var toolBarItem =
                    parentToolbarItems.FirstOrDefault(i => i.Priority > Priority);

                var insertIndex = toolBarItem != null
                    ? parentToolbarItems.IndexOf(toolBarItem)
                    : parentToolbarItems.Count;

                parentToolbarItems.Insert(insertIndex, this);
            }
            else if (!isVisible && parentToolbarItems.Contains(this))
            {
                parentToolbarItems.Remove(this);
            }
        }

        static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // With no parent yet there is no collection to edit; OnParentSet applies the value
            // once the item is attached.
            if (!(bindable is HidableToolBarItem item) || item.Parent == null)
            {
                return;
            }

            // Without begin invoke, Disabled overflow item has the same icon of the previous item
            Device.BeginInvokeOnMainThread(() => item.SetVisibility((bool)newvalue));
        }
    }
}
