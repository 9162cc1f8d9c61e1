#region Using Directives

using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using ICSharpCode.SharpZipLib.Zip;
using TalvaRel.ComponentModel;

#endregion

namespace TalvaRel.IO.Compression
{
	/// <summary>
	/// Represents a compressed ZipFile.
	/// </summary>
	public class ZipFile : IDisposable
	{
		#region Public Static Methods

		/// <summary>
		/// Gets a list of files located in the source zip file given.
		/// </summary>
		/// <param name="sourceZipFile">The source ZipFile to perform the operation on.</param>
		/// <returns>Collection of <see cref="File"/> instances that represent the files in the zip.</returns>
		public static Files GetFiles(FileInfo sourceZipFile)
		{
			// This empty instance is replaced inside the using block; it is what an exception path
			// would leave unreturned.
			Files files = new Files();

			using (ZipFile zipFile = new ZipFile(sourceZipFile))
			{
				files = new Files(zipFile.GetFiles());
			}

			return files;
		}

		/// <summary>
		/// Extracts (uncompresses) the contents to the specified output folder/directory found in the source zip file.
		/// </summary>
		/// <param name="sourceZipFile">The source ZipFile to perform the operation on.</param>
		/// <param name="outputDirectory">The destination folder to extract the to.</param>
		public static void UnZip(FileInfo sourceZipFile, DirectoryInfo outputDirectory)
		{
			using (ZipFile zipFile = new ZipFile(sourceZipFile))
			{
				zipFile.UnZip(outputDirectory);
			}
		}

		/// <summary>
		/// Extracts (uncompresses) the contents to the specified output folder/directory found in the source zip file.
		/// </summary>
		/// <param name="sourceZipFile">The source ZipFile to perform the operation on.</param>
		/// <param name="outputDirectory">The destination folder to extract the to.</param>
		/// <param name="overwriteRule">The <see cref="OverwriteRuling"/> rule.</param>
		public static void UnZip(
			FileInfo sourceZipFile, 
			DirectoryInfo outputDirectory, 
			OverwriteRuling overwriteRule)
		{
			using (ZipFile zipFile = new ZipFile(sourceZipFile))
			{
				zipFile.UnZip(outputDirectory, overwriteRule);
			}
		}

		/// <summary>
		/// Compresses the contents of the source files into the specified new zip file.
		/// </summary>
		/// <param name="newZipFile">The target output zip file to create.</param>
		/// <param name="sourceFileNames">The source filenames to be compressed and added to the zip.</param>
		public static void Zip(FileInfo newZipFile, params string[] sourceFileNames)
		{
			using (ZipFile zipFile = new ZipFile(newZipFile))
			{
				zipFile.Zip(sourceFileNames);
			}
		}

		/// <summary>
		/// Compresses the contents of the source files into the specified new zip file.
		/// </summary>
		/// <param name="newZipFile">The target output zip file to create.</param>
		/// <param name="sourceFiles">The source FileInfo instances to be compressed and added to the zip.</param>
		public static void Zip(FileInfo newZipFile, params FileInfo[] sourceFiles)
		{
			using (ZipFile zipFile = new ZipFile(newZipFile))
			{
				zipFile.Zip(sourceFiles);
			}
		}

		/// <summary>
		/// Compresses the contents of the source directory into the specified new zip file.
		/// </summary>
		/// <param name="newZipFile">The source ZipFile to perform the operation on.</param>
		/// <param name="sourceDirectory">The source directory.</param>
		/// <param name="level">The compression level.</param>
		public static void Zip(FileInfo newZipFile, DirectoryInfo sourceDirectory, int level)
		{
			using (ZipFile zipFile = new ZipFile(newZipFile))
			{
				zipFile.Zip(sourceDirectory, level);
			}
		}

