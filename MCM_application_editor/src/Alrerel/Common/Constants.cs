/*
 * Holds configuration key names and the extension that delta files use on disk.
 */
namespace Alrerel.Common
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	public class Constants
	{
		public const string MCM_AUDIO_ROOT = "MCMAudioRoot";
		public const string DELTA_FILE_EXTENSION = "delta";
		public const string EDITOR_TEMP_WAV_FOLDER = "EditorTempWavFolder";

		public Constants()
		{
		}
	}
}
