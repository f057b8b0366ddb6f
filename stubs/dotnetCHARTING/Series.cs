// Stand-in for dotnetCHARTING: only the members MCM_reports (008) calls.
using System.Collections.Generic;

namespace dotnetCHARTING
{
	/// <summary>A named group of elements; DefaultElement.Color fills elements without their own colour.</summary>
	public class Series
	{
		public string Name { get; set; }
		public ElementCollection Elements { get; } = new ElementCollection();
		public Element DefaultElement { get; } = new Element();
	}

	public class SeriesCollection : List<Series>
	{
		public void Add(SeriesCollection c)
		{
			AddRange(c);
		}
	}
}
