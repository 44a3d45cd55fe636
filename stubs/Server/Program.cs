// Stand-in for the app's web server (the real one can't be had here). `dotnet run --project stubs/Server`
// listens on http://localhost:5000/ (`--urls` to change); tests start it in-process with AppServer.Start.
namespace SysaTix.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            AppServer.Build(args, null).Run();
        }
    }
}
