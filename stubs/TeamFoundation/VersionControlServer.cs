// Stand-in for Microsoft.TeamFoundation.VersionControl.Client (see TfsTeamProjectCollection.cs).
// A check-out (PendEdit) makes the local files writable, which is what a server check-out does
// to a workspace's read-only files.
using System.IO;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public class VersionControlServer
    {
        internal VersionControlServer()
        {
        }

        /// <summary>
        /// The workspace mapped to a local folder; every folder counts as mapped.
        /// </summary>
        public Workspace GetWorkspace(string localPath)
        {
            return new Workspace();
        }
    }

    public class Workspace
    {
        internal Workspace()
        {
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
