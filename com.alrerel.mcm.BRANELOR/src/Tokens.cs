/*
 * Splits a trimmed string into tokens from a starting position. Text between separators is a
 * token, each non-blank separator is its own one-character token, and spaces and tabs are skipped.
 */
using System;

namespace com.alrerel.mcm.BRANELOR
{
	public class Tokens
	{
		private string buffer;
		private int position;
        private char[] separators;
        private string token;

		public Tokens(string buffer, int position, char[] separators)
		{
			this.buffer = buffer.Trim();
			this.position = position;
			this.separators = separators;
		}

		/// <summary>
		/// With separators ' ' and '=', "a = b" yields "a", "=", "b" and then "". At the end,
		/// position equals the length, so IndexOfAny gives -1 and the token is empty.
		/// </summary>
		public string GetToken()
		{
			bool    change = false;
			char    chr;

			do
			{
				change = false;
				if (0 == buffer.Length)
					return "";
				int index = position;
				int nextsep = buffer.IndexOfAny(separators, index);
				if (index == nextsep)
				{
					chr = buffer[nextsep];
					if (chr == ' ' || chr == '\t')
						change = true;
					else
						token = buffer.Substring(nextsep, 1);
					position = nextsep + 1;
				}
				else if (nextsep == -1)
					{
					token = buffer.Substring(index, (buffer.Length - index));
					position = buffer.Length;
					}
				else
				{
					token = buffer.Substring(index, (nextsep - index));
					chr = buffer[nextsep];
					if (chr == ' ' || chr == '\t')
						position = nextsep + 1;
					else
						position = nextsep;
				}
			} while (change);
			return token;
		}
	}

}
