// Stand-in for Xamarin.CommunityToolkit's Expander: a plain stack of a header and a content view. Tapping
// the header toggles IsExpanded; the content is in the stack only while expanded. Nothing is animated.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// A StackLayout here, so Children and Spacing are open to callers, unlike the toolkit's
    /// Expander, which is not a StackLayout.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: OnHeaderChanged);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), propertyChanged: OnContentChanged);

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: OnIsExpandedChanged);

        private readonly TapGestureRecognizer _headerTap = new TapGestureRecognizer();

        public Expander()
        {
            Spacing = 0;
            _headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// These four animation settings are stored but never read, so the content appears and
        /// disappears at once, unlike the toolkit's Expander, which animates its content with them.
        /// </summary>
        public uint ExpandAnimationLength { get; set; }

        public uint CollapseAnimationLength { get; set; }

        public Easing ExpandAnimationEasing { get; set; }

        public Easing CollapseAnimationEasing { get; set; }

        private static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            if (oldValue is View oldHeader)
            {
                oldHeader.GestureRecognizers.Remove(expander._headerTap);
                expander.Children.Remove(oldHeader);
            }

            if (newValue is View header)
            {
                header.GestureRecognizers.Add(expander._headerTap);
                expander.Children.Insert(0, header);
            }
        }

        private static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            if (oldValue is View oldContent)
            {
                expander.Children.Remove(oldContent);
            }

            expander.ShowContent();
        }

        private static void OnIsExpandedChanged(BindableObject bindable, object oldValue, object newValue)
            => ((Expander)bindable).ShowContent();

        private void ShowContent()
        {
            var content = Content;
            if (content == null)
            {
                return;
            }

            if (IsExpanded && !Children.Contains(content))
            {
                Children.Add(content);
            }
            else if (!IsExpanded)
            {
                Children.Remove(content);
            }
        }
    }
}
