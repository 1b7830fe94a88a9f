using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace BelveDex.Win.Tests;

/// <summary>Runs Uno's dispatcher inline (no host runs in a test) and keeps the app's data folder in a temp dir.</summary>
internal static class TestHost
{
    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("belvedex-test").FullName);
        var dispatcher = typeof(Microsoft.UI.Dispatching.DispatcherQueue).Assembly.GetType("Uno.UI.Dispatching.NativeDispatcher", true)!;
        const BindingFlags All = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        dispatcher.GetField("HasThreadAccessOverride", All)!.SetValue(null, (Func<bool>)(() => true));
        var dispatch = dispatcher.GetField("DispatchOverride", All)!;
        var priority = dispatch.FieldType.GetGenericArguments()[1];
        dispatch.SetValue(null, Delegate.CreateDelegate(dispatch.FieldType,
            typeof(TestHost).GetMethod(nameof(RunInline), All)!.MakeGenericMethod(priority)));
        typeof(Uno.UI.Hosting.UnoPlatformHostBuilder).GetMethod("EnsureDrawingRegistrationsOrThrow", All)!.Invoke(null, null);
        Application.Start(_ => new App());
    }

    private static void RunInline<TPriority>(Action action, TPriority priority) => action();

    public static T Call<T>(object target, string method, params object?[] args) =>
        (T)target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(target, args)!;

    /// <summary>The element and its descendants, leaving out collapsed ones.</summary>
    public static IEnumerable<DependencyObject> Tree(DependencyObject root)
    {
        if (root is UIElement { Visibility: Visibility.Collapsed }) yield break;
        yield return root;
        var children = root is Microsoft.UI.Xaml.Controls.Panel p ? p.Children.Cast<DependencyObject>()
            : root is Microsoft.UI.Xaml.Controls.Border b && b.Child != null ? [b.Child]
            : root is Microsoft.UI.Xaml.Controls.ContentControl c && c.Content is DependencyObject d ? [d]
            : Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(root)).Select(i => VisualTreeHelper.GetChild(root, i));
        foreach (var child in children)
            foreach (var x in Tree(child)) yield return x;
    }

    public static async Task Until(Func<bool> done, int seconds = 15)
    {
        for (var i = 0; i < seconds * 20 && !done(); i++) await Task.Delay(50);
        Assert.True(done(), "timed out");
    }
}