		/// <summary>
		/// Compresses the contents of the source directory into the specified new zip file.
		/// </summary>
		/// <param name="newZipFile">The source ZipFile to perform the operation on.</param>
		/// <param name="sourceDirectory">The source directory.</param>
		/// <param name="recursive">if set to <c>true</c> [recursive].</param>
		/// <param name="level">The compression level.</param>
		public static void Zip(FileInfo newZipFile, DirectoryInfo sourceDirectory, bool recursive, int level)
		{
			using (ZipFile zipFile = new ZipFile(newZipFile))
			{
				zipFile.Zip(sourceDirectory, recursive, level);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ZipFile"/> class.
		/// </summary>
		/// <param name="zipFile">The zip file to perform operations on.</param>
		public ZipFile(FileInfo zipFile)
		{
			this.zipFile = zipFile;
		}

		#endregion
		
		#region Private Instance Methods

		/// <summary>
		/// Redurns the specified stream encapsulated within a ZipOutputStream.
		/// </summary>
		/// <param name="sourceStream">The source stream.</param>
		/// <returns></returns>
		private Stream ZipOutputStream(Stream sourceStream)
		{
			return new ZipOutputStream(sourceStream);
		}

		/// <summary>
		/// Redurns the specified stream encapsulated within a ZipInputStream.
		/// </summary>
		/// <param name="sourceStream">The source stream.</param>
		/// <returns></returns>
		private Stream ZipInputStream(Stream sourceStream)
		{
			return new ZipInputStream(sourceStream);
		}
		
		private byte[] Compress(byte[] bytesToCompress)
		{
			MemoryStream ms = new MemoryStream();
			Stream s = ZipOutputStream(ms);

			s.Write(bytesToCompress, 0, bytesToCompress.Length);
			// Closing the zip stream writes the trailer before ToArray; MemoryStream.ToArray works
			// even after close.
			s.Close();

			byte[] compressedBytes = ms.ToArray();
			return compressedBytes;
		}

		private byte[] DeCompress(byte[] bytesToDecompress)
		{
			// Reads in 4 KB blocks until Read returns 0.
			byte[] writeData = new byte[4096];
			Stream s2 = ZipInputStream(new MemoryStream(bytesToDecompress));

			MemoryStream s3 = new MemoryStream();

			while (true)
			{
				int size = s2.Read(writeData, 0, writeData.Length);
				if (size > 0)
				{
					s3.Write(writeData, 0, size);
				}
				else
				{
					break;
				}
			}
			s2.Close();
			byte[] uncompressedBytes = s3.ToArray();
			s3.Close();
			return uncompressedBytes;
		}

		/// <summary>
		/// Compares full paths case-insensitively. The separator appended to basePath stops a
		/// sibling such as C:\out2 from passing as being inside C:\out.
		/// </summary>
		private static bool IsWithinDirectory(DirectoryInfo baseDirectory, string path)
		{
			// Trailing separators are trimmed so "C:\out\" and "C:\out" compare as equal.
			string basePath = Path.GetFullPath(baseDirectory.FullName).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
			string fullPath = Path.GetFullPath(path).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);

			return fullPath.Equals(basePath, StringComparison.OrdinalIgnoreCase)
				|| fullPath.StartsWith(basePath + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		private void ZipFileToStream(
			DateTime startedAt,
			ZipOutputStream outStream,
			DirectoryInfo baseDirectory,
			long sourceBytesProcessed,
			long sourceBytesToProcessed,
			FileInfo sourceFile,
			out bool cancel)
		{
			cancel = false;

			FileInfo srcFi = new FileInfo(sourceFile.FullName);
			long bufferSize = 32 * 1024;
			// Entry name is the path relative to baseDirectory with the leading separator dropped
			// by Remove(0, 1). Example: base C:\src, file C:\src\a\b.txt gives "a\b.txt". This
			// assumes the file lies under baseDirectory.
			ZipEntry newEntry = new ZipEntry(
				srcFi.FullName.Replace(
					baseDirectory.FullName.TrimEnd('\\'),
					String.Empty
				).Remove(0, 1)
			);

			newEntry.DateTime = srcFi.LastWriteTime;
			newEntry.ExternalFileAttributes = (int)srcFi.Attributes;

			byte[] buffer = new byte[bufferSize];

			using (FileStream fs = srcFi.OpenRead()) 
			{
				// Size is set before PutNextEntry so the entry header can carry it.
				newEntry.Size = fs.Length;
				Crc32 crc = new Crc32();
				crc.Reset();
				outStream.PutNextEntry(newEntry);
				int percent = 0;
				ProgressChangedEventArgs eventArgs = null;
				int bytesRead = 0;
				long totalBytesRead = 0;
				long fsLength = fs.Length;

				// The loop runs once per 32 KB block of the length known at open time. Example: 70
				// KB gives three reads of 32, 32 and 6 KB.
				for (long i = 0; i < fs.Length; i += bufferSize)
				{
					bytesRead = fs.Read(buffer, 0, (int)bufferSize);
					outStream.Write(buffer, 0, bytesRead);

					crc.Update(buffer, 0, bytesRead);
					// Crc is refreshed after every block, so it holds the full-file CRC once the
					// loop ends.
					newEntry.Crc = crc.Value;

					totalBytesRead += bytesRead;

					// This file's share of overall progress runs from the percent done before it
					// to the percent after it, capped at the total. Example: 100 bytes done out of
					// 400 with a 100-byte file gives a band of 25 to 50.
					decimal progressUpperLimit = Progress.Calculate(Math.Min(sourceBytesProcessed + fsLength, sourceBytesToProcessed), sourceBytesToProcessed);
					decimal progressLowerLimit = Progress.Calculate(sourceBytesProcessed, sourceBytesToProcessed);

					// Position within the band follows the bytes read from this file; halfway
					// through the file above reports 37.
					percent = (int)Progress.Calculate(
						progressLowerLimit,
						progressUpperLimit,
						totalBytesRead,
						fsLength);

					if (eventArgs == null)
					{
						eventArgs = new ProgressChangedEventArgs(
							startedAt,
							percent,
							srcFi.Name
						);
					}
					else
					{
						eventArgs.Update(
							percent,
							srcFi.Name
						);
					}

					OnProgressChanged(eventArgs);

					// A handler setting Cancel stops this file part-way and is passed back to the
					// caller through the out flag.
					if (eventArgs.Cancel)
					{
						cancel = true;
						break;
					}
				}
				fs.Flush();
				fs.Close();
				fs.Dispose();
			}
		}

		private void ZipFilesToStream(
			DateTime startedAt,
			ZipOutputStream outStream,
			DirectoryInfo baseDirectory,
			FileInfo[] sourceFiles,
			out bool cancel)
		{
			cancel = false;

			// The total is computed up front so per-file progress can be placed within the whole
			// run.
			long totalBytesToProcess = 0;
			
			for (int i = 0; i < sourceFiles.Length; i++)
			{
				totalBytesToProcess += sourceFiles[i].Length;
			}

			long totalBytesProcessed = 0;

			for (int i = 0; i < sourceFiles.Length; i++)
			{
				ZipFileToStream(
					startedAt,
					outStream, 
					baseDirectory, 
					totalBytesProcessed,
					totalBytesToProcess,
					sourceFiles[i], 
					out cancel
				);

				// The file's length is added even when it was cancelled part-way; after a cancel
				// the loop ends, so the sum is not used again.
				totalBytesProcessed += sourceFiles[i].Length;

				if (cancel) break;
			}
		}

		/// <summary>
		/// Zips the matching files in sourceDirectory, then, if recursive, writes a directory entry
		/// for each subdirectory before descending. Names stay relative to baseDirectory at every
		/// depth.
		/// </summary>
		private void ZipDirectoryToStream(
			DateTime startedAt,
			ZipOutputStream outStream, 
			DirectoryInfo baseDirectory,
			DirectoryInfo sourceDirectory, 
			string directorySearchPattern,
			string fileSearchPattern,
			bool recursive,
			out bool cancel)
		{
			FileInfo[] sourceFiles = null;

			if (String.IsNullOrEmpty(fileSearchPattern))
			{
				sourceFiles = sourceDirectory.GetFiles();
			}
			else
			{
				sourceFiles = sourceDirectory.GetFiles(fileSearchPattern);
			}

			ZipFilesToStream(startedAt, outStream, baseDirectory, sourceFiles, out cancel);

			if (recursive && !cancel)
			{
				DirectoryInfo[] dirs = null;

				if (String.IsNullOrEmpty(directorySearchPattern))
				{
					dirs = sourceDirectory.GetDirectories();
				}
				else
				{
					dirs = sourceDirectory.GetDirectories(directorySearchPattern);
				}

				foreach (DirectoryInfo dir in dirs)
				{
					// A trailing backslash marks the entry as a directory. Directory entries are
					// written even when a directory holds no matching files.
					ZipEntry newEntry = new ZipEntry(
						dir.FullName.Replace(
							baseDirectory.FullName.TrimEnd('\\'),
							String.Empty
						).Remove(0, 1) + "\\"
					);

					newEntry.DateTime = dir.LastWriteTime;
					newEntry.ExternalFileAttributes = (int)dir.Attributes;
					newEntry.Size = 0;

					outStream.PutNextEntry(newEntry);

					// cancel can be true only after a recursive call, so this check stops a
					// descent that follows a cancelled sibling.
					if(!cancel)
					{
						ZipDirectoryToStream(startedAt, outStream, baseDirectory, dir, directorySearchPattern, fileSearchPattern, recursive, out cancel);
					}

					if (cancel) break;
				}
			}
		}
		#endregion

		#region Public Instance Methods

		/// <summary>
		/// Gets the zip entries in the underlying zip archive.
		/// </summary>
		/// <returns>Collection of <see cref="File"/> instances in the zip.</returns>
		public Files GetFiles()
		{
			return GetFiles(String.Empty);
		}

		/// <summary>
		/// Gets the zip entries in the underlying zip archive using the specified search pattern.
		/// </summary>
		/// <param name="searchPattern">The pattern to use when filtering the zip entries.</param>
		/// <returns>Collection of <see cref="File"/> instances in the zip.</returns>
		public Files GetFiles(string searchPattern)
		{
			// A new FileInfo refreshes the Exists state, which FileInfo caches from an earlier
			// query.
			zipFile = new FileInfo(zipFile.FullName);

			if (!zipFile.Exists)
			{
				throw new ZipException("Unable to get contents of the ZipFile, the file does not exist. " + zipFile.FullName);
			}

			// Entries are found by streaming, but each File is built from the central-directory
			// entry that GetEntry returns for the same name.
			ICSharpCode.SharpZipLib.Zip.ZipFile fastZipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipFile.FullName);

			try
			{
				Files contents = new Files();

				using (ZipInputStream zis = new ZipInputStream(zipFile.OpenRead()))
				{
					ZipEntry entry = null;

					while ((entry = zis.GetNextEntry()) != null)
					{
						// Names ending in a separator give an empty file name and are directory
						// entries, so they are skipped.
						string filename = Path.GetFileName(entry.Name);

						if (filename != String.Empty)
						{
							// Null, empty and "*.*" all mean every file; "*.*" is special-cased
							// because the wildcard match would require a dot in the name.
							if ((String.IsNullOrEmpty(searchPattern))
								||
							 (searchPattern == @"*.*")
								||
							 (Strings.Matches(filename, searchPattern, true)))
							{
								contents.Add(fastZipFile.GetEntry(entry.Name));
							}
						}
					}

					zis.Close();
					zis.Dispose();
				}

				if (fastZipFile != null)
				{
					fastZipFile.Close();
					fastZipFile = null;
				}

				return contents;
			}
			catch (Exception ex)
			{
				if (fastZipFile != null)
				{
					fastZipFile.Close();
					fastZipFile = null;
				}

				// Any failure, including a missing entry, is wrapped in ZipException after the
				// archive handle is closed.
				throw new ZipException(ex.Message, ex);
			}
		}
		
		/// <summary>
		/// Extracts (uncompresses) the contents to the specified output folder/directory found in the source zip file.
		/// </summary>
		/// <param name="outputDirectory">The directory to write the contents to.</param>
		public void UnZip(DirectoryInfo outputDirectory)
		{
			// With OverwriteRuling.Always, existing files are still offered to FileOverwritePrompt
			// and can be skipped there.
			UnZip(outputDirectory, OverwriteRuling.Always);
		}

		/// <summary>
		/// Extracts (uncompresses) the contents to the specified output folder/directory found in the source zip file.
		/// </summary>
		/// <param name="outputDirectory">The directory to write the contents to.</param>
		public void UnZip(DirectoryInfo outputDirectory, OverwriteRuling overwriteRule)
		{
			zipFile = new FileInfo(zipFile.FullName);

			if (!zipFile.Exists)
			{
				throw new ZipException("Unable to UnZip the ZipFile, the file does not exist. " + zipFile.FullName);
			}

			outputDirectory = new DirectoryInfo(outputDirectory.FullName);

			if (!outputDirectory.Exists)
			{
				outputDirectory.Create();
			}

			outputDirectory = new DirectoryInfo(outputDirectory.FullName);
			DirectoryInfo directoryInfo = new DirectoryInfo(outputDirectory.FullName);

			// A first pass sums the sizes of file entries to get the progress total; directory
			// entries add nothing.
			long totalBytesToWrite = 0;

			using (ZipInputStream sourceZipInputStream = new ZipInputStream(zipFile.OpenRead()))
			{
				ZipEntry entry = null;

				while ((entry = sourceZipInputStream.GetNextEntry()) != null)
				{
					string filename = Path.GetFileName(
						entry.Name
						);

					if (!String.IsNullOrEmpty(filename))
					{
						totalBytesToWrite += entry.Size;
					}
				}
				sourceZipInputStream.Close();
				sourceZipInputStream.Dispose();
			}

			bool cancel = false;

			DateTime startedAtUtc = DateTime.Now;
			int progress = 0;
			ProgressChangedEventArgs eventArgs = null;
			long totalBytesWritten = 0;

			ICSharpCode.SharpZipLib.Zip.ZipFile fastZipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipFile.FullName);

			try
			{
				string filename = null;
				ZipEntry entry = null;
				string currentDirNamePath = null;
				FileInfo fi = null;
				bool extractFileToDisk = false;
				long totalBytesWrittenCurrentEntry = 0;
				int bytesRead = 0;
				int bufferSize = 32 * 1024;
				byte[] buffer = null;
				FileOverwritePromptEventArgs overwritePromptEventArgs = null;

				using (ZipInputStream s = new ZipInputStream(zipFile.OpenRead()))
				{
					filename = null;
					entry = null;
					// The cancel flag is tested after GetNextEntry, so one more entry header is
					// read after a cancel.
					while (((entry = s.GetNextEntry()) != null) && (!cancel))
					{
						filename = entry.Name;

						// The entry is replaced by its central-directory record, which holds the
						// size, date and attributes; the stream is still read for the data. A name
						// missing from the central directory aborts extraction.
						entry = fastZipFile.GetEntry(filename);

						if (entry == null)
						{
							throw new ZipException("Zip entry '"+filename+"' not found.");
						}

						currentDirNamePath = Path.GetDirectoryName(entry.Name);

						if (currentDirNamePath != String.Empty)
						{
							directoryInfo =
								new DirectoryInfo(
								System.IO.Path.Combine(
								outputDirectory.FullName,
								currentDirNamePath)
								);

							// Rejects entry paths that resolve outside outputDirectory, such as
							// ones containing "..".
							if (!IsWithinDirectory(outputDirectory, directoryInfo.FullName))
							{
								throw new ZipException("Zip entry '" + entry.Name + "' is outside of the output directory.");
							}

							// The directory date and attributes are applied only when the
							// directory is created here; existing directories keep theirs.
							if (!directoryInfo.Exists)
							{
								directoryInfo.Create();
								directoryInfo = new DirectoryInfo(
									directoryInfo.FullName
									);
								directoryInfo.LastWriteTime = entry.DateTime;
								directoryInfo.Attributes = (FileAttributes)entry.ExternalFileAttributes;
							}
						}
						else
						{
							directoryInfo = new DirectoryInfo(
								outputDirectory.FullName
							);

							if (!directoryInfo.Exists)
							{
								directoryInfo = Directory.CreateDirectory(
									outputDirectory.FullName
								);
							}
						}

						filename = System.IO.Path.GetFileName(
							entry.Name
						);

						if (filename != String.Empty)
						{
							extractFileToDisk = true;

							long fileSizeBytes = entry.Size;

							totalBytesWrittenCurrentEntry = 0;

							fi = new FileInfo(
								System.IO.Path.Combine(directoryInfo.FullName, filename)
							);

							// Checked again for the file path, since a root-level name may itself
							// climb out through "..".
							if (!IsWithinDirectory(outputDirectory, fi.FullName))
							{
								throw new ZipException("Zip entry '" + entry.Name + "' is outside of the output directory.");
							}

							if (fi.Exists)
							{
								// Never and Newer skip without asking. Newer skips when the disk
								// copy is the same age or younger. Example: disk at 10:00 and
								// entry at 09:00 is skipped. In every other case the prompt
								// decides, and a handler setting Cancel skips only this file.
								if ((overwriteRule == OverwriteRuling.Never)
									||
									((overwriteRule == OverwriteRuling.Newer)
										&&
									 (fi.LastWriteTime >= entry.DateTime)))
								{
									extractFileToDisk = false;
								}
								else
								{
									overwritePromptEventArgs = new FileOverwritePromptEventArgs(entry, fi);

									OnFileOverwritePrompt(overwritePromptEventArgs);

									extractFileToDisk = !overwritePromptEventArgs.Cancel;
								}
							}

							if (extractFileToDisk)
							{
								if (fi.Exists)
								{
									// Setting Offline replaces any ReadOnly attribute, which would
									// otherwise make File.Create fail on an existing file.
									fi.Attributes = FileAttributes.Offline;
								}

								using (FileStream streamWriter = System.IO.File.Create(fi.FullName))
								{
									buffer = new byte[bufferSize];

									// The final pass reads 0 bytes, writes nothing and still
									// raises a progress event.
									do
									{
										bytesRead = s.Read(buffer, 0, buffer.Length);

										streamWriter.Write(buffer, 0, bytesRead);

										totalBytesWrittenCurrentEntry += bytesRead;
										totalBytesWritten += bytesRead;

										progress = (int)Progress.Calculate(totalBytesWritten, totalBytesToWrite);

										if (eventArgs == null)
										{
											eventArgs =
												new ProgressChangedEventArgs(
													startedAtUtc,
													progress,
													filename
												);
										}
										else
										{
											eventArgs.Update(
												progress,
												filename
											);
										}

										OnProgressChanged(eventArgs);

										// A cancel here leaves a partly written file on disk,
										// which still gets the entry's date and attributes.
										if (eventArgs.Cancel)
										{
											cancel = true;
											break;
										}
									}
									while (bytesRead > 0);
									streamWriter.Close();
									streamWriter.Dispose();
								}

								fi = new FileInfo(fi.FullName);
								fi.LastWriteTime = entry.DateTime;
								fi.Attributes = (FileAttributes)entry.ExternalFileAttributes;
							}
							else
							{
								// Skipped files still count toward the total so progress can reach
								// 100.
								totalBytesWritten += entry.Size;

								progress = (int)Progress.Calculate(totalBytesWritten, totalBytesToWrite);

								if (eventArgs == null)
								{
									eventArgs =
										new ProgressChangedEventArgs(
											startedAtUtc,
											progress,
											filename
										);
								}
								else
								{
									eventArgs.Update(
										progress,
										filename
									);
								}

								OnProgressChanged(eventArgs);

								if (eventArgs.Cancel)
								{
									cancel = true;
									// break leaves the entry loop at once.
									break;
								}
							}
						}
					}
					s.Close();
					s.Dispose();
				}
			}
			catch (Exception ex)
			{
				throw new ZipException(ex.Message, ex);
			}
			finally
			{
				if (fastZipFile != null)
				{
					fastZipFile.Close();
					fastZipFile = null;
				}
			}
		}

		/// <summary>
		/// Extracts (uncompresses) the contents to the specified output folder/directory found in the source zip file.
		/// </summary>
		/// <param name="outputDirectory">The directory to write the contents to.</param>
		/// <param name="files">The files to unzip.</param>
		public void UnZip(DirectoryInfo outputDirectory, params File[] files)
		{
			UnZip(outputDirectory, OverwriteRuling.Always, files);
		}

		/// <summary>
		/// Extracts (uncompresses) the contents to the specified output folder/directory found in the source zip file.
		/// </summary>
		/// <param name="outputDirectory">The directory to write the contents to.</param>
		/// <param name="files">The files to unzip.</param>
		public void UnZip(DirectoryInfo outputDirectory, OverwriteRuling overwriteRule, params File[] files)
		{
			zipFile = new FileInfo(zipFile.FullName);

			if (!zipFile.Exists)
			{
				throw new ZipException("Unable to UnZip the ZipFile, the file does not exist. " + zipFile.FullName);
			}

			if (files == null || files.Length == 0)
			{
				throw new ZipException("Unable to UnZip the ZipFile, no files specified for extraction. " + zipFile.FullName);
			}

			outputDirectory = new DirectoryInfo(outputDirectory.FullName);

			if (!outputDirectory.Exists)
			{
				outputDirectory.Create();
			}

			outputDirectory = new DirectoryInfo(outputDirectory.FullName);
			DirectoryInfo directoryInfo = new DirectoryInfo(outputDirectory.FullName);

			long totalBytesToWrite = 0;

			// A first pass sums the sizes of only the requested entries. Matching is by exact,
			// case-sensitive FullName.
			using (ZipInputStream sourceZipInputStream = new ZipInputStream(zipFile.OpenRead()))
			{
				ZipEntry entry = null;

				while ((entry = sourceZipInputStream.GetNextEntry()) != null)
				{
					string filename = Path.GetFileName(
						entry.Name
						);

					bool found = false;

					for(int i = 0; i < files.Length; i++)
					{
						if (files[i].FullName == new File(entry).FullName)
							{
							found = true;
							break;
							}
					}
					
					if (found && !String.IsNullOrEmpty(filename))
					{
						totalBytesToWrite += entry.Size;
					}
				}
				sourceZipInputStream.Close();
				sourceZipInputStream.Dispose();
			}

			bool cancel = false;

			DateTime startedAtUtc = DateTime.Now;
			int progress = 0;
			ProgressChangedEventArgs eventArgs = null;
			long totalBytesWritten = 0;
			ICSharpCode.SharpZipLib.Zip.ZipFile fastZipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipFile.FullName);

			try
			{
				using (ZipInputStream zis = new ZipInputStream(zipFile.OpenRead()))
				{
					string filename = null;
					ZipEntry entry = null;
					string currentDirNamePath = null;
					FileInfo fi = null;
					bool extractFileToDisk = false;

					while (((entry = zis.GetNextEntry()) != null) && (!cancel))
					{
						entry = fastZipFile.GetEntry(entry.Name);

						bool found = false;

						for(int i = 0; i < files.Length; i++)
						{
							if (files[i].FullName == new File(entry).FullName)
							{
								found = true;
								break;
							}
						}
						
						if (found)
						{
							currentDirNamePath = Path.GetDirectoryName(entry.Name);

							if (currentDirNamePath != String.Empty)
							{
								// The directory path is joined with a literal backslash, unlike
								// Path.Combine in the other UnZip.
								directoryInfo = new DirectoryInfo(outputDirectory.FullName + "\\" + currentDirNamePath);

								if (!IsWithinDirectory(outputDirectory, directoryInfo.FullName))
								{
									throw new ZipException("Zip entry '" + entry.Name + "' is outside of the output directory.");
								}

								if (!directoryInfo.Exists)
								{
									directoryInfo.Create();
									directoryInfo = new DirectoryInfo(directoryInfo.FullName);
									directoryInfo.LastWriteTime = entry.DateTime;
									directoryInfo.Attributes = (FileAttributes)entry.ExternalFileAttributes;
								}
							}
							else
							{
								directoryInfo = new DirectoryInfo(outputDirectory.FullName);

								if (!directoryInfo.Exists)
								{
									directoryInfo = Directory.CreateDirectory(outputDirectory.FullName);
								}
							}

							filename = System.IO.Path.GetFileName(
								entry.Name
							);

							if (!String.IsNullOrEmpty(filename))
							{
								extractFileToDisk = true;
								
								long fileSizeBytes = entry.Size;
								long totalBytesWrittenCurrentEntry = 0;
								
								fi = new FileInfo(System.IO.Path.Combine(directoryInfo.FullName, filename));

								if (!IsWithinDirectory(outputDirectory, fi.FullName))
								{
									throw new ZipException("Zip entry '" + entry.Name + "' is outside of the output directory.");
								}

								if (fi.Exists)
								{
									if ((overwriteRule == OverwriteRuling.Never)
										||
										((overwriteRule == OverwriteRuling.Newer) 
											&& 
										 (fi.LastWriteTime >= entry.DateTime)))
									{
										extractFileToDisk = false;
									}
									else
									{
										FileOverwritePromptEventArgs e = new FileOverwritePromptEventArgs(entry, fi);

										OnFileOverwritePrompt(e);

										extractFileToDisk = !e.Cancel;
									}
								}

								if (extractFileToDisk)
								{
									if (fi.Exists)
									{
										fi.Attributes = FileAttributes.Offline;
									}

									using (FileStream streamWriter = System.IO.File.Create(fi.FullName))
									{
										int bufferSize = 32*1024;
										byte[] buffer = new byte[bufferSize];

										// bufferSize doubles as the read count. The loop ends
										// after a zero-byte read, so the last pass writes nothing.
										while (bufferSize > 0)
										{
											bufferSize = zis.Read(buffer, 0, buffer.Length);

											streamWriter.Write(buffer, 0, bufferSize);

											totalBytesWrittenCurrentEntry += bufferSize;
											totalBytesWritten += bufferSize;

											progress = (int)Progress.Calculate(totalBytesWritten, totalBytesToWrite);

											if (eventArgs == null)
											{
												eventArgs =
													new ProgressChangedEventArgs(
														startedAtUtc,
														progress,
														filename
													);
											}
											else
											{
												eventArgs.Update(
													progress,
													filename
												);
											}

											OnProgressChanged(eventArgs);

											if (eventArgs.Cancel)
											{
												cancel = true;
												break;
											}
										}
										streamWriter.Close();
										streamWriter.Dispose();
									}

									fi = new FileInfo(fi.FullName);
									fi.LastWriteTime = entry.DateTime;
									fi.Attributes = (FileAttributes)entry.ExternalFileAttributes;
								}
								else
								{
									// Skipped files are not added to totalBytesWritten here, so
									// progress may end below 100.
									progress = (int)Progress.Calculate(totalBytesWritten, totalBytesToWrite);

									if (eventArgs == null)
									{
										eventArgs =
											new ProgressChangedEventArgs(
												startedAtUtc,
												progress,
												filename
											);
									}
									else
									{
										eventArgs.Update(
											progress,
											filename
										);
									}

									OnProgressChanged(eventArgs);

									if (eventArgs.Cancel)
									{
										cancel = true;
										break;
									}
								}
							}
						}
					}
					zis.Close();
					zis.Dispose();
				}
				// Unlike the other UnZip, the close is in the try and the catch, not a finally;
				// the catch closes the archive on failure.
				fastZipFile.Close();
				fastZipFile = null;
			}
			catch (Exception ex)
			{
				if (fastZipFile != null)
				{
					fastZipFile.Close();
					fastZipFile = null;
				}

				throw new ZipException(ex.Message, ex);
			}
		}

