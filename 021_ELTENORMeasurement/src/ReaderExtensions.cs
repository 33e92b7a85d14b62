using System.IO;

namespace ELTENOR.Measurement
{
	internal static class ReaderExtensions
	{
		/// <summary>
		/// Skips blank lines and returns the next non-blank one, or null when the stream ends
		/// first.
		/// </summary>
		public static string ReadContentLine( this StreamReader reader )
		{
			// Helper function to terminate and return content line

			do
			{
				string content = reader.ReadLine();
				if( !string.IsNullOrWhiteSpace( content ) )
				{
					return content;
				}
			} while( !reader.EndOfStream );

			return null;
		}

		/// <summary>
		/// TextReader has no EndOfStream, so a null from ReadLine ends the loop; blank lines are
		/// skipped.
		/// </summary>
		public static string ReadContentLine( this TextReader reader )
		{
			// Helper function to terminate and return content line

			string content;

			do
			{
				content = reader.ReadLine();
			} while( content != null && string.IsNullOrWhiteSpace( content ) );

			return content;
		}
	}
}
