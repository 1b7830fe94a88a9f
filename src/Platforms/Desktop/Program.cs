/*
 * Entry point for the desktop build: creates an Uno host for App with X11 and Linux framebuffer
 * support and runs it.
 */
using Uno.UI.Hosting;

namespace BelveDex.Win;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        UnoPlatformHostBuilder.Create()
            .App(() => new App())
            .UseX11()
            .UseLinuxFrameBuffer()
            .Build()
            .Run();
    }
}
