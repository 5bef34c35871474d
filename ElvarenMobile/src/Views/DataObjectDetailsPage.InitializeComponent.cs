using System;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Converters;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Views.Templates.DataObject;
using Elvaren.Mobile.Views.Templates.Drawer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataObjectDetailsPage : RbContentPage
    {
        /// <summary>
        /// The three named fields are assigned only at the end of InitializeComponent.
        /// </summary>
        private DataObjectDetailsPage dataObjectDetails;
        private Frame services;
        private BottomSheetControl Sheet;

        /// <summary>
        /// Page resources are assigned before the first lookup of LoadingContainerStyle, which
        /// lives only here. The element section shows only for an element when NoResult is false.
        /// The services card needs a signed-in user and more than one type, and the operations and
        /// lists need a signed-in user and a single type. The load button shows only to users who
        /// are not signed in.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("EventIconConverter", new EventIconConverter());
            resources.Add("TransactionModeIconConverter", new TransactionModeIconConverter());

            var backgroundSetter = new Setter { Property = VisualElement.BackgroundColorProperty };
            var backgroundThemeBinding = new AppThemeBindingExtension
            {
                Light = Color.White,
                Dark = FindStaticResource("DarkModeSurfaceColor")
            };
            backgroundSetter.Value = ProvideAppThemeBinding(backgroundThemeBinding, backgroundSetter, typeof(Setter).GetProperty("Value"));
            var loadingContainerStyle = new Style(typeof(ContentView));
            loadingContainerStyle.Setters.Add(backgroundSetter);
            loadingContainerStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("IsContentLoading") });
            resources.Add("LoadingContainerStyle", loadingContainerStyle);

            SetValue(Prism.Mvvm.ViewModelLocator.AutowireViewModelProperty, true);

            var rootGrid = new TransparentGrid();
            rootGrid.Style = (Style)FindStaticResource("IdiomStyle");

            var contentGrid = new Grid();
            CompressedLayout.SetIsHeadless(contentGrid, true);

            var scrollView = new ScrollView { Margin = new Thickness(0d, 8d, 0d, 0d) };

            var contentStack = new StackLayout();
            CompressedLayout.SetIsHeadless(contentStack, true);

            var dataObjectTemplate = new DataObjectTemplate();
            dataObjectTemplate.SetBinding(DataObjectTemplate.IsExpandedProperty, "NoResult");
            contentStack.Children.Add(dataObjectTemplate);

            // Element details: services and operations
            var elementStack = new StackLayout();
            var elementVisibility = new MultiBinding { Converter = (IMultiValueConverter)FindStaticResource("AllTrueMultiConverter") };
            elementVisibility.Bindings.Add(new Binding("DataObject.IsElement"));
            elementVisibility.Bindings.Add(new Binding("NoResult", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
            elementStack.SetBinding(VisualElement.IsVisibleProperty, elementVisibility);

            var servicesFrame = new Frame();
            servicesFrame.Style = (Style)FindStaticResource("FrameContainerStyle");
            var servicesVisibility = new MultiBinding { Converter = (IMultiValueConverter)FindStaticResource("AllTrueMultiConverter") };
            servicesVisibility.Bindings.Add(new Binding("IsAuthenticated"));
            servicesVisibility.Bindings.Add(new Binding("HasOneTransactionType", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
            servicesFrame.SetBinding(VisualElement.IsVisibleProperty, servicesVisibility);

            var servicesGrid = new TransparentGrid();
            servicesGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*"));

            var servicesTitle = new Label { Margin = new Thickness(0d, 0d, 0d, 10d) };
            servicesTitle.Style = (Style)FindStaticResource("CardTitleStyle");
            servicesTitle.Text = AppResources.Services;
            servicesGrid.Children.Add(servicesTitle);

            var transactionTypesLayout = new StackLayout();
            Grid.SetRow(transactionTypesLayout, 1);
            transactionTypesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "TransactionTypes");
            var transactionTypeTemplateLoader = new TransactionTypeTemplateLoader { root = this };
            var transactionTypeTemplate = new DataTemplate(transactionTypeTemplateLoader.LoadDataTemplate);
            transactionTypeTemplateLoader.parentValues = new object[] { transactionTypeTemplate, transactionTypesLayout, servicesGrid, servicesFrame, elementStack, contentStack, scrollView, contentGrid, rootGrid, this };
            BindableLayout.SetItemTemplate(transactionTypesLayout, transactionTypeTemplate);
            servicesGrid.Children.Add(transactionTypesLayout);

            var servicesLoadingView = new ContentView();
            Grid.SetRow(servicesLoadingView, 1);
            servicesLoadingView.Style = (Style)FindStaticResource("LoadingContainerStyle");
            var servicesActivityIndicator = new ActivityIndicator();
            servicesActivityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsContentLoading");
            servicesActivityIndicator.Style = (Style)FindStaticResource("ActivityIndicatorStyle");
            servicesLoadingView.Content = servicesActivityIndicator;
            servicesGrid.Children.Add(servicesLoadingView);

            servicesFrame.Content = servicesGrid;
            elementStack.Children.Add(servicesFrame);

            var operationsStack = new StackLayout();
            CompressedLayout.SetIsHeadless(operationsStack, true);
            var operationsVisibility = new MultiBinding { Converter = (IMultiValueConverter)FindStaticResource("AllTrueMultiConverter") };
            operationsVisibility.Bindings.Add(new Binding("IsAuthenticated"));
            operationsVisibility.Bindings.Add(new Binding("HasOneTransactionType"));
            operationsStack.SetBinding(VisualElement.IsVisibleProperty, operationsVisibility);

            var operationsFrame = new Frame();
            operationsFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("TransactionType.PrimaryEventTypes", converter: (IValueConverter)FindStaticResource("ListIsNotNullOrEmptyConverter")));
            operationsFrame.Style = (Style)FindStaticResource("FrameContainerStyle");

            var operationsGrid = new TransparentGrid();
            operationsGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*"));

            var operationsTitle = new Label { Margin = new Thickness(0d, 0d, 0d, 10d) };
            operationsTitle.Style = (Style)FindStaticResource("CardTitleStyle");
            operationsTitle.Text = AppResources.Operations;
            operationsGrid.Children.Add(operationsTitle);

            var primaryEventTypesLayout = new StackLayout();
            Grid.SetRow(primaryEventTypesLayout, 1);
            primaryEventTypesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "TransactionType.PrimaryEventTypes");
            var primaryEventTypeTemplateLoader = new PrimaryEventTypeTemplateLoader { root = this };
            var primaryEventTypeTemplate = new DataTemplate(primaryEventTypeTemplateLoader.LoadDataTemplate);
            primaryEventTypeTemplateLoader.parentValues = new object[] { primaryEventTypeTemplate, primaryEventTypesLayout, operationsGrid, operationsFrame, operationsStack, elementStack, contentStack, scrollView, contentGrid, rootGrid, this };
            BindableLayout.SetItemTemplate(primaryEventTypesLayout, primaryEventTypeTemplate);
            var primaryEventTypeEmptyTemplateLoader = new PrimaryEventTypeEmptyTemplateLoader { root = this };
            var primaryEventTypeEmptyTemplate = new DataTemplate(primaryEventTypeEmptyTemplateLoader.LoadDataTemplate);
            primaryEventTypeEmptyTemplateLoader.parentValues = new object[] { primaryEventTypeEmptyTemplate, primaryEventTypesLayout, operationsGrid, operationsFrame, operationsStack, elementStack, contentStack, scrollView, contentGrid, rootGrid, this };
            BindableLayout.SetEmptyViewTemplate(primaryEventTypesLayout, primaryEventTypeEmptyTemplate);
            operationsGrid.Children.Add(primaryEventTypesLayout);

            var operationsLoadingView = new ContentView();
            Grid.SetRow(operationsLoadingView, 1);
            operationsLoadingView.Style = (Style)FindStaticResource("LoadingContainerStyle");
            var operationsActivityIndicator = new ActivityIndicator();
            operationsActivityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsContentLoading");
            operationsActivityIndicator.Style = (Style)FindStaticResource("ActivityIndicatorStyle");
            operationsLoadingView.Content = operationsActivityIndicator;
            operationsGrid.Children.Add(operationsLoadingView);

            operationsFrame.Content = operationsGrid;
            operationsStack.Children.Add(operationsFrame);

            var listViewsFrame = new Frame();
            listViewsFrame.Style = (Style)FindStaticResource("FrameContainerStyle");
            var listViewsVisibility = new MultiBinding { Converter = (IMultiValueConverter)FindStaticResource("AllTrueMultiConverter") };
            listViewsVisibility.Bindings.Add(new Binding("TransactionType.ShowTransactionListViews"));
            listViewsVisibility.Bindings.Add(new Binding("TransactionType.ListViews", converter: (IValueConverter)FindStaticResource("ListIsNotNullOrEmptyConverter")));
            listViewsFrame.SetBinding(VisualElement.IsVisibleProperty, listViewsVisibility);

            var listViewsGrid = new TransparentGrid();
            listViewsGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*"));

            var listViewsTitle = new Label { Margin = new Thickness(0d, 0d, 0d, 10d) };
            listViewsTitle.Style = (Style)FindStaticResource("CardTitleStyle");
            listViewsTitle.Text = AppResources.Lists;
            listViewsGrid.Children.Add(listViewsTitle);

            var listViewsLayout = new StackLayout();
            Grid.SetRow(listViewsLayout, 1);
            listViewsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "TransactionType.ListViews");
            var listViewTemplateLoader = new ListViewTemplateLoader { root = this };
            var listViewTemplate = new DataTemplate(listViewTemplateLoader.LoadDataTemplate);
            listViewTemplateLoader.parentValues = new object[] { listViewTemplate, listViewsLayout, listViewsGrid, listViewsFrame, operationsStack, elementStack, contentStack, scrollView, contentGrid, rootGrid, this };
            BindableLayout.SetItemTemplate(listViewsLayout, listViewTemplate);
            var listViewEmptyTemplateLoader = new ListViewEmptyTemplateLoader { root = this };
            var listViewEmptyTemplate = new DataTemplate(listViewEmptyTemplateLoader.LoadDataTemplate);
            listViewEmptyTemplateLoader.parentValues = new object[] { listViewEmptyTemplate, listViewsLayout, listViewsGrid, listViewsFrame, operationsStack, elementStack, contentStack, scrollView, contentGrid, rootGrid, this };
            BindableLayout.SetEmptyViewTemplate(listViewsLayout, listViewEmptyTemplate);
            listViewsGrid.Children.Add(listViewsLayout);

            var listViewsLoadingView = new ContentView();
            Grid.SetRow(listViewsLoadingView, 1);
            listViewsLoadingView.Style = (Style)FindStaticResource("LoadingContainerStyle");
            var listViewsActivityIndicator = new ActivityIndicator();
            listViewsActivityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsContentLoading");
            listViewsActivityIndicator.Style = (Style)FindStaticResource("ActivityIndicatorStyle");
            listViewsLoadingView.Content = listViewsActivityIndicator;
            listViewsGrid.Children.Add(listViewsLoadingView);

            listViewsFrame.Content = listViewsGrid;
            operationsStack.Children.Add(listViewsFrame);
            elementStack.Children.Add(operationsStack);
            contentStack.Children.Add(elementStack);

            // Shown to users who are not signed in
            var loadFrame = new Frame();
            loadFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAuthenticated", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
            loadFrame.Style = (Style)FindStaticResource("FrameContainerStyle");

            var loadGrid = new TransparentGrid { Margin = new Thickness(0d, 5d) };

            var loadButton = new Button();
            loadButton.SetBinding(Button.CommandProperty, "LoadTransactionTypesCommand");
            loadButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsContentLoading", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
            loadButton.SetDynamicResource(VisualElement.StyleProperty, "PrimaryButtonStyle");
            loadButton.Text = AppResources.Services;

            var loadButtonIcon = new FontImageSource
            {
                FontFamily = "MaterialFont",
                Glyph = "\uF341",
                Size = 18d
            };
            var iconThemeBinding = new AppThemeBindingExtension
            {
                Light = Color.White,
                Dark = FindStaticResource("PrimaryColor")
            };
            loadButtonIcon.SetBinding(FontImageSource.ColorProperty, ProvideAppThemeBinding(iconThemeBinding, loadButtonIcon, FontImageSource.ColorProperty));
            loadButton.ImageSource = loadButtonIcon;
            loadGrid.Children.Add(loadButton);

            var loadLoadingView = new ContentView();
            Grid.SetRow(loadLoadingView, 0);
            loadLoadingView.Style = (Style)FindStaticResource("LoadingContainerStyle");
            var loadActivityIndicator = new ActivityIndicator();
            loadActivityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsContentLoading");
            loadActivityIndicator.Style = (Style)FindStaticResource("ActivityIndicatorStyle");
            loadLoadingView.Content = loadActivityIndicator;
            loadGrid.Children.Add(loadLoadingView);

            loadFrame.Content = loadGrid;
            contentStack.Children.Add(loadFrame);

            scrollView.Content = contentStack;
            contentGrid.Children.Add(scrollView);

            var bottomSheet = new BottomSheetControl();
            bottomSheet.SetValue(BottomSheetControl.SheetHeightProperty, 350d);
            bottomSheet.SetValue(BottomSheetControl.SheetContentProperty, new DrawerContentTemplate());
            contentGrid.Children.Add(bottomSheet);

            rootGrid.Children.Add(contentGrid);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("dataObjectDetails", this);
            if (StyleId == null)
            {
                StyleId = "dataObjectDetails";
            }
            nameScope.RegisterName("services", servicesFrame);
            if (servicesFrame.StyleId == null)
            {
                servicesFrame.StyleId = "services";
            }
            nameScope.RegisterName("Sheet", bottomSheet);
            if (bottomSheet.StyleId == null)
            {
                bottomSheet.StyleId = "Sheet";
            }
            dataObjectDetails = this;
            services = servicesFrame;
            Sheet = bottomSheet;

            Content = rootGrid;
        }

        /// <summary>
        /// Page resources come first. A key missing from both dictionaries makes the application
        /// lookup throw.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The theme extension needs to know its target object and property to produce its binding.
        /// </summary>
        private static BindingBase ProvideAppThemeBinding(AppThemeBindingExtension appThemeBinding, object target, object targetProperty)
        {
            var serviceProvider = new XamlServiceProvider();
            serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new[] { target }, targetProperty, null));
            return ((IMarkupExtension<BindingBase>)appThemeBinding).ProvideValue(serviceProvider);
        }

        private DataTemplate CreateTransactionTypeTemplate()
        {
            return new DataTemplate(() =>
            {
                var icon = new FontImageSource
                {
                    FontFamily = "MaterialFont",
                    Size = 18
                };
                // The glyph comes from the item's Mode. If the converter resource is missing, "as"
                // yields null and Mode is bound unconverted.
                icon.SetBinding(FontImageSource.GlyphProperty, new Binding("Mode", converter: FindResource("TransactionModeIconConverter") as IValueConverter));
                // White in light theme; in dark theme PrimaryColor, or Color.Default if that
                // resource is missing or not a Color.
                icon.SetAppThemeColor(FontImageSource.ColorProperty, Color.White, FindResource("PrimaryColor") is Color primary ? primary : Color.Default);

                var button = new Button();
                // Each item's BindingContext is the transaction type, so the command is read from
                // the BindingContext of dataObjectDetails, and "." passes the tapped item itself
                // as the parameter.
                button.SetBinding(Button.CommandProperty, new Binding("BindingContext.TransactionTypeTappedCommand", source: dataObjectDetails));
                // "." passes the tapped transaction type to the command.
                button.SetBinding(Button.CommandParameterProperty, new Binding("."));
                button.SetDynamicResource(VisualElement.StyleProperty, "PrimaryButtonStyle");
                button.SetBinding(Button.TextProperty, new Binding("Name"));
                button.ImageSource = icon;

                // The wrapper adds vertical spacing between buttons.
                return new ContentView
                {
                    Margin = new Thickness(0, 5),
                    Content = button
                };
            });
        }

        /// <summary>
        /// Looks in the page's own resources first, then the application's; returns null when
        /// neither has the key.
        /// </summary>
        private object FindResource(string key)
        {
            // A missing key, or a missing Application.Current, gives null rather than throwing.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private DataTemplate CreatePrimaryEventTypeTemplate()
        {
            return new DataTemplate(() =>
            {
                var icon = new FontImageSource
                {
                    FontFamily = "MaterialFont",
                    Size = 18
                };
                // Event types map their Mode to a glyph with their own converter.
                icon.SetBinding(FontImageSource.GlyphProperty, new Binding("Mode", converter: FindResource("EventIconConverter") as IValueConverter));
                icon.SetAppThemeColor(FontImageSource.ColorProperty, Color.White, FindResource("PrimaryColor") is Color primary ? primary : Color.Default);

                var button = new Button();
                button.SetBinding(Button.CommandProperty, new Binding("BindingContext.EventTypeTappedCommand", source: dataObjectDetails));
                button.SetBinding(Button.CommandParameterProperty, new Binding("."));
                button.SetDynamicResource(VisualElement.StyleProperty, "PrimaryButtonStyle");
                button.SetBinding(Button.TextProperty, new Binding("Name"));
                button.ImageSource = icon;

                var container = new ContentView
                {
                    Margin = new Thickness(0, 5),
                    Content = button
                };
                // The wrapper only adds spacing, so it is flattened out of the native view tree.
                CompressedLayout.SetIsHeadless(container, true);
                return container;
            });
        }

        private DataTemplate CreateListItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var icon = new FontImageSource
                {
                    FontFamily = "MaterialFont",
                    Glyph = "\uF279",
                    Size = 18
                };
                // The first colour applies in light theme, the second in dark theme.
                icon.SetAppThemeColor(
                    FontImageSource.ColorProperty,
                    (Color)GetStaticResource("SecondaryColor"),
                    (Color)GetStaticResource("PrimaryColor"));

                var button = new Button();
                // The command lives on the page's view model, so the binding goes through the
                // element named "dataObjectDetails" rather than the item, whose BindingContext is
                // the list entry itself.
                button.SetBinding(Button.CommandProperty, new Binding("BindingContext.ListTappedCommand", source: FindByName("dataObjectDetails")));
                // Passes the tapped entry to the command so it knows which one to open.
                button.SetBinding(Button.CommandParameterProperty, new Binding("."));
                button.SetDynamicResource(VisualElement.StyleProperty, "SecondaryButtonStyle");
                button.SetBinding(Button.TextProperty, new Binding("Name"));
                button.ImageSource = icon;

                var container = new ContentView
                {
                    Margin = new Thickness(0, 5),
                    Content = button
                };
                // The wrapper only adds spacing, so it is flattened out of the native view tree.
                CompressedLayout.SetIsHeadless(container, true);
                return container;
            });
        }

        private DataTemplate CreateNoResultTemplate()
        {
            // Shown as the empty view when a list has no items.
            return new DataTemplate(() => new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("SmallTextStyle"),
                Text = AppResources.NoResult
            });
        }

        private object GetStaticResource(string key)
        {
            // Page-level resources win over application ones; a key missing from both makes the
            // application lookup throw.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds a list's item (or empty) view when the list needs one, as XamlC's loaders do.
        /// </summary>
        private abstract class TemplateLoader
        {
            internal object[] parentValues;
            internal DataObjectDetailsPage root;

            /// <summary>
            /// Each call builds a new template and a new view, so every item gets its own controls.
            /// </summary>
            internal object LoadDataTemplate() => CreateTemplate().CreateContent();

            protected abstract DataTemplate CreateTemplate();
        }

        private sealed class TransactionTypeTemplateLoader : TemplateLoader
        {
            protected override DataTemplate CreateTemplate() => root.CreateTransactionTypeTemplate();
        }

        private sealed class PrimaryEventTypeTemplateLoader : TemplateLoader
        {
            protected override DataTemplate CreateTemplate() => root.CreatePrimaryEventTypeTemplate();
        }

        private sealed class PrimaryEventTypeEmptyTemplateLoader : TemplateLoader
        {
            /// <summary>
            /// Both empty-view loaders show the same "no result" label.
            /// </summary>
            protected override DataTemplate CreateTemplate() => root.CreateNoResultTemplate();
        }

        private sealed class ListViewTemplateLoader : TemplateLoader
        {
            protected override DataTemplate CreateTemplate() => root.CreateListItemTemplate();
        }

        private sealed class ListViewEmptyTemplateLoader : TemplateLoader
        {
            protected override DataTemplate CreateTemplate() => root.CreateNoResultTemplate();
        }
    }
}
