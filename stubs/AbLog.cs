// Stand-in for the maker's AbLog library (no registry serves it): the log interface the helpers call, and one
// console implementation for the example and the tests.
using System;

namespace AbLog.Commons.Interfaces
{
    public interface IAbLog
    {
        void Info(string message);
        void Warn(string message);
        void Debug(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }
}

namespace AbLog
{
    /// <summary>
    /// Writes each line with its level to the console.
    /// </summary>
    public class ConsoleLog : Commons.Interfaces.IAbLog
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);
        public void Warn(string message) => Console.WriteLine("WARN  " + message);
        public void Debug(string message) => Console.WriteLine("DEBUG " + message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception.Message);
    }
}
