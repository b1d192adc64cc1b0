/*
 * Runs the Scalebar launcher end to end and checks its exit code, its standard output and the text
 * of any message box it shows. Each test gets its own install folder holding a copy of the built
 * exe, and Lay adds only the files that test needs. Start launches the program and watches for a
 * window titled exactly Scalebar. It copies that window's text and dismisses it, so the process
 * can go on and exit. Dispose deletes the whole folder, so no test sees another's files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

// Runs the built Scalebar.exe under Mono from a folder laid out as a user's install; needs an X
// display (xvfb-run), xdotool and xclip. A message box's text is copied with Ctrl+C, then OK is
// pressed with Return.
public class ScalebarTests : IDisposable
{
    /// <summary>
    /// Four levels up from the test build folder (AppContext.BaseDirectory). Lay copies stub files
    /// from stubs/scalebar under this folder.
    /// </summary>
    static readonly string Repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    /// <summary>
    /// Each test instance gets a new GUID in N form (32 hex digits, no dashes), which keeps the
    /// folders apart. The name holds a space, and the quotes Start puts around the exe path keep
    /// that path a single argument to mono.
    /// </summary>
    readonly string install = Path.Combine(Path.GetTempPath(), "Scalebar " + Guid.NewGuid().ToString("N"));

    public ScalebarTests()
    {
        Directory.CreateDirectory(install);
        // First throws if the test assembly carries no ScalebarExe metadata.
        string exe = typeof(ScalebarTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ScalebarExe").Value;
        File.Copy(exe, Path.Combine(install, "Scalebar.exe"));
    }

    public void Dispose() => Directory.Delete(install, true);

    void Lay(string part)
    {
        // part is a relative path with forward slashes: "python/pythonw.exe" lands at
        // install/python/pythonw.exe. Its folder is created first because File.Copy does not
        // create folders.
        string to = Path.Combine(install, part);
        Directory.CreateDirectory(Path.GetDirectoryName(to));
        File.Copy(Path.Combine(Repo, "stubs/scalebar", part), to);
    }

    static string Run(string file, string args)
    {
        var p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true, RedirectStandardError = true });
        // Output is read to the end before WaitForExit, and only standard output is returned.
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    (int code, string output, string box) Start()
    {
        // The launcher starts in the temp folder rather than the install folder. So the install
        // path that StartsTheAppWithItsOwnPython expects in the output cannot come from the
        // current directory.
        var p = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(install, "Scalebar.exe") + "\"")
            { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.GetTempPath() });
        string box = null;
        // Polls up to 100 times, 200 ms apart, which is about 20 s plus the time the tools take.
        // The loop also ends when the process exits, and box then stays null.
        for (int i = 0; i < 100 && !p.HasExited; i++)
        {
            // Takes the first matching window id, or an empty string when xdotool finds none.
            string window = Run("xdotool", "search --name ^Scalebar$").Split('\n')[0].Trim();
            if (window.Length > 0)
            {
                Thread.Sleep(500);
                Run("xdotool", "key --window " + window + " ctrl+c");
                Thread.Sleep(300);
                box = Run("xclip", "-o -selection clipboard");
                Run("xdotool", "key --window " + window + " Return");
                break;
            }
            Thread.Sleep(200);
        }
        string output = p.StandardOutput.ReadToEnd();
        // A launcher still running after 20 s fails the test here instead of hanging it.
        Assert.True(p.WaitForExit(20000));
        return (p.ExitCode, output, box);
    }

    [Fact]
    public void StartsTheAppWithItsOwnPython()
    {
        Lay("app/app_server.py");
        Lay("python/pythonw.exe");
        var (code, output, box) = Start();
        Assert.Equal(0, code);
        Assert.Null(box);
        Assert.Contains("app_server started in " + install + " with ['" + Path.Combine(install, "app", "app_server.py") + "']", output);
    }

    [Fact]
    public void WarnsWhenTheAppIsMissing()
    {
        Lay("python/pythonw.exe");
        var (code, _, box) = Start();
        Assert.Equal(1, code);
        Assert.Contains("Scalebar's files are not next to this program", box);
        Assert.Contains(Path.Combine(install, "app", "app_server.py"), box);
    }

    [Fact]
    public void WarnsWhenItsPythonIsMissing()
    {
        Lay("app/app_server.py");
        var (code, _, box) = Start();
        Assert.Equal(1, code);
        Assert.Contains("Scalebar's own Python is missing", box);
    }

    [Fact]
    public void ReportsAPythonThatCannotStart()
    {
        Lay("app/app_server.py");
        Lay("python/pythonw.exe");
        // Leaves the owner read permission only, with no execute bit, so the launcher cannot start
        // this Python.
        File.SetUnixFileMode(Path.Combine(install, "python", "pythonw.exe"), UnixFileMode.UserRead);
        var (code, _, box) = Start();
        Assert.Equal(1, code);
        Assert.Contains("Scalebar could not start.", box);
    }
}