		/// <summary>
		/// Compresses the contents of the source files into the specified new zip file.
		/// </summary>
		/// <param name="sourceFileNames">The source filenames to be compressed and added to the zip.</param>
		public void Zip(string[] sourceFileNames, int level = 9)
		{
			List<FileInfo> sourceFileInfos = new List<FileInfo>();

			foreach (string sourceFileName in sourceFileNames)
			{
				sourceFileInfos.Add(new FileInfo(sourceFileName));
			}

			Zip(sourceFileInfos.ToArray(), level);
		}

		/// <summary>
		/// Compresses the contents of the source files into the specified new zip file.
		/// </summary>
		/// <param name="sourceFiles">The source FileInfo instances to be compressed and added to the zip.</param>
		public void Zip(FileInfo[] sourceFiles, int level = 9)
		{
			if (sourceFiles == null)
			{
				throw new ZipException("Unable to zip contents, source files had a null reference.");
			}

			if (sourceFiles.Length == 0)
			{
				throw new ZipException("Unable to zip contents, the source file list was empty.");
			}

			DateTime startedAtUtc = DateTime.Now;
			FileStream zipOutputFileStream = null;
			
			if (!zipFile.Directory.Exists)
			{
				zipFile.Directory.Create();
			}
			
			if (zipFile.Exists)
			{
				// FileMode.Create truncates an existing archive, so it is replaced rather than
				// appended to.
				zipOutputFileStream = zipFile.Open(FileMode.Create, FileAccess.Write);
			}
			else
			{
				zipOutputFileStream = zipFile.Create();
			}

			using (ZipOutputStream zipOutputStream = new ZipOutputStream(zipOutputFileStream))
			{
				zipOutputStream.SetLevel(level);

				bool cancel = false;

				// Entry names are made relative to the first file's directory, widened to the
				// deepest directory that holds every file.
				DirectoryInfo baseDirectory = sourceFiles[0].Directory;
				while (baseDirectory.Parent != null && Array.Exists(sourceFiles, sourceFile => !sourceFile.FullName.StartsWith(baseDirectory.FullName.TrimEnd('\\') + System.IO.Path.DirectorySeparatorChar)))
				{
					baseDirectory = baseDirectory.Parent;
				}

				ZipFilesToStream(startedAtUtc, zipOutputStream, baseDirectory, sourceFiles, out cancel);

				// Finish writes the central directory. It also runs after a cancel, so the archive
				// holds the entries written so far.
				zipOutputStream.Finish();
				zipOutputStream.Close();
				zipOutputStream.Dispose();
			}

			if (zipOutputFileStream != null)
			{
				zipOutputFileStream.Close();
				zipOutputFileStream.Dispose();
			}
		}

