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
        public TfsTeamProjectCollection(Uri uri)
        {
        }

        /// <summary>
        /// There is no server to sign in to, so this always succeeds.
        /// </summary>
        public void EnsureAuthenticated()
        {
        }

        /// <summary>
        /// Gives the version control service; other services are not available.
        /// </summary>
        public T GetService<T>()
        {
            if (typeof(T) == typeof(VersionControlServer))
                return (T)(object)new VersionControlServer();
            return default(T);
        }

        public void Dispose()
        {
        }
    }
}
