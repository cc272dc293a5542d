using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

// Runs the game as a person starts it: the backend stand-in serving a copy of the sample data (with the test's own
// replies over it) and the player fed a script of typed commands.
public sealed class GameRun : IDisposable
{
    public const string Login = "wait 5\nclick LanguageSelectionScreen/English\nclick LanguageSelectionScreen/NextButton\n"
        + "type LoginScreen/PhoneNumber 9876543210\nclick LoginScreen/OTPButton\nwait 1\n"
        + "type OTPScreen/OTP 1234\nclick OTPScreen/Submit\nwait 2\n";

    public static readonly string Root = FindRoot();
    public readonly string DataDir = Temp(), PhoneDir = Temp();
    public readonly StringWriter Requests = new StringWriter();
    readonly IDisposable backend;
    public readonly int Port = FreePort();

    public GameRun(params string[] variants)
    {
        Copy(Path.Combine(Root, "stubs/Backend/data"), DataDir);
        foreach (var variant in variants) Copy(Path.Combine(Root, "stubs/Backend/variants", variant), DataDir);
        backend = BackendServer.Start(DataDir, Port, Requests);
    }

    public string Log => Requests.ToString();

    public void Reply(string name, string content) => File.WriteAllText(Path.Combine(DataDir, name), content);

    // Runs one player to the end of the script and gives what it printed.
    public string Play(string script, string relay = null) => Start(script, relay).StandardOutput.ReadToEnd();

    // The player's input stays open for more commands when `more` is set.
    public Process Start(string script, string relay = null, bool more = false)
    {
        var config = Path.GetRelativePath(Path.Combine(Root, "tests"), AppContext.BaseDirectory);
        var info = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/Player", config, "Player.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        info.Environment["WEB_BASE_URL"] = "http://127.0.0.1:" + Port;
        info.Environment["PERSISTENT_DATA_PATH"] = PhoneDir;
        if (relay != null) info.Environment["PHOTON_RELAY"] = relay;
        var player = Process.Start(info);
        player.ErrorDataReceived += (s, e) => { };
        player.BeginErrorReadLine();
        player.StandardInput.Write(script);
        if (!more) player.StandardInput.Close();
        return player;
    }

    public void Dispose() => backend.Dispose();

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static string Temp() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "quiz-" + Guid.NewGuid().ToString("N"))).FullName;

    static void Copy(string from, string to)
    {
        foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
    }

    static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "QuizGame.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}
