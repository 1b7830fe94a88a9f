/*
 * Draws a sport icon by showing the cricket glyph, the football glyph or a default glyph, all
 * painted in one colour. Paint runs when either property changes and on Loaded, and reads both
 * properties each time.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Windows.Foundation;
using Windows.UI;

namespace BelveDex.Win.Views;

public sealed partial class SportGlyphView : UserControl
{
    public static readonly DependencyProperty SportProperty = DependencyProperty.Register(nameof(Sport), typeof(string), typeof(SportGlyphView), new PropertyMetadata("", (d, _) => ((SportGlyphView)d).Paint()));
    public static readonly DependencyProperty GlyphColorProperty = DependencyProperty.Register(nameof(GlyphColor), typeof(Color), typeof(SportGlyphView), new PropertyMetadata(Color.FromArgb(255, 24, 113, 58), (d, _) => ((SportGlyphView)d).Paint()));

    public SportGlyphView() { InitializeComponent(); Loaded += (_, _) => Paint(); }
    public string Sport { get => (string)GetValue(SportProperty); set => SetValue(SportProperty, value); }
    public Color GlyphColor { get => (Color)GetValue(GlyphColorProperty); set => SetValue(GlyphColorProperty, value); }

    private void Paint()
    {
        // Skips painting until the named XAML parts are connected; the Loaded handler paints again
        // later.
        if (CricketGlyph is null) return;
        var brush = new SolidColorBrush(GlyphColor);
        CricketBat.Fill = brush; CricketHandle.Fill = brush; CricketBall.Fill = brush;
        FootballRing.Stroke = brush; FootballPent.Fill = brush; DefaultGlyph.Stroke = brush;
        // Matching is by substring after trimming and lowercasing, so " Indoor Cricket " shows the
        // cricket glyph, and null reads as empty.
        var sport = (Sport ?? "").Trim().ToLowerInvariant();
        var cricket = sport.Contains("cricket");
        var football = sport.Contains("football") || sport.Contains("soccer");
        CricketGlyph.Visibility = cricket ? Visibility.Visible : Visibility.Collapsed;
        FootballGlyph.Visibility = football ? Visibility.Visible : Visibility.Collapsed;
        // A value naming both sports shows both glyphs; the default shows only when neither
        // matches.
        DefaultGlyph.Visibility = cricket || football ? Visibility.Collapsed : Visibility.Visible;
    }
}
