/*
 * An ApplicationException that always carries a message and the inner exception that caused it.
 */
using System;

namespace WelneVik.Impl
{
    public class SchedulerInitializationException : ApplicationException
    {
        public SchedulerInitializationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
