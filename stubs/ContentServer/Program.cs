// Stand-in for the game's content server (app_dynamic_content country code and banners); not the real server.
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

var port = args.Length > 0 ? int.Parse(args[0]) : 8087;
var dataFolder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data"));
var stop = new CancellationTokenSource();
Console.CancelKeyPress += (sender, e) =>
{
    e.Cancel = true;
    stop.Cancel();
};
using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
{
    context.Cancel = true;
    stop.Cancel();
});

var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
listener.Start();
Console.WriteLine("Content server listening on http://127.0.0.1:" + port + "/ with data from " + dataFolder);
try
{
    while (true)
    {
        Answer(await listener.GetContextAsync().WaitAsync(stop.Token));
    }
}
catch (OperationCanceledException)
{
}
listener.Close();
Console.WriteLine("Content server stopped");

void Answer(HttpListenerContext context)
{
    var request = context.Request;
    var response = context.Response;
    string fileName = null;
    if (request.Url.AbsolutePath == "/app_dynamic_content/utils/get-country-code/")
    {
        fileName = "country-code.txt";
    }
    else if (request.Url.AbsolutePath == "/app_dynamic_content/banners/")
    {
        fileName = request.QueryString["t"] switch
        {
            "target" => "banner-target.txt",
            "image" => "banner-image.png",
            "destination" => "banner-destination.txt",
            _ => null
        };
    }
    var filePath = fileName == null ? null : Path.Combine(dataFolder, fileName);
    byte[] body;
    if (filePath != null && File.Exists(filePath))
    {
        var isImage = filePath.EndsWith(".png");
        body = isImage ? File.ReadAllBytes(filePath) : Encoding.UTF8.GetBytes(File.ReadAllText(filePath).Trim());
        response.ContentType = isImage ? "image/png" : "text/plain; charset=utf-8";
    }
    else
    {
        body = Encoding.UTF8.GetBytes("Not found");
        response.StatusCode = 404;
        response.ContentType = "text/plain; charset=utf-8";
    }
    Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + response.StatusCode + " (" + body.Length + " bytes)");
    try
    {
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }
    catch (Exception exception)
    {
        Console.WriteLine("Could not answer: " + exception.Message);
    }
}
