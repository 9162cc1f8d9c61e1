// Stand-in for the Team Foundation Server client (Microsoft.TeamFoundation.Client), which no
// package registry serves and which needs a server. Only the members the SQL Business Object
// Creator calls exist. There is no server: authentication always succeeds and services work on
// the local files alone.
using System;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Microsoft.TeamFoundation.Client
{
    public class TfsTeamProjectCollection : IDisposable
    {
        private bool disposed;

        public TfsTeamProjectCollection(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            this.Uri = uri;
        }

        public Uri Uri { get; private set; }

        public bool HasAuthenticated { get; private set; }

        public void EnsureAuthenticated()
        {
            if (this.disposed)
                throw new ObjectDisposedException(GetType().Name);
            this.HasAuthenticated = true;
        }

        /// <summary>
        /// Gives the version control service; other services are not available.
        /// </summary>
        public T GetService<T>()
        {
            if (typeof(T) == typeof(VersionControlServer))
                return (T)(object)new VersionControlServer(this);
            return default(T);
        }

        public void Dispose()
        {
            this.disposed = true;
        }
    }
}
