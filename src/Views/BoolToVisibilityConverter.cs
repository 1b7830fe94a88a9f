/*
 * Only a boxed true converts to Visible; false, null or any other value collapses, and ConvertBack
 * gives true for Visible and false otherwise.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace BelveDex.Win.Views;

/// <summary>The BoolToVis resource: true shows, anything else collapses.</summary>
public sealed class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) =>
        value is true ? Visibility.Visible : Visibility.Collapsed;

    public object ConvertBack(object value, Type targetType, object parameter, string language) =>
        value is Visibility.Visible;
}