		/// <summary>
		/// Compresses the contents of the source directory into the specified new zip file.
		/// </summary>
		/// <param name="sourceDirectory">The source directory.</param>
		public void Zip(DirectoryInfo sourceDirectory, int level = 9)
		{
			Zip(sourceDirectory, true, level);
		}

		/// <summary>
		/// Compresses the contents of the source directory into the specified new zip file.
		/// </summary>
		/// <param name="sourceDirectory">The source directory.</param>
		/// <param name="recursive">if set to <c>true</c> [recursive].</param>
		public void Zip(DirectoryInfo sourceDirectory, bool recursive, int level = 9)
		{
			Zip(sourceDirectory, null, null, recursive, level);
		}

		/// <summary>
		/// Compresses the contents of the source directory into the specified new zip file.
		/// </summary>
		/// <param name="sourceDirectory">The source directory.</param>
		/// <param name="directorySearchPattern">The directory search pattern to use when compressing.</param>
		/// <param name="fileSearchPattern">The file search pattern to use when compressing.</param>
		/// <param name="recursive">if set to <c>true</c> [recursive].</param>
		public void Zip(DirectoryInfo sourceDirectory, string directorySearchPattern = null, string fileSearchPattern = null, bool recursive = true, int level = 9)
		{
			DateTime startedAtUtc = DateTime.Now;
			FileStream zipOutputFileStream = null;

			sourceDirectory = new DirectoryInfo(sourceDirectory.FullName);

			if (!sourceDirectory.Exists)
			{
				throw new ZipException("Unable to zip contents of the Directory, the Source directory does not exist. " + sourceDirectory.FullName);
			}

			zipFile = new FileInfo(zipFile.FullName);

			if (!zipFile.Directory.Exists)
			{
				zipFile.Directory.Create();
			}
			
			if (zipFile.Exists)
			{
				zipOutputFileStream = zipFile.Open(FileMode.Create, FileAccess.ReadWrite);
			}
			else
			{
				zipOutputFileStream = zipFile.Create();
			}

			using (ZipOutputStream zipOutputStream = new ZipOutputStream(zipOutputFileStream))
			{
				zipOutputStream.SetLevel(level);

				bool cancel = false;

				// The source directory is also the base, so entry names carry no top-level folder
				// name.
				ZipDirectoryToStream(startedAtUtc, zipOutputStream, sourceDirectory, sourceDirectory, directorySearchPattern, fileSearchPattern, recursive, out cancel);

				if(zipOutputStream != null)
				{
					zipOutputStream.Finish();
					zipOutputStream.Close();
					zipOutputStream.Dispose();
				}
			}

			if (zipOutputFileStream != null)
			{
				zipOutputFileStream.Close();
				zipOutputFileStream.Dispose();
			}
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			if (zipFile != null) return zipFile.ToString();

			return base.ToString();
		}

