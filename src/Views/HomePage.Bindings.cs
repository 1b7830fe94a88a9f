/*
 * Wires the match card's x:Bind bindings into HomePage. GetBindingConnector creates the bindings
 * object for the card, roots it on the card's DataContext and follows later DataContext changes.
 * The tracking class keeps one PropertyChanged subscription on the bound match, so its changes
 * re-run the bindings. The setters apply each value to its control.
 */
using System.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using BelveDex.Win.Models;

namespace BelveDex.Win.Views;

// What the XAML compiler writes beside the x:Bind match-card class in HomePage.MatchCardBindings.cs.
public sealed partial class HomePage
{
    /// <summary>No page-level element takes a connection id; the card's ids (52–79) go to its bindings.</summary>
    public void Connect(int connectionId, object target) { }

    public IComponentConnector? GetBindingConnector(int connectionId, object target)
    {
        // Any other connection id, or a target that isn't a WatchCardBorder, gets no bindings.
        if (connectionId != 52 || target is not WatchCardBorder card) return null;
        var bindings = new HomePage_obj52_Bindings();
        bindings.SetDataRoot(card.DataContext);
        // Converters are looked up from the page, not from the card.
        bindings.SetConverterLookupRoot(this);
        // The handler lets the bindings follow the card when its DataContext changes after setup.
        card.DataContextChanged += bindings.DataContextChangedHandler;
        // Registering the bindings as the card's template component lets the framework find and
        // update them through the card.
        XamlBindingHelper.SetDataTemplateComponent(card, bindings);
        return bindings;
    }

    // Uno's XAML generator declares IHomePage_Bindings with these two members as well.
    private partial class HomePage_obj52_Bindings
    {
        /// <summary>
        /// A resource refresh re-runs the full Update.
        /// </summary>
        public void UpdateResources() => Update();

        /// <summary>The card has no x:Load elements.</summary>
        public void NotifyXLoad(string name) { }

        private partial class HomePage_obj52_BindingsTracking
        {
            private MatchEvent? _tracked;

            /// <summary>Follows PropertyChanged on the bound match; a change re-runs the data-changed bindings.</summary>
            public void UpdateChildListeners_(MatchEvent? obj)
            {
                // The same match is ignored, so it is never subscribed twice. Otherwise the old
                // match is unsubscribed first so it stops driving this card, and null just clears
                // the subscription.
                if (ReferenceEquals(obj, _tracked)) return;
                if (_tracked != null) _tracked.PropertyChanged -= Tracked_PropertyChanged;
                _tracked = obj;
                if (obj != null) obj.PropertyChanged += Tracked_PropertyChanged;
            }

            private void Tracked_PropertyChanged(object? sender, PropertyChangedEventArgs e)
            {
                // Updates only while the bindings object is still available and the sender is a
                // match.
                if (TryGetBindingObject() is { } bindings && sender is MatchEvent obj) bindings.Update_(obj, DATA_CHANGED);
            }
        }
    }

    private static class XamlBindingSetters
    {
        /// <summary>
        /// String setters fall back to the binding's TargetNullValue and then to "", so Text and
        /// the glyph kinds never get null; the brush, image and tag setters ignore it and pass null
        /// through.
        /// </summary>
        public static void Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(TextBlock obj, string? value, string? targetNullValue) => obj.Text = value ?? targetNullValue ?? "";
        public static void Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(TextBlock obj, Brush? value, string? targetNullValue) => obj.Foreground = value;
        public static void Set_Microsoft_UI_Xaml_Controls_Border_Background(Border obj, Brush? value, string? targetNullValue) => obj.Background = value;
        public static void Set_Microsoft_UI_Xaml_Controls_Border_BorderBrush(Border obj, Brush? value, string? targetNullValue) => obj.BorderBrush = value;
        public static void Set_Microsoft_UI_Xaml_Controls_Grid_BorderBrush(Grid obj, Brush? value, string? targetNullValue) => obj.BorderBrush = value;
        public static void Set_Microsoft_UI_Xaml_Controls_Panel_Background(Panel obj, Brush? value, string? targetNullValue) => obj.Background = value;
        public static void Set_Microsoft_UI_Xaml_Controls_Image_Source(Image obj, ImageSource? value, string? targetNullValue) => obj.Source = value;
        public static void Set_Microsoft_UI_Xaml_UIElement_Visibility(UIElement obj, Visibility value) => obj.Visibility = value;
        public static void Set_Microsoft_UI_Xaml_FrameworkElement_Tag(FrameworkElement obj, object? value, string? targetNullValue) => obj.Tag = value;
        public static void Set_BelveDex_Win_Views_ChipGlyphView_Kind(ChipGlyphView obj, string? value, string? targetNullValue) => obj.Kind = value ?? targetNullValue ?? "";
        public static void Set_BelveDex_Win_Views_ChipGlyphView_GlyphColor(ChipGlyphView obj, Windows.UI.Color value) => obj.GlyphColor = value;
        public static void Set_BelveDex_Win_Views_SportGlyphView_Sport(SportGlyphView obj, string? value, string? targetNullValue) => obj.Sport = value ?? targetNullValue ?? "";
        public static void Set_BelveDex_Win_Views_SportGlyphView_GlyphColor(SportGlyphView obj, Windows.UI.Color value) => obj.GlyphColor = value;
        public static void Set_BelveDex_Win_Views_WatchCardBorder_CanWatch(WatchCardBorder obj, bool value) => obj.CanWatch = value;
    }
}
