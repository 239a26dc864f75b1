namespace JP_LPR_Server.Base
{
    public enum LogKind
    {
        Normal,
        Info,
        Error
    }

    public class LogItem
    {
        public string Message { get; set; }
        public LogKind Kind { get; set; }

        /// <summary>
        /// Only ErrorLink items have a link; the main window opens it in the browser.
        /// </summary>
        public string Link { get; set; }

        public static LogItem Normal(string message)
        {
            return new LogItem() { Message = message, Kind = LogKind.Normal };
        }

        public static LogItem Info(string message)
        {
            return new LogItem() { Message = message, Kind = LogKind.Info };
        }

        public static LogItem Error(string message)
        {
            return new LogItem() { Message = message, Kind = LogKind.Error };
        }

        public static LogItem ErrorLink(string text, string url)
        {
            return new LogItem() { Message = text, Kind = LogKind.Error, Link = url };
        }
    }
}
