/*
 * An ApplicationException subtype with no extra state; its constructors pass no message, a
 * message, or a message plus inner exception.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FenraLix.Core.Exceptions
{
    public class LoggingException : ApplicationException
    {
        public LoggingException()
        {
        }

        public LoggingException(string message)
            : base(message)
        {
        }

        public LoggingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
