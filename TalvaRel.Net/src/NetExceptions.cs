using System;

namespace TalvaRel.Net
{
    /// <summary>
    /// Thrown when an NTP server gives no usable time.
    /// </summary>
    public class NtpClientException : Exception
    {
        public NtpClientException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when a remote file's information or content cannot be fetched.
    /// </summary>
    public class WebFileInfoException : Exception
    {
        public WebFileInfoException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
