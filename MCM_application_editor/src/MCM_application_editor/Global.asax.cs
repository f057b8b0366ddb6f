/*
 * Holds the string keys the editor uses for configuration settings, session entries, query string
 * parameters and view state, along with two enumerations and the ASP.NET application class. The
 * keys are only names. UploadWavFile passes EDITOR_TEMP_WAV_FOLDER to AppSettings and stores the
 * selected dialog or variable in session under SELECTED_DIALOG or SELECTED_VARIABLE. Every event
 * handler in Global is empty, so the application and session lifetime events add no behaviour of
 * their own.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;


namespace MCM_application_editor
{
	/// <summary>
	/// Each value must match the key used in the configuration file or by the pages that store and
	/// read under it, because renaming a value changes which entry is looked up.
	/// </summary>
	public class Constants
	{
		//
		// Constants used in the configuration file
		//
		public const string MCM_LINKED_APP_PRODUCTION_ROOT = "MCMLinkedProductionApplicationRoot";
		public const string MCM_LINKED_APP_DEVELOPMENT_ROOT = "MCMLinkedDevelopmentApplicationRoot";
		public const string EDITOR_TEMP_WAV_FOLDER = "EditorTempWavFolder";
		public const string EDITOR_DELTA_FOLDER = "EditorDeltaFileFolder";
		public const string USER_LOG_CONNECTION_STRING = "UserLogConnectionString";
		public const string ALLOW_MULTPLE_USERS = "AllowMultipleUsers";
		public const string PHONE_RECORDING_URI = "PhoneRecordingURI";
		public const string PHONE_RECORDING_GATEWAY = "PhoneRecordingGateway";
		public const string PHONE_RECORDING_TIMEOUT = "PhoneRecordingTimeout";
		
		#region Tokens
		/// <summary>
		/// The query string names are also typed as literals in UploadWavFile, so changing
		/// TEXT_PART_ID, PROMPT_TYPE or ELEMENT_TYPE here alone does not change what that page
		/// reads.
		/// </summary>
		public class Tokens
		{
			// Session variables
			public const string MAIN_MP_INDEX = "MainSelectedMultiPageIndex";
			public const string SELECTED_DIALOG = "SelectedDialog";
			public const string SELECTED_VARIABLE = "SelectedVariable";

			// Query string tokens
			public const string TEXT_PART_ID = "TextPartId";
			public const string PROMPT_TYPE = "PromptType";
			public const string ELEMENT_TYPE = "ElementType";

			// Treeview variables
			public const string LINKER_ERROR_LIST = "LinkerErrorList";
			public const string MCM_FILE_ID = "McmFileId";
			public const string SHOW_HIDE_FUNCTIONS_STATE = "ShowInternalFunctions";
			/// <summary>
			/// Used as a view state key rather than a session key; UploadWavFile keeps the path of
			/// a clashing audio file under it between the upload postback and the yes/no click.
			/// </summary>
			public const string EXISTING_WAV_FILE = "ExistingWavFile";
		}
		#endregion

	}
	
	#region Enumerations
	public enum LinkedFileLocation{Production, Development};
	
	internal enum CallStatusType
	{
		NotInitiated, Initiated, Error, Success, Unknown
	}
	#endregion

	public class Global : System.Web.HttpApplication
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Only builds the designer container; ASP.NET binds the Application_ and Session_ handlers
		/// below by their names, so they are called even though they do nothing.
		/// </summary>
		public Global()
		{
			InitializeComponent();
		}	
		
		protected void Application_Start(Object sender, EventArgs e)
		{
	
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{

		}
			
		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
