/*
 * Outcome of the service login at start: success, the network exception if any, and the message.
 */
using System;

namespace WelneVik.Impl
{
    public class SolterexStartupResult
    {
        public bool Success { get; private set; }
        public Exception Exception { get; private set; }
        public string Message { get; private set; }

        public SolterexStartupResult(bool success, Exception exception, string message)
        {
            Success = success;
            Exception = exception;
            Message = message;
        }
    }
}
