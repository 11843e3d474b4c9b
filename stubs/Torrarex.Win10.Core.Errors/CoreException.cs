// Stand-in (a replacement written for this build) for the error types of the maker's Core library
// (not to be had here): an exception that carries a CoreError code.
using System;

namespace Torrarex.Win10.Core.Errors
{
    public enum CoreError
    {
        Unknown,
        InternetUnavailable
    }

    public class CoreException : Exception
    {
        public CoreError ErrorCode { get; }

        public CoreException(string message, CoreError errorCode = CoreError.Unknown) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    /// <summary>
    /// Thrown when the internet cannot be reached.
    /// </summary>
    public class InternetConnectionException : CoreException
    {
        public InternetConnectionException(string message) : base(message, CoreError.InternetUnavailable)
        {
        }
    }
}