		#endregion

		#region Public Events

		/// <summary>
		/// Occurs when [progress changed].
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Raises the <see cref="E:ProgressChanged"/> event.
		/// </summary>
		/// <param name="e">The <see cref="TalvaRel.IO.Compression.ZipFile.ProgressChangedEventArgs"/> instance containing the event data.</param>
		private void OnProgressChanged(ProgressChangedEventArgs e)
		{
			if (ProgressChanged != null) ProgressChanged(this, e);
		}

		/// <summary>
		/// Occurs when [file overwrite prompt].
		/// </summary>
		public event FileOverwritePromptEventHandler FileOverwritePrompt;

		/// <summary>
		/// Raises the <see cref="E:FileOverwritePrompt"/> event.
		/// </summary>
		/// <param name="e">The <see cref="TalvaRel.IO.Compression.ZipFile.FileOverwritePromptEventArgs"/> instance containing the event data.</param>
		private void OnFileOverwritePrompt(FileOverwritePromptEventArgs e)
		{
			if (FileOverwritePrompt != null) FileOverwritePrompt(this, e);
		}

		#endregion

		#region Private Instance Fields

		private FileInfo zipFile;

		#endregion

		#region IDisposable Implementation

		/// <summary>
		/// Neatly cleans instance fields if needed when the instance is marked for garbage collection.
		/// </summary>
		public void Dispose()
		{
			// Dispose only drops the FileInfo reference; no file handles are held between calls.
			if (zipFile != null)
			{
				zipFile = null;
			}
		}

