// Stand-in for dotnetCHARTING: only the members MCM_reports (008) calls.
using System.Collections.Generic;
using System.Drawing;

namespace dotnetCHARTING
{
	/// <summary>One bar or slice: a name, a value and an optional colour.</summary>
	public class Element
	{
		public string Name;
		public double YValue;
		public Color Color { get; set; }

		public Element() {}

		public Element(string name, double yValue)
		{
			Name = name;
			YValue = yValue;
		}
	}

	public class ElementCollection : List<Element> {}
}
