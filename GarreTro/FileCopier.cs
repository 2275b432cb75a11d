namespace GarreTro
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;

	public static class FileCopier
	{
		public static double ProgressMinSize { get; } = 0;

		/// <summary>
		/// Progress is reported on a 0 to 10000 scale. For example, 2500 bytes read out of 10000
		/// total reports 2500, and 5 of 20 bytes also reports 2500.
		/// </summary>
		public static double ProgressMaxSize { get; } = 10000;

		public static async Task CopyFiles(Dictionary<string, string> files, Action<double> progressCallback)
		{
			// Calculate total size of the files.
			long totalSize = files.Keys.Sum(x => File.Exists(x) ? new FileInfo(x).Length : 0);
			long totalRead = 0;

			// As the overall progress we take the value 10 000
			// and after copying x % of total size we set the progress to x % of this 10 000 points.
			double progressSize = ProgressMaxSize;

			foreach (var item in files)
			{
				long totalReadForFile = 0;
				string from = item.Key;
				string to = item.Value;

				Directory.CreateDirectory(Path.GetDirectoryName(to));

				// Missing sources are skipped, but only after the destination directory has been
				// created.
				if (!File.Exists(from) || !Directory.Exists(Path.GetDirectoryName(to)))
				{
					continue;
				}

				using (FileStream outStream = new FileStream(to, FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					using (FileStream inStream = new FileStream(from, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						// recording the value by reference is needed to increment total sum after copying the file
						await CopyStream(inStream, outStream, x =>
						{
							totalReadForFile = x;
							progressCallback.Invoke(((double)(totalRead + totalReadForFile)) / totalSize * progressSize);
						});
					}
				}

				// The bytes for a file are added only after its copy finishes, so that the
				// callback can add the running count of the current file on top.
				totalRead += totalReadForFile;
			}
		}

		private static async Task CopyStream(Stream from, Stream to, Action<long> progress)
		{
			int bufferSize = 1024 * 10;
			byte[] buffer = new byte[bufferSize];
			long totalRead = 0;

			// The loop is bounded by the source length taken from from.Length. A stream that
			// shrinks during the copy could read 0 bytes and loop without ending.
			while (totalRead < from.Length)
			{
				int read = await from.ReadAsync(buffer, 0, bufferSize);
				await to.WriteAsync(buffer, 0, read);
				totalRead += read;
				progress.Invoke(totalRead);
			}
		}
	}
}
