/*
 * Draws one small icon out of a fixed set of vector glyphs declared in the control's markup,
 * choosing which one shows from the Kind text and coloring all of them with GlyphColor. Changing
 * either property, or the control being loaded, runs the same Paint routine. Paint first recolors
 * every glyph part, then makes exactly the one glyph whose name matches Kind visible and collapses
 * the others.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Windows.UI;

namespace BelveDex.Win.Views;

public sealed partial class ChipGlyphView : UserControl
{
    /// <summary>
    /// Any change to Kind repaints at once; the empty default matches no glyph, so nothing shows
    /// until Kind is set.
    /// </summary>
    public static readonly DependencyProperty KindProperty =
        DependencyProperty.Register(nameof(Kind), typeof(string), typeof(ChipGlyphView),
            new PropertyMetadata("", (d, _) => ((ChipGlyphView)d).Paint()));
    /// <summary>
    /// The default color is fully opaque (alpha 255), and any new color repaints every glyph.
    /// </summary>
    public static readonly DependencyProperty GlyphColorProperty =
        DependencyProperty.Register(nameof(GlyphColor), typeof(Color), typeof(ChipGlyphView),
            new PropertyMetadata(Color.FromArgb(255,20,83,45), (d, _) => ((ChipGlyphView)d).Paint()));

    public ChipGlyphView()
    {
        InitializeComponent();
        // Repainting on Loaded covers values set before the named shapes were ready, when Paint
        // returned early.
        Loaded += (_, _) => Paint();
    }

    public string Kind { get => (string)GetValue(KindProperty); set => SetValue(KindProperty, value); }
    public Color GlyphColor { get => (Color)GetValue(GlyphColorProperty); set => SetValue(GlyphColorProperty, value); }

    private void Paint()
    {
        // The named elements are null until InitializeComponent has run, so Paint does nothing
        // before then.
        if (TvGlyph is null) return;
        // One shared brush keeps all glyph strokes and fills the same color.
        var b = new SolidColorBrush(GlyphColor);
        TvScreen.Stroke = b; TvStand.Stroke = b;
        PlayGlyph.Fill = b;
        PlaySlashTri.Fill = b; PlaySlashLine.Stroke = b;
        CalPins.Stroke = b; CalBody.Stroke = b; CalRule.Stroke = b;
        ClockRing.Stroke = b; ClockHands.Stroke = b;
        // The thumb shapes get a fully transparent fill, so they draw as outlines only.
        ThumbBase.Stroke = b; ThumbBase.Fill = new SolidColorBrush(Windows.UI.Color.FromArgb(0,0,0,0));
        ThumbHand.Stroke = b; ThumbHand.Fill = new SolidColorBrush(Windows.UI.Color.FromArgb(0,0,0,0));
        LiveGlyph.Fill = b;
        CheckGlyph.Stroke = b;

        // Kind is trimmed and lower-cased, so " Play " counts as "play"; a null Kind counts as
        // empty.
        var k = (Kind ?? "").Trim().ToLowerInvariant();
        TvGlyph.Visibility        = k == "tv"        ? Visibility.Visible : Visibility.Collapsed;
        PlayGlyph.Visibility      = k == "play"      ? Visibility.Visible : Visibility.Collapsed;
        // Several aliases map to one glyph here, and a Kind that matches no case leaves every
        // glyph collapsed.
        PlaySlashGlyph.Visibility = (k == "play-slash" || k == "playslash" || k == "blocked") ? Visibility.Visible : Visibility.Collapsed;
        CalendarGlyph.Visibility  = k == "calendar"  ? Visibility.Visible : Visibility.Collapsed;
        ClockGlyph.Visibility     = k == "clock"     ? Visibility.Visible : Visibility.Collapsed;
        ThumbGlyph.Visibility     = (k == "thumb" || k == "like") ? Visibility.Visible : Visibility.Collapsed;
        LiveGlyph.Visibility      = k == "live"      ? Visibility.Visible : Visibility.Collapsed;
        CheckGlyph.Visibility     = (k == "check" || k == "result") ? Visibility.Visible : Visibility.Collapsed;
    }
}
