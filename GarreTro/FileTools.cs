using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace GarreTro
{
	/// <summary>
	/// Static helpers for copying, moving, deleting and changing read-only state of files and
	/// folder trees. Settings and counters are static, so they are shared by every caller.
	/// </summary>
	public static class FileTools
	{
		/// <summary>
		/// Paths of 260 characters or more get the extended-length prefix, so that Windows
		/// path-length limits are avoided. Shorter paths are returned unchanged.
		/// </summary>
		public static string FixLongPath(string path)
		{
			if (path.Length >= 260)
				return @"\\?\" + path;
			return path;
		}

		public static void CopyFile(string srcPath, string destPath, bool force = false, int padding = 0)
		{
			// The padding only indents log text. For example, padding 4 puts four spaces before
			// each log line.
			string pad = "".PadRight(padding);
			// The read-only state is captured before any overwrite, so that it can be restored on
			// the copy later.
			bool isSrcReadOnly = IsReadOnly(srcPath);

			// delete the existing file if using a force, to make sure
			// it's really overwritten, even if the file is readonly
			if (force && File.Exists(FixLongPath(destPath)))
			{
				SetReadOnly(destPath, false);
				File.Delete(destPath);
			}

			// Only a backslash is treated as the separator here. A path that uses only forward
			// slashes gets no parent directory created.
			int index = destPath.LastIndexOf("\\");
			if (index > 0)
			{
				string dir = destPath.Substring(0, index);
				Directory.CreateDirectory(FixLongPath(dir));
			}

			if (DbgFileIO)
			{
				string arrow = " - ";

				string name = Path.GetFileName(srcPath);

				string src = Path.GetDirectoryName(srcPath);
				string dst = Path.GetDirectoryName(destPath);

				// This aligns the destination folder under the source folder in the two-line log
				// entry.
				string arrowpad = "".PadRight(name.Length + arrow.Length);

				LogMessage(FileToolsMsgType.Normal, $"{pad}Copying: {name}{arrow}{src}\n{pad}         {arrowpad}{dst}");
			}
			try
			{
				// File.Copy runs with overwrite equal to force, so a copy without force onto an
				// existing file fails. The failure is logged rather than thrown.
				File.Copy(FixLongPath(srcPath), FixLongPath(destPath), force);
				s_copiedForMove?.Add(srcPath);

				if (PreserveReadonly)
					SetReadOnly(destPath, isSrcReadOnly);
				else
					SetReadOnly(destPath, false);
			}
			catch (Exception e)
			{
				LogMessage(FileToolsMsgType.Error, $"{pad}Failed to copy {srcPath}\n{e}");
			}
		}

		public static void CopyItem(string srcPath, string destPath, bool force = false, int padding = 0)
		{
			DoCopyItem(false, false, true, srcPath, destPath, force, padding);
		}

		public static void CopyItemIf(string srcPath, string destPath, bool force = false, int padding = 0)
		{
			DoCopyItem(true, false, true, srcPath, destPath, force, padding);
		}

		public static void CopyItemNew(string srcPath, string destPath, bool force = false, int padding = 0)
		{
			DoCopyItem(false, true, true, srcPath, destPath, force, padding);
		}

		public static void CopyItemNewIf(string srcPath, string destPath, bool force = false, int padding = 0)
		{
			DoCopyItem(true, true, true, srcPath, destPath, force, padding);
		}

		/// <summary>
		/// Returns true for .pdb and .idb files when skipAll is set, or when their name contains
		/// "_ib_". Returns true for .ib_pdb_index files in every case. Matching ignores case.
		/// </summary>
		private static bool IsIbPdb(string path, bool skipAll)
		{
			string lower = path.ToLower();

			if (lower.EndsWith(".pdb") || lower.EndsWith(".idb"))
			{
				if (skipAll || lower.Contains("_ib_"))
					return true;
			}
			// always skip the .ib_pdb_index file
			else if (lower.EndsWith(".ib_pdb_index"))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Sets the copy mode for the public CopyItem variants. onlyCopyIfSrcExists silences a
		/// missing source. onlyCopyIfSrcIsNewer skips a target that is not older than the source.
		/// throwIfSrcNotExist throws instead of logging when the source is missing.
		/// </summary>
		private static void DoCopyItem(bool onlyCopyIfSrcExists, bool onlyCopyIfSrcIsNewer, bool throwIfSrcNotExist, string srcPath, string destPath, bool force, int padding)
		{
			string pad = "".PadRight(padding);

			srcPath = PathTools.RemoveTrailingSlash(srcPath);
			destPath = PathTools.RemoveTrailingSlash(destPath);

			string suffix = null;

			int lastSlash = srcPath.LastIndexOf("\\");

			// look for wild cards at the end of the path
			int star = srcPath.LastIndexOf('*');
			int question = srcPath.LastIndexOf('?');
			// A wildcard counts only in the last path component. For example, "C:\a\*.dll" splits
			// into srcPath "C:\a" and suffix "*.dll".
			if (star > lastSlash ||
				question > lastSlash)
			{
				// pull off the wild cards, we only take them into account
				// when recursing directories

				suffix = srcPath.Substring(lastSlash + 1, srcPath.Length - lastSlash - 1);

				// A bare pattern with no folder matches in the current folder.
				srcPath = (lastSlash < 0) ? Directory.GetCurrentDirectory() : srcPath.Substring(0, lastSlash);
			}

			bool srcIsFile = File.Exists(FixLongPath(srcPath));
			bool srcIsDir = Directory.Exists(FixLongPath(srcPath));
			bool dstIsDir = Directory.Exists(FixLongPath(destPath));

			// When onlyCopyIfSrcExists is set, a missing source returns silently, with no log and
			// no exception.
			if (!srcIsFile && !srcIsDir)
			{
				// if flag is not set, it is not a failure if the source doesn't exist
				if (!onlyCopyIfSrcExists)
				{
					if (throwIfSrcNotExist)
						throw new DirectoryNotFoundException("Source path not found: " + srcPath);

					LogMessage(FileToolsMsgType.Error, pad + "Source path not found: " + srcPath);
				}

				return;
			}

			// src is a file, dest is a file (or at least doesn't exist)
			else if (srcIsFile && !dstIsDir)
			{
                // As in the other branches, onlyCopyIfSrcIsNewer skips a target that is not older.
                if (!SkipIbPdb || !IsIbPdb(srcPath, SkipAllPdb))
                {
					TotalCount++;

					if (!onlyCopyIfSrcIsNewer || !File.Exists(FixLongPath(destPath)) ||
						File.GetLastWriteTime(FixLongPath(srcPath)) > File.GetLastWriteTime(FixLongPath(destPath)))
					{
						CompletedCount++;

						CopyFile(srcPath, destPath, force, padding);
					}
				}
			}

			// src is a file and dst is a dir
			else if (srcIsFile && dstIsDir)
			{
				bool copyFile = true;

				string fileName = srcPath.Substring(lastSlash + 1, srcPath.Length - lastSlash - 1);

				string dstPath = PathTools.Join(destPath, fileName);

				// check if the src file is newer than the destination file
				if (onlyCopyIfSrcIsNewer && File.Exists(FixLongPath(dstPath)))
				{
					DateTime srcWrite = File.GetLastWriteTime(FixLongPath(srcPath));
					DateTime dstWrite = File.GetLastWriteTime(FixLongPath(dstPath));

					// The copy happens only when the source is strictly newer. Equal timestamps
					// skip the copy.
					copyFile = DateTime.Compare(srcWrite, dstWrite) > 0;
				}

				if (!SkipIbPdb || !IsIbPdb(srcPath, SkipAllPdb))
				{
					// TotalCount includes files skipped as not newer. CompletedCount counts only
					// files that were copied.
					TotalCount++;

					// if the summontion passed, copy the file
					if (copyFile)
					{
						CompletedCount++;

						CopyFile(srcPath, dstPath, force, padding);
					}
				}
			}

			// src is a dir
			else
			{
				// Recurse is a static setting, so it controls every directory copy in the process.
				String[] files = Directory.GetFiles(srcPath, ((suffix == null) ? "*" : suffix), (Recurse) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);

				foreach (string file in files)
				{
					bool copyFile = true;

					// The destination is built by plain string replacement. Matching is
					// case-sensitive and replaces every occurrence of srcPath inside the file
					// path.
					string newFile = file.Replace(srcPath, destPath);

					// check if the src file is newer than the destination file
					if (onlyCopyIfSrcIsNewer && File.Exists(FixLongPath(newFile)))
					{
						DateTime srcWrite = File.GetLastWriteTime(FixLongPath(file));
						DateTime dstWrite = File.GetLastWriteTime(FixLongPath(newFile));

						copyFile = DateTime.Compare(srcWrite, dstWrite) > 0;
					}

					if (!SkipIbPdb || !IsIbPdb(file, SkipAllPdb))
					{
						TotalCount++;

						// if the summontion passed, copy the file
						if (copyFile)
						{
							CompletedCount++;

							CopyFile(file, newFile, force, padding);
						}
					}
				}
			}
		}

		public static void CreateDirectoryTree(string srcPath, string destPath, IEnumerable<string> directories)
		{
			Directory.CreateDirectory(destPath);

			foreach (var dir in directories)
			{
				if (dir == null)
					continue;

				// Each directory is mapped by replacing the srcPath text with destPath. Null
				// entries are skipped.
				string newDir = dir.Replace(srcPath, destPath);
				Directory.CreateDirectory(newDir);
			}
		}

		public static void DeleteDirectoryTree(string path, bool force = false, Regex excludes = null)
		{
			if (!Directory.Exists(path))
				return;

			DirectoryInfo di = new DirectoryInfo(path);

			// Children are processed first so that each directory is empty before the attempt to
			// remove it.
			foreach (DirectoryInfo child in di.GetDirectories())
				TraverseDirectory(child, force, excludes);

			RemoveDirectoryInner(di, force, excludes);
		}

		private static void TraverseDirectory(DirectoryInfo di, bool force, Regex excludes)
		{
			// An excluded directory stops the descent, so its whole subtree is kept.
			if (excludes?.IsMatch(di.FullName) == true)
				return;

			foreach (DirectoryInfo child in di.GetDirectories())
				TraverseDirectory(child, force, excludes);

			RemoveDirectoryInner(di, force, excludes);
		}

		private static void RemoveDirectoryInner(DirectoryInfo di, bool force, Regex excludes)
		{
			if (excludes?.IsMatch(di.FullName) == true)
				return;

			foreach (FileInfo file in di.GetFiles())
			{
				if (excludes?.IsMatch(file.FullName) == true)
					continue;

				if (force)
					file.IsReadOnly = false;

				// Without force, read-only files stay. Their directory then remains, because it is
				// not empty.
				if (!file.IsReadOnly)
					file.Delete();
			}

			// remove this directory, if no files and no subdirs remain
			if (di.GetFiles().Length == 0 && di.GetDirectories().Length == 0)
				di.Delete();
		}

		static void LogMessage(FileToolsMsgType type, string msg)
		{
			OnFileToolsLogEvent?.Invoke(type, msg);
		}

		/// <summary>
		/// Copies first and then removes only the files that were copied, so files the copy leaves
		/// out, in subfolders without Recurse or after a failed copy, stay at the source.
		/// </summary>
		public static void MoveItem(string srcPath, string destPath, bool force)
		{
			List<string> copied = s_copiedForMove = new List<string>();
			try { CopyItem(srcPath, destPath, force); }
			finally { s_copiedForMove = null; }

			copied.ForEach(file => RemoveItem(file, force));
			if (Directory.Exists(FixLongPath(srcPath)))
				DeleteDirIfEmpty(srcPath, force);
		}

		private static List<string> s_copiedForMove = null;

		/// <summary>
		/// The empty delegate means the event always has a handler, so LogMessage never invokes
		/// null.
		/// </summary>
		public static event FileToolsLog OnFileToolsLogEvent = delegate { };

		public static int TotalCount { get; private set; } = 0;

		public static int CompletedCount { get; private set; } = 0;

		/// <summary>
		/// The counters accumulate across calls until Reset is called.
		/// </summary>
		public static void Reset()
		{
			TotalCount = 0;
			CompletedCount = 0;
		}

		public static bool DbgFileIO { get; set; } = false;

		public static bool Recurse { get; set; } = false;

		public static bool SkipIbPdb { get; set; } = true;

		public static bool SkipAllPdb { get; set; } = true;

		public static bool PreserveReadonly { get; set; } = true;

		public static bool IsReadOnly(string path)
		{
			if (File.Exists(FixLongPath(path)))
			{
				FileAttributes attrs = File.GetAttributes(FixLongPath(path));
				return (attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
			}

			return false;
		}

		/// <summary>
		/// Changes only the read-only bit and returns the previous state. A path that is not a file
		/// returns false and nothing changes.
		/// </summary>
		private static bool DoSetReadOnly(string path, bool state)
		{
			if (File.Exists(FixLongPath(path)))
			{
				FileAttributes attrs = File.GetAttributes(FixLongPath(path));
				bool oldState = ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);

				FileAttributes attrs2 = state ? attrs | FileAttributes.ReadOnly
											  : attrs & (~FileAttributes.ReadOnly);

				File.SetAttributes(FixLongPath(path), attrs2);

				return oldState;
			}

			return false;
		}

		public static bool SetReadOnly(string path, bool state)
		{
			// normalize the path as we need to strip off any wild cards at the
			// end of the path, but preserve it to build a path that includes them

			path = PathTools.RemoveTrailingSlash(path);

			string suffix = null;

			int index = path.LastIndexOf('\\');

			// look for wild cards at the end of the path
			int star = path.LastIndexOf('*');

			// the star located after the last slash
			if (star > index)
			{
				// pull off the wild cards, we only take them into account
				// when recursing directories

				suffix = path.Substring(index + 1, path.Length - index - 1);

				path = (index < 0) ? Directory.GetCurrentDirectory() : path.Substring(0, index);
			}

			// if the path is a file, just set it
			if (File.Exists(FixLongPath(path)))
			{
				return DoSetReadOnly(path, state);
			}

			if (Directory.Exists(FixLongPath(path)))
			{
				if (Recurse)
				{
					// recursive files in this dir
					String[] files = Directory.GetFiles(path, (suffix == null) ? "*" : suffix, SearchOption.AllDirectories);

					foreach (var file in files)
					{
						DoSetReadOnly(file, state);
					}
				}

				if (suffix == null)
				{
					if (Recurse)
					{
						// apply to the subdirs, if any
						String[] subdirs = Directory.GetDirectories(path);

						foreach (var subdir in subdirs)
						{
							// Subdirectories are always set to not read-only, whatever the
							// requested state. DoSetReadOnly also acts only on files, so this call
							// changes nothing for a directory.
							DoSetReadOnly(subdir, false);
						}
					}

					// apply to the directory itself, if there's no wildcard involved
					DoSetReadOnly(path, state);
				}

				return true;
			}

			return false;
		}

		public static void RemoveItem(string path, bool force)
		{
			List<string> files = new List<string>();

			RemoveItem(path, force, files);
		}

		public static void RemoveItem(string path, bool force, string exclude)
		{
			List<string> files = new List<string>();

			files.Add(exclude);

			RemoveItem(path, force, files);
		}

		public static void RemoveItem(string path, bool force, List<string> excludes)
		{
			if (excludes == null)
				excludes = new List<string>();

			path = PathTools.RemoveTrailingSlash(path);

			string pattern = null;

			int index = path.LastIndexOf('\\');

			// look for wild cards at the end of the path
			int star = path.LastIndexOf('*');

			// the star located after the last slash
			if (star > index)
			{
				// pull off the wild cards, we only take them into account
				// when recursing directories

				pattern = path.Substring(index + 1, path.Length - index - 1);

				path = (index < 0) ? Directory.GetCurrentDirectory() : path.Substring(0, index);
			}

			// A file listed in excludes is not deleted here. Control then falls to the directory
			// check, which is false for a file, so nothing happens.
			if (File.Exists(FixLongPath(path)) && !excludes.Contains(path))
			{
				if (DbgFileIO)
				{
					LogMessage(FileToolsMsgType.Normal, "- " + path);
				}

				if (force)
				{
					SetReadOnly(path, false);
				}

				try
				{
					File.Delete(FixLongPath(path));
				}
				catch
				{
					LogMessage(FileToolsMsgType.Error, "Could not remove: " + path);
				}

				return;
			}

			if (Directory.Exists(FixLongPath(path)))
			{
				if (DbgFileIO)
				{
					LogMessage(FileToolsMsgType.Normal, "Finding files ...");
				}

				string lastDir = "";

				// recursive files in this dir
				var files = Directory.GetFiles(path, (pattern == null) ? "*" : pattern, SearchOption.AllDirectories).ToList();

				if (DbgFileIO)
					files.Sort();

				foreach (var file in files)
				{
					// don't delete
					if (excludes.Contains(file))
						continue;

					if (DbgFileIO)
					{
						// if this file is in a new dir, log it
						string dir = Path.GetDirectoryName(file);
						// The comparison ignores case, so only a change of directory writes a log
						// line.
						if (string.Compare(dir, lastDir, true) != 0)
						{
							lastDir = dir;
							LogMessage(FileToolsMsgType.Normal, "- " + lastDir);
						}
					}

					if (force)
					{
						SetReadOnly(file, false);
					}

					try
					{
						File.Delete(FixLongPath(file));
					}
					catch
					{
						LogMessage(FileToolsMsgType.Error, "Could not remove: " + file);
					}
				}

				if (pattern == null)
				{
					string[] dirs = Directory.GetDirectories(path);

					foreach (var dir in dirs)
					{
						if (DbgFileIO)
						{
							LogMessage(FileToolsMsgType.Normal, "- " + dir);
						}

						DeleteDirIfEmpty(dir, force);
					}

					DeleteDirIfEmpty(path, force);
				}
			}
		}

		/// <summary>
		/// Returns false and keeps the directory if any file remains anywhere below it. A failed
		/// delete also returns false.
		/// </summary>
		private static bool DeleteDirIfEmpty(string path, bool force)
		{
			string[] files = Directory.GetFiles(path);
			if (files.Length > 0)
				return false;

			string[] dirs = Directory.GetDirectories(path);

			// if there are subdirs, we need to check recursively
			foreach (var dir in dirs)
			{
				if (!DeleteDirIfEmpty(FixLongPath(dir), force))
					return false;
			}

			if (force)
			{
				SetReadOnly(path, false);
			}

			try
			{
				// The recursive delete is reached only after the tree below has been found free of
				// files.
				Directory.Delete(FixLongPath(path), true);
			}
			catch
			{
				return false;
			}

			return true;
		}
	}
}
