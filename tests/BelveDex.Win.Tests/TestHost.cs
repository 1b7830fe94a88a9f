using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using System.Text.Json.Nodes;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Automation.Provider;
using Microsoft.UI.Xaml.Controls;
using BelveDex.Stubs;
using BelveDex.Win.Services;
using BelveDex.Win.Views;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelveDex.Win.Tests;

/// <summary>Starts the stand-in server and the app as the program does, with one thread as the UI thread
/// and a stand-in native window (no host runs in a test), and the app's data folder in a temp dir.</summary>
internal static class TestHost
{
    public static string Url = "";
    public static readonly string Opened = Path.Combine(Path.GetTempPath(), $"belvedex-opened-{Environment.ProcessId}.txt");
    const BindingFlags All = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    [ModuleInitializer]
    internal static void Init()
    {
        var data = Directory.CreateTempSubdirectory("belvedex-test").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        // The sample data with Upcoming as the admin start tab, so the start tab is seen to come from the policy.
        Url = StartServer(d => d["policy"]!["public_pages"]!["default_tab"] = "upcoming");
        // Launcher runs xdg-open: this one records what it is asked to open.
        var bin = Directory.CreateDirectory(Path.Combine(data, "bin")).FullName;
        File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\necho \"$1\" >> {Opened}\n");
        File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), (UnixFileMode)0b111_101_101);
        Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        Directory.CreateDirectory(Path.Combine(data, "BelveDex"));
        File.WriteAllText(Path.Combine(data, "BelveDex", "settings.json"),
            $$"""{ "api_base": "{{Url}}", "hub_base": "{{Url}}", "admission_base": "{{Url}}", "flag_base": "{{Url}}/img/flag/", "media_base": "{{Url}}/live/" }""");

        // One thread plays the UI thread: Uno's dispatcher and the tests' bodies run on it in turn.
        var ui = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in Queue.GetConsumingEnumerable())
                try { action(); } catch (Exception ex) { Console.Error.WriteLine(ex); }
        }) { IsBackground = true };
        ui.Start();
        var dispatcher = typeof(Microsoft.UI.Dispatching.DispatcherQueue).Assembly.GetType("Uno.UI.Dispatching.NativeDispatcher", true)!;
        dispatcher.GetField("HasThreadAccessOverride", All)!.SetValue(null, (Func<bool>)(() => Thread.CurrentThread == ui));
        var dispatch = dispatcher.GetField("DispatchOverride", All)!;
        var priority = dispatch.FieldType.GetGenericArguments()[1];
        dispatch.SetValue(null, Delegate.CreateDelegate(dispatch.FieldType,
            typeof(TestHost).GetMethod(nameof(Enqueue), All)!.MakeGenericMethod(priority)));
        typeof(Uno.UI.Hosting.UnoPlatformHostBuilder).GetMethod("EnsureDrawingRegistrationsOrThrow", All)!.Invoke(null, null);

        var factory = typeof(Window).Assembly.GetType("Uno.UI.Xaml.Controls.INativeWindowFactoryExtension", true)!;
        var lazy = typeof(Window).Assembly.GetType("Uno.UI.Xaml.Controls.NativeWindowFactory", true)!.GetField("_nativeWindowFactory", All)!;
        var make = Expression.Lambda(typeof(Func<>).MakeGenericType(factory), Expression.Constant(NativeStandIn.Create(factory), factory)).Compile();
        lazy.SetValue(null, Activator.CreateInstance(lazy.FieldType, make));
        Queue.Add(() => Application.Start(_ => new App()));
    }

    /// <summary>A stand-in server on the sample data as changed by edit; returns its base URL.</summary>
    public static string StartServer(Action<JsonNode> edit)
    {
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sample.json")))!;
        edit(data);
        var file = Path.GetTempFileName();
        File.WriteAllText(file, data.ToJsonString());
        return StubServer.BaseUrl(Task.Run(() => StubServer.StartAsync(file)).GetAwaiter().GetResult());
    }

    private static string? _variant;
    /// <summary>A second server whose app banners are off and whose watch break asks for 300 s.</summary>
    public static string Variant => _variant ??= StartServer(d =>
    {
        d["app_banners"]!["enabled"] = false;
        d["watch_break"]!["duration_sec"] = 300;
    });

    public static Task Admin(string path, string json) => HttpJson.PostAsync(Url + path, json);

    public static async Task<HomePage> HomeAsync()
    {
        await Until(() => App.MainWindow?.Content is Grid);
        App.MainWindow!.ShowHome();
        var page = (HomePage)Find<Frame>((Grid)App.MainWindow.Content, "RootFrame").Content;
        await Until(() => Find<ListView>(page, "EventList").ItemsSource != null);
        return page;
    }

    public static T Find<T>(FrameworkElement root, string name) => (T)root.FindName(name);

    public static void Click(Button button) => ((IInvokeProvider)new ButtonAutomationPeer(button).GetPattern(PatternInterface.Invoke)).Invoke();

    public static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(target)!;

    public static string[] Texts(DependencyObject root) => Tree(root).OfType<TextBlock>().Select(t => t.Text).ToArray();

    private static readonly BlockingCollection<Action> Queue = new();
    private static void Enqueue<TPriority>(Action action, TPriority priority) => Queue.Add(action);

    private sealed class UiContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => Queue.Add(() => d(state));
    }

    /// <summary>Runs a test body on the UI thread, as the program's own handlers run.</summary>
    public static Task OnUi(Func<Task> body)
    {
        var done = new TaskCompletionSource();
        Queue.Add(async () =>
        {
            try { await body(); done.SetResult(); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task;
    }

    public static T Call<T>(object target, string method, params object?[] args) =>
        (T)target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(target, args)!;

    /// <summary>The element and its descendants, leaving out collapsed ones.</summary>
    public static IEnumerable<DependencyObject> Tree(DependencyObject root)
    {
        if (root is UIElement { Visibility: Visibility.Collapsed }) yield break;
        yield return root;
        var children = root is Panel p ? p.Children.Cast<DependencyObject>()
            : root is Border b && b.Child != null ? [b.Child]
            : root is ContentControl c && c.Content is DependencyObject d ? [d]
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

/// <summary>Stand-in for the host's native window (and its factory): answers every member with a plain default.</summary>
public class NativeStandIn : DispatchProxy
{
    private object? _site;

    public static object Create(Type type) => DispatchProxy.Create(type, typeof(NativeStandIn));

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        var type = method!.ReturnType;
        if (method.Name == "CreateWindow") return Create(type);
        if (type == typeof(bool)) return method.Name == "get_SupportsMultipleWindows";
        if (type == typeof(Windows.Foundation.Rect)) return new Windows.Foundation.Rect(0, 0, 1280, 900);
        if (type.Name == "ContentSiteView")
        {
            var site = Activator.CreateInstance(type.Assembly.GetType("Microsoft.UI.Content.ContentSite", true)!, true)!;
            return _site ??= site.GetType().GetProperty("View")!.GetValue(site);
        }
        return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
}
