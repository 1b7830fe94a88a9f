/*
 * Error and Info both go through Write, which takes one shared lock, appends one line per call and
 * trims the file once it passes the size limit, swallowing any I/O failure.
 */
using System;
using System.IO;

namespace BelveDex.Win.Services;

/// <summary>
/// Logs to LocalApplicationData\BelveDex\diag.log, with a simple rotation at 2 MB.
/// </summary>
public static class AppLog
{
    private static readonly object Gate = new();
    private static readonly string FilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "BelveDex", "diag.log");

    public static void Error(string where, Exception ex) => Write("ERR", where, ex?.ToString() ?? "");
    public static void Info(string where, string detail = "") => Write("INFO", where, detail);

    private static void Write(string level, string where, string detail)
    {
        try
        {
            lock (Gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
                // Carriage returns and newlines are flattened so a multi-line stack trace stays a
                // single entry and the line-based trim never splits one.
                var line = $"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.fff}Z [{level}] {where}: {detail}"
                    .Replace("\r", " ").Replace("\n", " | ");
                File.AppendAllText(FilePath, line + Environment.NewLine);
                var info = new FileInfo(FilePath);
                if (info.Exists && info.Length > 2 * 1024 * 1024)
                {
                    var tail = File.ReadAllLines(FilePath);
                    File.WriteAllLines(FilePath, tail[Math.Max(0, tail.Length - 2000)..]);
                }
            }
        }
        catch { /* logging must never crash the app */ }
    }
}
