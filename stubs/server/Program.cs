// Entry point of the stand-in server: dotnet run --project stubs/server -- <port> [dataFile]. Not the real service.
namespace BelveDex.Stubs;

static class Program
{
    static async Task Main(string[] args)
    {
        var port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : 5077;
        var data = args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(AppContext.BaseDirectory, "sample.json");
        var app = await StubServer.StartAsync(data, port);
        Console.WriteLine($"Stub server on {StubServer.BaseUrl(app)} (data: {data})");
        await app.WaitForShutdownAsync();
    }
}
