using System;
using System.Diagnostics;
using System.IO;

// Runs the game as a user starts it: the host program in a folder of its own (its saved progress and
// settings live there), fed the commands a line each; returns what it printed (its errors last).
static class HostRun
{
    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "schoolgame-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static string Play(string folder, params string[] commands)
    {
        string hostDll = Path.Combine(AppContext.BaseDirectory, "Host.dll");
        // The host is started through dotnet exec in the given folder, so it finds its files
        // relative to that folder.
        var info = new ProcessStartInfo("dotnet", "exec \"" + hostDll + "\"");
        info.WorkingDirectory = folder;
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        info.UseShellExecute = false;
        // Pointing the prefs file into the folder keeps each run's saved progress apart and lets a
        // later run on the same folder read it back.
        info.Environment["SCHOOLGAME_PREFS"] = Path.Combine(folder, "playerprefs.json");
        using (Process process = Process.Start(info))
        {
            // Both streams are read before input is written, so the host never blocks on a full
            // pipe while nothing is reading it.
            var output = process.StandardOutput.ReadToEndAsync();
            var errors = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands) + "\n");
            // Closing input tells the host there are no more commands.
            process.StandardInput.Close();
            // After 240 s the host is killed. Whatever it printed up to then is still returned for
            // the asserts to fail on.
            if (!process.WaitForExit(240000)) process.Kill();
            return output.Result + errors.Result;
        }
    }
}
