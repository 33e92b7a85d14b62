/*
 * Wraps a recording file on disk and tracks its path, size, and whether it is temporary,
 * compressed and still present. Temporary copies go into a "RecordingFiles" temp folder, with
 * retries. A temporary file is removed by Delete or DeleteIfTemporary, or by the finalizer if
 * neither ran. Permanent files opt out of finalization in the constructor, and Delete opts out as
 * well. The finalizer therefore only deletes temp files that were never deleted explicitly.
 */
namespace ELTENOR.Model {
	using System;
	using System.IO;
	using ELTENOR.Library;

	public class RecordingFile {

		/// <summary>
		/// Number of tries for creating or copying a temp file before giving up.
		/// </summary>
		private const int TEMP_FILE_CREATE_ATTEMPTS = 3;

		private static TraceSource Trace => ModelTrace.Source;

		public string FilePath { get; }

		/// <summary>
		/// Size of the file in bytes
		/// </summary>
		public long Length { get; }

		/// <summary>
		/// does the file still exist on disk?
		/// maintained as we delete things.
		/// </summary>
		public bool IsExists { get; private set; }

		public bool IsTemp { get; }

		public bool IsCompressed { get; }

		/// <summary>
		/// Load the bulk data from file into memory.
		/// </summary>
		public byte[] GetBytes() {
			var data = File.ReadAllBytes(this.FilePath);
			return data;
		}

		/// <summary> Opens the file for reading. </summary>
		public FileStream OpenRead() {
			return new FileStream(this.FilePath, FileMode.Open, FileAccess.Read);
		}

		/// <summary>
		/// creates the recording file object for an existing file
		/// </summary>
		public RecordingFile(string filePath, long length, bool isTemp, bool isCompressed) {
			// The file must already exist, and the length must be positive. The length is stored
			// as given, not read from disk.
			if (string.IsNullOrWhiteSpace(filePath)) {
				throw new ArgumentNullException("filePath");
			}
			if (length <= 0) {
				throw new ArgumentOutOfRangeException("length");
			}
			if (!File.Exists(filePath)) {
				throw new ArgumentException("File does not exist", "filePath");
			}
			this.FilePath = filePath;
			this.IsExists = true;
			this.Length = length;
			this.IsTemp = isTemp;
			this.IsCompressed = isCompressed;
			// Permanent files must never be deleted by the finalizer, so their finalization is
			// cancelled here.
			if (!IsTemp) GC.SuppressFinalize(this);
			Trace.TraceVerbose($"{nameof(RecordingFile)} - {this}");
		}

		~RecordingFile() {
			this.DeleteIfTemporary();
		}

		/// <summary> safely delete the file </summary>
		public bool Delete() {
			// Finalization is suppressed first, so a failed delete is not tried again by the
			// finalizer.
			GC.SuppressFinalize(this);
			if (!this.IsExists) {
				return false;
			}
			try {
				File.Delete(this.FilePath);
				this.IsExists = false;
				Trace.TraceVerbose($"{nameof(RecordingFile)} - {this}");
				return true;
			} catch (Exception) {
				// After a failure IsExists is read again from disk, so a file that is already gone
				// is marked deleted.
				this.IsExists = File.Exists(this.FilePath);
				return false;
			}
		}

		public bool DeleteIfTemporary() {
			// Because of short-circuiting, Delete and its finalizer suppression run only for temp
			// files that still exist.
			return this.IsExists && this.IsTemp && this.Delete();
		}

		public override string ToString() {
			return string.Format(
				"{0}{1}{2}, {3} bytes, {4}",
				this.IsExists ? "" : "Deleted ",
				this.IsCompressed ? "Compressed " : "",
				this.IsTemp ? "Temporary" : "Permanent",
				this.Length,
				this.FilePath
			);
		}

		private static FileStream _CreateTempFileStream(out string filePath, bool isCompressed) {
			filePath = GetTempFileName(isCompressed);
			// OpenOrCreate is used on a name that GetTempFileName found free a moment earlier.
			var ret = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write);
			if (!ret.CanWrite) {
				ret.Dispose();
				throw new ArgumentException("Invalid write stream");
			}
			return ret;
		}

		public static FileStream CreateTempFileStream(out string filePath, bool isCompressed) {
			Exception lastError = null;
			int attempts = 0;
			for (; attempts < TEMP_FILE_CREATE_ATTEMPTS; attempts++) {
				try {
					// Each failure reports the temp folder as failed before the next try. After
					// three failures the last error is wrapped in the thrown exception.
					return _CreateTempFileStream(out filePath, isCompressed);
				} catch (Exception err) {
					PathUtils.FailedTempFolder("RecordingFiles");
					lastError = err;
				}
			}
			throw new Exception($"Failed to create temp file (for writing) after {attempts} attempts", lastError);
		}

		public static RecordingFile CreateTempFileFromData(byte[] data, bool isCompressed) {
			// The returned object records data.Length as its size. The stream is closed when the
			// using block exits.
			using (var fileStream = CreateTempFileStream(out string filePath, isCompressed)) {
				var length = data.Length;
				fileStream.Write(data, 0, length);
				return new RecordingFile(filePath, length, true, isCompressed);
			}
		}
		
		public static string GetTempFileName(bool isCompressed) {
			// Names are "RecordingFile-" plus the first eight characters of a Base32-encoded new
			// Guid, with a csvz or csv extension. Up to 100 names are tried before throwing.
			var folder = PathUtils.CreateTempFolder("RecordingFiles", true, true);
			for (int fileIndex = 0; fileIndex < 100; fileIndex++) {
				var fileName = Path.Combine(folder, $"RecordingFile-{Base32.ToBase32String(Guid.NewGuid(), false).Left(8)}.{(isCompressed ? "csvz" : "csv")}");
				if (!File.Exists(fileName)) {
					return fileName;
				}
			}
			throw new Exception("Cannot generate a unique temp file name");
		}

		/// <summary>
		/// assumes you're trying to clone a non temporary file to make an instance owned by the recording.
		/// </summary>
		public RecordingFile CopyAsTemp() {
			if (this == null) return null;
			// A file that is already temporary is returned as is, so the caller shares this
			// instance rather than getting a copy.
			if (this.IsTemp) {
				return this;
			}
			Exception lastError = null;
			int attempts = 0;
			for (; attempts < TEMP_FILE_CREATE_ATTEMPTS; attempts++) {
				try {
					var targetFileName = GetTempFileName(this.IsCompressed);
					// File.Copy does not overwrite, so a clash with an existing target throws and
					// leads to another try with a new name.
					File.Copy(this.FilePath, targetFileName);
					return new RecordingFile(targetFileName, this.Length, true, this.IsCompressed);
				} catch (Exception err) {
					PathUtils.FailedTempFolder("RecordingFiles");
					lastError = err;
				}
			}
			throw new Exception($"Failed to create temp file (for writing) after {attempts} attempts", lastError);
		}

		/// <summary>
		/// copies the file to a permanent path; returns itself if the path is unchanged
		/// </summary>
		public RecordingFile CopyAsPermanent(string filePath, bool appendExtension) {
			if (this == null) return null;
			// Compressed permanent files get ".zip" here, while compressed temp files use ".csvz".
			if(appendExtension)
				filePath += this.IsCompressed ? ".zip":".csv"; 
			// A plain string comparison decides whether the path is unchanged.
			if (filePath == this.FilePath) {
				return this;
			}
			// Copy throws if filePath already exists. The new object is permanent and keeps the
			// source length.
			File.Copy(this.FilePath, filePath);
			return new RecordingFile(filePath, this.Length, false, this.IsCompressed);
		}

	}
}
