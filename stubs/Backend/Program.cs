// Stand-in for the game's web backend: answers every request with a file from a data folder.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public static class BackendServer
{
    /// <summary>
    /// Serves `.../Name` (the last path segment) with DATA_DIR/Name.json, else DATA_DIR/Name, else
    /// 404, on 127.0.0.1:port, and writes one line per request to log. Dispose stops it.
    /// </summary>
    public static IDisposable Start(string dataDir, int port, TextWriter log)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        log = TextWriter.Synchronized(log);
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch { break; }
                _ = Task.Run(() => Answer(context, dataDir, log));
            }
        });
        return listener;
    }

    static void Answer(HttpListenerContext context, string dataDir, TextWriter log)
    {
        var request = context.Request;
        var response = context.Response;
        try
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var name = Path.GetFileName(Uri.UnescapeDataString(request.Url.AbsolutePath.TrimEnd('/')));
            var file = name.Length == 0 ? null
                : File.Exists(Path.Combine(dataDir, name + ".json")) ? Path.Combine(dataDir, name + ".json")
                : File.Exists(Path.Combine(dataDir, name)) ? Path.Combine(dataDir, name) : null;
            log.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} {(file == null ? 404 : 200)} {OneLine(body)}");
            if (file == null)
            {
                response.StatusCode = 404;
            }
            else
            {
                var bytes = File.ReadAllBytes(file);
                response.ContentType = ContentType(file);
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }
        catch (Exception e)
        {
            log.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} error {e.Message}");
            response.StatusCode = 500;
        }
        finally
        {
            try { response.Close(); } catch { }
        }
    }

    static string OneLine(string body)
    {
        var text = new StringBuilder();
        foreach (var c in body.Length > 700 ? body.Substring(0, 700) : body)
            text.Append(char.IsControl(c) ? ' ' : c);
        return body.Length > 700 ? text + "..." : text.ToString();
    }

    static string ContentType(string file)
    {
        switch (Path.GetExtension(file).ToLowerInvariant())
        {
            case ".json": return "application/json";
            case ".png": return "image/png";
            case ".jpg": case ".jpeg": return "image/jpeg";
            case ".html": return "text/html";
            case ".apk": return "application/vnd.android.package-archive";
            default: return "application/octet-stream";
        }
    }
}

static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Backend DATA_DIR [PORT]");
            Environment.Exit(2);
        }
        int port = args.Length > 1 ? int.Parse(args[1]) : 5080;
        using (BackendServer.Start(Path.GetFullPath(args[0]), port, Console.Out))
        {
            Console.WriteLine($"backend: serving {Path.GetFullPath(args[0])} on http://127.0.0.1:{port}/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
