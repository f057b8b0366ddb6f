/*
 * Holds a function's source text, fixed at construction, and an ordered list of the elements found
 * in its body, which the parser appends in source order. AddLanguageElement stores whatever it is
 * given, null included, since ArrayList accepts null.
 */
using System.Collections;

namespace Alrerel.Common
{
	/// <summary>
	/// Summary description for MCMFunction.
	/// </summary>
	public class MCMFunction : MCMLanguageElement
	{
		private ArrayList languageElements;
		private string source;

		public MCMFunction(string name, string displayName, string source, MCMFile mcmFile) 
			: base(name, displayName, ElementType.Function, mcmFile)
		{
			this.languageElements = new ArrayList();
			this.source = source;
		}
	
		internal MCMFunction(string name, string displayName, string source, MCMFile mcmFile, int id) 
			: base(name, displayName, ElementType.Function, mcmFile, id)
		{
			this.languageElements = new ArrayList();
			this.source = source;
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
		}

		public void AddLanguageElement(MCMLanguageElement element)
		{
			this.languageElements.Add(element);
		}
	}
}
