/*
 * Builds the shared style dictionary in code: it adds colour resources first, then button, label,
 * frame and page styles, and finally an overlay control template. Each style's setters use the
 * helpers at the end of the class. The helpers wrap platform, idiom, theme and named-size values
 * in markup extensions or converters, then resolve them through a hand-built service provider, as
 * a XAML loader would. Because StaticResource lookups run immediately against this dictionary, a
 * key must already be added before any style refers to it.
 */
namespace Elvaren.Mobile.Styles
{
	using System;
	using System.Reflection;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	
	public partial class CommonStyle : Xamarin.Forms.ResourceDictionary {
		
		/// <summary>
		/// Cached target property passed to extensions that fill a Setter's Value, so they know
		/// which property they resolve for.
		/// </summary>
		private static readonly PropertyInfo SetterValueProperty = typeof(Setter).GetRuntimeProperty("Value");
		/// <summary>
		/// Target properties for the per-platform values nested inside an OnIdiom's Phone and
		/// Tablet slots.
		/// </summary>
		private static readonly PropertyInfo IdiomPhoneProperty = typeof(OnIdiomExtension).GetRuntimeProperty("Phone");
		private static readonly PropertyInfo IdiomTabletProperty = typeof(OnIdiomExtension).GetRuntimeProperty("Tablet");
		
		/// <summary>
		/// The overlay template is not built here; its loader runs when the template is
		/// instantiated.
		/// </summary>
		private void InitializeComponent() {
			this.Add("PrimaryColor", new Color(0.47058823704719543D, 0.8274509906768799D, 0.7333333492279053D, 1D));
			this.Add("SecondaryColor", new Color(0.2666666805744171D, 0.2666666805744171D, 0.2666666805744171D, 1D));
			this.Add("AccentColor", new Color(0.6117647290229797D, 0.7490196228027344D, 0.1764705926179886D, 1D));
			this.Add("TextColor", new Color(0D, 0.054901961237192154D, 0.12156862765550613D, 1D));
			this.Add("StandardButtonColor", new Color(0.2666666805744171D, 0.2666666805744171D, 0.2666666805744171D, 1D));
			
			Style primaryButtonStyle = new Style(typeof(Button));
			primaryButtonStyle.Setters.Add(CreateSetter(Button.BorderWidthProperty, 2D));
			primaryButtonStyle.Setters.Add(CreateSetter(Button.CornerRadiusProperty, ButtonCornerRadius()));
			primaryButtonStyle.Setters.Add(CreateSetter(VisualElement.HeightRequestProperty, 46D));
			primaryButtonStyle.Setters.Add(CreateSetter(Button.TextColorProperty, Color.White));
			primaryButtonStyle.Setters.Add(CreateSetter(Button.FontFamilyProperty, ButtonFontFamily()));
			primaryButtonStyle.Setters.Add(CreatePlatformSetter(Button.FontSizeProperty, primaryButtonStyle, "12", "14"));
			primaryButtonStyle.Setters.Add(CreateSetter(Button.TextTransformProperty, TextTransform.Uppercase));
			primaryButtonStyle.Setters.Add(CreateSetter(Button.BorderColorProperty, Color.Transparent));
			primaryButtonStyle.Setters.Add(CreateSetter(VisualElement.BackgroundColorProperty, StaticResource("StandardButtonColor")));
			this.Add("PrimaryButtonStyle", primaryButtonStyle);
			
			Style secondaryButtonStyle = new Style(typeof(Button));
			secondaryButtonStyle.Setters.Add(CreateThemeSetter(VisualElement.BackgroundColorProperty, secondaryButtonStyle, "White", StaticResource("StandardButtonColor")));
			secondaryButtonStyle.Setters.Add(CreateSetter(Button.FontFamilyProperty, ButtonFontFamily()));
			secondaryButtonStyle.Setters.Add(CreateSetter(Button.BorderWidthProperty, 2D));
			secondaryButtonStyle.Setters.Add(CreatePlatformSetter(Button.FontSizeProperty, secondaryButtonStyle, "12", "14"));
			secondaryButtonStyle.Setters.Add(CreateSetter(Button.CornerRadiusProperty, ButtonCornerRadius()));
			secondaryButtonStyle.Setters.Add(CreateSetter(VisualElement.HeightRequestProperty, 46D));
			secondaryButtonStyle.Setters.Add(CreateSetter(Button.TextTransformProperty, TextTransform.Uppercase));
			secondaryButtonStyle.Setters.Add(CreateSetter(Button.FontFamilyProperty, ButtonFontFamily()));
			secondaryButtonStyle.Setters.Add(CreateSetter(Button.BorderColorProperty, StaticResource("StandardButtonColor")));
			secondaryButtonStyle.Setters.Add(CreateThemeSetter(Button.TextColorProperty, secondaryButtonStyle, StaticResource("StandardButtonColor"), "White"));
			this.Add("SecondaryButtonStyle", secondaryButtonStyle);
			
			Style mediumTextStyle = new Style(typeof(Label));
			mediumTextStyle.Setters.Add(CreateThemeSetter(Label.TextColorProperty, mediumTextStyle, new Xamarin.Forms.Internals.DynamicResource("TextColor"), "LightGray"));
			mediumTextStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, "TitleFont"));
			mediumTextStyle.Setters.Add(CreateIdiomSetter(Label.FontSizeProperty, mediumTextStyle, OnPlatformValue("Medium", "Medium"), OnPlatformValue("20", "20")));
			this.Add("MediumTextStyle", mediumTextStyle);
			
