/*
 * Writes text lines to a newly created file, replacing any existing one, ending each with "\n" and
 * counting the lines written so far; Close flushes and releases the file.
 */
namespace MidaTec {
	using System;
	using System.IO;

	public class CSharpWriter {
		public CSharpWriter(string filename) {
			lastLineWritten = 0;

			// Create a FileStream with mode Create
			stream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

			streamWriter = new System.IO.StreamWriter(stream);
		}

		public void WriteLine(string line) {
			if (line == null) return;
			lastLineWritten++;
			// Each embedded "\n" adds one more, so "a\nb" counts as two lines.
			for (int i = line.IndexOf("\n"); i > -1; i = line.IndexOf("\n", i + 1))
				lastLineWritten++;
			streamWriter.Write(line);
			streamWriter.Write("\n");
		}

		public void Close() {
			streamWriter.Close();
		}

		/// <summary>
		/// This is the 1-based number of the last line written, and 0 before any write.
		/// </summary>
		public int LastLineWritten {
			get { return lastLineWritten; }
		}

		private int lastLineWritten;
		private FileStream stream;
		private StreamWriter streamWriter;
	}
}
