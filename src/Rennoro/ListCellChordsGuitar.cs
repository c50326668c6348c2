/*
 * Draws one cell of a chord list: a filled background rectangle, the chord name on a text panel
 * near the bottom, and, when the chord has table data, a diagram frame with markers placed on a
 * grid. Both public entry points, drawItem and highlightItem, go through one private drawItem that
 * differs only by a highlight flag, which picks colors, font size and panel frames. The diagram
 * data comes from a static 576-entry table, indexed as rootIdx * 48 + chordIdx. Two panels are
 * static and shared by every instance. drawItem also resets offsetX and offsetY on each call
 * before the spot helpers read them.
 */
using System;

namespace Rennoro
{
	/// <summary>
	/// List cell renderer built on GUI.GUIListCellChords. The base constructor receives the
	/// controller, and the inherited controller field supplies the graphics object used for every
	/// draw call. The two overrides differ only in the highlight flag they pass to the private
	/// drawItem.
	/// </summary>
	class ListCellChordsGuitar : GUI.GUIListCellChords
	{
		/// <summary>
		/// Horizontal spacing in pixels between neighboring marker columns. getSpotPosX multiplies
		/// the column index by it, so column 5 sits 5 * 17 = 85 pixels to the right of column 0.
		/// </summary>
		private int cellWidth  = 17;
		/// <summary>
		/// Vertical spacing between marker rows. getSpotPosY multiplies the row by it and centers a
		/// spot inside the 28-pixel band, adding (28 - 12) / 2 = 8.
		/// </summary>
		private int cellHeight = 28;
		/// <summary>
		/// Left edge of the diagram frame, measured from the start of the cell. drawItem replaces
		/// this starting value on every diagram draw before any marker is placed, and getSpotPosX
		/// reads it.
		/// </summary>
		private int offsetX    = 6;
		/// <summary>
		/// Top of the marker grid. drawItem sets it to the frame's top plus 3, which is 2 * 15 + 3
		/// = 33 with the current hBorder, before getSpotPosY reads it.
		/// </summary>
		private int offsetY    = 20;
		/// <summary>
		/// Side length of a marker image, used only to center it. It is halved to 6 horizontally so
		/// a spot straddles its column line, and vertically it leaves (28 - 12) / 2 = 8 pixels
		/// above the spot inside a row.
		/// </summary>
		private int spotSize   = 12;
		/// <summary>
		/// Vertical margin. The text panel ends 15 pixels above the cell bottom, and the diagram
		/// frame starts at twice this value, 30 pixels below the cell top.
		/// </summary>
		private int hBorder    = 15;

		/// <summary>
		/// Bounds the loop over pressPoints. Each non-null pressPoints array in the table must have
		/// at least six entries, or the loop throws IndexOutOfRangeException.
		/// </summary>
		private const int PRESS_POINT_COUNT = 6;
		/// <summary>
		/// Bounds the loop over stringsStatus, with the same requirement of at least six entries
		/// per array.
		/// </summary>
		private const int STRING_STATUS_COUNT = 6;
		/// <summary>
		/// stringsStatus value that draws spot frame 3 in the band above the first grid row.
		/// </summary>
		private const short FREE_STRING = 0;
		/// <summary>
		/// stringsStatus value that draws spot frame 2 in that same band. Values other than this
		/// one and FREE_STRING, apart from -1, draw nothing.
		/// </summary>
		private const short MUTE_STRING = 1;

		/// <summary>
		/// Fill color of the cell rectangle when the cell is not highlighted. It is also the
		/// background of the "fr." label, so that label blends with the cell.
		/// </summary>
		private uint  backColor;
		/// <summary>
		/// Color of the chord name text in a normal cell.
		/// </summary>
		private uint  foreColor;		
		/// <summary>
		/// Highlighted counterpart of backColor, used for both the cell rectangle and the "fr."
		/// label background.
		/// </summary>
		private uint  backColorHl;
		/// <summary>
		/// Chord name text color in a highlighted cell.
		/// </summary>
		private uint  foreColorHl;	
		/// <summary>
		/// Text background color passed with the chord name in a normal cell.
		/// </summary>
		private uint  backColorText;
		/// <summary>
		/// Text background color passed with the chord name in a highlighted cell.
		/// </summary>
		private uint  backColorTextHl;	
		/// <summary>
		/// Per-instance marker image source supplied by the caller. drawItem uses its frame 0 or 1
		/// for pressed points (normal or highlighted), frame 2 for MUTE_STRING and frame 3 for
		/// FREE_STRING, so it is asked for frames 0 through 3.
		/// </summary>
		private GUI.GUIPanel spotPanel;
		/// <summary>
		/// Shared by all instances. Only the first constructor call creates it, using that call's
		/// controller. drawItem picks frame 0 or 1 from it per chord and uses its current width to
		/// center it.
		/// </summary>
		static private GUI.GUIPanel guitarFrame = null;
		/// <summary>
		/// Shared arc image source, created once like guitarFrame. Its frame is chosen from the
		/// arc's column span, and the table's arcs ask for frames 0 through 4.
		/// </summary>
		static private GUI.GUIPanel arcPanel = null;
		/// <summary>
		/// Per-instance panel behind the chord name. Its current width and height decide where the
		/// text panel and the text sit, and frames 0 and 1 select its normal or highlighted look.
		/// </summary>
		private GUI.GUIPanel bkgPanelText;
		
		/// <summary>
		/// Stores the colors and the two caller-supplied panels, and creates the static panels if
		/// they do not exist yet. A null pict or textPanel is not checked here; it only surfaces
		/// when drawItem calls getID, getCurW or getCurH on it.
		/// </summary>
		public ListCellChordsGuitar (GUI.GUIController gCrtl, GUI.GUIPanel pict, GUI.GUIPanel textPanel) : base (gCrtl)
		{
			// The six colors are fixed here per instance, and drawItem picks between each normal
			// and highlighted pair.
			backColor  = 0xD9DADC;
			backColorHl = 0x60C6ED;
			foreColor  = 0x005CC3;
			foreColorHl  = 0xFFFFFF;
			backColorText = 0xFFFFFF;
			backColorTextHl = 0x762B86;
			// Both panels are kept by reference and read on every draw, so their current size at
			// draw time decides the layout.
			spotPanel  = pict;
			bkgPanelText = textPanel;

			// The null check means the shared frame panel is built once per process. Later
			// instances skip it even when they pass a different controller.
			if (guitarFrame == null) 
			{
				guitarFrame = new GUI.GUIPanel (gCrtl);
				// The file pattern and numeric arguments go unchanged to GUIPanel.init. drawItem
				// later relies on this panel for frames 0 and 1, an ID and a current width.
				guitarFrame.init ("chord_guitar_frame_?.png",  1024, 500, 0, 86, 115, 2, false, 0);
			}

			// Same once-only creation for the shared arc panel.
			if (arcPanel == null) 
			{
				arcPanel = new GUI.GUIPanel (gCrtl);
				// drawItem selects this panel's frame as the arc's end column minus its start
				// column minus one. That gives 0 for adjacent columns and 4 for columns 0 to 5.
				arcPanel.init ("chord_arc_?.png",  1024, 700, 0, 85, 13, 5, true, 0);
			}
		}