		#endregion
		
		#region File

		/// <summary>
		/// Represents a file in an archive.
		/// </summary>
		[Serializable]
		public class File
		{
			#region Public Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="File"/> class.
			/// </summary>
			public File()
			{
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="File"/> class.
			/// </summary>
			/// <param name="entry">The entry.</param>
			public File(ZipEntry entry)
			{
				// fullName keeps the entry path as stored. It is what selective UnZip matches
				// against.
				this.fullName = entry.Name;
				this.name = Path.GetFileName(entry.Name);
				this.extension = Path.GetExtension(this.name);
				this.length = entry.Size;
				this.lastWriteTime = entry.DateTime;
				this.attributes = (FileAttributes)entry.ExternalFileAttributes;
			}

			#endregion

			#region Public Instance Properties

			/// <summary>
			/// Gets the name.
			/// </summary>
			public string Name { get { return this.name; } }

			/// <summary>
			/// Gets the full name, the name including any folder path the file is located in.
			/// </summary>
			public string FullName { get { return this.fullName; } }

			/// <summary>
			/// Gets the length.
			/// </summary>
			public long Length { get { return this.length; } }

			/// <summary>
			/// Gets the last write time.
			/// </summary>
			public DateTime LastWriteTime { get { return this.lastWriteTime; } }

			/// <summary>
			/// Gets the extension.
			/// </summary>
			public string Extension { get { return this.extension; } }

			/// <summary>
			/// Gets the attributes.
			/// </summary>
			public FileAttributes Attributes { get { return this.attributes; } }

			#endregion
			
			#region Public Instance Methods

			/// <summary>
			/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
			/// </summary>
			/// <returns>
			/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
			/// </returns>
			public override string ToString()
			{
				return this.name;
			}

			#endregion

			#region Private Fields

			private string name;
			private string fullName;
			private string extension;
			private DateTime lastWriteTime;
			private long length;
			private FileAttributes attributes;

			#endregion
		}

