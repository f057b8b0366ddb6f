/*
 * Groups the functions parsed from one script plan. Source is set after construction, and
 * enumerating the script walks LanguageElements in the order they were added.
 */
using System.Collections;

namespace Alrerel.Common
{
	/// <summary>
	/// Summary description for MCMScript.
	/// </summary>
	public class MCMScript : MCMLanguageElement, IEnumerable
	{
		private ArrayList languageElements;
		private string source;

		public MCMScript(string name, string displayName, MCMFile mcmFile) 
			: base(name, displayName, ElementType.Script, mcmFile)
		{
			this.languageElements = new ArrayList();
		}

		public ArrayList LanguageElements
		{
			get
			{
				return languageElements;
			}
		}

		public string Source
		{
			get
			{
				return source;
			}

			set
			{
				source = value;
			}
		}

		public void AddLanguageElement(MCMLanguageElement element)
		{
			this.languageElements.Add(element);
		}

		public IEnumerator GetEnumerator()
		{
			return languageElements.GetEnumerator();
		}
	}
}
