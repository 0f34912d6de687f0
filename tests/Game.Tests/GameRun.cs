using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ValroVo;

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

        /// <summary>Starts from this save, as a player who has played before (a save object or its JSON).</summary>
        public GameRun WithSave(object save)
        {
            Directory.CreateDirectory(DataPath);
            File.WriteAllText(Path.Combine(DataPath, "StorageData.json"), save as string ?? JsonConvert.SerializeObject(save));
            return this;
        }

        /// <summary>A save past the tutorial, with the first role.</summary>
        public static StorageData PastTheGuide(int currentLevel, int lastestLevel) =>
            new StorageData { GuideComplete = true, CurrentLevel = currentLevel, LastestLevel = lastestLevel, CurrentRoleId = 1, CollectRoleInfos = { 1 } };

        /// <summary>How often the text holds that string.</summary>
        public static int Count(string text, string what) => Regex.Matches(text, Regex.Escape(what)).Count;

        /// <summary>The console output cut into one piece per command that printed (a tree or an error line),
        /// only those starting with the root line when one is given.</summary>
        public static List<string> Pieces(string output, string root = null)
        {
            var pieces = new List<string>();
            foreach (var line in output.Split('\n'))
                if (line.Length == 0) continue;
                else if (line[0] != ' ') pieces.Add(line + "\n");
                else if (pieces.Count > 0) pieces[^1] += line + "\n";
            return root == null ? pieces : pieces.Where(p => p.StartsWith(root + "\n")).ToList();
        }
    }
}