		#endregion

		#region Files

		/// <summary>
		/// Represents a collection of File instances.
		/// </summary>
		public class Files : List<File>
		{
			#region Public Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="Files"/> class.
			/// </summary>
			public Files()
			{
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Files"/> class.
			/// </summary>
			/// <param name="collection">The collection.</param>
			public Files(IEnumerable<File> collection) : base(collection)
			{
			}

			#endregion

			#region Public Instance Methods

			/// <summary>
			/// Adds a file to the collection.
			/// </summary>
			/// <param name="entry">The entry.</param>
			public void Add(ZipEntry entry)
			{
				// Wraps the entry in a File so callers can add raw entries.
				Add(new File(entry));
			}

			#endregion
		}

		#endregion

		#region ProgressChangedEventArgs

		/// <summary>
		/// Provides event data for the ProgressChanged event.
		/// </summary>
		public class ProgressChangedEventArgs : EventArgs
		{
			#region Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="TalvaRel.IO.Compression.ZipFile.ProgressChangedEventArgs"/> class.
			/// </summary>
			/// <param name="startedAt">The started at.</param>
			/// <param name="progress">The progress.</param>
			/// <param name="filename">The filename.</param>
			public ProgressChangedEventArgs(DateTime startedAt, int progress, string filename)
			{
				this.startedAt = startedAt;
				this.progress = progress;
				this.fileName = filename;
			}

