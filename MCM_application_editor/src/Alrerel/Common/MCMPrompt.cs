/*
 * Holds one prompt as an ordered list of say text parts plus a say-variable flag. Parts are only
 * appended, so they keep the order added, and Clone builds a copy with the same id.
 */
using System;
using System.Collections;

namespace Alrerel.Common
{
	/// <summary>
	/// Summary description for MCMPrompt.
	/// </summary>
	public class MCMPrompt : MCMLanguageElement
	{
		private bool hasSayVariable;
		/// <summary>
		/// Order matters: the parser gives the n-th text or punctuation part the n-th wav file.
		/// </summary>
		private ArrayList sayTextParts;

		public MCMPrompt(string name, string displayName, MCMFile mcmFile, bool hasSayVariable) 
			: base(name, displayName, ElementType.Prompt, mcmFile)
		{
			this.sayTextParts = new ArrayList();
			this.hasSayVariable = hasSayVariable;
		}

		/// <summary>
		/// Passes the given id to the base; Clone uses this so a copy carries the source prompt's
		/// id.
		/// </summary>
		internal MCMPrompt(string name, string displayName, MCMFile mcmFile, int id, bool hasSayVariable) :
			base(name, displayName, ElementType.Prompt, mcmFile, id)
		{
			this.hasSayVariable = hasSayVariable;
			this.sayTextParts = new ArrayList();
		}

		/// <summary>
		/// The setter swaps in the caller's list itself, so later changes through either reference
		/// are shared.
		/// </summary>
		public ArrayList SayTextParts
		{
			get
			{
				return sayTextParts;
			}
			set
			{
				sayTextParts = value;
			}
		}

		public bool HasSayVariable
		{
			get
			{
				return hasSayVariable;
			}

			set
			{
				hasSayVariable = value;
			}
		}



		public void AddSayTextPart(TextPart part)
		{
			sayTextParts.Add(part);
		}

		/// <summary>
		/// Changes only the names, not the parts or flag; the parser uses it to name placeholder
		/// prompt slots.
		/// </summary>
		public void SetPromptName(string name, string displayName)
		{
			this.name = name;
			this.displayName = displayName;
		}

		/// <summary>
		/// Text parts are copied one by one, so edits to the clone leave this prompt alone.
		/// HasSayVariable is always reset to false.
		/// </summary>
		public MCMPrompt Clone()
		{
			MCMPrompt prompt = new MCMPrompt(this.name, this.displayName, this.mcmFile, id, false);
			foreach (TextPart part in this.sayTextParts)
			{
				prompt.AddSayTextPart(new TextPart(part.Name, part.Text, part.WavFile, part.Type));
			}

			return prompt;
		}
	}
}
