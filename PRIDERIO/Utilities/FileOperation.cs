/*
 * Writes byte content to a file and reads a string back from one, with each object bound to one
 * path that is checked at construction. Every call opens, uses and closes the file itself.
 */
using System.IO;
using System.Collections.Generic;

namespace PRIDERIO.Utilities
{
	class LadderFileOperation
	{
	}
	public class BinaryFileSaver
	{
		private string filePathString;
		public BinaryFileSaver(string filePath)
		{
			// A null, empty or whitespace-only path is rejected, so Save and Read always get a
			// non-blank path.
			if (string.IsNullOrWhiteSpace(filePath))
			{
				throw new FileNotFoundException("File path is empty.");
			}
			filePathString = filePath;
		}

		public void Save(byte[] contentBytes)
		{
			Stream fileStream = null;

			try
			{
				// FileMode.Create replaces any existing file, so old content is gone even if the
				// write fails.
				fileStream = File.Open(filePathString, FileMode.Create);
				using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
				{
					// The writer now owns the stream and closes it when disposed. Clearing the
					// local stops finally from disposing it twice, while finally still closes it
					// if the writer constructor throws.
					fileStream = null;
					binaryWriter.Write(contentBytes);
				}
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Dispose();
				}
			}
		}

		public void Save(List<byte> contentBytes)
		{
			Stream fileStream = null;
			try
			{
				fileStream = File.Open(filePathString, FileMode.Create);
				using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
				{
					fileStream = null;
					binaryWriter.Write(contentBytes.ToArray());
				}
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Dispose();
				}
			}
		}
	}
	public class BinaryFileReader
	{
		private string filePathString;

		public BinaryFileReader(string filePath)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				throw new FileNotFoundException("File path is empty.");
			}
			filePathString = filePath;
		}
		public string Read()
		{
			Stream fileStream = null;
			try
			{
				fileStream = File.Open(filePathString, FileMode.Open);
				using (BinaryReader binaryReader = new BinaryReader(fileStream))
				{
					fileStream = null;
					// ReadString expects a 7-bit-encoded length prefix before UTF-8 text, and
					// throws at end of stream.
					return binaryReader.ReadString();
				}
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Dispose();
				}
			}
		}
	}
}
