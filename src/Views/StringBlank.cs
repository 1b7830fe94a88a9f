/*
 * Extension that returns the fallback for a null, empty or whitespace-only string.
 */
namespace BelveDex.Win.Views;
internal static class StringBlank
{
    public static string IfBlank(this string value, string fallback) => string.IsNullOrWhiteSpace(value) ? fallback : value;
}
