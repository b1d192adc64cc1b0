using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

// Scalebar.exe — starts the app without showing a console window.
//
// It looks for Scalebar's own Python first (python\pythonw.exe, shipped
// inside the folder), and only falls back to Vectorworks' bundled Python
// if that is missing. Then it hands over to app\app_server.py and exits;
// the app opens its own window.

internal static class Launcher
{
    private const string Title = "Scalebar";

    // Every Vectorworks year ships its own Python folder inside the install,
    // so look through every install on this PC, newest first, and use the
    // first Python found.
    private static string VectorworksPython()
    {
        var programs = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        if (!Directory.Exists(programs))
            return null;
        // Ordering is by full path text, so "Vectorworks 2025" sorts before "Vectorworks 2024"; an
        // install whose name has extra text after the year sorts by that text too.
        foreach (var vw in Directory.GetDirectories(programs, "Vectorworks 20*").OrderByDescending(d => d))
            foreach (var py in Directory.GetDirectories(vw, "Python3*").OrderByDescending(d => d))
            {
                var exe = Path.Combine(py, "pythonw.exe");
                if (File.Exists(exe))
                    return exe;
            }
        return null;
    }

    [STAThread]
    private static int Main()
    {
        // Any failure, such as an unreadable Program Files or a failed start, ends in a message
        // box and exit code 1.
        try
        {
            // BaseDirectory ends with a backslash; trimming keeps the working directory and
            // combined paths free of a trailing separator.
            string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
            string script = Path.Combine(folder, "app", "app_server.py");
            if (!File.Exists(script))
            {
                MessageBox.Show("Scalebar's files are not next to this program:\n\n" + script +
                                "\n\nRun the Scalebar installer again.",
                                Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return 1;
            }

            // Scalebar's own Python, shipped inside the folder.
            string python = Path.Combine(folder, "python", "pythonw.exe");
            // The bundled Python always wins, even if Vectorworks is installed.
            if (!File.Exists(python))
                python = VectorworksPython();  // fallback: Vectorworks' bundled Python
            if (python == null)
            {
                MessageBox.Show("Scalebar's own Python is missing from its python folder, and Vectorworks was not found either. " +
                                "Run the Scalebar installer again.",
                                Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return 1;
            }

            // The script path is quoted so a folder with spaces reaches Python as one argument.
            var info = new ProcessStartInfo(python, "\"" + script + "\"");
            // UseShellExecute must be false for CreateNoWindow to take effect.
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.WorkingDirectory = folder;
            // The launcher does not wait for Python; exit code 0 only means the process was
            // started.
            Process.Start(info);
            return 0;
        }
        catch (Exception ex)
        {
            MessageBox.Show("Scalebar could not start.\n\n" + ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }
    }
}
