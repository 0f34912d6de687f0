using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Game.Tests
{
    /// <summary>Runs the built player as a player would: console commands on standard input, its own data folder.</summary>
    public sealed class GameRun
    {
        public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        public string Out { get; private set; } = "";
        public string Log { get; private set; } = "";

        public GameRun Play(params string[] commands)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            info.Environment["PERSISTENT_DATA_PATH"] = DataPath;
            using var process = Process.Start(info);
            Task<string> output = process.StandardOutput.ReadToEndAsync(), log = process.StandardError.ReadToEndAsync();
            foreach (var command in commands) process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine("quit");
            process.StandardInput.Close();
            if (!process.WaitForExit(600_000)) process.Kill(true);
            Out = output.Result;
            Log = log.Result;
            if (process.ExitCode != 0) throw new Exception($"player exited {process.ExitCode}\n{Log}");
            return this;
        }

        public string Save => File.ReadAllText(Path.Combine(DataPath, "StorageData.json"));
    }
}
