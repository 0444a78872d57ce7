using System.Text;

namespace Common.Debug
{
    /// <summary>
    /// A StreamLogger whose lines carry their severity.
    /// </summary>
    public class DebugConsole : StreamLogger
    {
        public DebugConsole() : base(Encoding.UTF8)
        {
        }

        public void Write(string text, Severity severity)
        {
            Write("[" + severity + "] " + text);
        }
    }
}
