using System;
using System.Threading.Tasks;
using CALVIRIX.Models;
using CALVIRIX.Services;

namespace CALVIRIX.Helpers
{
    /// <summary>
    /// Sends log lines to the server as Settings.LogLevel allows: "0" (or none) sends nothing, "1"
    /// errors, "2" errors and information. Sending never holds up or breaks the caller.
    /// </summary>
    public class LogDb
    {
        private static readonly Lazy<LogDb> Lazy = new Lazy<LogDb>(() => new LogDb());

        public static LogDb Instance => Lazy.Value;

        public void Information(string tag, string message)
        {
            Send(2, nameof(Information), tag, message);
        }

        public void Error(string tag, string message)
        {
            Send(1, nameof(Error), tag, message);
        }

        private void Send(int level, string levelName, string tag, string message)
        {
            int.TryParse(Settings.LogLevel?.Trim(), out var allowed);
            if (level > allowed)
                return;
            _ = Post(new LogModel { UserName = Settings.UserName, Level = levelName, Tag = tag, Message = message, Time = DateTime.Now });
        }

        private static async Task Post(LogModel log)
        {
            try
            {
                await ApiServices.Instance.AddLog(log);
            }
            catch (Exception)
            {
            }
        }
    }
}
