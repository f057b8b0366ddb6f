/*
 * Represents a dialog with exactly two prompt slots, whose DialogType comes from the name prefix,
 * compared case-sensitively: "tell(" gives Tell, "record(" gives Record, and anything else gives
 * AskFor.
 */
using System;

namespace Alrerel.Common
{
	/// <summary>
	/// Summary description for MCMDialog.
	/// </summary>
	public class MCMDialog : MCMLanguageElement
	{
		private MCMPrompt[] prompts;
		private DialogType dialogType;

		public MCMDialog(string name, string displayName, MCMFile mcmFile) 
			: base(name, displayName, ElementType.Dialog, mcmFile)
		{
			this.prompts = new MCMPrompt[2];
			this.prompts[0] = new MCMPrompt("prompt1", "prompt1", mcmFile, false);
			this.prompts[1] = new MCMPrompt("prompt2", "prompt2", mcmFile, false);
			this.dialogType = GetDialogType(name);
		}

		/// <summary>
		/// Leaves both prompt slots null; Clone fills them right after construction.
		/// </summary>
		internal MCMDialog(string name, string displayName, MCMFile mcmFile, int id) 
			: base(name, displayName, ElementType.Dialog, mcmFile, id)
		{
			this.prompts = new MCMPrompt[2];
			this.dialogType = GetDialogType(name);
		}
	
		public DialogType DialogType
		{
			get
			{
				return dialogType;
			}
		}

		/// <summary>
		/// Returns the live array, so callers such as the parser replace prompts by writing into
		/// its slots.
		/// </summary>
		public MCMPrompt[] Prompts
		{
			get
			{
				return prompts;
			}
		}

		public MCMDialog Clone()
		{
			MCMDialog dialog = new MCMDialog(this.name, this.displayName, this.mcmFile, id);
			dialog.prompts[0] = this.prompts[0].Clone();
			dialog.prompts[1] = this.prompts[1].Clone();

			return dialog;
		}

		private DialogType GetDialogType(string name)
		{
			if (name.IndexOf("tell(") == 0)
				return DialogType.Tell;
			else if (name.IndexOf("record(") == 0)
				return DialogType.Record;
			else
				return DialogType.AskFor;
		}
	}
}
