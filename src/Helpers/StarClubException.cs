/*
 * Defines a base exception for the club feature and five subclasses, each naming one failure: no
 * internet, a mandatory update, a failed download, corrupted data, and a file revision that does
 * not match the cache revision. Each type offers the standard three constructors and passes its
 * message and inner exception through to Exception. A caller can catch StarClubException to handle
 * every case at once, or catch one subclass to handle a single failure.
 */
using System;

namespace Torrarex.Win10.StarClub.Helpers
{
    public class StarClubException : Exception
    {
        public StarClubException()
        {
        }

        public StarClubException(string message) : base(message)
        {
        }

        /// <summary>
        /// Wrapping the underlying error keeps its type and stack trace available through
        /// InnerException.
        /// </summary>
        public StarClubException(string message, Exception baseException) : base(message, baseException)
        {
        }
    }

    /// <summary>
    /// None of the subclasses add members, so a catch clause tells them apart only by their type.
    /// </summary>
    public class StarClubExceptionNoInternet : StarClubException
    {
        public StarClubExceptionNoInternet()
        {
        }

        public StarClubExceptionNoInternet(string message) : base(message)
        {
        }

        public StarClubExceptionNoInternet(string message, Exception baseException) : base(message, baseException)
        {
        }
    }

    public class StarClubExceptionMandatoryUpdateAvailable : StarClubException
    {
        public StarClubExceptionMandatoryUpdateAvailable()
        {
        }

        public StarClubExceptionMandatoryUpdateAvailable(string message) : base(message)
        {
        }

        public StarClubExceptionMandatoryUpdateAvailable(string message, Exception baseException)
            : base(message, baseException)
        {
        }
    }

    public class StarClubExceptionCantDownloadData : StarClubException
    {
        public StarClubExceptionCantDownloadData()
        {
        }

        public StarClubExceptionCantDownloadData(string message) : base(message)
        {
        }

        public StarClubExceptionCantDownloadData(string message, Exception baseException) : base(message, baseException)
        {
        }
    }

    public class StarClubExceptionCorruptedData : StarClubException
    {
        public StarClubExceptionCorruptedData()
        {
        }

        public StarClubExceptionCorruptedData(string message) : base(message)
        {
        }

        public StarClubExceptionCorruptedData(string message, Exception baseException) : base(message, baseException)
        {
        }
    }

    /// <summary>
    /// The name says the file and cache revisions differ. The type holds no revision values, so any
    /// details have to travel in the message.
    /// </summary>
    public class StarClubExceptionFileAndCacheRevisionDoNotMatch : StarClubException
    {
        public StarClubExceptionFileAndCacheRevisionDoNotMatch()
        {
        }

        public StarClubExceptionFileAndCacheRevisionDoNotMatch(string message) : base(message)
        {
        }

        public StarClubExceptionFileAndCacheRevisionDoNotMatch(string message, Exception baseException)
            : base(message, baseException)
        {
        }
    }
}
