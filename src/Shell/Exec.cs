using System.Diagnostics;

namespace Talsaro.Shell;

public static class Exec
{
    /// <summary>
    /// Runs the command with bash -c, waits for it to end and returns its standard output and exit code.
    /// </summary>
    public static (string output, int exitCode) Bash(string command)
    {
        ProcessStartInfo info = new ("bash") { RedirectStandardOutput = true };
        info.ArgumentList.Add("-c");
        info.ArgumentList.Add(command);
        using Process process = Process.Start(info)!;
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (output, process.ExitCode);
    }
}
