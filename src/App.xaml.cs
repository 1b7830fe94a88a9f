using Microsoft.UI.Xaml;
using BelveDex.Win.Services;

namespace BelveDex.Win;

public partial class App : Application
{
    public static MainWindow? MainWindow { get; private set; }

    public App()
    {
        InitializeComponent();
    }

    protected override async void OnLaunched(LaunchActivatedEventArgs args)
    {
        MainWindow = new MainWindow();
        MainWindow.Activate();
        AppState.Current.EnsureGuestProfile();
        // The policy decides the start tab, so the home page opens after the first sync (or 3 s).
        await AppState.Current.StartAsync();
        MainWindow.ShowHome();
    }
}
