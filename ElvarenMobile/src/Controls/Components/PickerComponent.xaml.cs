/*
 * Provides a form field that lets the user pick one option, using either a dropdown picker or a
 * text-style list entry. Bindable properties and inherited ones reach the inner XAML controls only
 * through the OnPropertyChanged switch, which pushes each new value into the controls. The
 * picker's selection is bound back to the component's SelectedItem, and each change to
 * SelectedItem runs Command and updates the clear button. Focus and tap handlers keep the frame's
 * border colour and the visible editor in step.
 */
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.ViewModels.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls.Components
{
    public partial class PickerComponent : OptionsComponent
    {
        #region -- Bindable Properties --
        /// <summary>
        /// Holds the property path each item is shown by in the dropdown; OnPropertyChanged turns
        /// it into the picker's ItemDisplayBinding.
        /// </summary>
        public static readonly BindableProperty ItemDisplayProperty = BindableProperty.Create(
            nameof(ItemDisplay),
            typeof(string),
            typeof(PickerComponent),
            default(string),
            BindingMode.OneWay);
        public string ItemDisplay
        {
            get => (string)GetValue(ItemDisplayProperty);
            set => SetValue(ItemDisplayProperty, value);
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title),
            typeof(string),
            typeof(PickerComponent),
            default(string),
            BindingMode.OneWay);
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// The default is true, so the clear button is allowed unless a binding turns it
        /// off.
        /// </summary>
        public static readonly BindableProperty IsClearButtonEnabledProperty = BindableProperty.Create(
            nameof(IsClearButtonEnabled),
            typeof(bool),
            typeof(PickerComponent),
            true,
            BindingMode.OneWay);

        public bool IsClearButtonEnabled
        {
            get => (bool)GetValue(IsClearButtonEnabledProperty);
            set => SetValue(IsClearButtonEnabledProperty, value);
        }

        /// <summary>
        /// Reflects only the dropdown picker's focus, so it reads false while the list entry is the
        /// one focused.
        /// </summary>
        public bool IsFocused => editorControl.IsFocused;

        #endregion

        public event EventHandler SelectedIndexChanged;

        public PickerComponent() : this(null, null)
        {
        }
        public PickerComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            // Whichever runs first, this constructor or an early OnPropertyChanged during base
            // construction, builds the XAML controls, so the code below never touches controls
            // that don't exist yet.
            if (!_initialized)
            {
                _initialized = true;
                InitializeComponent();
            }
            listEditorControl.Focused += OnEditorFocused;
            listEditorControl.Unfocused += OnEditorUnfocused;
            editorControl.Focused += OnEditorFocused;
            editorControl.Unfocused += OnEditorUnfocused;
            editorControl.SelectedIndexChanged += OnSelectedIndexChanged;
            // Links the picker's SelectedItem to this component's SelectedItem, so a pick made in
            // the dropdown reaches the component's own property.
            editorControl.SetBinding(Picker.SelectedItemProperty, new Binding
            {
                Source = this,
                Path = SelectedItemProperty.PropertyName
            });

            // A tap anywhere in the frame focuses whichever editor is showing; if both were
            // visible, the dropdown would win.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                if (editorControl.IsVisible)
                {
                    editorControl.Focus();
                }
                else if (listEditorControl.IsVisible)
                {
                    listEditorControl.Focus();
                }
            };
            editorFrame.GestureRecognizers.Add(tapGestureRecognizer);
        }
        #region -- Public helpers --

        /// <summary>
        /// Form code reads and writes the selection through these two overrides without knowing
        /// which editor is on screen.
        /// </summary>
        public override object GetComponentValue()
        {
            return GetSelectedValue();
        }

        public override void SetComponentValue(object value)
        {
            SetSelectedValue(value);
        }
        #endregion

        #region -- Binding events --

        /// <summary>
        /// Each case copies one changed property onto the inner controls; properties not listed
        /// here have no effect on the visuals.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (!_initialized)
            {
                _initialized = true;
                InitializeComponent();
            }
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(HasErrors):
                    if (HasErrors)
                    {
                        editorFrame.BorderColor = AppResourceHelper.ErrorColor;
                        editorMessage.IsVisible = true;
                    }
                    else
                    {
                        editorFrame.BorderColor = AppResourceHelper.DefaultBorderColor;
                        editorMessage.IsVisible = false;
                    }
                    break;
                case nameof(ItemDisplay):
                    // The string is used as a path on each item, so ItemDisplay "Name" shows every
                    // item's Name property in the dropdown.
                    editorControl.ItemDisplayBinding = new Binding(ItemDisplay);
                    break;
                case nameof(Title):
                    editorControl.Title = Title;
                    break;
                case nameof(IsEnabled):
                    listEditorControl.IsEnabled = IsEnabled;
                    editorControl.IsEnabled = IsEnabled;
                    editorFrame.IsEnabled = IsEnabled;
                    // A disabled field is greyed: white when enabled, light gray when not.
                    editorFrame.BackgroundColor = IsEnabled ? Color.White : Color.LightGray;
                    break;
                case nameof(LabelText):
                    editorLabel.Text = LabelText;
                    break;
                case nameof(LabelFontFamily):
                    editorLabel.FontFamily = LabelFontFamily;
                    break;
                case nameof(LabelFontAttributes):
                    editorLabel.FontAttributes = LabelFontAttributes;
                    break;
                case nameof(Message):
                    editorMessage.Text = Message;
                    break;
                case nameof(ItemsSource):
                    // Color options use the popup-list entry when HaveMoreThan(10) holds; every
                    // other source uses the dropdown, and the other editor is hidden. A null
                    // source leaves both as they are.
                    if (ItemsSource != null)
                    {
                        if (ItemsSource.HaveMoreThan(10)
                            && ItemsSource is IEnumerable<ColorSelectOptionModel>)
                        {
                            listEditorControl.IsVisible = true;
                            editorControl.IsVisible = false;
                        }
                        else
                        {
                            editorControl.IsVisible = true;
                            listEditorControl.IsVisible = false;
                        }
                    }
                    // Runs even for a null source, which clears the dropdown's items while leaving
                    // editor visibility unchanged.
                    editorControl.ItemsSource = ItemsSource;
                    break;
                case nameof(SelectedItem):
                    editorControl.SelectedItem = SelectedItem;
                    // Colour options also show their name in the list entry and tint both editors'
                    // text; any other item, or null, empties the list entry's text.
                    if (SelectedItem is ColorSelectOptionModel selectedModel)
                    {
                        listEditorControl.Text = selectedModel.Name;
                        editorControl.TextColor = GetColor(selectedModel);
                        listEditorControl.TextColor = GetColor(selectedModel);
                    }
                    else
                    {
                        listEditorControl.Text = null;
                    }
                    // The clear button appears only when there is a selection and clearing is
                    // allowed, so clearing the selection hides it again.
                    clearButton.IsVisible = SelectedItem != null && IsClearButtonEnabled;

                    // Runs Command with a null parameter on every selection change, and only if
                    // CanExecute(null) allows it.
                    Execute(Command);
                    break;
            }
        }

        private void OnEditorFocused(object sender, FocusEventArgs e)
        {

            // Focus changes the border only while at least one editor is enabled. When the list
            // entry is showing, Command also runs with this component as its parameter.
            if (editorControl.IsEnabled || listEditorControl.IsEnabled)
            {
                if (listEditorControl.IsVisible)
                {
                    Execute(Command, this);
                }

                editorFrame.BorderColor = FocusColor;
            }

        }

        private void OnEditorUnfocused(object sender, FocusEventArgs e)
        {
            // Leaving the field puts the error colour back if errors remain, and otherwise light
            // gray.
            editorFrame.BorderColor = HasErrors ? AppResourceHelper.ErrorColor : Color.LightGray;
        }


        /// <summary>
        /// Outside listeners hear about the change before NotifyAsync is awaited; the sender passed
        /// on is the inner picker, not this component.
        /// </summary>
        private async void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedIndexChanged?.Invoke(sender, e);
            await NotifyAsync();
        }

        #endregion
        /// <summary>
        /// A null command does nothing, and a command whose CanExecute returns false for the given
        /// parameter is skipped silently.
        /// </summary>
        public static void Execute(ICommand command, object parameter = null)
        {
            if (command == null)
                return;
            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }
        #region -- Clear --
        /// <summary>
        /// The reset itself is done by Clear, which runs when the clear button is tapped.
        /// </summary>
        private void OnClearTapped(object sender, EventArgs e)
        {
            Clear();
        }
        #endregion
    }
}
