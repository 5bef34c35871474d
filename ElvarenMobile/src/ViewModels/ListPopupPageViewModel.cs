/*
 * Copies the options of an OptionsComponent passed as "component" into a list, shows all of them
 * and narrows Items by a typed text. A tapped option is written back to the component's
 * SelectedItem before the popup closes. Closing through CloseCommand leaves the choice unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// The options of a component as a list that a typed text narrows; the option tapped becomes
    /// the component's choice.
    /// </summary>
    public class ListPopupPageViewModel : BaseViewModel
    {
        #region --- Private members ---

        private OptionsComponent _component;
        /// <summary>
        /// Starts empty so Items and the filter still work when no component or no ItemsSource is
        /// passed.
        /// </summary>
        private IList<object> _options = new List<object>();
        private IList<object> _items;
        private object _selectedItem;

        #endregion

        #region --- Public members ---

        public IList<object> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public object SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public DelegateCommand<string> FilterCommand => CreateCommand<string>((text) =>
        {
            // Text that is empty or only whitespace restores the full list. Otherwise the trimmed
            // text is matched anywhere in each option's ToString, ignoring case, so " ab " matches
            // "Label". A null option never matches, because a null index compared with 0 is false.
            Items = string.IsNullOrWhiteSpace(text)
                ? _options
                : _options.Where(o => o?.ToString().IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        });

        public DelegateCommand ItemSelectedCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteItemSelectedCommand());
        });

        public DelegateCommand CloseCommand => CreateCommand(async () =>
        {
            await RunSafe(NavigationService.GoBackAsync());
        });

        #endregion

        #region --- Constructor ---

        public ListPopupPageViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue("component", out _component) && _component != null)
            {
                Title = _component.LabelText;
                // ToList takes a snapshot of ItemsSource, so later changes to that source do not
                // reach this list.
                _options = _component.ItemsSource?.Cast<object>().ToList() ?? _options;
            }

            Items = _options;
        }

        #endregion

        #region --- Private helpers ---

        private async Task ExecuteItemSelectedCommand()
        {
            // Nothing happens for a null selection.
            if (SelectedItem == null)
            {
                return;
            }

            _component.SelectedItem = SelectedItem;
            await NavigationService.GoBackAsync();
        }

        #endregion
    }
}
