// Stand-in for Microsoft.TeamFoundation.VersionControl.Client (see TfsTeamProjectCollection.cs).
// A check-out (PendEdit) makes the local files writable, which is what a server check-out does
// to a workspace's read-only files.
using System;
using System.IO;
using Microsoft.TeamFoundation.Client;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public enum RecursionType
    {
        None,
        OneLevel,
        Full
    }

    public class VersionControlServer
    {
        internal VersionControlServer(TfsTeamProjectCollection teamProjectCollection)
        {
            this.TeamProjectCollection = teamProjectCollection;
        }

        public TfsTeamProjectCollection TeamProjectCollection { get; private set; }

        /// <summary>
        /// The workspace mapped to a local folder; every existing folder counts as mapped.
        /// </summary>
        public Workspace GetWorkspace(string localPath)
        {
            if (!Directory.Exists(localPath) && !File.Exists(localPath))
                throw new InvalidOperationException("There is no working folder mapping for " + localPath + ".");
            return new Workspace(this, localPath);
        }
    }

    public class Workspace
    {
        internal Workspace(VersionControlServer versionControlServer, string localPath)
        {
            this.VersionControlServer = versionControlServer;
            this.LocalPath = localPath;
        }

        public VersionControlServer VersionControlServer { get; private set; }

        public string LocalPath { get; private set; }

        public int PendEdit(string path)
        {
            return this.PendEdit(new[] { path });
        }

        /// <summary>
        /// Checks the files out for edit; returns the number of files checked out.
        /// </summary>
        public int PendEdit(string[] paths)
        {
            int count = 0;
            foreach (string path in paths)
            {
                var file = new FileInfo(path);
                if (!file.Exists)
                    continue;
                if (file.IsReadOnly)
                    file.IsReadOnly = false;
                count++;
            }
            return count;
        }
    }
}
