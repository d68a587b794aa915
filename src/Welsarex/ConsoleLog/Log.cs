/*
 * Writes the text as one line to the process's standard output.
 */
namespace Welsarex.ConsoleLog
{
    public static class Log
    {
        public static void WriteLine(string text)
        {
            System.Console.WriteLine(text);
        }
    }
}
