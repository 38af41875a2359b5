using System.Windows;
using System.Windows.Controls;

namespace RouterGuard.View.Extensions {
	/// <summary>
	/// Manager for buttons, to set its glyph directly.
	/// </summary>
	public static class ButtonManager {
		/// <summary>
		/// Register the glyph template - the content
		/// </summary>
		public static readonly DependencyProperty GlyphTemplateProperty = DependencyProperty.RegisterAttached("GlyphTemplate", typeof(object), typeof(ButtonManager), new PropertyMetadata(null));

		/// <summary>
		/// Gets the glyph template - the content
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <returns>Template as object</returns>
		public static object GetGlyphTemplate(DependencyObject obj) {
			// Reads the attached value from the element it is set on; null when no glyph template
			// was assigned, as the registered default is null.
			return obj.GetValue(GlyphTemplateProperty);
		}
		/// <summary>
		/// Sets the glyph template - the content
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <param name="value">Template as object</param>
		public static void SetGlyphTemplate(DependencyObject obj, object value) {
			// Setting this on a button lets its template show the glyph without subclassing the
			// button.
			obj.SetValue(GlyphTemplateProperty, value);
		}

		/// <summary>
		/// Register the glyph dock - left or right glyph
		/// </summary>
		public static readonly DependencyProperty GlyphDockProperty = DependencyProperty.RegisterAttached("GlyphDock", typeof(Dock), typeof(ButtonManager), new PropertyMetadata(Dock.Left));

		/// <summary>
		/// Gets the glyph dock - left or right glyph
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <returns>Dock</returns>
		public static Dock GetGlyphDock(DependencyObject obj) {
			// The cast cannot fail because the property is registered as Dock with a default of
			// Dock.Left.
			return (Dock)obj.GetValue(GlyphDockProperty);
		}
		/// <summary>
		/// Sets the glyph dock - left or right glyph
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <param name="value">Dock</param>
		public static void SetGlyphDock(DependencyObject obj, Dock value) {
			// Only Left or Right are meant here; the template decides how other Dock values are
			// placed.
			obj.SetValue(GlyphDockProperty, value);
		}

		/// <summary>
		/// Register of glyph margins
		/// </summary>
		public static readonly DependencyProperty GlyphMarginProperty = DependencyProperty.RegisterAttached("GlyphMargin", typeof(Thickness), typeof(ButtonManager), new PropertyMetadata(new Thickness(4)));

		/// <summary>
		/// Gets the glyph margins
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <returns>Margin as Thickness</returns>
		public static Thickness GetGlyphMargin(DependencyObject obj) {
			// Defaults to a uniform margin of 4 on every side when nothing is set on the element.
			return (Thickness)obj.GetValue(GlyphMarginProperty);
		}
		/// <summary>
		/// Sets the glyph margins
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <param name="value">Margin as Thickness</param>
		public static void SetGlyphMargin(DependencyObject obj, Thickness value) {
			// Stored per element, so each button can space its glyph differently from the shared
			// default.
			obj.SetValue(GlyphMarginProperty, value);
		}

		/// <summary>
		/// Register of Glyph Width
		/// </summary>
		public static readonly DependencyProperty GlyphWidthProperty = DependencyProperty.RegisterAttached("GlyphWidth", typeof(double), typeof(ButtonManager), new PropertyMetadata(12d));

		/// <summary>
		/// Gets the glyph width
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <returns>Width as double</returns>
		public static double GetGlyphWidth(DependencyObject obj) {
			// Defaults to 12 device-independent units; the cast to double matches the registered
			// type.
			return (double)obj.GetValue(GlyphWidthProperty);
		}
		/// <summary>
		/// Sets the glyph width
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <param name="value">Width as double</param>
		public static void SetGlyphWidth(DependencyObject obj, double value) {
			// Pass a double literal from code, since the property is typed double and rejects an
			// int value.
			obj.SetValue(GlyphWidthProperty, value);
		}

		/// <summary>
		/// Register of Glyph Height
		/// </summary>
		public static readonly DependencyProperty GlyphHeightProperty = DependencyProperty.RegisterAttached("GlyphHeight", typeof(double), typeof(ButtonManager), new PropertyMetadata(12d));

		/// <summary>
		/// Gets the glyph height
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <returns>Height as double</returns>
		public static double GetGlyphHeight(DependencyObject obj) {
			// Defaults to 12, giving a square glyph together with the default width.
			return (double)obj.GetValue(GlyphHeightProperty);
		}
		/// <summary>
		/// Sets the glyph height
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <param name="value">Height as double</param>
		public static void SetGlyphHeight(DependencyObject obj, double value) {
			// Pass a double here as well; an int value does not match the registered double type.
			obj.SetValue(GlyphHeightProperty, value);
		}

		/// <summary>
		/// Register of Glyph Opacity
		/// </summary>
		public static readonly DependencyProperty GlyphOpacityProperty = DependencyProperty.RegisterAttached("GlyphOpacity", typeof(double), typeof(ButtonManager), new PropertyMetadata(1d));

		/// <summary>
		/// Gets the glyph opacity
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <returns>Opacity as double</returns>
		public static double GetGlyphOpacity(DependencyObject obj) {
			// Defaults to 1, so glyphs are fully opaque unless a style lowers it.
			return (double)obj.GetValue(GlyphOpacityProperty);
		}
		/// <summary>
		/// Sets the glyph opacity
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <param name="value">Opacity as double</param>
		public static void SetGlyphOpacity(DependencyObject obj, double value) {
			// Values are expected between 0 and 1, matching how WPF treats opacity.
			obj.SetValue(GlyphOpacityProperty, value);
		}

		/// <summary>
		/// Register of TextStyle
		/// </summary>
		public static readonly DependencyProperty TextStyleProperty = DependencyProperty.RegisterAttached("TextStyle", typeof(Style), typeof(ButtonManager), new PropertyMetadata(null));

		/// <summary>
		/// Gets the TextStyle
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <returns>Style as Style</returns>
		public static Style GetTextStyle(DependencyObject obj) {
			// Returns null when no style is set, and the template then keeps its own text style.
			return (Style)obj.GetValue(TextStyleProperty);
		}
		/// <summary>
		/// Sets the TextStyle
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <param name="value">Style as Style</param>
		public static void SetTextStyle(DependencyObject obj, Style value) {
			// The style must target the element that renders the button text, or applying it will
			// fail.
			obj.SetValue(TextStyleProperty, value);
		}

		/// <summary>
		/// Register of ShowBadge
		/// </summary>
		public static readonly DependencyProperty ShowBadgeProperty = DependencyProperty.RegisterAttached("ShowBadge", typeof(bool), typeof(ButtonManager), new PropertyMetadata(false));

		/// <summary>
		/// Gets the ShowBadge
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <returns>ShowBadge as bool</returns>
		public static bool GetShowBadge(DependencyObject obj) {
			// The registered type is bool with a default of false, so the badge stays hidden
			// unless it is set.
			return (bool)obj.GetValue(ShowBadgeProperty);
		}
		/// <summary>
		/// Sets the ShowBadge
		/// </summary>
		/// <param name="obj">Dependency Object calling this method</param>
		/// <param name="value">ShowBadge as bool</param>
		public static void SetShowBadge(DependencyObject obj, bool value) {
			obj.SetValue(ShowBadgeProperty, value);
		}
	}
}
