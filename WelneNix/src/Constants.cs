/*
 * Shared literal values: the default dashboard refresh rate, the key names used for session
 * entries, the error query parameter and app settings, and the texts shown on the error page.
 */
namespace WelneNix
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// Seconds; used both as the initial session refresh rate and as the fallback when the
		/// session holds none.
		/// </summary>
		public const string REFRESH_RATE_VALUE = "10";

		public Constants()
		{
		}

		public class Tokens
		{
			public const string REFRESH_RATE = "refreshRate";
			public const string ERROR_MESSAGE = "error";
			public const string CONNECTION_STRING = "ConnectionString";
			public const string SHOW_DETAIL = "showDetail";
			public const string HOME_URL = "HomeURL";
		}

		public class Errors
		{
			/// <summary>
			/// The two values listed match the entries offered in the DashboardHeader log level
			/// list.
			/// </summary>
			public const string INVALID_CALL_LOG_TYPE = "The current call log type configured for the selected application is invalid.  Please update the configuration.call_log_type field to one of the following values: session_level or session_turn_level";
			public const string NO_CALL_LOG_DSN = "Unable to determine the log level for the selected application.";
			public const string UNEXPECTED_ERROR = "An unexpected error was encountered processing your request:\r\n";
			public const string NO_CALL_STATS = "The system was unable to retrieve the call log statistics.  This error is unexpected.  Please contact the system administrator.";
			public const string NO_SESSIONS = "The system was unable to retrieve active sessions from the sessions database.  This error is unexpected.  Please contact the system administrator.";
		}
	}
}