		/// <summary>
		/// Draws one full cell at horizontal offset pos on destId, w wide and h high, with cell y
		/// starting at 0. First it draws the background and chord name, then looks up the diagram
		/// entry. It returns early, leaving only the text part, when the index is out of range or
		/// the entry is a placeholder. Otherwise it draws the frame, the optional "fr." label, the
		/// pressed spots, the markers above the grid and the arc, in that order.
		/// </summary>
		private void drawItem (object item, int pos, int w, int h, uint destId, int index, bool highlight)
		{
			// item must be a ChordParser.ChordStruct. Any other object type makes the cast throw
			// InvalidCastException before anything is drawn.
			ChordParser.ChordStruct ch = (ChordParser.ChordStruct)item;
			// Frame 1 of guitarFrame is the default. Only entries with a positive fr and a
			// non-negative rootIdx switch to frame 0.
			int gFrame = 1;
			// Placeholder value that is overwritten once the table index is computed.
			int gIndex = -1;

			// Rectangle covering the whole cell, from (pos, 0) with size w by h.
			GUI.RectParam rcDstBkg = new GUI.RectParam (); 
			rcDstBkg.x = pos; rcDstBkg.y = 0; rcDstBkg.w = w; rcDstBkg.h = h;
			// The highlight flag picks the fill, so a highlighted cell uses backColorHl everywhere
			// it draws a cell-colored background.
			rcDstBkg.color = highlight ? backColorHl : backColor;
			
			// Picture of the text background panel, placed inside the same cell.
			GUI.PictParam pictBkg = new GUI.PictParam ();
			pictBkg.srcID       = (int)bkgPanelText.getID ();
			// Centers the panel horizontally. For w = 200 and a panel 160 wide, x = pos + (200 -
			// 160) / 2 = pos + 20.
			pictBkg.x 	        = pos + (w - bkgPanelText.getCurW ()) / 2;
			// Places the panel's bottom hBorder pixels above the cell bottom. For h = 300 and a
			// panel 50 high, y = 300 - 50 - 15 = 235.
			pictBkg.y 	        = h - bkgPanelText.getCurH () - hBorder;
			// Frame 1 of the text panel for highlighted cells, frame 0 otherwise.
			pictBkg.srcFrame    = highlight ? (int)1 : (int)0;

			// Font size: 28 when highlighted, 23 otherwise. The next line uses this number as the
			// text height for centering.
			int ft = highlight ? 28 : 23;
			// Centers the text vertically within the panel. With the panel at y 235 and 50 high, a
			// highlighted cell gets 235 + (50 - 28) / 2 = 246. Integer division drops any odd
			// pixel.
			int ytw = pictBkg.y + (bkgPanelText.getCurH () - ft) / 2;

			// Chord name text, drawn together with the rectangle and panel picture in one call
			// below.
			GUI.TextParam txchord = new GUI.TextParam ();
			// A new font object is built on every draw, with the size chosen above.
			txchord.font = new GUI.GL_Font ("TitilliumMaps26L-750wt", ft);
			// x comes from GraphicLib for alignment mode 6 across the cell width w. It matches the
			// align value set two lines below.
			txchord.x    = pos + GUI.GraphicLib.getTextPosByAlign (6, w, 0);
			txchord.y    = ytw;
			// Limits the text to the width of the text background panel.
			txchord.wMax = bkgPanelText.getCurW ();
			// Setup.internChordMode equal to 0 selects ch.itaText. Any other value selects
			// ch.normalizedText.
			txchord.txt  = Setup.internChordMode == 0 ? ch.itaText : ch.normalizedText;
			txchord.align = 6; 
			// Text and text-background colors switch together with the highlight flag.
			txchord.txtCol = highlight ? foreColorHl : foreColor;
			txchord.bkgCol = highlight ? backColorTextHl : backColorText;

			// Sends the chord text, the cell rectangle and the panel picture to the graphics layer
			// in one call. Because this comes before the table lookup, every cell gets its
			// background and label even when no diagram can be drawn.
			controller.graphic.drawTextRefillRect (destId, txchord, rcDstBkg, pictBkg); 

			// Each root owns a block of 48 consecutive entries, and the 576-entry table holds 12
			// such blocks. For example, rootIdx 2 with chordIdx 5 gives 2 * 48 + 5 = 101, the
			// "DM7" entry.
			gIndex = ch.rootIdx * 48 + ch.chordIdx; 
            // Any index outside 0 to 575, such as -43 from rootIdx -1 and chordIdx 5, stops here,
            // leaving only the background and text.
            if (gIndex < 0 || gIndex >= guitarDrawData.Length)
                return;

			// Placeholder entries have null arrays, so the cell keeps its text and shows no
			// diagram.
			if (guitarDrawData [gIndex].pressPoints == null)
				return;
			// Example: entry 48 ("C#") has fr 4, so it gets frame 0 and a "4 fr." label. Entry 0
			// ("C") has fr 0, so it keeps frame 1 and gets no label.
			if (ch.rootIdx > -1 && guitarDrawData [gIndex].fr > 0)
				gFrame = 0;

			// Picture of the diagram frame from the shared guitarFrame panel.
			GUI.PictParam pict = new GUI.PictParam ();
			pict.srcID       = (int)guitarFrame.getID ();
			// Centered horizontally like the text panel: w = 200 with a frame 120 wide gives x =
			// pos + 40.
			pict.x 	         = pos + (w - guitarFrame.getCurW ()) / 2;
			// The frame's top sits 2 * hBorder = 30 pixels below the cell top.
			pict.y 	         = hBorder * 2;
			pict.srcFrame    = gFrame;
			
			// The frame is drawn first. Every marker below is positioned relative to where it
			// sits.
			controller.graphic.drawPictRect (destId, pict);
			// Both offsets must be set before any drawSpotOnGuitar call, because getSpotPosX and
			// getSpotPosY read them. With the example above, offsetX becomes 40 and offsetY
			// becomes 30 + 3 = 33. As instance fields they keep the last drawn cell's values
			// between calls.
			offsetX = pict.x - pos;
			offsetY = pict.y + 3;

			// gIndex has already been checked against 0 to 575 above, so the rest of the diagram
			// drawing runs whenever execution reaches this point.
			if (gIndex > -1) 
			{
				// fr is read from the entry, not from the chord item.
				int fr = guitarDrawData [gIndex].fr;
				// Zero, the value in most entries, draws no label.
				if (fr > 0)
				{
					// Width of the label area at the cell's right edge.
					int wb = 50;
					GUI.TextParam frNum = new GUI.TextParam ();
					frNum.font = new GUI.GL_Font ("TitilliumMaps26L-250wt", 22);
					// The label occupies the rightmost 50 pixels of the cell, starting at pos + w
					// - 50.
					frNum.x = pos + w - wb;
					// The label shares its y with the top of the marker grid, 33 in the running
					// example.
					frNum.y = offsetY;
					frNum.wMax = wb;
					// For fr = 3 this produces "3 fr.".
					frNum.txt  = String.Format ("{0} fr.", fr);
					// Alignment code 0 and text color 0 are passed to the graphics layer as they
					// are.
					frNum.align = 0;
					frNum.txtCol = 0;
					// Uses the same color as the cell rectangle at the top of the method, so the
					// label's box matches the surrounding cell.
					frNum.bkgCol = highlight ? backColorHl : backColor;
					// Plain drawText, without the rectangle and picture refill used for the chord
					// name.
					controller.graphic.drawText (destId, frNum);
				}

				// Each array position is a column and its value is a row. A value of -1 means no
				// spot in that column.
				short[] pressPoints = guitarDrawData [gIndex].pressPoints;
				int i, spotDraw;
				// Walks all six columns, left to right, by index.
				for (i = 0; i < PRESS_POINT_COUNT; i++)
				{
					// Example: entry 0 ("C") {-1, 2, 1, -1, 0, -1} draws three spots: column 1 row
					// 2, column 2 row 1 and column 4 row 0.
					if (pressPoints [i] > -1)
					{
						// Spot frame 1 when highlighted, 0 otherwise.
						spotDraw = highlight ? (int)1 : (int)0;
						// Zero offsets leave the spot centered on its column line and inside its
						// row. With offsetX 40, column 2 and row 1, x = pos + 40 + 34 - 6 = pos +
						// 68 and y = 33 + 28 + 8 = 69.
						drawSpotOnGuitar (destId, (int)spotPanel.getID (), pos, i, pressPoints [i], spotDraw, 0, 0);
					}
				}

				// One status per column, drawn in the row above the grid.
				short[] strings = guitarDrawData [gIndex].stringsStatus;
				int j;
				// Walks the same six columns as the pressPoints loop.
				for (j = 0; j < STRING_STATUS_COUNT; j++)
				{
					// -1 leaves the column without a marker.
					if (strings [j] > -1)
					{
						// Row -1 puts the marker at y = 33 - 28 + 8 = 13, so a 12-pixel marker
						// ends at 25, above the frame's top at 30. Example: entry 0 {1, -1, -1, 0,
						// -1, 0} draws FREE_STRING markers in columns 3 and 5.
						if (strings [j] == FREE_STRING)
							drawSpotOnGuitar (destId, (int)spotPanel.getID (), pos, j, -1, 3, 0, 0);
						// In that same entry, column 0 holds 1 and gets the frame 2 marker. Both
						// tests are plain ifs, and since the values differ, at most one of them
						// fires for a column.
						if (strings [j] == MUTE_STRING)
							drawSpotOnGuitar (destId, (int)spotPanel.getID (), pos, j, -1, 2, 0, 0);
					}
				}

				// Copied out of the table entry. GuitarArc is a struct, so this is a copy of the
				// entry's arc.
				GuitarArc arc = guitarDrawData [gIndex].arc;
				// position -1 means no arc. The placeholders' (0, 0, 0) arcs never reach this
				// test, because their null pressPoints return earlier.
				if (arc.position > -1)
				{
					// Frame index from the column span. (0, 1, 5) gives 5 - 1 - 1 = 3, (1, 1, 2)
					// gives 0, and (0, 0, 5) gives 4.
					int wa = arc.endString - arc.startString - 1;
					// Anchored at the start column and the arc's row, shifted 5 pixels right and
					// 15 up. For (0, 1, 5) with offsetX 40: x = pos + 40 + 17 - 6 + 5 = pos + 56
					// and y = 33 + 0 + 8 - 15 = 26.
					drawSpotOnGuitar (destId, (int)arcPanel.getID (), pos, arc.startString, arc.position, wa, 5, -15);
				}
			}
		}

		/// <summary>
		/// Normal draw entry point required by the base class. It renders the cell with the
		/// non-highlighted colors, font size and frames.
		/// </summary>
		public override void drawItem (object item, int pos, int w, int h, uint destId, int index)
		{
			// The index argument is passed along, but the private drawItem does not use it for
			// layout.
			drawItem (item, pos, w, h, destId, index, false);
		}
		
		/// <summary>
		/// Draws frame spotImg of panel srcId at a grid position. guitarString is the column, and
		/// stirngVal is the row, where -1 is the band above the grid. offx and offy shift the
		/// picture in pixels. It serves both the spot panel and the arc panel, and it depends on
		/// offsetX and offsetY having been set by the current drawItem call.
		/// </summary>
		private void drawSpotOnGuitar (uint destId, int srcId, int globalPos, int guitarString, int stirngVal, int spotImg, int offx, int offy)
		{
			GUI.PictParam spot = new GUI.PictParam ();
			spot.srcID       = srcId;
			// Column positions are relative to the cell, so the cell's global x is added here.
			spot.x 	         = globalPos + getSpotPosX (guitarString, offx);
			// No cell y is added, because every cell is drawn from y 0 of destId.
			spot.y 	         = getSpotPosY (stirngVal, offy);
			// Which image frame appears: 0 to 3 for spots and markers, or the span-derived index
			// for arcs.
			spot.srcFrame    = spotImg;
			
			// Each marker is a separate picture draw onto the same destination.
			controller.graphic.drawPictRect (destId, spot);
		}

		/// <summary>
		/// Returns the cell-relative x of a spot's left edge. It starts from the frame's left edge,
		/// moves val columns of 17 pixels, then steps back half a spot so the image centers on the
		/// column line. borderWidth adds a final shift, which is 5 for arcs and 0 otherwise.
		/// </summary>
		private int getSpotPosX (int val, int borderWidth)
		{
			// Example: offsetX 40, val 3, borderWidth 0 gives 40 + 51 - 6 = 85.
			int p = offsetX + val * cellWidth - spotSize / 2 + borderWidth;
			return p;
		}

		/// <summary>
		/// Returns the y of a spot's top edge. It starts at offsetY, moves val rows of 28 pixels
		/// and centers the 12-pixel spot inside its row. val -1 places it one row above the grid,
		/// and borderWidth -15 lifts arcs.
		/// </summary>
		private int getSpotPosY (int val, int borderWidth)
		{
			// Example: val 2 with offsetY 33 gives 33 + 56 + 8 = 97. val -1 gives 13.
			int p = offsetY + val * cellHeight + (cellHeight - spotSize) / 2 + borderWidth;
			return p;
		}

		/// <summary>
		/// Highlight entry point required by the base class. It draws the same layout as drawItem,
		/// with the highlighted colors, the larger 28 font and frame 1 of the text panel and spots.
		/// </summary>
		public override void highlightItem (object item, int pos, int w, int h, uint destId, int index)
		{
			// Passes the same arguments with the highlight flag set.
			drawItem (item, pos, w, h, destId, index, true);
		}

		/// <summary>
		/// One diagram entry in the table. Placeholder entries carry null name and arrays with a
		/// (0, 0, 0) arc and fr 0, which drawItem treats as having no diagram.
		/// </summary>
		private struct GuitarStruct
		{
			/// <summary>
			/// Labels the entry in the table. Drawing finds entries by position, not by this text.
			/// </summary>
			public string chordName;
			/// <summary>
			/// Six row values, one per column. -1 draws nothing, and 0 or more draws a spot in that
			/// row. It is null in placeholders.
			/// </summary>
			public short[] pressPoints;
			/// <summary>
			/// Six per-column values drawn above the grid: 0 and 1 pick marker frames 3 and 2, and
			/// -1 draws none. It is null in placeholders.
			/// </summary>
			public short[] stringsStatus;
			/// <summary>
			/// Optional arc. A position of -1 disables it.
			/// </summary>
			public GuitarArc arc;
			/// <summary>
			/// A positive value draws "N fr." at the top right and selects frame 0 of the diagram.
			/// Zero draws neither.
			/// </summary>
			public int fr;
			
			/// <summary>
			/// The arrays are stored by reference, not copied, so entries that share an array
			/// object would share its contents.
			/// </summary>
			public GuitarStruct (string name, short[] press, short[] strings, GuitarArc a, int f) 
			{ 
				chordName = name;
				pressPoints = press;
				stringsStatus = strings;
				arc = a;
				fr = f;
			}
		}

		/* Arc beginning from low string, indexed from 0 */
		private struct GuitarArc
		{
			/// <summary>
			/// Grid row of the arc, in the same row numbering as pressPoints. -1 means no arc.
			/// </summary>
			public short position;
			/// <summary>
			/// Column where the arc picture is anchored.
			/// </summary>
			public short startString;
			/// <summary>
			/// Column where the arc ends. Its distance from startString, minus one, selects the arc
			/// panel frame.
			/// </summary>
			public short endString;
			
			/// <summary>
			/// Plain field assignment, no checks. A start after the end would give a negative frame
			/// index.
			/// </summary>
			public GuitarArc (short pos, short start, short end) 
			{ 
				position = pos;
				startString = start;
				endString = end;
			}
		}

