/*
 * Holds a font description (family, pixel height and style switches) and packs the style switches
 * into one integer bit mask. The constructors differ only in which switches they take, and every
 * switch a constructor does not take starts false.
 */
namespace GUI
{
	public class GL_Font
	{
		public string family;
		public int height;
		public bool bold;
		public bool italic;
		public bool underline;
		public bool strikeout;
		public bool draftQuality;

		public GL_Font(string family, int height, bool bold, bool italic, bool underline, bool strikeout)
		{ 
			this.family = family;
			this.height = height;
			this.bold = bold;
			this.italic = italic;
			this.underline = underline;
			this.strikeout = strikeout;
			this.draftQuality = false;
		}

		public GL_Font(string family, int height, bool bold)
		{
			this.family = family;
			this.height = height;
			this.bold = bold;
			this.italic = false;
			this.underline = false;
			this.strikeout = false;
			this.draftQuality = false;
		}

		public GL_Font(string family, int height, bool bold, bool draftQuality)
		{ 
			this.family = family;
			this.height = height;
			this.bold = bold;
			this.italic = false;
			this.underline = false;
			this.strikeout = false;
			this.draftQuality = draftQuality;
		}

		public GL_Font(string family, int height)
		{ 
			this.family = family;
			this.height = height;
			this.bold = false;
			this.italic = false;
			this.underline = false;
			this.strikeout = false;
			this.draftQuality = false;
		}

		/// <summary>
		/// Each switch adds its own power of two, so the result is a bit mask. For example, bold
		/// plus underline gives 1 + 4 = 5, and all five switches set give 31.
		/// </summary>
		internal int getFontFlags() 
		{
			int flags = 0;

			if(bold) flags += 1;
			if(italic) flags += 2;
			if(underline) flags += 4;
			if(strikeout) flags += 8;
			if(draftQuality) flags += 16;

			return flags;
		}

	}

}
