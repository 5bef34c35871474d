/*
 * Builds a control template's visual tree in code: a full-size AbsoluteLayout holding a vertical
 * gradient background, a ContentPresenter for the templated content, and a cover view with a
 * spinner whose visibility and running state follow the IsNavigating and IsBusy values of the
 * templated parent's binding context. Every resource is fetched through FindResource, which reads
 * parentValues on each call, so that array must be set before LoadDataTemplate runs.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Elvaren.Mobile.Styles {
    public partial class CommonStyle {
        private sealed partial class OverlayTemplateLoader {
            /// <summary>
            /// Searched in array order, and the first ResourceDictionary or VisualElement holding
            /// the key wins; when null, only application resources are searched.
            /// </summary>
            internal object[] parentValues;
            internal CommonStyle root;

            internal object LoadDataTemplate() {
                var layout = new AbsoluteLayout();

                var topStop = new GradientStop { Offset = 0.1f };
                topStop.SetDynamicResource(GradientStop.ColorProperty, "PrimaryColor");

                var bottomStop = new GradientStop { Offset = 1f };
                // The dark-theme colour is looked up immediately, so a missing
                // "DarkModeSurfaceColor" throws even while the light theme is active.
                bottomStop.SetOnAppTheme<object>(GradientStop.ColorProperty, "WhiteSmoke", FindResource("DarkModeSurfaceColor"));

                // EndPoint (0,1) runs the gradient top to bottom; with the first stop at 0.1, the
                // top tenth stays solid primary colour before blending.
                var linearGradientBrush = new LinearGradientBrush { EndPoint = new Point(0, 1) };
                linearGradientBrush.GradientStops.Add(topStop);
                linearGradientBrush.GradientStops.Add(bottomStop);

                var backgroundView = new ContentView { Background = linearGradientBrush };
                // Bounds (0,0,1,1) with all-proportional flags make each child fill the layout,
                // and later children draw over earlier ones, so the cover sits above the content.
                AbsoluteLayout.SetLayoutBounds(backgroundView, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(backgroundView, AbsoluteLayoutFlags.All);
                layout.Children.Add(backgroundView);

                var contentPresenter = new ContentPresenter();
                AbsoluteLayout.SetLayoutBounds(contentPresenter, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(contentPresenter, AbsoluteLayoutFlags.All);
                layout.Children.Add(contentPresenter);

                var busyView = new ContentView();
                AbsoluteLayout.SetLayoutBounds(busyView, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(busyView, AbsoluteLayoutFlags.All);
                busyView.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty, "White", FindResource("DarkModeSurfaceColor"));
                // Binding to the templated parent's BindingContext makes IsNavigating and IsBusy
                // resolve against the page's data rather than the template's own context.
                busyView.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: RelativeBindingSource.TemplatedParent));

                var coverVisibleBinding = new MultiBinding { Converter = (IMultiValueConverter)FindResource("AnyTrueConverter") };
                coverVisibleBinding.Bindings.Add(new Binding("IsNavigating"));
                coverVisibleBinding.Bindings.Add(new Binding("IsBusy"));
                busyView.SetBinding(VisualElement.IsVisibleProperty, coverVisibleBinding);

                var activityIndicator = new ActivityIndicator();
                // The spinner binds its own context the same way instead of inheriting it from the
                // cover view.
                activityIndicator.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: RelativeBindingSource.TemplatedParent));
                activityIndicator.Style = (Style)FindResource("ActivityIndicatorStyle");

                var spinnerRunningBinding = new MultiBinding { Converter = (IMultiValueConverter)FindResource("AnyTrueConverter") };
                spinnerRunningBinding.Bindings.Add(new Binding("IsNavigating"));
                spinnerRunningBinding.Bindings.Add(new Binding("IsBusy"));
                activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, spinnerRunningBinding);

                busyView.Content = activityIndicator;
                layout.Children.Add(busyView);
                return layout;
            }

            /// <summary>
            /// Failing lookups throw rather than return null.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var value))
                            return value;
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
