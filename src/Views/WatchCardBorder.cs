/*
 * Makes a grid act as a hoverable card: while the pointer is over it, it grows slightly and rises
 * toward the viewer, which deepens its theme shadow. The cursor shows a hand when CanWatch is true
 * or when the pointer is over a Button inside the card, and an arrow otherwise. The scale
 * transform and shadow are only created on Loaded, so hover changes before then are recorded but
 * not animated.
 */
using System;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using System.Numerics;

namespace BelveDex.Win.Views;

/// <summary>Match-card hover lift + hand cursor.</summary>
public sealed class WatchCardBorder : Grid
{
    public static readonly DependencyProperty CanWatchProperty =
        DependencyProperty.Register(
            nameof(CanWatch), typeof(bool), typeof(WatchCardBorder),
            new PropertyMetadata(false, OnCanWatchChanged));

    ScaleTransform? _scale;
    ThemeShadow? _shadow;
    bool _hover;

    public WatchCardBorder()
    {
        // Centring the origin makes the scale grow outward from the middle instead of from the
        // top-left corner.
        RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5);
        ApplyCursor(false);
        Loaded += OnLoaded;
        PointerMoved += OnPointerMoved;
        PointerEntered += (_, _) => SetHover(true);
        // Restores the CanWatch cursor because PointerMoved may have left a hand showing from an
        // inner button.
        PointerExited += (_, _) => { SetHover(false); ApplyCursor(CanWatch); };
    }

    public bool CanWatch
    {
        get => (bool)GetValue(CanWatchProperty);
        set => SetValue(CanWatchProperty, value);
    }

    void OnLoaded(object sender, RoutedEventArgs e)
    {
        _scale ??= new ScaleTransform { ScaleX = 1, ScaleY = 1 };
        RenderTransform = _scale;

        _shadow = new ThemeShadow();
        Shadow = _shadow;
        // Picks the depth from the hover state, so a card already under the pointer when it loads
        // starts raised.
        Translation = new Vector3(0f, 0f, _hover ? 20f : 10f);
    }

    static void OnCanWatchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var b = (WatchCardBorder)d;
        b.ApplyCursor(e.NewValue is true);
    }

    /// <summary>Buttons inside the card also get the hand cursor.</summary>
    void OnPointerMoved(object sender, PointerRoutedEventArgs e)
    {
        var src = e.OriginalSource as DependencyObject;
        ApplyCursor(CanWatch || InsideButton(src));
    }

    static bool InsideButton(DependencyObject? src)
    {
        // Walks up from the hit element to the root; GetParent returning null ends the loop.
        while (src is not null)
        {
            if (src is Button) return true;
            src = VisualTreeHelper.GetParent(src);
        }
        return false;
    }

    void SetHover(bool hover)
    {
        if (_hover == hover) return;
        _hover = hover;
        // Hover is still recorded above, so OnLoaded can use it.
        if (_scale is null) return;

        // For example, a 500-pixel-wide card grows to about 506 pixels.
        var to = hover ? 1.012 : 1.0;
        var growX = new DoubleAnimation
        {
            To = to,
            Duration = TimeSpan.FromMilliseconds(180),
            EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
        };
        Storyboard.SetTarget(growX, _scale);
        Storyboard.SetTargetProperty(growX, "ScaleX");
        var growY = new DoubleAnimation
        {
            To = to,
            Duration = TimeSpan.FromMilliseconds(180),
            EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
        };
        Storyboard.SetTarget(growY, _scale);
        Storyboard.SetTargetProperty(growY, "ScaleY");

        // The animations set only To, so a reversal partway through starts from the current scale
        // without jumping.
        var sb = new Storyboard();
        sb.Children.Add(growX);
        sb.Children.Add(growY);
        sb.Begin();
        Translation = new Vector3(0f, 0f, hover ? 24f : 10f);
    }

    void ApplyCursor(bool hand)
    {
        ProtectedCursor = InputSystemCursor.Create(
            hand ? InputSystemCursorShape.Hand : InputSystemCursorShape.Arrow);
    }
}