			#endregion

			#region Public Instance Properties

			/// <summary>
			/// Gets the time the operation started.
			/// </summary>
			public DateTime StartedAt { get { return this.startedAt; } }

			/// <summary>
			/// Gets the progress.
			/// </summary>
			public int Progress { get { return this.progress; } }

			/// <summary>
			/// Gets the operation currently being processed.
			/// </summary>
			public string Filename { get { return this.fileName; } }

			/// <summary>
			/// Gets or sets a value indicating whether to cancel the operation.
			/// </summary>
			public bool Cancel
			{
				get
				{
					return this.cancel;
				}
				set
				{
					this.cancel = value;
				}
			}
			#endregion

			#region Public Instance Methods

			/// <summary>
			/// Updates the specified progress.
			/// </summary>
			/// <param name="progress">The progress.</param>
			/// <param name="filename">The filename.</param>
			public void Update(int progress, string filename)
			{
				// One instance is reused for every event in a run; Update changes progress and
				// name but leaves Cancel as the handler set it.
				this.progress = progress;
				this.fileName = filename;
			}

			#endregion
			
			#region Private Fields

			private DateTime startedAt;
			private string fileName;
			private int progress;
			private bool cancel;

			#endregion
		}

		#endregion

		#region Public Delegates

		/// <summary>
		/// Defines the method signature that represents a ProgressChanged event.
		/// </summary>
		public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

		#endregion

		#region FileOverwrite Events
		
		/// <summary>
		/// Defines the OverwriteRuling to apply when a file already exists.
		/// </summary>
		public enum OverwriteRuling
		{
			/// <summary>
			/// Always still raises FileOverwritePrompt for existing files. Newer writes only when
			/// the entry is newer than the disk file. Never keeps existing files.
			/// </summary>
			Always,

			Newer,
			
			Never
		}

		/// <summary>
		/// Provides event data for the FileOverwritePrompt event.
		/// </summary>
		public class FileOverwritePromptEventArgs : EventArgs
		{
			#region Constructors
			
			/// <summary>
			/// Initializes a new instance of the <see cref="FileOverwritePromptEventArgs"/> class.
			/// </summary>
			/// <param name="entry">The entry.</param>
			/// <param name="file">The file.</param>
			public FileOverwritePromptEventArgs(ZipEntry entry, FileInfo file)
			{
				this.entry = entry;
				this.file = file;
			}

			#endregion

			#region Public Instance Properties
			
			/// <summary>
			/// Gets the entry.
			/// </summary>
			public ZipEntry Entry { get { return this.entry; } }

			/// <summary>
			/// Gets the file.
			/// </summary>
			public FileInfo File { get { return this.file; } }

			/// <summary>
			/// Gets or sets a value indicating whether to cancel the operation.
			/// </summary>
			public bool Cancel 
			{
				get
				{
					return this.cancel;
				}
				set
				{
					this.cancel = value;
				}
			}
			
			#endregion
			
			#region Private Fields

			private ZipEntry entry;
			private FileInfo file;
			private bool cancel;

			#endregion
		}
		
		/// <summary>
		/// Defines the method signature that represents a FileOverwritePrompt event.
		/// </summary>
		public delegate void FileOverwritePromptEventHandler(object sender, FileOverwritePromptEventArgs e);

		#endregion
	}
}
