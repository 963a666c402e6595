/*
 * Static file and directory helpers built on System.IO. Deletion retries: DeleteFile and
 * DeleteFileSafe share DeleteFileInternal, which clears attributes and tries five times with
 * one-second pauses, naming the locking processes through FileLockerUtil when it can.
 * DeleteDirectory retries DeleteDirectoryInternal, a bottom-up recursive delete that calls
 * DeleteFile for each file. Writers create missing parent folders first and replace any existing
 * file with exclusive sharing. Readers open with read/write sharing so a file another process is
 * still writing can be read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZenveVia.Common.Tools
{
	public static class FileUtils
	{
		public static void RemoveReadOnlyAttribute(string file)
		{
			var attributes = File.GetAttributes(file);
			// Only the ReadOnly bit is cleared, and all other attributes are kept.
			if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
			}
		}

		public static bool IsFullFilePath(string relativePathParsed)
		{
			// Rooted but not UNC: "C:\a" gives true and "\\server\share" gives false.
			return Path.IsPathRooted(relativePathParsed) && !relativePathParsed.StartsWith("\\\\");
		}

		public static bool FileIsInSubdirectory(string fileName, string containingDirectory)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return false;
			}

			var fileDirectory = Path.GetDirectoryName(fileName);
			// The added separator stops "C:\AppData\x.txt" from matching "C:\App". Because only
			// the file's folder is compared, a file sitting directly in containingDirectory gives
			// false; only files in its subfolders match.
			return fileDirectory != null && fileDirectory.StartsWith(containingDirectory + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		public static string GetRelativePath(string directory, string file)
		{
			if (!Path.IsPathRooted(file))
			{
				return file;
			}

			var fileUrl = new Uri(file);
			// MakeRelativeUri treats a last segment without a trailing slash as a file. With the
			// separator, "C:\a" and "C:\a\b\c.txt" give "b\c.txt"; without it, the result would be
			// "a\b\c.txt".
			if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture)))
			{
				directory += Path.DirectorySeparatorChar;
			}

			var folderUri = new Uri(Path.GetFullPath(directory));
			var relativePathUrl = folderUri.MakeRelativeUri(fileUrl);
			// Uri escapes characters such as spaces as %20. Unescaping restores them after the '/'
			// separators become platform separators.
			return Uri.UnescapeDataString(relativePathUrl.ToString().Replace('/', Path.DirectorySeparatorChar));
		}

		public static string GetAbsolutePath(string directory, string file) => Path.IsPathRooted(file)
			? Path.GetFullPath(file)
			: Path.GetFullPath(Path.Combine(directory, file));

		// http://msdn.microsoft.com/en-us/library/bb762914.aspx
		public static void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs)
		{
			// Files are copied with overwrite off, so a same-named file already at the destination
			// makes CopyTo throw and leaves the copy partial.
			var dir = new DirectoryInfo(sourceDirName);

			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
			}

			// If the destination directory doesn't exist, create it. 
			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}

			// Get the file contents of the directory to copy.
			foreach (var file in dir.GetFiles())
			{
				// Create the path to the new copy of the file.
				var temppath = Path.Combine(destDirName, file.Name);

				// Copy the file.
				file.CopyTo(temppath, false);
			}

			// If copySubDirs is true, copy the subdirectories.
			if (copySubDirs)
			{
				// Each subfolder recurses with copySubDirs true, so the whole tree below is
				// copied.
				foreach (var subdir in dir.GetDirectories())
				{
					// Create the subdirectory.
					var temppath = Path.Combine(destDirName, subdir.Name);

					// Copy the subdirectories.
					CopyDirectory(subdir.FullName, temppath, true);
				}
			}
		}

		public static void DeleteDirectoryIfExist(string directoryPath)
		{
			if (Directory.Exists(directoryPath))
			{
				DeleteDirectory(directoryPath);
			}
		}

		public static void CleanupDirectoryIfExist(string directoryPath)
		{
			if (Directory.Exists(directoryPath))
			{
				DeleteDirectory(directoryPath);
				// Leaves an empty folder behind; a folder that was missing is not created.
				CreateDirectoryIfNotExist(directoryPath);
			}
		}

		public static void CreateDirectoryIfNotExist(string folderPath)
		{
			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}
		}

		public static void DeleteDirectory(string directoryPath)
		{
			// Each IOException or UnauthorizedAccessException is swallowed, followed by a 50 ms
			// pause. After ten such failures one last call runs outside the try, so its error
			// reaches the caller. Other exception types propagate at once. Every failing file
			// inside can cost about five seconds per attempt because of DeleteFile's own retries.
			var attempt = 0;
			do
			{
				try
				{
					DeleteDirectoryInternal(directoryPath);
					break;
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}

				Thread.Sleep(50);
				attempt++;

				if (attempt >= 10)
				{
					DeleteDirectoryInternal(directoryPath);
					return;
				}
			} while (true);
		}

		public static void DeleteFileIfExist(string filePath)
		{
			if (File.Exists(filePath))
			{
				DeleteFile(filePath);
			}
		}

		public static bool DeleteFileIfExistSafe(string filePath, out string message)
		{
			if (File.Exists(filePath))
			{
				return DeleteFileSafe(filePath, out message);
			}

			// A missing file counts as success, and message explains why.
			message = $"The '{filePath}' file does not exist";
			return true;
		}

		public static void DeleteFile(string filePath)
		{
			var isSuccess = DeleteFileInternal(filePath, out var lastException);
			if (!isSuccess)
			{
				if (lastException != null)
				{
					// When locking processes were found, this is a plain Exception naming them
					// rather than the original IOException.
					throw lastException;
				}
				else
				{
					throw new Exception($"Unknown exception of deleting '{filePath}' file");
				}
			}
		}

		public static bool DeleteFileSafe(string filePath, out string message)
		{
			var isSuccess = DeleteFileInternal(filePath, out var lastException);
			if (!isSuccess)
			{
				message = lastException?.Message ?? "Unknown exception";
				return false;
			}
			else
			{
				message = null;
				return true;
			}
		}

		public static void MoveFile(string sourceFileName, string destFileName)
		{
			// The existing destination is removed first, with DeleteFile's retries, because
			// File.Move throws when the destination exists.
			DeleteFileIfExist(destFileName);
			File.Move(sourceFileName, destFileName);
		}

		public static bool PathStringsEqual(string path1, string path2)
		{
			// Case-insensitive text comparison with no normalisation, so "C:\a\" and "C:\a" are
			// not equal.
			return string.Equals(path1, path2, StringComparison.OrdinalIgnoreCase);
		}

		public static string ReadAllText(string path)
		{
			// FileShare.ReadWrite allows reading a file that another process has open for writing.
			using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (var streamReader = new StreamReader(fileStream))
			{
				return streamReader.ReadToEnd();
			}
		}

		public static void WriteAllText(string path, string content)
		{
			CreateDirectoriesAlongFilePath(path);

			// FileMode.Create truncates an existing file, and FileShare.None blocks other openers
			// until disposal. StreamWriter without an encoding writes UTF-8 without a BOM.
			using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			using (var streamWriter = new StreamWriter(fileStream))
			{
				streamWriter.Write(content);
			}
		}

		public static void WriteAllBytes(string path, byte[] bytes)
		{
			CreateDirectoriesAlongFilePath(path);

			using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			{
				fileStream.Write(bytes, 0, bytes.Length);
			}
		}

		public static void WriteStream(string path, Stream inputStream)
		{
			CreateDirectoriesAlongFilePath(path);

			using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			{
				inputStream.CopyTo(fileStream);
			}
		}

		public static byte[] ReadAllBytes(string path)
		{
			using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				// Length is read once. Resize trims the array if the file shrank during the read,
				// and bytes added meanwhile are not read.
				var result = new byte[fileStream.Length];
				var count = 0;
				int read;
				while (count < result.Length && (read = fileStream.Read(result, count, result.Length - count)) > 0)
				{
					count += read;
				}

				Array.Resize(ref result, count);
				return result;
			}
		}

		public static long GetAvailableFreeSpace(string path)
		{
			var root = Path.GetPathRoot(path);
			if (string.IsNullOrEmpty(root))
			{
				throw new Exception("The path doesn't contain root directory.");
			}

			// Only the drive letter is used, so "C:\x" gives "C". A UNC root makes root[0] a
			// backslash, which DriveInfo rejects.
			var driveInfo = new DriveInfo(root[0].ToString());
			return driveInfo.AvailableFreeSpace;
		}

		public static void CopyFile(string sourceFileName, string destFileName, bool overwrite)
		{
			File.Copy(sourceFileName, destFileName, overwrite);
		}

		public static void MoveDirectory(string sourceDirName, string destDirName)
		{
			Directory.Move(sourceDirName, destDirName);
		}

		public static string ReadAllText(string path, FileShare fileShare)
		{
			using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, fileShare))
			using (var streamReader = new StreamReader(fileStream))
			{
				return streamReader.ReadToEnd();
			}
		}

		/// <summary>
		/// Shares like ReadAllText: a file another process still writes can be read.
		/// </summary>
		public static Task<string> ReadAllTextAsync(string path) => ReadAllTextAsync(path, FileShare.ReadWrite);

		public static async Task<string> ReadAllTextAsync(string path, FileShare fileShare)
		{
			// The true flag opens the stream for asynchronous I/O with a 4096-byte buffer.
			using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, fileShare, 4096, true))
			using (var streamReader = new StreamReader(fileStream))
			{
				return await streamReader.ReadToEndAsync();
			}
		}

		/// <summary>
		/// The Encoding and async forms write like WriteAllText: missing folders are created and an
		/// existing file is replaced.
		/// </summary>
		public static void WriteAllText(string path, string content, Encoding encoding)
		{
			CreateDirectoriesAlongFilePath(path);

			using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			using (var streamWriter = new StreamWriter(fileStream, encoding))
			{
				streamWriter.Write(content);
			}
		}

		public static async Task WriteAllTextAsync(string path, string content, Encoding encoding)
		{
			CreateDirectoriesAlongFilePath(path);

			using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, true))
			using (var streamWriter = new StreamWriter(fileStream, encoding))
			{
				await streamWriter.WriteAsync(content);
			}
		}

		public static async Task WriteAllBytesAsync(string path, byte[] bytes)
		{
			CreateDirectoriesAlongFilePath(path);

			using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, true))
			{
				await fileStream.WriteAsync(bytes, 0, bytes.Length);
			}
		}

		public static void WriteAllLines(string path, IEnumerable<string> lines, Encoding encoding)
		{
			// Every line, including the last, gets a newline. An empty sequence writes an empty
			// file.
			WriteAllText(path, string.Concat(lines.Select(line => line + Environment.NewLine)), encoding);
		}

		public static Task WriteAllLinesAsync(string path, IEnumerable<string> lines, Encoding encoding)
		{
			return WriteAllTextAsync(path, string.Concat(lines.Select(line => line + Environment.NewLine)), encoding);
		}

		public static bool IsSymbolicLink(string path)
		{
			// Any reparse point counts, junctions included.
			return (File.GetAttributes(path) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
		}

		public static DirectorySecurity GetDirectoryAcl(string path) => Directory.GetAccessControl(path);

		public static void SetDirectoryAcl(string path, DirectorySecurity acl) => Directory.SetAccessControl(path, acl);

		public static FileSecurity GetFileAcl(string path) => File.GetAccessControl(path);

		public static void SetFileAcl(string path, FileSecurity acl) => File.SetAccessControl(path, acl);

		/// <summary>
		/// Up to five attempts, each followed by a one-second sleep, so a failure returns false
		/// after about five seconds. Attributes are reset to Normal so read-only files can be
		/// deleted. A missing file fails all five attempts, because SetAttributes throws
		/// FileNotFoundException, an IOException.
		/// </summary>
		private static bool DeleteFileInternal(string filePath, out Exception lastException)
		{
			var attempt = 0;
			lastException = null;
			while (attempt < 5)
			{
				try
				{
					File.SetAttributes(filePath, FileAttributes.Normal);
					File.Delete(filePath);
					lastException = null;
					return true;
				}
				catch (IOException io)
				{
					// If WhoIsLockingSafe returns a list, the error is replaced by one naming each
					// process as "[id]name", for example "[4120]notepad". Otherwise the original
					// exception is kept.
					var lockingProcesses = FileLockerUtil.WhoIsLockingSafe(filePath, out var _);
					lastException = lockingProcesses != null
						? new Exception(
							$"Can't delete the '{filePath}' file. It is locked by the process '{string.Join(", ", lockingProcesses.Select(p => $"[{p.Id}]{p.ProcessName}"))}'")
						: io;
				}
				catch (UnauthorizedAccessException ua)
				{
					var lockingProcesses = FileLockerUtil.WhoIsLockingSafe(filePath, out var _);
					lastException = lockingProcesses != null
						? new Exception(
							$"Can't delete the '{filePath}' file. It is locked by the process '{string.Join(", ", lockingProcesses.Select(p => $"[{p.Id}]{p.ProcessName}"))}'")
						: ua;
				}
				catch (Exception ex)
				{
					lastException = ex;
				}

				attempt++;
				Thread.Sleep(1000);
			}

			return false;
		}

		private static void DeleteDirectoryInternal(string directoryPath)
		{
			// Deletes depth-first: the files, then each subfolder recursively. It keeps the first
			// error and carries on, so as much as possible is removed before the IOException is
			// thrown.
			Exception lastException = null;
			foreach (var f in Directory.GetFiles(directoryPath))
			{
				try
				{
					DeleteFile(f);
				}
				catch (Exception ex)
				{
					lastException = lastException ?? ex;
				}
			}

			foreach (var d in Directory.GetDirectories(directoryPath))
			{
				try
				{
					DeleteDirectoryInternal(d);
				}
				catch (Exception ex)
				{
					lastException = lastException ?? ex;
				}
			}

			if (lastException != null)
			{
				throw new IOException("Error deleting directory " + directoryPath, lastException);
			}

			// Non-recursive, so it throws if entries appeared after the loops above emptied the
			// folder.
			Directory.Delete(directoryPath, false);
		}

		public static void CreateDirectoriesAlongFilePath(string filePath)
		{
			// For a root path Directory is null, and GetDirectoriesFromTop then yields nothing.
			var dir = new FileInfo(filePath).Directory;
			CreateDirectoriesAlongDirPath(dir);
		}

		private static void CreateDirectoriesAlongDirPath(DirectoryInfo directory)
		{
			// The chain is reversed so the root comes first and each parent exists before its
			// child. For "C:\a\b\f.txt" this checks C:\, C:\a and C:\a\b in that order.
			var pathSegmentsToBeCreated = GetDirectoriesFromRoot(directory).ToList();
			pathSegmentsToBeCreated.ForEach(dir => CreateDirectoryIfNotExist(dir.FullName));
		}

		private static IEnumerable<DirectoryInfo> GetDirectoriesFromRoot(DirectoryInfo directory) => GetDirectoriesFromTop(directory).Reverse();

		private static IEnumerable<DirectoryInfo> GetDirectoriesFromTop(DirectoryInfo directory)
		{
			while (directory != null)
			{
				yield return directory;
				directory = directory.Parent;
			}
		}
	}
}
