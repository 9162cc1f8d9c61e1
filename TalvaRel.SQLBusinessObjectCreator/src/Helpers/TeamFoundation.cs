using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace TalvaRel.SQLBusinessObjectCreator.Helpers
{
    /// <summary>
    /// Checks out files of a Team Foundation workspace, so generated files under source control
    /// can be overwritten. Connect first; the workspace is the one mapped to the local path.
    /// </summary>
    public class TeamFoundation : IDisposable
    {
        private readonly Uri tfsUri;
        private readonly string localPath;
        private TfsTeamProjectCollection teamProjectCollection;
        private Workspace workspace;

        public TeamFoundation(Uri tfsUri, string localPath)
        {
            this.tfsUri = tfsUri;
            this.localPath = localPath;
        }

        /// <summary>
        /// Connects and authenticates on a worker thread, then finds the workspace of the local
        /// path.
        /// </summary>
        public async Task ConnectAsync()
        {
            await Task.Run(() =>
            {
                this.teamProjectCollection = new TfsTeamProjectCollection(this.tfsUri);
                this.teamProjectCollection.EnsureAuthenticated();
                VersionControlServer versionControlServer = this.teamProjectCollection.GetService<VersionControlServer>();
                this.workspace = versionControlServer.GetWorkspace(this.localPath);
            });
        }

        /// <summary>
        /// Pends an edit on every file of the folder that matches the pattern; none matching does
        /// nothing.
        /// </summary>
        public void CheckOutFiles(DirectoryInfo directory, string searchPattern, SearchOption searchOption)
        {
            string[] paths = directory.GetFiles(searchPattern, searchOption).Select(file => file.FullName).ToArray();
            if (paths.Length > 0)
            {
                this.workspace.PendEdit(paths);
            }
        }

        public void Dispose()
        {
            this.workspace = null;
            if (this.teamProjectCollection != null)
            {
                this.teamProjectCollection.Dispose();
                this.teamProjectCollection = null;
            }
        }
    }
}