		/// <summary>
		/// Static diagram data shared by every instance, with 576 entries in twelve blocks of 48.
		/// Blocks follow the root names C, C#, D, D# up to B at indices 0, 48, 96 and onward.
		/// Within each block a given offset holds the same chord suffix, for example offset 5 is
		/// "M7" (5, 53, 101, ..., 533). Offsets 13, 14 and 29 are placeholders in every block, and
		/// other blocks have further placeholders, such as entries 153 to 155.
		/// </summary>
		static private GuitarStruct[] guitarDrawData = new GuitarStruct[]{
			/* 0 */
			new GuitarStruct ("C", new short[]{-1, 2, 1, -1, 0, -1}, new short[]{1, -1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 1 */
			new GuitarStruct ("Cm", new short[]{-1, 0, 2, 2, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 3), 
			/* 2 */
			new GuitarStruct ("C5", new short[]{-1, 0, 2, 2, -1, -1}, new short[]{1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 3 */
			new GuitarStruct ("C(b5)", new short[]{-1, -1, -1, -1, -1, 1}, new short[]{1, 1, 1, 1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 4 */
			new GuitarStruct ("C7", new short[]{-1, 2, 1, 2, 0, -1}, new short[]{1, -1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 5 */
			new GuitarStruct ("CM7", new short[]{-1, 2, 1, -1, -1, -1}, new short[]{1, -1, -1, 0, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 6 */
			new GuitarStruct ("Cm7", new short[]{-1, 0, 2, 0, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 3), 
			/* 7 */
			new GuitarStruct ("CmM7", new short[]{-1, 2, 0, -1, -1, 2}, new short[]{1, -1, -1, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 8 */
			new GuitarStruct ("C7(b5)", new short[]{-1, 0, 1, 0, 2, 3}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 9 */
			new GuitarStruct ("Cm7(b5)", new short[]{-1, 2, 0, 2, 0, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 10 */
			new GuitarStruct ("CM7(b5)", new short[]{-1, 1, 0, 2, 3, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 2), 
			/* 11 */
			new GuitarStruct ("CmM7(b5)", new short[]{-1, 0, 1, 1, 1, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 12 */
			new GuitarStruct ("C7aug", new short[]{-1, 2, 1, 2, 0, -1}, new short[]{1, -1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 13 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 14 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 15 */
			new GuitarStruct ("Cdim7", new short[]{-1, 2, 3, 1, 3, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 3, 5), 0), 
			/* 16 */
			new GuitarStruct ("C7sus4", new short[]{-1, 2, 2, 2, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 1, 3), 0), 
			/* 17 */
			new GuitarStruct ("C2", new short[]{-1, 2, -1, -1, 0, -1}, new short[]{1, -1, 0, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 18 */
			new GuitarStruct ("Csus2", new short[]{-1, 2, -1, -1, 0, 2}, new short[]{1, -1, 0, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 19 */
			new GuitarStruct ("Csus4", new short[]{-1, 2, 2, -1, 0, -1}, new short[]{1, -1, -1, 0, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 20 */
			new GuitarStruct ("C6", new short[]{-1, 2, 1, 1, 0, -1}, new short[]{1, -1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 21 */
			new GuitarStruct ("C6/9", new short[]{-1, 2, -1, 1, 2, -1}, new short[]{1, -1, 0, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 22 */
			new GuitarStruct ("Cm6", new short[]{-1, 2, 0, 1, 0, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 4), 0), 
			/* 23 */
			new GuitarStruct ("Cm6/9", new short[]{3, 1, 0, 2, -1, 0}, new short[]{-1, -1, -1, -1, 1, -1}, 
			new GuitarArc (0, 2, 5), 5), 
			/* 24 */
			new GuitarStruct ("C9", new short[]{-1, 2, 1, 2, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 25 */
			new GuitarStruct ("C7(b9)", new short[]{-1, 2, 1, 2, 1, -1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 2, 4), 0), 
			/* 26 */
			new GuitarStruct ("C7(#9)", new short[]{-1, 2, 1, 2, 3, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 27 */
			new GuitarStruct ("Cm9", new short[]{-1, 2, 0, 2, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 3, 5), 0), 
			/* 28 */
			new GuitarStruct ("Cm7(b9)", new short[]{2, 0, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 6), 
			/* 29 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 30 */
			new GuitarStruct ("CM9", new short[]{-1, 2, 1, 3, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 31 */
			new GuitarStruct ("CM7(b9)", new short[]{-1, 2, 1, 3, 1, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 2, 4), 0), 
			/* 32 */
			new GuitarStruct ("CM7(#9)", new short[]{-1, 2, 1, 3, 3, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 33 */
			new GuitarStruct ("Cadd9", new short[]{-1, 2, 1, -1, 2, -1}, new short[]{1, -1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 34 */
			new GuitarStruct ("Cmadd9", new short[]{-1, 2, 0, -1, 2, 2}, new short[]{1, -1, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 35 */
			new GuitarStruct ("C9sus4", new short[]{-1, 2, 2, 2, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 1, 5), 0), 
			/* 36 */
			new GuitarStruct ("C11", new short[]{-1, 2, 2, 2, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 1, 5), 0), 
			/* 37 */
			new GuitarStruct ("Cm11", new short[]{-1, 2, 0, 2, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 0), 
			/* 38 */
			new GuitarStruct ("CM11", new short[]{-1, 2, 1, -1, -1, 0}, new short[]{1, -1, -1, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 39 */
			new GuitarStruct ("Cadd11", new short[]{-1, 2, 1, -1, 0, 0}, new short[]{1, -1, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 40 */
			new GuitarStruct ("Cmadd11", new short[]{-1, 2, 0, -1, 0, 0}, new short[]{1, -1, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 41 */
			new GuitarStruct ("C13", new short[]{-1, 0, 2, 0, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 3), 3), 
			/* 42 */
			new GuitarStruct ("Cm13", new short[]{-1, 0, 2, 0, 1, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 3), 3), 
			/* 43 */
			new GuitarStruct ("CM13", new short[]{-1, 1, 0, 2, 3, 3}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (3, 4, 5), 2), 
			/* 44 */
			new GuitarStruct ("Cadd13", new short[]{-1, 0, 2, 2, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 4, 5), 3), 
			/* 45 */
			new GuitarStruct ("Cmadd13", new short[]{0, 2, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 8), 
			/* 46 */
			new GuitarStruct ("Caug", new short[]{-1, 2, 1, 0, 0, -1}, new short[]{1, -1, -1, -1, -1, 0}, 
			new GuitarArc (0, 3, 4), 0), 
			/* 47 */
			new GuitarStruct ("Cdim", new short[]{-1, -1, -1, 3, 2, 0}, new short[]{1, 1, 1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 2), 
			/* 48 */
			new GuitarStruct ("C#", new short[]{-1, 0, 2, 2, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (2, 2, 4), 4), 
			/* 49 */
			new GuitarStruct ("C#m", new short[]{-1, 0, 2, 2, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 4), 
			/* 50 */
			new GuitarStruct ("C#5", new short[]{-1, 0, 2, 2, -1, -1}, new short[]{1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 4), 
			/* 51 */
			new GuitarStruct ("C#(b5)", new short[]{-1, 0, 1, 2, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 4), 
			/* 52 */
			new GuitarStruct ("C#7", new short[]{-1, 3, 2, 3, 1, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 53 */
			new GuitarStruct ("C#M7", new short[]{-1, 0, 2, 1, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 4), 
			/* 54 */
			new GuitarStruct ("C#m7", new short[]{-1, 0, 2, 0, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 4), 
			/* 55 */
			new GuitarStruct ("C#mM7", new short[]{-1, 0, 2, 1, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 4), 
			/* 56 */
			new GuitarStruct ("C#7(b5)", new short[]{-1, 0, 1, 0, 2, 3}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 3), 4), 
			/* 57 */
			new GuitarStruct ("C#m7(b5)", new short[]{-1, -1, 1, 3, 1, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (1, 2, 4), 0), 
			/* 58 */
			new GuitarStruct ("C#M7(b5)", new short[]{-1, 1, 0, 2, 3, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 3), 
			/* 59 */
			new GuitarStruct ("C#mM7(b5)", new short[]{-1, 0, 1, 1, 1, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 4), 
			/* 60 */
			new GuitarStruct ("C#7aug", new short[]{-1, 3, 2, 1, -1, 0}, new short[]{1, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 61 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 62 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 63 */
			new GuitarStruct ("C#dim7", new short[]{-1, 1, 2, 0, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 3, 5), 3), 
			/* 64 */
			new GuitarStruct ("C#7sus4", new short[]{-1, 3, 3, 3, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 4, 5), 0), 
			/* 65 */
			new GuitarStruct ("C#2", new short[]{-1, 3, 0, 0, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 0), 
			/* 66 */
			new GuitarStruct ("C#sus2", new short[]{-1, 0, 2, 2, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 4), 
			/* 67 */
			new GuitarStruct ("C#sus4", new short[]{-1, 0, 2, 2, 3, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 4), 
			/* 68 */
			new GuitarStruct ("C#6", new short[]{-1, 3, 2, 2, 1, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 69 */
			new GuitarStruct ("C#6/9", new short[]{-1, 3, 0, 2, 3, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 0), 
			/* 70 */
			new GuitarStruct ("C#m6", new short[]{-1, 3, 1, 2, 1, 3}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 2, 4), 0), 
			/* 71 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 72 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 73 */
			new GuitarStruct ("C#7(b9)", new short[]{-1, 3, 2, 3, 2, 3}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 2, 4), 0), 
			/* 74 */
			new GuitarStruct ("C#7(#9)", new short[]{-1, 1, 0, 1, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 75 */
			new GuitarStruct ("C#m9", new short[]{-1, 3, 1, 3, 3, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 76 */
			new GuitarStruct ("C#m7(b9)", new short[]{2, 0, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 7), 
			/* 77 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 78 */
			new GuitarStruct ("C#M9", new short[]{-1, 1, 0, 2, 1, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 79 */
			new GuitarStruct ("C#M7(b9)", new short[]{-1, 1, 0, 2, 0, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 4), 3), 
			/* 80 */
			new GuitarStruct ("C#M7(#9)", new short[]{-1, 1, 0, 2, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 81 */
			new GuitarStruct ("C#add9", new short[]{-1, 3, 2, 0, 3, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 82 */
			new GuitarStruct ("C#madd9", new short[]{0, 2, 2, 0, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 9), 
			/* 83 */
			new GuitarStruct ("C#9sus4", new short[]{-1, 0, 0, 0, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 4), 
			/* 84 */
			new GuitarStruct ("C#11", new short[]{-1, 0, 0, 0, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 4), 
			/* 85 */
			new GuitarStruct ("C#m11", new short[]{-1, 3, 1, 3, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 2, 5), 0), 
			/* 86 */
			new GuitarStruct ("C#M11", new short[]{0, 0, 1, 1, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 9), 
			/* 87 */
			new GuitarStruct ("C#add11", new short[]{-1, 3, 2, 0, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 4, 5), 0), 
			/* 88 */
			new GuitarStruct ("C#madd11", new short[]{3, 1, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (0, 2, 3), 6), 
			/* 89 */
			new GuitarStruct ("C#13", new short[]{-1, 1, 2, 2, 1, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 90 */
			new GuitarStruct ("C#m13", new short[]{-1, 1, 1, 2, 3, 3}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 1, 2), 0), 
			/* 91 */
			new GuitarStruct ("C#M13", new short[]{-1, 3, 0, 2, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 0), 
			/* 92 */
			new GuitarStruct ("C#add13", new short[]{-1, 0, 2, 2, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 4), 
			/* 93 */
			new GuitarStruct ("C#madd13", new short[]{0, 2, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 9), 
			/* 94 */
			new GuitarStruct ("C#aug", new short[]{-1, 3, 2, 1, 1, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (1, 3, 4), 0), 
			/* 95 */
			new GuitarStruct ("C#dim", new short[]{-1, 3, 1, -1, 1, -1}, new short[]{1, -1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 96 */
			new GuitarStruct ("D", new short[]{-1, -1, -1, 1, 2, 1}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 97 */
			new GuitarStruct ("Dm", new short[]{-1, -1, -1, 1, 2, 0}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 98 */
			new GuitarStruct ("D5", new short[]{-1, -1, -1, 1, 2, -1}, new short[]{1, 1, 0, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 99 */
			new GuitarStruct ("D(b5)", new short[]{-1, 0, 2, 2, -1, -1}, new short[]{1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 4), 
			/* 100 */
			new GuitarStruct ("D7", new short[]{-1, -1, -1, 1, 0, 1}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 101 */
			new GuitarStruct ("DM7", new short[]{-1, -1, -1, 1, 1, 1}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (1, 3, 5), 0), 
			/* 102 */
			new GuitarStruct ("Dm7", new short[]{-1, -1, -1, 1, 0, 0}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (0, 4, 5), 0), 
			/* 103 */
			new GuitarStruct ("DmM7", new short[]{-1, -1, -1, 1, 1, 0}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 104 */
			new GuitarStruct ("D7(b5)", new short[]{-1, -1, -1, 0, 0, 1}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 105 */
			new GuitarStruct ("Dm7(b5)", new short[]{-1, -1, -1, 0, 0, 0}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (0, 3, 5), 0), 
			/* 106 */
			new GuitarStruct ("DM7(b5)", new short[]{-1, -1, -1, 0, 1, 1}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (1, 4, 5), 0), 
			/* 107 */
			new GuitarStruct ("DmM7(b5)", new short[]{-1, -1, -1, 0, 1, 0}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 108 */
			new GuitarStruct ("D7aug", new short[]{-1, -1, -1, 2, 0, 1}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 109 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 110 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 111 */
			new GuitarStruct ("Ddim7", new short[]{-1, -1, -1, 0, -1, 0}, new short[]{1, 1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 112 */
			new GuitarStruct ("D7sus4", new short[]{-1, -1, -1, -1, 0, 2}, new short[]{1, 1, 0, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 113 */
			new GuitarStruct ("D2", new short[]{-1, 3, 2, 0, 1, -1}, new short[]{1, -1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 2), 
			/* 114 */
			new GuitarStruct ("Dsus2", new short[]{-1, -1, -1, 1, 2, -1}, new short[]{1, 1, 0, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 115 */
			new GuitarStruct ("Dsus4", new short[]{-1, -1, -1, 1, 2, 2}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 116 */
			new GuitarStruct ("D6", new short[]{-1, -1, -1, 1, -1, 1}, new short[]{1, 1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 117 */
			new GuitarStruct ("D6/9", new short[]{-1, 3, 2, 0, -1, -1}, new short[]{1, -1, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 2), 
			/* 118 */
			new GuitarStruct ("Dm6", new short[]{-1, -1, -1, 1, -1, 0}, new short[]{1, 1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 119 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 120 */
			new GuitarStruct ("D9", new short[]{-1, -1, 3, 1, 0, -1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 121 */
			new GuitarStruct ("D7(b9)", new short[]{-1, 1, 0, 1, 0, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 4), 4), 
			/* 122 */
			new GuitarStruct ("D7(#9)", new short[]{-1, 1, 0, 1, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 4), 
			/* 123 */
			new GuitarStruct ("Dm9", new short[]{-1, 2, 0, 2, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 124 */
			new GuitarStruct ("Dm7(b9)", new short[]{2, 0, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 8), 
			/* 125 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 126 */
			new GuitarStruct ("DM9", new short[]{-1, 3, 0, 0, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 2), 
			/* 127 */
			new GuitarStruct ("DM7(b9)", new short[]{-1, 1, 0, 2, 0, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 4), 4), 
			/* 128 */
			new GuitarStruct ("DM7(#9)", new short[]{-1, 1, 0, 2, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 4), 
			/* 129 */
			new GuitarStruct ("Dadd9", new short[]{-1, -1, 3, 1, 2, -1}, new short[]{1, 1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 130 */
			new GuitarStruct ("Dmadd9", new short[]{-1, -1, 2, 1, 2, -1}, new short[]{1, 1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 131 */
			new GuitarStruct ("D9sus4", new short[]{-1, -1, -1, -1, 0, -1}, new short[]{1, 1, 0, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 132 */
			new GuitarStruct ("D11", new short[]{-1, -1, -1, -1, 0, 1}, new short[]{1, 1, 0, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 133 */
			new GuitarStruct ("Dm11", new short[]{-1, 2, 0, 2, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 3), 
			/* 134 */
			new GuitarStruct ("DM11", new short[]{-1, 3, 2, -1, 0, -1}, new short[]{1, -1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 2), 
			/* 135 */
			new GuitarStruct ("Dadd11", new short[]{-1, 3, 2, 0, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 4, 5), 2), 
			/* 136 */
			new GuitarStruct ("Dmadd11", new short[]{3, 1, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (0, 2, 3), 7), 
			/* 137 */
			new GuitarStruct ("D13", new short[]{-1, 0, 2, 0, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 3), 5), 
			/* 138 */
			new GuitarStruct ("Dm13", new short[]{-1, 2, -1, 1, -1, 0}, new short[]{1, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 139 */
			new GuitarStruct ("DM13", new short[]{-1, 3, 2, 2, 0, -1}, new short[]{1, -1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 2), 
			/* 140 */
			new GuitarStruct ("Dadd13", new short[]{-1, 0, 2, 2, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 2, 5), 5), 
			/* 141 */
			new GuitarStruct ("Dmadd13", new short[]{3, 1, 0, 0, 3, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 7), 
			/* 142 */
			new GuitarStruct ("Daug", new short[]{-1, -1, -1, 2, 2, 1}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 143 */
			new GuitarStruct ("Ddim", new short[]{-1, -1, -1, 0, 2, 0}, new short[]{1, 1, 0, -1, -1, -1}, 
			new GuitarArc (0, 3, 5), 0), 
			/* 144 */
			new GuitarStruct ("D#", new short[]{-1, -1, 0, 2, 3, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 145 */
			new GuitarStruct ("D#m", new short[]{-1, -1, 0, 2, 3, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 146 */
			new GuitarStruct ("D#5", new short[]{-1, -1, 0, 2, 3, -1}, new short[]{1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 147 */
			new GuitarStruct ("D#(b5)", new short[]{-1, -1, 0, 1, 3, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 148 */
			new GuitarStruct ("D#7", new short[]{-1, -1, 0, 2, 1, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 149 */
			new GuitarStruct ("D#M7", new short[]{-1, -1, 0, 2, 2, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (2, 3, 5), 0), 
			/* 150 */
			new GuitarStruct ("D#m7", new short[]{-1, -1, 0, 2, 1, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 151 */
			new GuitarStruct ("D#mM7", new short[]{-1, -1, 0, 2, 2, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 152 */
			new GuitarStruct ("D#7(b5)", new short[]{-1, -1, 0, 1, 1, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 153 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 154 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 155 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 156 */
			new GuitarStruct ("D#7aug", new short[]{-1, -1, 0, -1, 1, 2}, new short[]{1, 1, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 157 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 158 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 159 */
			new GuitarStruct ("D#dim7", new short[]{-1, -1, 0, 1, 0, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 160 */
			new GuitarStruct ("D#7sus4", new short[]{-1, 2, 2, 2, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 4, 5), 4), 
			/* 161 */
			new GuitarStruct ("D#2", new short[]{-1, 3, 0, 0, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 3), 
			/* 162 */
			new GuitarStruct ("D#sus2", new short[]{-1, -1, 0, 2, 3, 0}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 0), 
			/* 163 */
			new GuitarStruct ("D#sus4", new short[]{-1, -1, 0, 2, 3, 3}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (3, 4, 5), 0), 
			/* 164 */
			new GuitarStruct ("D#6", new short[]{-1, -1, 0, 2, 0, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 4), 0), 
			/* 165 */
			new GuitarStruct ("D#6/9", new short[]{-1, -1, 0, -1, 0, 0}, new short[]{1, 1, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 166 */
			new GuitarStruct ("D#m6", new short[]{-1, -1, 0, 2, 0, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 167 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 168 */
			new GuitarStruct ("D#9", new short[]{-1, -1, 0, -1, 1, 0}, new short[]{1, 1, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 169 */
			new GuitarStruct ("D#7(b9)", new short[]{-1, -1, 0, -1, 1, -1}, new short[]{1, 1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 170 */
			new GuitarStruct ("D#7(#9)", new short[]{-1, -1, 0, -1, 1, 1}, new short[]{1, 1, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 171 */
			new GuitarStruct ("D#m9", new short[]{-1, 2, 0, 2, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 4), 
			/* 172 */
			new GuitarStruct ("D#m7(b9)", new short[]{2, 0, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 9), 
			/* 173 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 174 */
			new GuitarStruct ("D#M9", new short[]{-1, -1, 0, -1, 2, 0}, new short[]{1, 1, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 175 */
			new GuitarStruct ("D#M7(b9)", new short[]{-1, -1, 0, -1, 2, -1}, new short[]{1, 1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 176 */
			new GuitarStruct ("D#M7(#9)", new short[]{-1, -1, 0, -1, 2, 1}, new short[]{1, 1, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 177 */
			new GuitarStruct ("D#add9", new short[]{-1, 3, 2, 0, 3, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 3, 5), 3), 
			/* 178 */
			new GuitarStruct ("D#madd9", new short[]{-1, 3, 1, 0, 3, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 179 */
			new GuitarStruct ("D#9sus4", new short[]{-1, -1, 0, 0, 1, 0}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 0), 
			/* 180 */
			new GuitarStruct ("D#11", new short[]{-1, -1, 0, 0, 1, 0}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 0), 
			/* 181 */
			new GuitarStruct ("D#m11", new short[]{-1, 2, 0, 2, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 4), 
			/* 182 */
			new GuitarStruct ("D#M11", new short[]{-1, 3, 2, 0, 0, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 3, 4), 3), 
			/* 183 */
			new GuitarStruct ("D#add11", new short[]{-1, 3, 2, 0, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 3), 
			/* 184 */
			new GuitarStruct ("D#madd11", new short[]{3, 1, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 8), 
			/* 185 */
			new GuitarStruct ("D#13", new short[]{-1, 0, 2, 0, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 3), 6), 
			/* 186 */
			new GuitarStruct ("D#m13", new short[]{-1, 0, 2, 0, 1, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 3), 6), 
			/* 187 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 188 */
			new GuitarStruct ("D#add13", new short[]{-1, 0, 2, 2, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 2, 5), 6), 
			/* 189 */
			new GuitarStruct ("D#madd13", new short[]{3, 1, 0, 0, 3, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 8), 
			/* 190 */
			new GuitarStruct ("D#aug", new short[]{-1, -1, 0, -1, -1, 2}, new short[]{1, 1, -1, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 191 */
			new GuitarStruct ("D#dim", new short[]{-1, -1, 0, 1, 0, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 192 */
			new GuitarStruct ("E", new short[]{-1, 1, 1, 0, -1, -1}, new short[]{0, -1, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 193 */
			new GuitarStruct ("Em", new short[]{-1, 1, 1, -1, -1, -1}, new short[]{0, -1, -1, 0, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 194 */
			new GuitarStruct ("E5", new short[]{-1, 1, 1, -1, -1, -1}, new short[]{0, -1, -1, 1, 1, 1}, 
			new GuitarArc (1, 1, 2), 0), 
			/* 195 */
			new GuitarStruct ("E(b5)", new short[]{-1, -1, 0, 2, 3, -1}, new short[]{1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 196 */
			new GuitarStruct ("E7", new short[]{-1, 1, -1, 0, -1, -1}, new short[]{0, -1, 0, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 197 */
			new GuitarStruct ("EM7", new short[]{-1, 1, 0, 0, -1, -1}, new short[]{0, -1, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 198 */
			new GuitarStruct ("Em7", new short[]{-1, 1, 1, -1, 2, -1}, new short[]{0, -1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 199 */
			new GuitarStruct ("EmM7", new short[]{-1, 1, 0, -1, -1, -1}, new short[]{0, -1, -1, 0, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 200 */
			new GuitarStruct ("E7(b5)", new short[]{-1, -1, 1, 2, 2, 3}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 201 */
			new GuitarStruct ("Em7(b5)", new short[]{-1, -1, 1, 2, 2, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (1, 3, 5), 0), 
			/* 202 */
			new GuitarStruct ("EM7(b5)", new short[]{-1, 0, 0, 0, -1, -1}, new short[]{0, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 203 */
			new GuitarStruct ("EmM7(b5)", new short[]{-1, 0, 0, -1, -1, -1}, new short[]{0, -1, -1, 0, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 204 */
			new GuitarStruct ("E7aug", new short[]{-1, -1, 1, 0, 2, -1}, new short[]{1, 1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 205 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 206 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 207 */
			new GuitarStruct ("Edim7", new short[]{-1, 0, 1, -1, 1, -1}, new short[]{0, -1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 208 */
			new GuitarStruct ("E7sus4", new short[]{-1, 1, -1, 1, -1, -1}, new short[]{0, -1, 0, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 209 */
			new GuitarStruct ("E2", new short[]{-1, 1, 3, 0, -1, -1}, new short[]{0, -1, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 210 */
			new GuitarStruct ("Esus2", new short[]{-1, -1, 0, 2, 3, 0}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 2), 
			/* 211 */
			new GuitarStruct ("Esus4", new short[]{-1, 1, 1, 1, -1, -1}, new short[]{0, -1, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 212 */
			new GuitarStruct ("E6", new short[]{-1, 1, 1, 0, 1, -1}, new short[]{0, -1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 213 */
			new GuitarStruct ("E6/9", new short[]{-1, -1, 1, 0, 1, 1}, new short[]{0, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 214 */
			new GuitarStruct ("Em6", new short[]{-1, 1, 1, -1, 1, -1}, new short[]{0, -1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 215 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 216 */
			new GuitarStruct ("E9", new short[]{-1, 1, -1, 0, -1, 1}, new short[]{0, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 217 */
			new GuitarStruct ("E7(b9)", new short[]{-1, 1, -1, 0, -1, 0}, new short[]{0, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 218 */
			new GuitarStruct ("E7(#9)", new short[]{-1, 1, -1, 0, 2, 2}, new short[]{0, -1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 219 */
			new GuitarStruct ("Em9", new short[]{-1, 1, -1, -1, -1, 1}, new short[]{0, -1, 0, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 220 */
			new GuitarStruct ("Em7(b9)", new short[]{-1, 1, -1, -1, -1, 0}, new short[]{0, -1, 0, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 221 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 222 */
			new GuitarStruct ("EM9", new short[]{-1, 1, 0, 0, -1, 1}, new short[]{0, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 223 */
			new GuitarStruct ("EM7(b9)", new short[]{-1, 1, 0, 0, -1, 0}, new short[]{0, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 224 */
			new GuitarStruct ("EM7(#9)", new short[]{-1, 1, 0, 0, -1, 2}, new short[]{0, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 225 */
			new GuitarStruct ("Eadd9", new short[]{-1, 1, 1, 0, -1, 1}, new short[]{0, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 226 */
			new GuitarStruct ("Emadd9", new short[]{-1, 1, 1, -1, -1, 1}, new short[]{0, -1, -1, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 227 */
			new GuitarStruct ("E9sus4", new short[]{-1, -1, -1, 1, -1, 1}, new short[]{0, 0, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 228 */
			new GuitarStruct ("E11", new short[]{-1, -1, 1, 0, 2, 1}, new short[]{0, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 229 */
			new GuitarStruct ("Em11", new short[]{-1, -1, -1, -1, -1, 1}, new short[]{0, 0, 0, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 230 */
			new GuitarStruct ("EM11", new short[]{-1, -1, 0, 0, -1, 1}, new short[]{0, 0, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 231 */
			new GuitarStruct ("Eadd11", new short[]{-1, 3, 2, 0, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 4, 5), 4), 
			/* 232 */
			new GuitarStruct ("Emadd11", new short[]{-1, 1, 1, 1, -1, 2}, new short[]{0, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 233 */
			new GuitarStruct ("E13", new short[]{-1, 1, -1, 0, 1, -1}, new short[]{0, -1, 0, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 234 */
			new GuitarStruct ("Em13", new short[]{-1, 1, -1, -1, 1, -1}, new short[]{0, -1, 0, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 235 */
			new GuitarStruct ("EM13", new short[]{-1, 1, 0, 0, 1, 1}, new short[]{0, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 3), 0), 
			/* 236 */
			new GuitarStruct ("Eadd13", new short[]{-1, 1, 1, 0, 1, -1}, new short[]{0, -1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 237 */
			new GuitarStruct ("Emadd13", new short[]{-1, 1, 1, -1, 1, -1}, new short[]{0, -1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 238 */
			new GuitarStruct ("Eaug", new short[]{-1, 2, 1, 0, 0, -1}, new short[]{0, -1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 239 */
			new GuitarStruct ("Edim", new short[]{-1, -1, 0, 1, 3, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 2), 
			/* 240 */
			new GuitarStruct ("F", new short[]{0, 2, 2, 1, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 241 */
			new GuitarStruct ("Fm", new short[]{0, 2, 2, 0, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 242 */
			new GuitarStruct ("F5", new short[]{0, 2, 2, -1, -1, -1}, new short[]{-1, -1, -1, 1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 243 */
			new GuitarStruct ("F(b5)", new short[]{-1, 1, 1, -1, -1, -1}, new short[]{0, -1, -1, 1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 244 */
			new GuitarStruct ("F7", new short[]{0, 2, 0, 1, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 245 */
			new GuitarStruct ("FM7", new short[]{-1, -1, 2, 1, 0, -1}, new short[]{1, 1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 246 */
			new GuitarStruct ("Fm7", new short[]{0, 2, 0, 0, 3, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 247 */
			new GuitarStruct ("FmM7", new short[]{0, 2, 1, 0, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 248 */
			new GuitarStruct ("F7(b5)", new short[]{-1, -1, 0, 1, -1, 0}, new short[]{1, 1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 249 */
			new GuitarStruct ("Fm7(b5)", new short[]{0, 1, 0, 0, 3, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 250 */
			new GuitarStruct ("FM7(b5)", new short[]{-1, -1, 2, 1, -1, -1}, new short[]{1, 1, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 251 */
			new GuitarStruct ("FmM7(b5)", new short[]{0, 1, 1, 0, -1, -1}, new short[]{-1, -1, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 252 */
			new GuitarStruct ("F7aug", new short[]{-1, -1, 2, 1, 3, 0}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 253 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 254 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 255 */
			new GuitarStruct ("Fdim7", new short[]{-1, -1, 2, 3, 2, 3}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 256 */
			new GuitarStruct ("F7sus4", new short[]{0, 2, 0, 2, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 257 */
			new GuitarStruct ("F2", new short[]{-1, -1, 2, 1, 0, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 258 */
			new GuitarStruct ("Fsus2", new short[]{-1, -1, 2, -1, 0, 0}, new short[]{1, 1, -1, 0, -1, -1}, 
			new GuitarArc (0, 4, 5), 0), 
			/* 259 */
			new GuitarStruct ("Fsus4", new short[]{0, 2, 2, 2, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 260 */
			new GuitarStruct ("F6", new short[]{0, -1, -1, 1, 0, -1}, new short[]{-1, 1, 0, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 261 */
			new GuitarStruct ("F6/9", new short[]{0, -1, -1, -1, 0, 0}, new short[]{-1, 0, 0, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 262 */
			new GuitarStruct ("Fm6", new short[]{0, 2, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 263 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 264 */
			new GuitarStruct ("F9", new short[]{0, -1, 0, -1, 0, 0}, new short[]{-1, 0, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 265 */
			new GuitarStruct ("F7(b9)", new short[]{-1, -1, 2, 1, 3, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (1, 3, 5), 0), 
			/* 266 */
			new GuitarStruct ("F7(#9)", new short[]{-1, -1, 2, 1, 3, 3}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 267 */
			new GuitarStruct ("Fm9", new short[]{0, 1, 0, 0, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 0), 
			/* 268 */
			new GuitarStruct ("Fm7(b9)", new short[]{0, 2, 0, 0, 0, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 0), 
			/* 269 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 270 */
			new GuitarStruct ("FM9", new short[]{0, -1, 1, -1, 0, -1}, new short[]{-1, 0, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 271 */
			new GuitarStruct ("FM7(b9)", new short[]{-1, -1, 1, 0, 3, 0}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 2), 
			/* 272 */
			new GuitarStruct ("FM7(#9)", new short[]{0, -1, 1, 0, 0, -1}, new short[]{-1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 273 */
			new GuitarStruct ("Fadd9", new short[]{-1, -1, 2, 1, 0, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 274 */
			new GuitarStruct ("Fmadd9", new short[]{-1, -1, 2, 0, 0, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 3, 4), 0), 
			/* 275 */
			new GuitarStruct ("F9sus4", new short[]{0, 2, 0, 2, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 0), 
			/* 276 */
			new GuitarStruct ("F11", new short[]{-1, -1, 2, 2, 3, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (2, 2, 5), 0), 
			/* 277 */
			new GuitarStruct ("Fm11", new short[]{0, 0, 0, 0, 0, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 0), 
			/* 278 */
			new GuitarStruct ("FM11", new short[]{0, -1, 1, 2, 0, -1}, new short[]{-1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 279 */
			new GuitarStruct ("Fadd11", new short[]{0, -1, 2, 2, 0, -1}, new short[]{-1, 0, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 280 */
			new GuitarStruct ("Fmadd11", new short[]{3, 1, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 10), 
			/* 281 */
			new GuitarStruct ("F13", new short[]{0, 2, 0, 1, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 282 */
			new GuitarStruct ("Fm13", new short[]{0, 2, 0, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 283 */
			new GuitarStruct ("FM13", new short[]{0, -1, 1, 2, 2, -1}, new short[]{-1, 0, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 284 */
			new GuitarStruct ("Fadd13", new short[]{0, -1, 2, 1, 2, -1}, new short[]{-1, 0, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 285 */
			new GuitarStruct ("Fmadd13", new short[]{0, 2, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 286 */
			new GuitarStruct ("Faug", new short[]{-1, -1, 2, 1, 1, 0}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 287 */
			new GuitarStruct ("Fdim", new short[]{-1, -1, 2, 0, -1, 0}, new short[]{1, 1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 288 */
			new GuitarStruct ("F#", new short[]{1, 3, 3, 2, 1, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 5), 0), 
			/* 289 */
			new GuitarStruct ("F#m", new short[]{1, 3, 3, 1, 1, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 5), 0), 
			/* 290 */
			new GuitarStruct ("F#5", new short[]{1, 3, 3, -1, -1, -1}, new short[]{-1, -1, -1, 1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 291 */
			new GuitarStruct ("F#(b5)", new short[]{1, 2, 3, 2, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 292 */
			new GuitarStruct ("F#7", new short[]{-1, -1, 3, 2, 1, -1}, new short[]{1, 1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 293 */
			new GuitarStruct ("F#M7", new short[]{-1, -1, 3, 2, 1, 0}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 294 */
			new GuitarStruct ("F#m7", new short[]{1, 3, 1, 1, 1, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 5), 0), 
			/* 295 */
			new GuitarStruct ("F#mM7", new short[]{1, 3, 2, 1, 1, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 5), 0), 
			/* 296 */
			new GuitarStruct ("F#7(b5)", new short[]{-1, -1, 3, 2, 0, -1}, new short[]{1, 1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 297 */
			new GuitarStruct ("F#m7(b5)", new short[]{1, -1, 1, 1, 0, -1}, new short[]{-1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 298 */
			new GuitarStruct ("F#M7(b5)", new short[]{-1, -1, 3, 2, 0, 0}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 4, 5), 0), 
			/* 299 */
			new GuitarStruct ("F#mM7(b5)", new short[]{1, 2, 2, 1, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 300 */
			new GuitarStruct ("F#7aug", new short[]{-1, -1, 3, 2, 1, -1}, new short[]{1, 1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 301 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 302 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 303 */
			new GuitarStruct ("F#dim7", new short[]{-1, -1, 3, 1, 3, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (1, 3, 5), 0), 
			/* 304 */
			new GuitarStruct ("F#7sus4", new short[]{-1, -1, 3, 3, -1, -1}, new short[]{1, 1, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 305 */
			new GuitarStruct ("F#2", new short[]{-1, -1, 3, 2, 1, 3}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 306 */
			new GuitarStruct ("F#sus2", new short[]{-1, -1, 3, 0, 1, 3}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 307 */
			new GuitarStruct ("F#sus4", new short[]{1, 3, 3, 3, 1, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 5), 0), 
			/* 308 */
			new GuitarStruct ("F#6", new short[]{1, -1, 3, 2, 3, 1}, new short[]{-1, 1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 5), 0), 
			/* 309 */
			new GuitarStruct ("F#6/9", new short[]{1, 0, 0, 0, 1, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 3), 0), 
			/* 310 */
			new GuitarStruct ("F#m6", new short[]{1, 3, 3, 1, 3, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 5), 0), 
			/* 311 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 312 */
			new GuitarStruct ("F#9", new short[]{1, 3, 1, 2, 1, 3}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 4), 0), 
			/* 313 */
			new GuitarStruct ("F#7(b9)", new short[]{1, 3, 1, 2, 1, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 4), 0), 
			/* 314 */
			new GuitarStruct ("F#7(#9)", new short[]{-1, -1, 3, 2, 1, -1}, new short[]{1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 315 */
			new GuitarStruct ("F#m9", new short[]{1, 3, 1, 1, 1, 3}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 4), 0), 
			/* 316 */
			new GuitarStruct ("F#m7(b9)", new short[]{1, 0, 1, -1, 1, -1}, new short[]{-1, -1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 317 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 318 */
			new GuitarStruct ("F#M9", new short[]{1, 0, 2, 0, 1, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 319 */
			new GuitarStruct ("F#M7(b9)", new short[]{1, 0, 2, -1, 1, -1}, new short[]{-1, -1, -1, 0, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 320 */
			new GuitarStruct ("F#M7(#9)", new short[]{1, 0, 2, 1, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 321 */
			new GuitarStruct ("F#add9", new short[]{-1, -1, 3, 2, 1, 3}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 322 */
			new GuitarStruct ("F#madd9", new short[]{1, 3, 3, 1, 1, 3}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 4), 0), 
			/* 323 */
			new GuitarStruct ("F#9sus4", new short[]{1, 3, 1, 3, 1, 3}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 4), 0), 
			/* 324 */
			new GuitarStruct ("F#11", new short[]{1, 1, 1, 2, 1, 3}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 4), 0), 
			/* 325 */
			new GuitarStruct ("F#m11", new short[]{1, 1, 1, 1, 1, 3}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 4), 0), 
			/* 326 */
			new GuitarStruct ("F#M11", new short[]{1, 0, 2, 0, -1, -1}, new short[]{-1, -1, -1, -1, 0, 1}, 
			new GuitarArc (0, 1, 3), 0), 
			/* 327 */
			new GuitarStruct ("F#add11", new short[]{1, 0, 3, 3, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 328 */
			new GuitarStruct ("F#madd11", new short[]{3, 1, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 11), 
			/* 329 */
			new GuitarStruct ("F#13", new short[]{1, -1, 1, 2, 3, 3}, new short[]{-1, 1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 2), 0), 
			/* 330 */
			new GuitarStruct ("F#m13", new short[]{1, 3, 1, 1, 3, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 5), 0), 
			/* 331 */
			new GuitarStruct ("F#M13", new short[]{1, 0, 0, 3, 1, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 332 */
			new GuitarStruct ("F#add13", new short[]{-1, 0, 2, 2, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 2, 5), 9), 
			/* 333 */
			new GuitarStruct ("F#madd13", new short[]{1, 3, 3, 1, 3, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 0, 5), 0), 
			/* 334 */
			new GuitarStruct ("F#aug", new short[]{-1, -1, 3, 2, 2, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 335 */
			new GuitarStruct ("F#dim", new short[]{1, -1, -1, 1, 0, 1}, new short[]{-1, 1, 1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 336 */
			new GuitarStruct ("G", new short[]{2, 1, -1, -1, -1, 2}, new short[]{-1, -1, 0, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 337 */
			new GuitarStruct ("Gm", new short[]{0, 2, 2, 0, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 3), 
			/* 338 */
			new GuitarStruct ("G5", new short[]{0, 2, 2, -1, -1, -1}, new short[]{-1, -1, -1, 1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 339 */
			new GuitarStruct ("G(b5)", new short[]{1, 3, 3, -1, -1, -1}, new short[]{-1, -1, -1, 1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 340 */
			new GuitarStruct ("G7", new short[]{2, 1, -1, -1, -1, 0}, new short[]{-1, -1, 0, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 341 */
			new GuitarStruct ("GM7", new short[]{2, 1, -1, -1, -1, 1}, new short[]{-1, -1, 0, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 342 */
			new GuitarStruct ("Gm7", new short[]{0, 2, 0, 0, 3, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 3), 
			/* 343 */
			new GuitarStruct ("GmM7", new short[]{0, 2, 1, 0, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 3), 
			/* 344 */
			new GuitarStruct ("G7(b5)", new short[]{-1, 3, 2, -1, -1, 0}, new short[]{1, -1, -1, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 345 */
			new GuitarStruct ("Gm7(b5)", new short[]{2, -1, 2, 2, 1, -1}, new short[]{-1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 346 */
			new GuitarStruct ("GM7(b5)", new short[]{-1, 1, -1, -1, 1, 1}, new short[]{1, -1, 1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 347 */
			new GuitarStruct ("GmM7(b5)", new short[]{2, 3, 3, 2, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 348 */
			new GuitarStruct ("G7aug", new short[]{-1, -1, -1, -1, -1, 0}, new short[]{1, 1, 1, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 349 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 350 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 351 */
			new GuitarStruct ("Gdim7", new short[]{2, -1, 1, 2, 1, -1}, new short[]{-1, 1, -1, -1, -1, 1}, 
			new GuitarArc (1, 2, 4), 0), 
			/* 352 */
			new GuitarStruct ("G7sus4", new short[]{2, 2, -1, -1, 0, 0}, new short[]{-1, -1, 0, 0, -1, -1}, 
			new GuitarArc (0, 4, 5), 0), 
			/* 353 */
			new GuitarStruct ("G2", new short[]{2, -1, -1, 1, -1, 2}, new short[]{-1, 0, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 354 */
			new GuitarStruct ("Gsus2", new short[]{2, -1, -1, 1, 2, 2}, new short[]{-1, 0, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 355 */
			new GuitarStruct ("Gsus4", new short[]{2, 2, -1, -1, 0, 2}, new short[]{-1, -1, 0, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 356 */
			new GuitarStruct ("G6", new short[]{2, 1, -1, -1, -1, -1}, new short[]{-1, -1, 0, 0, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 357 */
			new GuitarStruct ("G6/9", new short[]{2, 1, -1, 1, -1, -1}, new short[]{-1, -1, 0, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 358 */
			new GuitarStruct ("Gm6", new short[]{2, 0, -1, 2, 2, -1}, new short[]{-1, -1, 0, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 359 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 360 */
			new GuitarStruct ("G9", new short[]{2, -1, -1, 1, -1, 0}, new short[]{-1, 0, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 361 */
			new GuitarStruct ("G7(b9)", new short[]{2, 1, -1, 0, 2, 0}, new short[]{-1, -1, 0, -1, -1, -1}, 
			new GuitarArc (0, 3, 5), 0), 
			/* 362 */
			new GuitarStruct ("G7(#9)", new short[]{2, 1, -1, 2, -1, 0}, new short[]{-1, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 363 */
			new GuitarStruct ("Gm9", new short[]{0, 2, 0, 0, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 3), 
			/* 364 */
			new GuitarStruct ("Gm7(b9)", new short[]{2, 0, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 365 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 366 */
			new GuitarStruct ("GM9", new short[]{2, -1, -1, 1, -1, 1}, new short[]{-1, 0, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 367 */
			new GuitarStruct ("GM7(b9)", new short[]{2, 1, -1, 0, -1, 1}, new short[]{-1, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 368 */
			new GuitarStruct ("GM7(#9)", new short[]{2, 1, -1, 2, -1, 1}, new short[]{-1, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 369 */
			new GuitarStruct ("Gadd9", new short[]{2, -1, -1, 1, -1, 2}, new short[]{-1, 0, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 370 */
			new GuitarStruct ("Gmadd9", new short[]{0, 2, 2, 0, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 3), 
			/* 371 */
			new GuitarStruct ("G9sus4", new short[]{2, -1, -1, 1, 0, 0}, new short[]{-1, 0, 0, -1, -1, -1}, 
			new GuitarArc (0, 4, 5), 0), 
			/* 372 */
			new GuitarStruct ("G11", new short[]{2, -1, 2, 1, 0, 0}, new short[]{-1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 4, 5), 0), 
			/* 373 */
			new GuitarStruct ("Gm11", new short[]{2, -1, 2, 2, 0, -1}, new short[]{-1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 374 */
			new GuitarStruct ("GM11", new short[]{2, -1, -1, 3, 0, 1}, new short[]{-1, 0, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 375 */
			new GuitarStruct ("Gadd11", new short[]{2, 1, -1, -1, 0, 2}, new short[]{-1, -1, 0, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 376 */
			new GuitarStruct ("Gmadd11", new short[]{2, 0, -1, -1, 0, 2}, new short[]{-1, -1, 0, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 377 */
			new GuitarStruct ("G13", new short[]{2, -1, 2, 1, -1, -1}, new short[]{-1, 0, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 378 */
			new GuitarStruct ("Gm13", new short[]{2, 3, 2, 2, 3, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 0, 5), 0), 
			/* 379 */
			new GuitarStruct ("GM13", new short[]{2, 1, 1, 1, 2, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 1, 5), 0), 
			/* 380 */
			new GuitarStruct ("Gadd13", new short[]{2, 1, -1, -1, -1, -1}, new short[]{-1, -1, 0, 0, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 381 */
			new GuitarStruct ("Gmadd13", new short[]{2, 0, -1, -1, 2, -1}, new short[]{-1, -1, 0, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 382 */
			new GuitarStruct ("Gaug", new short[]{2, 1, 0, -1, -1, 2}, new short[]{-1, -1, -1, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 383 */
			new GuitarStruct ("Gdim", new short[]{-1, 0, -1, -1, 1, 2}, new short[]{1, -1, 1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 384 */
			new GuitarStruct ("G#", new short[]{0, 2, 2, 1, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 4), 
			/* 385 */
			new GuitarStruct ("G#m", new short[]{0, 2, 2, 0, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 4), 
			/* 386 */
			new GuitarStruct ("G#5", new short[]{-1, -1, 0, 0, 2, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 3), 0), 
			/* 387 */
			new GuitarStruct ("G#(b5)", new short[]{0, 1, 2, 1, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 4), 
			/* 388 */
			new GuitarStruct ("G#7", new short[]{-1, -1, 0, 0, 0, 1}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 4), 0), 
			/* 389 */
			new GuitarStruct ("G#M7", new short[]{-1, -1, 0, 0, 0, 2}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 4), 0), 
			/* 390 */
			new GuitarStruct ("G#m7", new short[]{0, 2, 0, 0, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 0), 
			/* 391 */
			new GuitarStruct ("G#mM7", new short[]{0, 2, 1, 0, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 4), 
			/* 392 */
			new GuitarStruct ("G#7(b5)", new short[]{1, -1, 1, 2, 0, -1}, new short[]{-1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 393 */
			new GuitarStruct ("G#m7(b5)", new short[]{3, -1, 3, 3, 2, -1}, new short[]{-1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 394 */
			new GuitarStruct ("G#M7(b5)", new short[]{1, -1, -1, 2, 0, 0}, new short[]{-1, 1, 0, -1, -1, -1}, 
			new GuitarArc (0, 4, 5), 3), 
			/* 395 */
			new GuitarStruct ("G#mM7(b5)", new short[]{0, 1, 1, 0, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (0, 0, 3), 4), 
			/* 396 */
			new GuitarStruct ("G#7aug", new short[]{-1, -1, -1, 0, 0, 1}, new short[]{1, 1, 1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 397 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 398 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 399 */
			new GuitarStruct ("G#dim7", new short[]{-1, 1, 2, 0, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 3, 5), 4), 
			/* 400 */
			new GuitarStruct ("G#7sus4", new short[]{0, 2, 2, 2, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 4), 
			/* 401 */
			new GuitarStruct ("G#2", new short[]{3, 2, 0, 2, 0, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (0, 2, 4), 0), 
			/* 402 */
			new GuitarStruct ("G#sus2", new short[]{3, 0, 0, 0, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (0, 1, 3), 0), 
			/* 403 */
			new GuitarStruct ("G#sus4", new short[]{-1, -1, 0, 0, 1, 3}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 3), 0), 
			/* 404 */
			new GuitarStruct ("G#6", new short[]{3, 2, 0, 0, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 0), 
			/* 405 */
			new GuitarStruct ("G#6/9", new short[]{3, 0, 0, 2, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 406 */
			new GuitarStruct ("G#m6", new short[]{1, -1, 0, 1, 1, -1}, new short[]{-1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 407 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 408 */
			new GuitarStruct ("G#9", new short[]{3, -1, 3, 2, 0, -1}, new short[]{-1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 409 */
			new GuitarStruct ("G#7(b9)", new short[]{3, -1, 3, 1, 0, -1}, new short[]{-1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 410 */
			new GuitarStruct ("G#7(#9)", new short[]{-1, 1, 0, 0, 0, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 4), 0), 
			/* 411 */
			new GuitarStruct ("G#m9", new short[]{0, 2, 0, 0, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 4), 
			/* 412 */
			new GuitarStruct ("G#m7(b9)", new short[]{3, 1, 3, 1, 3, 1}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 1, 5), 0), 
			/* 413 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 414 */
			new GuitarStruct ("G#M9", new short[]{3, 0, 0, 2, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 4), 0), 
			/* 415 */
			new GuitarStruct ("G#M7(b9)", new short[]{2, 1, 3, 0, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 2), 
			/* 416 */
			new GuitarStruct ("G#M7(#9)", new short[]{1, 0, 2, 1, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 417 */
			new GuitarStruct ("G#add9", new short[]{3, 2, 0, 2, 0, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (0, 2, 4), 0), 
			/* 418 */
			new GuitarStruct ("G#madd9", new short[]{0, 2, 2, 0, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 4), 
			/* 419 */
			new GuitarStruct ("G#9sus4", new short[]{0, 2, 0, 2, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 4), 
			/* 420 */
			new GuitarStruct ("G#11", new short[]{-1, 2, 0, 0, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 3), 0), 
			/* 421 */
			new GuitarStruct ("G#m11", new short[]{3, -1, 3, 3, 1, -1}, new short[]{-1, 1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 422 */
			new GuitarStruct ("G#M11", new short[]{0, 0, 1, 1, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 4), 
			/* 423 */
			new GuitarStruct ("G#add11", new short[]{3, 2, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 424 */
			new GuitarStruct ("G#madd11", new short[]{3, 1, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 425 */
			new GuitarStruct ("G#13", new short[]{3, -1, 3, 2, 0, 0}, new short[]{-1, 1, -1, -1, -1, -1}, 
			new GuitarArc (0, 4, 5), 0), 
			/* 426 */
			new GuitarStruct ("G#m13", new short[]{0, 2, 0, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 4), 
			/* 427 */
			new GuitarStruct ("G#M13", new short[]{1, 0, 0, 0, 1, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 3), 
			/* 428 */
			new GuitarStruct ("G#add13", new short[]{3, 2, 0, 0, 0, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 5), 0), 
			/* 429 */
			new GuitarStruct ("G#madd13", new short[]{0, 2, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 4), 
			/* 430 */
			new GuitarStruct ("G#aug", new short[]{3, 2, 1, 0, 0, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (0, 3, 4), 0), 
			/* 431 */
			new GuitarStruct ("G#dim", new short[]{-1, 1, -1, 0, 2, 3}, new short[]{1, -1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 432 */
			new GuitarStruct ("A", new short[]{-1, -1, 1, 1, 1, -1}, new short[]{1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 433 */
			new GuitarStruct ("Am", new short[]{-1, -1, 1, 1, 0, -1}, new short[]{1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 434 */
			new GuitarStruct ("A5", new short[]{-1, -1, 1, 1, -1, -1}, new short[]{1, 0, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 435 */
			new GuitarStruct ("A(b5)", new short[]{-1, -1, -1, 0, 2, 2}, new short[]{1, 1, 1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 436 */
			new GuitarStruct ("A7", new short[]{-1, -1, 1, -1, 1, -1}, new short[]{1, 0, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 437 */
			new GuitarStruct ("AM7", new short[]{-1, -1, 1, 0, 1, -1}, new short[]{1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 438 */
			new GuitarStruct ("Am7", new short[]{-1, -1, 1, -1, 0, -1}, new short[]{1, 0, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 439 */
			new GuitarStruct ("AmM7", new short[]{-1, -1, 1, 0, 0, -1}, new short[]{1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 440 */
			new GuitarStruct ("A7(b5)", new short[]{-1, -1, 0, 1, 1, 2}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (1, 3, 4), 0), 
			/* 441 */
			new GuitarStruct ("Am7(b5)", new short[]{-1, -1, 0, 1, 0, 2}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 4), 0), 
			/* 442 */
			new GuitarStruct ("AM7(b5)", new short[]{-1, -1, 0, 1, 1, 3}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 443 */
			new GuitarStruct ("AmM7(b5)", new short[]{-1, -1, 0, 0, 0, -1}, new short[]{1, 0, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 444 */
			new GuitarStruct ("A7aug", new short[]{-1, -1, 2, -1, 1, 2}, new short[]{1, 0, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 445 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 446 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 447 */
			new GuitarStruct ("Adim7", new short[]{-1, -1, 0, 1, 0, 1}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 448 */
			new GuitarStruct ("A7sus4", new short[]{-1, -1, -1, -1, 2, -1}, new short[]{1, 0, 0, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 449 */
			new GuitarStruct ("A2", new short[]{-1, -1, 1, 3, 1, -1}, new short[]{1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 450 */
			new GuitarStruct ("Asus2", new short[]{-1, -1, 1, 1, -1, -1}, new short[]{1, 0, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 451 */
			new GuitarStruct ("Asus4", new short[]{-1, -1, 1, 1, 2, -1}, new short[]{1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 452 */
			new GuitarStruct ("A6", new short[]{-1, -1, 1, 1, 1, 1}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (1, 2, 5), 0), 
			/* 453 */
			new GuitarStruct ("A6/9", new short[]{-1, -1, 3, 3, 1, -1}, new short[]{1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 454 */
			new GuitarStruct ("Am6", new short[]{-1, -1, 1, 1, 0, 1}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 455 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 456 */
			new GuitarStruct ("A9", new short[]{-1, -1, 1, 1, -1, -1}, new short[]{1, 0, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 457 */
			new GuitarStruct ("A7(b9)", new short[]{-1, -1, 1, 2, 1, 2}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 458 */
			new GuitarStruct ("A7(#9)", new short[]{-1, 2, 1, 1, 1, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 2, 4), 0), 
			/* 459 */
			new GuitarStruct ("Am9", new short[]{0, 2, 0, 0, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 5), 
			/* 460 */
			new GuitarStruct ("Am7(b9)", new short[]{-1, -1, 1, 2, 0, 2}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 461 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 462 */
			new GuitarStruct ("AM9", new short[]{-1, -1, 1, 3, 1, 3}, new short[]{1, 1, -1, -1, -1, -1}, 
			new GuitarArc (1, 2, 4), 0), 
			/* 463 */
			new GuitarStruct ("AM7(b9)", new short[]{2, 1, 3, 0, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 464 */
			new GuitarStruct ("AM7(#9)", new short[]{1, 0, 2, 1, -1, -1}, new short[]{-1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 4), 
			/* 465 */
			new GuitarStruct ("Aadd9", new short[]{-1, -1, 1, 3, 1, -1}, new short[]{1, 0, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 466 */
			new GuitarStruct ("Amadd9", new short[]{0, 2, 2, 0, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 5), 
			/* 467 */
			new GuitarStruct ("A9sus4", new short[]{-1, -1, 1, 3, 2, 2}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 468 */
			new GuitarStruct ("A11", new short[]{-1, -1, -1, -1, 1, -1}, new short[]{1, 0, 0, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 469 */
			new GuitarStruct ("Am11", new short[]{-1, -1, -1, -1, 0, -1}, new short[]{1, 0, 0, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 470 */
			new GuitarStruct ("AM11", new short[]{-1, -1, -1, 3, 1, 3}, new short[]{1, 0, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 471 */
			new GuitarStruct ("Aadd11", new short[]{3, 2, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (0, 2, 3), 2), 
			/* 472 */
			new GuitarStruct ("Amadd11", new short[]{3, 1, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (0, 2, 3), 2), 
			/* 473 */
			new GuitarStruct ("A13", new short[]{-1, -1, 1, -1, 1, 1}, new short[]{1, 0, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 474 */
			new GuitarStruct ("Am13", new short[]{-1, -1, 1, -1, 0, 1}, new short[]{1, 0, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 475 */
			new GuitarStruct ("AM13", new short[]{-1, -1, 1, 0, 1, 1}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 476 */
			new GuitarStruct ("Aadd13", new short[]{-1, -1, 1, 1, 1, 1}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 477 */
			new GuitarStruct ("Amadd13", new short[]{-1, -1, 1, 1, 0, 1}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 478 */
			new GuitarStruct ("Aaug", new short[]{-1, -1, 2, 1, 1, 0}, new short[]{1, 0, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 479 */
			new GuitarStruct ("Adim", new short[]{-1, -1, 0, 1, 0, -1}, new short[]{1, 0, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 480 */
			new GuitarStruct ("A#", new short[]{-1, 0, 2, 2, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 481 */
			new GuitarStruct ("A#m", new short[]{-1, 0, 2, 2, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 482 */
			new GuitarStruct ("A#5", new short[]{-1, 0, 2, 2, -1, -1}, new short[]{1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 483 */
			new GuitarStruct ("A#(b5)", new short[]{-1, 0, -1, 2, 2, -1}, new short[]{1, -1, 0, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 484 */
			new GuitarStruct ("A#7", new short[]{-1, 0, 2, 0, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 485 */
			new GuitarStruct ("A#M7", new short[]{-1, 0, 2, 1, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 486 */
			new GuitarStruct ("A#m7", new short[]{-1, 0, 2, 0, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 487 */
			new GuitarStruct ("A#mM7", new short[]{-1, 0, 2, 1, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 488 */
			new GuitarStruct ("A#7(b5)", new short[]{-1, 0, -1, 0, 2, -1}, new short[]{1, -1, 0, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 489 */
			new GuitarStruct ("A#m7(b5)", new short[]{-1, 0, 1, 0, 1, -1}, new short[]{1, -1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 490 */
			new GuitarStruct ("A#M7(b5)", new short[]{-1, 0, 1, 1, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 491 */
			new GuitarStruct ("A#mM7(b5)", new short[]{-1, 0, 1, 1, 1, -1}, new short[]{1, -1, -1, -1, -1, 0}, 
			new GuitarArc (1, 2, 4), 0), 
			/* 492 */
			new GuitarStruct ("A#7aug", new short[]{-1, 0, -1, 0, 2, 1}, new short[]{1, -1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 493 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 494 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 495 */
			new GuitarStruct ("A#dim7", new short[]{-1, 0, 1, -1, 1, -1}, new short[]{1, -1, -1, 0, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 496 */
			new GuitarStruct ("A#7sus4", new short[]{-1, 0, 0, 0, 3, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 497 */
			new GuitarStruct ("A#2", new short[]{-1, 0, 2, 4, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 498 */
			new GuitarStruct ("A#sus2", new short[]{-1, 0, 2, 2, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 499 */
			new GuitarStruct ("A#sus4", new short[]{-1, 0, 2, 2, 3, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 500 */
			new GuitarStruct ("A#6", new short[]{-1, 0, 2, 2, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 2, 5), 0), 
			/* 501 */
			new GuitarStruct ("A#6/9", new short[]{-1, 0, -1, -1, 0, 0}, new short[]{1, -1, 0, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 502 */
			new GuitarStruct ("A#m6", new short[]{-1, 0, 2, -1, 1, 2}, new short[]{1, -1, -1, 0, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 503 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 504 */
			new GuitarStruct ("A#9", new short[]{-1, 0, -1, 0, 0, 0}, new short[]{1, -1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 505 */
			new GuitarStruct ("A#7(b9)", new short[]{-1, 0, -1, 0, -1, 0}, new short[]{1, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 506 */
			new GuitarStruct ("A#7(#9)", new short[]{-1, 0, -1, 0, 1, 0}, new short[]{1, -1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 507 */
			new GuitarStruct ("A#m9", new short[]{-1, 3, 2, 0, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 3, 5), 0), 
			/* 508 */
			new GuitarStruct ("A#m7(b9)", new short[]{2, 0, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 4), 
			/* 509 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 510 */
			new GuitarStruct ("A#M9", new short[]{-1, 0, -1, 1, 0, 0}, new short[]{1, -1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 511 */
			new GuitarStruct ("A#M7(b9)", new short[]{-1, 0, -1, 1, -1, 0}, new short[]{1, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 512 */
			new GuitarStruct ("A#M7(#9)", new short[]{-1, 0, -1, 1, 1, 0}, new short[]{1, -1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 513 */
			new GuitarStruct ("A#add9", new short[]{-1, 0, -1, 2, 0, 0}, new short[]{1, -1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 514 */
			new GuitarStruct ("A#madd9", new short[]{0, 2, 2, 0, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 6), 
			/* 515 */
			new GuitarStruct ("A#9sus4", new short[]{-1, 0, 0, 0, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 516 */
			new GuitarStruct ("A#11", new short[]{-1, 0, 0, 0, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 517 */
			new GuitarStruct ("A#m11", new short[]{-1, 0, 0, 0, 1, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 518 */
			new GuitarStruct ("A#M11", new short[]{3, 3, -1, 0, 1, 0}, new short[]{-1, -1, 0, -1, -1, -1}, 
			new GuitarArc (0, 3, 5), 5), 
			/* 519 */
			new GuitarStruct ("A#add11", new short[]{3, 2, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 520 */
			new GuitarStruct ("A#madd11", new short[]{3, 1, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 3), 
			/* 521 */
			new GuitarStruct ("A#13", new short[]{-1, 0, 2, 0, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 3), 0), 
			/* 522 */
			new GuitarStruct ("A#m13", new short[]{-1, 0, 2, 0, 1, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 3), 0), 
			/* 523 */
			new GuitarStruct ("A#M13", new short[]{-1, 0, 2, 1, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 4, 5), 0), 
			/* 524 */
			new GuitarStruct ("A#add13", new short[]{-1, 0, 2, 2, 2, 2}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (2, 2, 5), 0), 
			/* 525 */
			new GuitarStruct ("A#madd13", new short[]{0, 2, 2, 0, 2, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 6), 
			/* 526 */
			new GuitarStruct ("A#aug", new short[]{-1, 0, -1, 2, 2, 1}, new short[]{1, -1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 527 */
			new GuitarStruct ("A#dim", new short[]{-1, 0, 1, 2, 1, -1}, new short[]{1, -1, -1, -1, -1, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 528 */
			new GuitarStruct ("B", new short[]{-1, 1, 3, 3, 3, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 1, 5), 0), 
			/* 529 */
			new GuitarStruct ("Bm", new short[]{-1, 1, 3, 3, 2, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 1, 5), 0), 
			/* 530 */
			new GuitarStruct ("B5", new short[]{-1, 1, 3, 3, -1, -1}, new short[]{1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 531 */
			new GuitarStruct ("B(b5)", new short[]{-1, 0, 2, 2, -1, -1}, new short[]{1, -1, -1, -1, 1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 532 */
			new GuitarStruct ("B7", new short[]{-1, 1, 0, 1, -1, 1}, new short[]{1, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 533 */
			new GuitarStruct ("BM7", new short[]{-1, 1, 3, 2, 3, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 1, 5), 0), 
			/* 534 */
			new GuitarStruct ("Bm7", new short[]{-1, 1, -1, 1, -1, 1}, new short[]{1, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 535 */
			new GuitarStruct ("BmM7", new short[]{-1, 1, -1, 2, -1, 1}, new short[]{1, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 536 */
			new GuitarStruct ("B7(b5)", new short[]{-1, 1, 0, 1, -1, 0}, new short[]{1, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 537 */
			new GuitarStruct ("Bm7(b5)", new short[]{-1, 1, -1, 1, -1, 0}, new short[]{1, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 538 */
			new GuitarStruct ("BM7(b5)", new short[]{-1, 1, 2, 2, 3, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (2, 2, 3), 0), 
			/* 539 */
			new GuitarStruct ("BmM7(b5)", new short[]{-1, 1, 2, 2, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (2, 2, 4), 0), 
			/* 540 */
			new GuitarStruct ("B7aug", new short[]{-1, 1, 0, 1, -1, 2}, new short[]{1, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 541 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 542 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 543 */
			new GuitarStruct ("Bdim7", new short[]{-1, 1, -1, 0, -1, 0}, new short[]{1, -1, 0, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 544 */
			new GuitarStruct ("B7sus4", new short[]{-1, 1, 1, 1, -1, 1}, new short[]{1, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 545 */
			new GuitarStruct ("B2", new short[]{-1, 0, 2, 4, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 2), 
			/* 546 */
			new GuitarStruct ("Bsus2", new short[]{-1, 0, 2, 2, 0, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 2), 
			/* 547 */
			new GuitarStruct ("Bsus4", new short[]{-1, 1, 3, 3, -1, -1}, new short[]{1, -1, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 548 */
			new GuitarStruct ("B6", new short[]{-1, 1, 0, 0, -1, 1}, new short[]{1, -1, -1, -1, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 549 */
			new GuitarStruct ("B6/9", new short[]{-1, 1, 0, 0, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 3), 0), 
			/* 550 */
			new GuitarStruct ("Bm6", new short[]{-1, 1, -1, 0, 2, 1}, new short[]{0, -1, 1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 551 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 552 */
			new GuitarStruct ("B9", new short[]{-1, 1, 3, 3, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 1, 5), 0), 
			/* 553 */
			new GuitarStruct ("B7(b9)", new short[]{-1, 1, 0, 1, 0, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 2, 4), 0), 
			/* 554 */
			new GuitarStruct ("B7(#9)", new short[]{-1, 1, 0, 1, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 555 */
			new GuitarStruct ("Bm9", new short[]{-1, 1, -1, 1, 1, 1}, new short[]{1, -1, 0, -1, -1, -1}, 
			new GuitarArc (1, 3, 5), 0), 
			/* 556 */
			new GuitarStruct ("Bm7(b9)", new short[]{-1, 1, -1, 1, 0, 1}, new short[]{1, -1, 0, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 557 */
			new GuitarStruct (null, null, null, new GuitarArc (0, 0, 0), 0), 
			/* 558 */
			new GuitarStruct ("BM9", new short[]{-1, 1, 0, 2, 1, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 559 */
			new GuitarStruct ("BM7(b9)", new short[]{-1, 1, 0, 2, 0, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 560 */
			new GuitarStruct ("BM7(#9)", new short[]{-1, 1, 0, 2, 2, -1}, new short[]{1, -1, -1, -1, -1, 1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 561 */
			new GuitarStruct ("Badd9", new short[]{-1, 0, 2, 4, 2, 0}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 2), 
			/* 562 */
			new GuitarStruct ("Bmadd9", new short[]{0, 2, 2, 0, 0, 2}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 4), 7), 
			/* 563 */
			new GuitarStruct ("B9sus4", new short[]{-1, 1, 1, 1, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 1, 5), 0), 
			/* 564 */
			new GuitarStruct ("B11", new short[]{-1, 1, 1, 1, 1, 1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 1, 5), 0), 
			/* 565 */
			new GuitarStruct ("Bm11", new short[]{-1, 1, -1, 1, -1, -1}, new short[]{1, -1, 0, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 566 */
			new GuitarStruct ("BM11", new short[]{-1, 1, 0, 2, -1, -1}, new short[]{1, -1, -1, -1, 0, 0}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 567 */
			new GuitarStruct ("Badd11", new short[]{3, 2, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (0, 2, 3), 4), 
			/* 568 */
			new GuitarStruct ("Bmadd11", new short[]{3, 1, 0, 0, 1, -1}, new short[]{-1, -1, -1, -1, -1, 1}, 
			new GuitarArc (0, 2, 3), 4), 
			/* 569 */
			new GuitarStruct ("B13", new short[]{-1, 1, 3, 1, 3, 3}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 1, 3), 0), 
			/* 570 */
			new GuitarStruct ("Bm13", new short[]{-1, 1, 3, 1, 2, 3}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (1, 1, 3), 0), 
			/* 571 */
			new GuitarStruct ("BM13", new short[]{-1, 1, 3, 2, 3, 3}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (3, 4, 5), 0), 
			/* 572 */
			new GuitarStruct ("Badd13", new short[]{-1, 1, 3, 3, 3, 3}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (3, 2, 5), 0), 
			/* 573 */
			new GuitarStruct ("Bmadd13", new short[]{0, 3, 3, 0, 3, 0}, new short[]{-1, -1, -1, -1, -1, -1}, 
			new GuitarArc (0, 0, 5), 7), 
			/* 574 */
			new GuitarStruct ("Baug", new short[]{-1, 1, 0, -1, -1, 2}, new short[]{1, -1, -1, 0, 0, -1}, 
			new GuitarArc (-1, -1, -1), 0), 
			/* 575 */
			new GuitarStruct ("Bdim", new short[]{-1, 1, 2, 0, 2, -1}, new short[]{1, -1, -1, -1, -1, -1}, 
			new GuitarArc (-1, -1, -1), 0) };	
	}
}