			Style largeTextStyle = new Style(typeof(Label));
			largeTextStyle.Setters.Add(CreateThemeSetter(Label.TextColorProperty, largeTextStyle, new Xamarin.Forms.Internals.DynamicResource("TextColor"), "LightGray"));
			largeTextStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, "TitleFont"));
			largeTextStyle.Setters.Add(CreateIdiomSetter(Label.FontSizeProperty, largeTextStyle, OnPlatformValue("Large", "Large"), OnPlatformValue("Title", "Title")));
			this.Add("LargeTextStyle", largeTextStyle);
			
			Style smallTextStyle = new Style(typeof(Label));
			smallTextStyle.Setters.Add(CreateThemeSetter(Label.TextColorProperty, smallTextStyle, StaticResource("DarkModeSurfaceColor"), "White"));
			smallTextStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, "RegularFont"));
			smallTextStyle.Setters.Add(CreateIdiomSetter(Label.FontSizeProperty, smallTextStyle, OnPlatformValue("12.5", "12"), OnPlatformValue("16", "16")));
			this.Add("SmallTextStyle", smallTextStyle);
			
			Style itemTitleStyle = new Style(typeof(Label));
			itemTitleStyle.Setters.Add(CreateThemeSetter(Label.TextColorProperty, itemTitleStyle, StaticResource("DarkModeSurfaceColor"), "LightGray"));
			itemTitleStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, "TitleFont"));
			itemTitleStyle.Setters.Add(CreateIdiomSetter(Label.FontSizeProperty, itemTitleStyle, OnPlatformValue("12.5", "12"), OnPlatformValue("16", "20")));
			this.Add("ItemTitleStyle", itemTitleStyle);
			
			Style radioButtonStyle = new Style(typeof(RadioButton));
			radioButtonStyle.Setters.Add(CreateSetter(RadioButton.FontFamilyProperty, "RegularFont"));
			radioButtonStyle.Setters.Add(CreateNamedFontSizeSetter(RadioButton.FontSizeProperty, radioButtonStyle, "Small"));
			this.Add("RadioButtonStyle", radioButtonStyle);
			
			Style navBarTextStyle = new Style(typeof(Label));
			navBarTextStyle.Setters.Add(CreateSetter(Label.TextColorProperty, Color.White));
			navBarTextStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, "TitleFont"));
			navBarTextStyle.Setters.Add(CreatePlatformSetter(Label.FontSizeProperty, navBarTextStyle, "20", "24"));
			this.Add("NavBarTextStyle", navBarTextStyle);
			
			Style cardTitleStyle = new Style(typeof(Label));
			cardTitleStyle.Setters.Add(CreateThemeSetter(Label.TextColorProperty, cardTitleStyle, new Xamarin.Forms.Internals.DynamicResource("SecondaryColor"), "LightGray"));
			cardTitleStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, "TitleFont"));
			cardTitleStyle.Setters.Add(CreateIdiomSetter(Label.FontSizeProperty, cardTitleStyle, OnPlatformValue("Medium", "Medium"), OnPlatformValue("20", "20")));
			this.Add("CardTitleStyle", cardTitleStyle);
			
			Style frameContainerStyle = new Style(typeof(Frame));
			frameContainerStyle.Setters.Add(CreateSetter(VisualElement.OpacityProperty, 0.9));
			frameContainerStyle.Setters.Add(CreateSetter(View.MarginProperty, new Thickness(5D)));
			Setter framePadding = new Setter { Property = Layout.PaddingProperty };
			OnIdiomExtension framePaddingIdiom = new OnIdiomExtension();
			framePaddingIdiom.Phone = "16";
			framePaddingIdiom.Tablet = "36";
			framePadding.Value = ProvideValue(framePaddingIdiom, SetterValueProperty, framePadding, frameContainerStyle, this);
			frameContainerStyle.Setters.Add(framePadding);
			frameContainerStyle.Setters.Add(CreateSetter(Frame.CornerRadiusProperty, 12F));
			frameContainerStyle.Setters.Add(CreateSetter(Frame.HasShadowProperty, false));
			this.Add("FrameContainerStyle", frameContainerStyle);
			
			Style navigationPageStyle = new Style(typeof(NavigationPage));
			navigationPageStyle.Setters.Add(CreateSetter(NavigationPage.BarBackgroundColorProperty, new Xamarin.Forms.Internals.DynamicResource("PrimaryColor")));
			navigationPageStyle.Setters.Add(CreateSetter(NavigationPage.BarTextColorProperty, Color.White));
			this.Add(navigationPageStyle);
			
			Style editorLabelStyle = new Style(typeof(Label));
			editorLabelStyle.Setters.Add(CreateThemeSetter(Label.TextColorProperty, editorLabelStyle, StaticResource("DarkModeSurfaceColor"), "White"));
			editorLabelStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, "RegularFont"));
			editorLabelStyle.Setters.Add(CreateIdiomSetter(Label.FontSizeProperty, editorLabelStyle, OnPlatformValue("Caption", "Caption"), OnPlatformValue("20", "20")));
			OnPlatform<Thickness> editorLabelMargin = new OnPlatform<Thickness>();
			editorLabelMargin.Android = new Thickness(12D, 0D, 14D, 2D);
			editorLabelMargin.iOS = new Thickness(0D, 0D, 14D, 2D);
			editorLabelStyle.Setters.Add(CreateSetter(View.MarginProperty, editorLabelMargin));
			editorLabelStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
			this.Add("EditorLabelStyle", editorLabelStyle);
			
			Style editorMessageStyle = new Style(typeof(Label));
			editorMessageStyle.Setters.Add(CreateSetter(Label.TextColorProperty, StaticResource("ErrorColor")));
			editorMessageStyle.Setters.Add(CreateNamedFontSizeSetter(Label.FontSizeProperty, editorMessageStyle, "Caption"));
			editorMessageStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, "RegularFont"));
			editorMessageStyle.Setters.Add(CreateSetter(View.MarginProperty, new Thickness(14D, 0D, 14D, 2D)));
			editorMessageStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.WordWrap));
			editorMessageStyle.Setters.Add(CreateSetter(VisualElement.IsVisibleProperty, false));
			this.Add("EditorMessageStyle", editorMessageStyle);
			
			Xamarin.Forms.ControlTemplate overlayTemplate = new Xamarin.Forms.ControlTemplate();
			CommonStyle.OverlayTemplateLoader overlayLoader = new CommonStyle.OverlayTemplateLoader();
			overlayLoader.parentValues = new object[] { overlayTemplate, this };
			overlayLoader.root = this;
			((Xamarin.Forms.Internals.IDataTemplate)overlayTemplate).LoadTemplate = overlayLoader.LoadDataTemplate;
			this.Add("OverlayTemplate", overlayTemplate);
		}
		
		private static Setter CreateSetter(BindableProperty property, object value) {
			return new Setter { Property = property, Value = value };
		}
		
		/// <summary>
		/// Platform-specific button corner radius.
		/// </summary>
		private static OnPlatform<int> ButtonCornerRadius() {
			OnPlatform<int> cornerRadius = new OnPlatform<int>();
			cornerRadius.Android = 32;
			cornerRadius.iOS = 24;
			return cornerRadius;
		}
		
		private static OnPlatform<string> ButtonFontFamily() {
			OnPlatform<string> fontFamily = new OnPlatform<string>();
			fontFamily.Android = "TitleFont";
			fontFamily.iOS = "Default";
			return fontFamily;
		}
		
		/// <summary>
		/// Platform-specific raw strings; they are converted only when provided for a concrete
		/// target.
		/// </summary>
		private static OnPlatformExtension OnPlatformValue(string android, string iOS) {
			OnPlatformExtension onPlatform = new OnPlatformExtension();
			onPlatform.Android = android;
			onPlatform.iOS = iOS;
			return onPlatform;
		}
		
		/// <summary>
		/// Resolves the key now, with this dictionary as the only parent, so the key has to be
		/// added earlier in the build.
		/// </summary>
		private object StaticResource(string key) {
			StaticResourceExtension staticResource = new StaticResourceExtension();
			staticResource.Key = key;
			return ProvideValue(staticResource, SetterValueProperty, this);
		}
		
		private Setter CreatePlatformSetter(BindableProperty property, Style style, string android, string iOS) {
			Setter setter = new Setter { Property = property };
			setter.Value = ProvideValue(OnPlatformValue(android, iOS), SetterValueProperty, setter, style, this);
			return setter;
		}
		
		/// <summary>
		/// Resolves each per-platform value into its idiom slot first, then resolves the idiom
		/// extension into the setter.
		/// </summary>
		private Setter CreateIdiomSetter(BindableProperty property, Style style, OnPlatformExtension phone, OnPlatformExtension tablet) {
			Setter setter = new Setter { Property = property };
			OnIdiomExtension onIdiom = new OnIdiomExtension();
			onIdiom.Phone = ProvideValue(phone, IdiomPhoneProperty, onIdiom, setter, style, this);
			onIdiom.Tablet = ProvideValue(tablet, IdiomTabletProperty, onIdiom, setter, style, this);
			setter.Value = ProvideValue(onIdiom, SetterValueProperty, setter, style, this);
			return setter;
		}
		
		/// <summary>
		/// AppThemeBinding is generic, so it is cast to the BindingBase form to get a binding that
		/// switches between light and dark values.
		/// </summary>
		private Setter CreateThemeSetter(BindableProperty property, Style style, object light, object dark) {
			Setter setter = new Setter { Property = property };
			AppThemeBindingExtension appTheme = new AppThemeBindingExtension();
			appTheme.Light = light;
			appTheme.Dark = dark;
			setter.Value = ((IMarkupExtension<BindingBase>)appTheme).ProvideValue(CreateServiceProvider(SetterValueProperty, setter, style, this));
			return setter;
		}
		
		/// <summary>
		/// Turns a name such as "Small" into a size. The target is the bindable property itself
		/// rather than Setter.Value, so the converter sees what it is sizing.
		/// </summary>
		private Setter CreateNamedFontSizeSetter(BindableProperty property, Style style, string namedSize) {
			Setter setter = new Setter { Property = property };
			setter.Value = ((IExtendedTypeConverter)new FontSizeConverter()).ConvertFromInvariantString(namedSize, CreateServiceProvider(property, setter, style, this));
			return setter;
		}
		
		private object ProvideValue(IMarkupExtension extension, object targetProperty, params object[] parentValues) {
			return extension.ProvideValue(CreateServiceProvider(targetProperty, parentValues));
		}
		
		/// <summary>
		/// Builds a new provider for each call. parentValues run from innermost to outermost, and
		/// types resolve against the default Forms and x namespaces in this assembly.
		/// </summary>
		private IServiceProvider CreateServiceProvider(object targetProperty, params object[] parentValues) {
			Xamarin.Forms.Xaml.Internals.XamlServiceProvider serviceProvider = new Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
			Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider valueProvider = new Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(parentValues, targetProperty, new Xamarin.Forms.Internals.NameScope());
			serviceProvider.Add(typeof(IProvideValueTarget), valueProvider);
			serviceProvider.Add(typeof(IReferenceProvider), valueProvider);
			Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver namespaceResolver = new Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
			namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
			namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
			serviceProvider.Add(typeof(IXamlTypeResolver), new Xamarin.Forms.Xaml.Internals.XamlTypeResolver(namespaceResolver, typeof(CommonStyle).GetTypeInfo().Assembly));
			return serviceProvider;
		}
	}
}
