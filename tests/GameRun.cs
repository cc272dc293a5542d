using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// Runs the game as a person starts it: the backend stand-in serving a copy of the sample data (with the test's own
// replies over it) and the player fed a script of typed commands (see PlayerProcess for the lines that sync it).
public sealed class GameRun : IDisposable
{
    public const string Login = "until LanguageSelectionScreen/NextButton\nclick LanguageSelectionScreen/English\nclick LanguageSelectionScreen/NextButton\n"
        + "type LoginScreen/PhoneNumber 9876543210\nclick LoginScreen/OTPButton\nuntil OTPScreen\n"
        + "type OTPScreen/OTP 1234\nclick OTPScreen/Submit\n" + Home;
    // Once the tournament cards are in, their pictures, the banners' and the player's follow from this machine.
    public const string Home = "until HomeScreen/Content/TournamentCard(Clone)\nwait 1\n";
    // A start with the login saved: past the splash and the language to the home screen.
    public const string Relaunch = "until LanguageSelectionScreen/NextButton\nclick LanguageSelectionScreen/NextButton\n" + Home;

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
    public string Play(string script, string relay = null) => Start(script, relay).Output.ReadToEnd();

    // The player's input stays open for more commands when `more` is set.
    public PlayerProcess Start(string script, string relay = null, bool more = false)
    {
        var config = Path.GetRelativePath(Path.Combine(Root, "tests"), AppContext.BaseDirectory);
        var info = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/Player", config, "Player.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        info.Environment["WEB_BASE_URL"] = "http://127.0.0.1:" + Port;
        info.Environment["PERSISTENT_DATA_PATH"] = PhoneDir;
        if (relay != null) info.Environment["PHOTON_RELAY"] = relay;
        var player = new PlayerProcess(Process.Start(info));
        player.Send(script, !more);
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

// A player process whose script is fed by a thread of its own, so that a line can hold the rest until the game is ready:
// `until PATH` until PATH is among the active objects; `shows until TEXT` shows the screen every half second until
// TEXT is printed; `show until TEXT` likewise, but hands on only the show at which it has been; `wait until TEXT` hands on
// no show. A `\n` in TEXT stands for a line break. What the player prints is read here and handed on through Output, less
// the probes.
public sealed class PlayerProcess
{
    // `select PATH ~` changes nothing (`~` is no option) and prints "not found: PATH" only when PATH is missing. No object
    // is named `~show` or `~`: selecting them prints where a probe's show begins, and that the probe has run.
    const string Begin = "~show", Marker = "~", Missing = "not found: ";
    static readonly TimeSpan Patience = TimeSpan.FromSeconds(90);
    public readonly Process Process;
    public readonly TextReader Output;
    readonly BlockingCollection<string> printed = new BlockingCollection<string>(), script = new BlockingCollection<string>();
    readonly SemaphoreSlim probed = new SemaphoreSlim(0);
    readonly StringBuilder log = new StringBuilder();
    volatile string probe, sought;
    volatile bool missing, found, keepAll, handOn, ended;

    public PlayerProcess(Process process)
    {
        Process = process;
        Output = new LineReader(printed);
        process.ErrorDataReceived += (s, e) =>
        {
            lock (log) log.AppendLine(e.Data);
            Seek(e.Data);
        };
        process.BeginErrorReadLine();
        new Thread(Read) { IsBackground = true }.Start();
        new Thread(Feed) { IsBackground = true }.Start();
    }

    // The game's log (stderr) so far.
    public string Log
    {
        get { lock (log) return log.ToString(); }
    }

    // What the player prints from here until it holds TEXT, or its output ends.
    public string ReadUntil(string text)
    {
        var shown = "";
        for (string line; !shown.Contains(text) && (line = Output.ReadLine()) != null;) shown += line + "\n";
        return shown;
    }

    // Sends more of the script; `last` closes the player's input after it.
    public void Send(string commands, bool last = true)
    {
        foreach (var line in commands.Split('\n', StringSplitOptions.RemoveEmptyEntries)) script.Add(line);
        if (last) script.CompleteAdding();
    }

    void Read()
    {
        List<string> show = null;
        for (string line; (line = Process.StandardOutput.ReadLine()) != null;)
        {
            if (line == Missing + Begin) show = new List<string>();
            else if (line == Missing + Marker)
            {
                if (show != null)
                {
                    found |= string.Join("\n", show).Contains(sought);
                    if (found && handOn || keepAll) show.ForEach(printed.Add);
                }
                show = null;
                probed.Release();
            }
            else if (probe != null && line == Missing + probe) missing = true;
            else if (show != null) show.Add(line);
            else
            {
                Seek(line);
                printed.Add(line);
            }
        }
        ended = true;
        probed.Release();
        printed.CompleteAdding();
    }

    // A line printed between shows counts when it holds the text sought; the text is read once, as the probe may clear it.
    void Seek(string line)
    {
        var text = sought;
        found |= text != null && line != null && line.Contains(text);
    }

    void Feed()
    {
        try
        {
            foreach (var line in script.GetConsumingEnumerable())
            {
                bool held = true;
                if (line.StartsWith("until ")) held = Until(line.Substring(6));
                else if (line.StartsWith("shows until ")) held = ShowUntil(line.Substring(12), true);
                else if (line.StartsWith("show until ")) held = ShowUntil(line.Substring(11), false);
                else if (line.StartsWith("wait until ")) held = ShowUntil(line.Substring(11), false, false);
                else Write(line);
                if (!held)
                {
                    // What the line waits for never came: the player is stopped, so that the test fails on what it lacks.
                    printed.Add("gave up: " + line);
                    Process.Kill();
                    return;
                }
            }
            Process.StandardInput.Close();
        }
        catch (Exception e) when (e is IOException || e is InvalidOperationException) { } // the player has quit
    }

    bool Until(string path)
    {
        var deadline = DateTime.Now + Patience;
        probe = path;
        do
        {
            missing = false;
            Write($"select {path} {Marker}\nselect {Marker} {Marker}");
            probed.Wait();
        } while (missing && !ended && DateTime.Now < deadline);
        probe = null;
        return !missing;
    }

    bool ShowUntil(string text, bool all, bool hand = true)
    {
        var deadline = DateTime.Now + Patience;
        (found, keepAll, handOn, sought) = (false, all, hand, text.Replace("\\n", "\n"));
        while (true)
        {
            Write($"select {Begin} {Marker}\nshow\nselect {Marker} {Marker}");
            probed.Wait();
            if (found || ended || DateTime.Now > deadline) break;
            Write("wait 0.5");
        }
        (sought, keepAll) = (null, false);
        return found;
    }

    void Write(string commands)
    {
        Process.StandardInput.Write(commands + "\n");
        Process.StandardInput.Flush();
    }

    // What the player printed, line by line, as a reader that waits for more until the player's output ends.
    sealed class LineReader : TextReader
    {
        readonly BlockingCollection<string> lines;
        string line = "";
        int at;

        public LineReader(BlockingCollection<string> lines) => this.lines = lines;

        public override int Peek() => Fill() ? line[at] : -1;

        public override int Read() => Fill() ? line[at++] : -1;

        bool Fill()
        {
            if (at < line.Length) return true;
            if (!lines.TryTake(out var next, Timeout.Infinite)) return false;
            (line, at) = (next + "\n", 0);
            return true;
        }
    }
}
