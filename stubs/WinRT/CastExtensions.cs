// Stand-in for CsWinRT's WinRT.CastExtensions, which NuGet here does not serve (and whose runtime
// in the Windows SDK ref pack clashes with Uno's Windows.Foundation types). On Uno every WinUI
// object is a plain .NET object, so As<T> is a cast.
namespace WinRT;

public static class CastExtensions
{
    public static T As<T>(this object value) => (T)value;
}
