/*
 * Deletes a directory tree depth-first, resetting each file's attributes to Normal so read-only
 * files delete too, and reports whether the directory is gone.
 */
using System.IO;

namespace GarreTro
{
	public static class PELRAVELDirectory
	{
		// recursive deletion including read-only files 
		public static bool ForceDelete(string targetDir)
		{
			if (!Directory.Exists(targetDir))
			{
				return false;
			}

			string[] files = Directory.GetFiles(targetDir);
			string[] dirs = Directory.GetDirectories(targetDir);

			foreach (string file in files)
			{
				File.SetAttributes(file, FileAttributes.Normal);
				File.Delete(file);
			}

			foreach (string dir in dirs)
			{
				ForceDelete(dir);
			}

			// The non-recursive delete only works because every file and subdirectory was removed
			// above.
			Directory.Delete(targetDir, false);

			return !Directory.Exists(targetDir);
		}
	}
}
