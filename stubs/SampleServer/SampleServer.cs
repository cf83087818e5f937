// Stand-in for the samples server www.vr-samples.example, which cannot be had here: serves the files under FOLDER
// over HTTP on 127.0.0.1:PORT, 404 for a file it lacks. Point http_proxy at it to serve GeneralScript's URLs.
// Usage: dotnet run --project stubs/SampleServer -- FOLDER PORT
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;

public static class SampleServer
{
    public static WebApplication Start(string folder, int port)
    {
        WebApplication app = WebApplication.Create();
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.GetFullPath(folder)), ServeUnknownFileTypes = true });
        app.Urls.Add("http://127.0.0.1:" + port);
        app.Start();
        return app;
    }

    static void Main(string[] args)
    {
        Start(args[0], int.Parse(args[1])).WaitForShutdown();
    }
}
