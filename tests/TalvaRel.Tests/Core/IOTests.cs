/*
 * Tests the file-system helpers: path shortening and name cleaning, recursive copy and delete,
 * drive info, the file replicater's one-shot copy and live monitoring, XML serializer round trips
 * through strings, files and folders, MSI and MSA info read from companion XML files, and zip
 * archiving with its overwrite rules. Each test writes into folders from CoreLibraryTests.TempDir
 * through Write, and WaitFor polls for effects that other threads produce.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TalvaRel.IO;
using TalvaRel.IO.Compression;
using TalvaRel.Msa;
using TalvaRel.Msi;
using TalvaRel.Xml;
using Xunit;

namespace TalvaRel.Tests.Core
{
    public class IOTests
    {
        static DirectoryInfo TempDir() { return CoreLibraryTests.TempDir(); }

        /// <summary>
        /// Creates any missing parent folders, so a relative path such as "sub/inner.txt" is
        /// written in one call, and returns the full path for later reads and deletes.
        /// </summary>
        static string Write(DirectoryInfo dir, string relative, string text)
        {
            var path = System.IO.Path.Combine(dir.FullName, relative);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Polls every 100 ms up to ms / 100 times and then checks once more, so the result
        /// reflects the condition at the end; with the default 10000 that is at most about 10 s,
        /// and with ms under 100 it checks only once.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int ms = 10000)
        {
            for (int i = 0; i < ms / 100 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void PathAndFileHelpers()
        {
            // The result never exceeds the limit: "/very\...\file.txt" has 18 characters, while
            // keeping "folder" as well would give 25, which is over 22.
            Assert.Equal("/very\\...\\file.txt", TalvaRel.IO.Path.GetShortenedPath("/very/long/folder/file.txt", 22));
            // "/...\cccccccc\f.txt" has 19 characters, which is over 18, so only the file name is
            // kept here; with a limit of 20 the next line keeps the extra folder.
            Assert.Equal("/...\\f.txt", TalvaRel.IO.Path.GetShortenedPath("/aaaaaaaaaa/b/cccccccc/f.txt", 18));
            Assert.Equal("/...\\cccccccc\\f.txt", TalvaRel.IO.Path.GetShortenedPath("/aaaaaaaaaa/b/cccccccc/f.txt", 20));
            // A string with no separators comes back unchanged, even when it is longer than the
            // limit.
            Assert.Equal("short", TalvaRel.IO.Path.GetShortenedPath("short", 3));
            Assert.Equal("a-b", TalvaRel.IO.File.GetValidFileName("a/b"));
            Assert.Equal("x-y", TalvaRel.IO.Directory.GetValidDirectoryName("x/y"));

            var source = TempDir();
            Write(source, "top.txt", "1");
            Write(source, "sub/inner.txt", "2");
            var target = TempDir();
            TalvaRel.IO.Directory.CopyFilesRecursive(source, target);
            Assert.Equal("2", System.IO.File.ReadAllText(System.IO.Path.Combine(target.FullName, "sub", "inner.txt")));

            TalvaRel.IO.Directory.DeleteRecursive(target.FullName);
            Assert.False(System.IO.Directory.Exists(target.FullName));
            // A second delete on the folder that is already gone must not throw.
            TalvaRel.IO.Directory.DeleteRecursive(target.FullName); // a missing folder is ignored
        }

        [Fact]
        public void DriveInfo_OfRoot()
        {
            var drive = new TalvaRel.IO.DriveInfo("/");
            Assert.True(drive.IsReady);
            Assert.True(drive.TotalSize > 0);
            Assert.Contains(TalvaRel.IO.DriveInfo.GetDrives(), d => d.Name == "/");
        }

#pragma warning disable 618
        /// <summary>
        /// Silences the compiler's obsolete-member warning for the replicater test below.
        /// </summary>
        [Fact]
        public void FileReplicater_CopyOverwriteMirrorAndMonitor()
        {
            var source = TempDir();
            var target = TempDir();
            Write(source, "a.txt", "one");
            Write(source, "sub/b.txt", "two");
            Write(source, "skip.tmp", "no");
            var stale = Write(target, "stale.txt", "old");
            var changed = Write(target, "a.txt", "different");

            // With MirrorImage set, stale.txt, which exists only in the target, is expected to be
            // removed, and the "*.tmp" pattern keeps skip.tmp from being copied.
            var replicater = new FileReplicater(source.FullName, target.FullName, null, new[] { "*.tmp" }) { MirrorImage = true };
            var errors = new System.Collections.Generic.List<string>();
            replicater.ErrorOccurred += (s, e) => errors.Add(e.Path + ": " + e.Exception);
            var done = new ManualResetEvent(false);
            replicater.ReplicationCompleted += (s, e) => done.Set();
            replicater.Start();
            // Replication runs on other threads; ReplicationCompleted sets the event, and the wait
            // is bounded at 20 s.
            Assert.True(done.WaitOne(20000));
            // The joined messages make a failing assert show every path together with its
            // exception.
            Assert.True(errors.Count == 0, string.Join("\n", errors));

            Assert.Equal("one", System.IO.File.ReadAllText(changed));
            Assert.Equal("two", System.IO.File.ReadAllText(System.IO.Path.Combine(target.FullName, "sub", "b.txt")));
            Assert.False(System.IO.File.Exists(stale));
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(target.FullName, "skip.tmp")));

            // live two-way sync: a change in the source reaches the target, a delete in the target reaches the source
            var events = 0;
            // Interlocked is used because the handler runs on the watchers' threads rather than on
            // the test thread.
            replicater.FileSystemChanged += (s, e) => Interlocked.Increment(ref events);
            replicater.Monitor(true);
            Thread.Sleep(500);
            // The second call replaces the watcher that the first one started; the pause that
            // follows gives it time to start before the source is written, so the change is not
            // missed.
            replicater.Monitor(true);
            Thread.Sleep(1000);
            Write(source, "a.txt", "three");
            Assert.True(WaitFor(() => System.IO.File.ReadAllText(changed) == "three"), "change not replicated");
            System.IO.File.Delete(System.IO.Path.Combine(target.FullName, "sub", "b.txt"));
            // The delete goes from the target back to the source, which shows that monitoring
            // works in both directions.
            Assert.True(WaitFor(() => !System.IO.File.Exists(System.IO.Path.Combine(source.FullName, "sub", "b.txt"))), "delete not mirrored");
            Assert.True(events > 0);
            replicater.Dispose();

            // a watcher replaced by the second Monitor call is gone too
            Write(source, "late.txt", "late");
            // After Dispose, this wait gives any watcher still running time to react to late.txt
            // and report an error.
            Thread.Sleep(1500);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }
#pragma warning restore 618

        /// <summary>
        /// Deriving from Serializer&lt;Sample&gt; gives the instance Serialize(dir) and the generic
        /// static Deserialize overloads used below.
        /// </summary>
        public class Sample : Serializer<Sample>
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void Serializer_StringFileFolder_AndGenericTwin()
        {
            var sample = new Sample { Name = "n", Count = 2 };
            var text = Serializer.Serialize(sample);
            Assert.Equal(2, ((Sample)Serializer.Deserialize(typeof(Sample), text)).Count);

            var dir = TempDir();
            var file = Serializer.Serialize(sample, new FileInfo(System.IO.Path.Combine(dir.FullName, "s.xml")));
            Assert.Equal("n", Serializer<Sample>.Deserialize(file).Name);

            // Serializing to a folder returns an existing folder, which both the generic
            // Deserialize and the Type-based Deserialize read back.
            var folder = sample.Serialize(dir);
            Assert.True(folder.Exists);
            Assert.Equal("n", Serializer<Sample>.Deserialize(dir).Name);
            Assert.Equal(2, ((Sample)Serializer.Deserialize(typeof(Sample), dir)).Count);
        }

        [Fact]
        public void MsaAndMsiInfo_FromCompanionXml()
        {
            var dir = TempDir();
            var msi = new FileInfo(System.IO.Path.Combine(dir.FullName, "Setup.msi"));
            // Only the companion file "Setup.msi.xml" is written, and Setup.msi itself is never
            // created, so MsiInfo gets its values from the companion.
            new MsiInfo { ProductName = "Prod", ProductVersion = "1.2.3", UpgradeCode = "{CC1EAF67-07B4-444B-A0F5-FCB8F708D262}" }
                .Serialize(new FileInfo(msi.FullName + ".xml"));
            var msiInfo = new MsiInfo(msi);
            Assert.Equal("Setup.msi", msiInfo.FileName);
            Assert.Equal("1.2.3", msiInfo.ProductVersion);
            // The constructor also accepts the companion .xml file itself in place of the .msi.
            Assert.Equal("Prod", new MsiInfo(new FileInfo(msi.FullName + ".xml")).ProductName);

            var msa = new FileInfo(System.IO.Path.Combine(dir.FullName, "Pkg.msa"));
            new MsaInfo { ProductName = "Pkg", ProductVersion = "4.5" }.Serialize(new FileInfo(msa.FullName + ".xml"));
            Assert.Equal("4.5", new MsaInfo(msa).ProductVersion);
            // With no companion XML next to the package, the constructor throws
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => new MsaInfo(new FileInfo(System.IO.Path.Combine(dir.FullName, "none.msa"))));
        }

        [Fact]
        public void ZipFile_FolderListUnzipWithOverwriteRule()
        {
            var source = TempDir();
            Write(source, "a.txt", "alpha");
            Write(source, "sub/b.txt", "beta");
            Write(source, "c.log", "log");
            var zip = new FileInfo(System.IO.Path.Combine(TempDir().FullName, "out.zip"));

            TalvaRel.IO.Compression.ZipFile.Zip(zip, source, true, 9);
            var all = TalvaRel.IO.Compression.ZipFile.GetFiles(zip);
            // All three files, including sub/b.txt, go into the archive.
            Assert.Equal(3, all.Count);
            using (var archive = new TalvaRel.IO.Compression.ZipFile(zip))
            {
                // The pattern matches on the file name alone, so sub/b.txt is included and c.log
                // is left out.
                Assert.Equal(new[] { "a.txt", "b.txt" }, archive.GetFiles("*.txt").Select(f => f.Name).OrderBy(n => n));

                var output = TempDir();
                archive.UnZip(output);
                var a = System.IO.Path.Combine(output.FullName, "a.txt");
                Assert.Equal("beta", System.IO.File.ReadAllText(System.IO.Path.Combine(output.FullName, "sub", "b.txt")));

                System.IO.File.WriteAllText(a, "local");
                archive.UnZip(output, TalvaRel.IO.Compression.ZipFile.OverwriteRuling.Never);
                Assert.Equal("local", System.IO.File.ReadAllText(a));
                // The file on disk was written after the archive was made, so the Newer rule keeps
                // it.
                archive.UnZip(output, TalvaRel.IO.Compression.ZipFile.OverwriteRuling.Newer); // disk copy is newer: kept
                Assert.Equal("local", System.IO.File.ReadAllText(a));

                var prompts = 0;
                // All three files already exist after the first UnZip, so the Always rule prompts
                // three times; cancelling every prompt except a.txt's means only a.txt is
                // overwritten.
                archive.FileOverwritePrompt += (s, e) => { prompts++; e.Cancel = e.File.Name != "a.txt"; };
                archive.UnZip(output, TalvaRel.IO.Compression.ZipFile.OverwriteRuling.Always);
                Assert.Equal("alpha", System.IO.File.ReadAllText(a));
                Assert.Equal(3, prompts);
            }

            // a file list from several folders keeps each entry relative to the folder they share
            var list = new FileInfo(System.IO.Path.Combine(TempDir().FullName, "list.zip"));
            // The two files sit in source and source/sub; their shared folder is source, so the
            // entries become "a.txt" and "sub/b.txt" whatever order the files are given in.
            TalvaRel.IO.Compression.ZipFile.Zip(list, System.IO.Path.Combine(source.FullName, "sub", "b.txt"), System.IO.Path.Combine(source.FullName, "a.txt"));
            Assert.Equal(new[] { "a.txt", "sub/b.txt" }, TalvaRel.IO.Compression.ZipFile.GetFiles(list).Select(f => f.FullName).OrderBy(n => n));
        }
    }
}
