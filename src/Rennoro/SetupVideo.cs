/*
 * Builds the video setup panel and keeps its controls in step with the Setup fields. The panel has
 * two columns of caption, value and arrow rows, one for the device display (LCD) and one for TV
 * output, plus Presets, Preview and New buttons. initializeComponents creates every control
 * hidden. showComponents makes them visible, loads their values from Setup and attaches mouse-down
 * handlers; hideComponents reverses both steps. Each row's handler fills the one shared
 * ComboboxView with an item delegate and a commit delegate. The commit writes the chosen index
 * into a Setup byte field, updates the row's label or swatch and, for TV rows, rebuilds the TV
 * karaoke through tvOutView. butScroll exists only after setCheckImage and browserForm only after
 * setBrowserForm, and both are used when the panel is shown or hidden, so those calls come first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using GUI;

namespace Rennoro
{
    class SetupVideo : GUIView
    {
        int w = 679;		// Panel width
        int h = 173;		// Panel height
        /// <summary>
        /// Top-left corner of the panel, set in initializeComponents; every control position below
        /// is an offset from this corner.
        /// </summary>
        int y0, x0;

        int z = 1;			// z-index
        int wCboxBtn = 19;	// Combobox button width
        int hCboxBtn = 11;	// Combobox button height

        /// <summary>
        /// Passed unchanged as the display argument to every control's init; nothing in this class
        /// assigns it.
        /// </summary>
        byte display;
        /// <summary>
        /// backColor_panel goes behind captions and buttons and backColor_field behind value
        /// labels; each foreground colour is the matching text colour.
        /// </summary>
        uint backColor_panel = GraphicLib.RGB(255, 182, 0);
        uint backColor_field = GraphicLib.RGB(255, 255, 255);
        uint foreColor_panel = GraphicLib.RGB(27, 24, 54);
        uint foreColor_field = GraphicLib.RGB(27, 24, 54);
        /// <summary>
        /// Font for this panel's own captions and value labels only; karaoke text uses the fonts in
        /// fontList instead.
        /// </summary>
        string fontName = "TitilliumMaps26L-750wt";

        /// <summary>
        /// Font family names handed to GL_Font for karaoke text. Setup.lcdFont and Setup.tvFont
        /// store an index into this array, so the order must stay aligned with fontListNames and
        /// with the rows of tvSizeList (17 entries each).
        /// </summary>
        public static string[] fontList = 
		{
     		"Trebuchet MS",
    		"CoolveticaRg-Regular",     
    		"ObelixPro Italic",
    		"Times Sans Serif",
    		"Days Sans Black",
    		"Rounds Black",
			"SCRIPT1 Rager Hevvy Normal",
    		"SENTA Schreibmaschine",
    		"GramophoneNF",
    		"Scara Conquers the Universe",
    		"BorisBlackBloxx",
    		"Unicorn Regular",
    		"Old Letterpress Type",
    		"EastMarket",
    		"ThickDeco",
    		"Propaganda",
    		"Mister Sinatra Slim"
		};

		/// <summary>
		/// Names shown in the font drop-down and value labels, index-parallel to fontList: the
		/// commit stores the index and fontList supplies the family for that same index.
		/// </summary>
		public static string[] fontListNames = 
		{
            "Standard 1",
            "Standard 2",
    		"Comix",
            "Roman",
            "Black",
    		"Roundy",
    		"Roundy 2",
    		"Type writing",
    		"Old",
            "Regular",
            "Bold",
    		"Happyness",
    		"Letterpress",
    		"East",
    		"Carnival",
    		"Ruined",
    		"Slim"
		};

        /// <summary>
        /// Filled in the constructor as 110 percent of tvSizeList with integer division, e.g. 45 *
        /// 110 / 100 = 49; read once to give previewKaraoke an initial cell length.
        /// </summary>
        public static int[,] lcdSizeListFullKar = new int[18, 3];

     /// <summary>
     /// Filled in the constructor as 95 percent of tvSizeList, e.g. 45 * 95 / 100 = 42; this is the
     /// font size the Preview button uses for LCD text.
     /// </summary>
     public static int[,] lcdSizeList = new int[18, 3];

        /// <summary>
        /// Point sizes per font: the row is the fontList index and the column the size index
        /// (Small, Medium, Large, as in sizeListDescr). TV commits read it directly and both LCD
        /// tables are derived from it.
        /// </summary>
        public static int[,] tvSizeList = {
		  { 45, 55, 62}, // Trebuchet MS
		  { 36, 45, 52}, // CoolveticaRg-Regular
		  { 37, 46, 55}, // ObelixPro Italic
		  { 38, 47, 55}, // Times Sans Serif
		  { 28, 37, 46}, // Days Sans Black
		  { 38, 47, 56}, // Rounds Black
		  { 40, 49, 58},
		  { 40, 49, 58}, // SENTA Schreibmaschine
		  { 44, 53, 61}, // GramophoneNF
		  { 43, 53, 62}, // Scara Conquers the Universe
		  { 45, 54, 63}, // BorisBlackBloxx
		  { 42, 51, 57}, // Unicorn Regular
		  { 28, 37, 46}, // Old Letterpress Type 
		  { 36, 45, 54}, // EastMarket
		  { 40, 49, 58}, // ThickDeco
		  { 40, 48, 60},
		  { 47, 56, 65}, // Mister Sinatra Slim
		};

		/// <summary>
		/// Setup.lcdSize and Setup.tvSize store an index into this array, which is also the column
		/// index of the three size tables.
		/// </summary>
		public static string[] sizeListDescr = 
		{
	    	"Small",
	    	"Medium",
	    	"Large"
		};

		/// <summary>
		/// Alignment codes passed to setHorizAlign, index-parallel to alignListDescr: index 0
		/// (Left) maps to 0 and index 1 (Center) to 6, the same 6 the centred titles and buttons
		/// use. Setup stores the index, not the code.
		/// </summary>
		public static int[] alignListVal =
		{
		    0,
            6
		};

        private static string[] alignListDescr =
		{
		    "Left",
		    "Center"
		};

        /// <summary>
        /// Choices for text and highlight colours; Setup.lcdTxtCol, lcdKarCol, tvTxtCol and
        /// tvKarCol hold an index from 0 to 7 into this array.
        /// </summary>
        public static uint[] colorList = 
		{
			16777215u,
			14116174u,
			6630304u,
			15584012u,
			1024011u,
			65535u,
			810223u,
			1024u
		};

        /// <summary>
        /// Background choices for lcdBkgCol and tvBkgCol. The array is separate from colorList, so
        /// the same index gives a different colour and every background path must read from this
        /// one.
        /// </summary>
        public static uint[] colorListBack =
		{
			15658734u,
			14714245u,
			13534688u,
			10160650u,
			33301u,
			16758272u,
			2316733u,
			1118481u
		};

        /// <summary>
        /// Entries listed by the Presets button. Every byte is an index into the tables above, e.g.
        /// Classic has LCD font 1 (Standard 2), size 2 (Large) and alignment 1 (Center). Every
        /// entry has an empty tvBkgImage, so applying a preset clears any TV background image.
        /// </summary>
        public static PresetVideo[] presetVideoList =
		{
            // name					lcdFont	lcdSize	lcdAlign lcdTxtCol	lcdKarCol lcdBkgCol	tvFont	tvSize	tvAlign	tvTxtCol	tvKarCol	tvBkgCol	tvBkgImage		
	    	new PresetVideo("Classic", 1,		2,		1,		 0,			2,		   7,		1,		2,		1,		7,			0,			2,			""),
	    	new PresetVideo("Letter 35", 7,		1,		1,		 0,			4,		   7,		7,		2,		1,		7,			4,			0,			""),
	    	new PresetVideo("Cartoon", 2,		1,		1,		 0,			3,		   7,		2,		1,		1,		7,			0,			5,			""),
	    	new PresetVideo("Round", 5,			1,		1,		 0,			6,		   7,		5,		2,		1,		0,			6,			7,			""),
    		new PresetVideo("Party", 14,		1,		1,		 0,			3,		   7,		14,		2,		1,		7,			3,			0,			""),
	    	new PresetVideo("Wedding", 11,		1,		1,		 0,			6,		   7,		11,		2,		1,		7,			6,			0,			""),
		    new PresetVideo("Birthday", 9,		1,		1,		 0,			5,		   7,		9,		2,		1,		7,			5,			0,			""),
		    new PresetVideo("Karaoke", 10,		1,		1,		 0,			3,		   7,		10,		2,		1,		7,			3,			0,			""),
		    new PresetVideo("Wild West", 12,	2,		1,		 0,			1,		   7,		12,		2,		1,		0,			1,			7,			""),
		    new PresetVideo("Oriental", 13,		1,		1,		 0,			4,		   7,		13,		2,		1,		0,			7,			4,			"")
		};


		/// <summary>
		/// Panel image behind the whole 679x173 area; it is shown and hidden together with the rest
		/// of the controls.
		/// </summary>
		private GUIPanel bgPanel;

		// LCD
		private GUILabel titleLcdLab;
		/// <summary>
		/// Both titles are 312 px wide and centred; the LCD column starts at x0 + 15 and the TV
		/// column at x0 + 354.
		/// </summary>
		private GUILabel titleTvLab;

		private GUILabel fontLcdLab;
		private GUILabel fontLcdValLab;
		private GUIPanel fontLcdBtn;
		private GUILabel sizeLcdLab;
		private GUILabel sizeLcdValLab;
		private GUIPanel sizeLcdBtn;
		private GUILabel alignLcdLab;
		private GUILabel alignLcdValLab;
		private GUIPanel alignLcdBtn;
		private GUILabel colorLcdLab;
		/// <summary>
		/// Colour swatches are plain coloured panels whose background colour is the chosen value;
		/// each has its own arrow panel beside it.
		/// </summary>
		private GUIPanel txtColLcdVal;
		private GUIPanel txtColLcdBtn;
		private GUIPanel karColLcdVal;
		private GUIPanel karColLcdBtn;
		private GUIPanel bkgColLcdVal;
		private GUIPanel bkgColLcdBtn;

		// TV
		private GUILabel fontTvLab;
		private GUILabel fontTvValLab;
		private GUIPanel fontTvBtn;

		private GUILabel scrollTvLab;
		/// <summary>
		/// Toggle for the TV scroll mode. Unlike the other controls it is created in setCheckImage,
		/// not in initializeComponents.
		/// </summary>
		private GUIButton butScroll;
		/// <summary>
		/// Image supplied through setCheckImage and used as the skin of the scroll toggle.
		/// </summary>
		private GUIPanel buttonCheck;

		private GUILabel sizeTvLab;
		private GUILabel sizeTvValLab;
		private GUIPanel sizeTvBtn;
		private GUILabel alignTvLab;
		private GUILabel alignTvValLab;
		private GUIPanel alignTvBtn;
		private GUILabel colorTvLab;
		private GUIPanel txtColTvVal;
		private GUIPanel txtColTvBtn;
		private GUIPanel karColTvVal;
		private GUIPanel karColTvBtn;
		private GUIPanel bkgColTvVal;
		private GUIPanel bkgColTvBtn;
		private GUILabel imageTvLab;
		/// <summary>
		/// Shows "yes" or "no" beside butScroll, kept in step with Setup.tvKaraokeMode by
		/// loadValFromSetup and butScroll_OnMouseDown.
		/// </summary>
		private GUILabel labScroll_val;
		private GUILabel imageTvValLab;
		private GUIPanel imageTvBtn;

		// PREVIEW AND RESET
		private GUIButton previewBtn;
		/// <summary>
		/// An 800x480 karaoke widget that shows sample text with the current LCD settings. It stays
		/// hidden until Preview is pressed and is hidden again by a tap on it or by Esc.
		/// </summary>
		private GUIKaraoke previewKaraoke;
		private GUIButton resetBtn;

		private GUIButton browseImgBtn;

		// GUI elements
		private ComboboxView combobox;
		/// <summary>
		/// combobox is the one drop-down shared by every row: each opener clears it and installs
		/// its own item count, delegates and cell type. This colour cell renderer is installed for
		/// colour rows, and null is installed for text rows.
		/// </summary>
		private ComboboxColorListCell comboboxColoListCell;

		private TVOutView tvOutView;

		/// <summary>
		/// Rebuilt each time the image drop-down opens; entry 0 is a "No Image" placeholder, so a
		/// drop-down index of 0 means no background image.
		/// </summary>
		private FileInfo[] imageList;

		/// <summary>
		/// Media browser used by the New button to pick or import an image; set only through
		/// setBrowserForm.
		/// </summary>
		private BrowserForm browserForm;
		/// <summary>
		/// Folder that holds selectable TV background images. It is created when missing and is
		/// where images from a removable drive are written on import.
		/// </summary>
		private string imagesPathHD = "\\SDMemory\\Images";

		/// <summary>
		/// Creates every control hidden and draws it once, so the first showComponents only has to
		/// flip visibility. All positions derive from x0, y0 and the row grid set up below.
		/// </summary>
		protected override void initializeComponents()
		{
			// The panel's bottom edge sits one pixel above y = 241: 241 - 173 - 1 = 67.
			y0 = 241 - h - 1;
			x0 = 0;

			bgPanel = new GUIPanel(gui);
			bgPanel.init("back_setup_video.png", x0, y0, z, w, h, 1, false, display);
			bgPanel.setVisible(false);
			bgPanel.draw();

			int px = x0 + 15;
			int py = y0 + 2;
			int wid = 312;
			int hei = 20;

			titleLcdLab = new GUILabel(gui);
			titleLcdLab.setBackColor(backColor_panel);
			titleLcdLab.init("RENNORO DISPLAY", px, py, z, wid, hei, display);
			titleLcdLab.setTextColor(foreColor_panel);
			titleLcdLab.setHorizAlign(6);
			titleLcdLab.setTextFont(new GL_Font(fontName, 24));
			titleLcdLab.setVisible(false);
			titleLcdLab.draw();

			px = x0 + 354;
			py = y0 + 2;
			titleTvLab = new GUILabel(gui);
			titleTvLab.setBackColor(backColor_panel);
			titleTvLab.init("TV OUTPUT", px, py, z, wid, hei, display);
			titleTvLab.setTextColor(foreColor_panel);
			titleTvLab.setHorizAlign(6);
			titleTvLab.setTextFont(new GL_Font(fontName, 24));
			titleTvLab.setVisible(false);
			titleTvLab.draw();

			// Rows are 30 px apart and start 22 px below y0. A control of height hei is centred in
			// its row by adding (rowH - hei) / 2, e.g. a 20 px caption in row 0 lands at y0 + 22 +
			// 5 = y0 + 27.
			int rowH = 30;		// Row height
			int top = 22;		// First row offset
			int left = 15;		// Column offset

			// LCD
			wid = 115;
			hei = 20;
			px = x0 + left;
			py = y0 + top + (rowH - hei) / 2;
			fontLcdLab = new GUILabel(gui);
			fontLcdLab.setBackColor(backColor_panel);
			fontLcdLab.init("FONT", px, py, z, wid, hei, display);
			fontLcdLab.setTextColor(foreColor_panel);
			fontLcdLab.setTextFont(new GL_Font(fontName, 22));
			fontLcdLab.setVisible(false);
			fontLcdLab.draw();
			// Registers the control with a help key; the caption and value of a row share the same
			// key, so both lead to the same help topic.
			Program.help.@add(fontLcdLab, "font");

			wid = 151;
			hei = 19;
			px = x0 + left + 123;
			// Value fields sit 4 px lower and are drawn 4 px shorter than their nominal 19 px: (30
			// - 19) / 2 = 5, so row 0's field is at y0 + 22 + 5 + 4 = y0 + 31.
			py = y0 + top + (rowH - hei) / 2 + 4;
			fontLcdValLab = new GUILabel(gui);
			fontLcdValLab.setBackColor(backColor_field);
			fontLcdValLab.init("Times New Roman", px, py, z, wid, hei - 4, display);
			fontLcdValLab.setTextColor(foreColor_field);
			fontLcdValLab.setTextFont(new GL_Font(fontName, 19));
			fontLcdValLab.setVisible(false);
			fontLcdValLab.draw();
			Program.help.@add(fontLcdValLab, "font");

			px = x0 + left + 282;
			// Arrows are centred with their own 11 px height: (30 - 11) / 2 = 9, giving y0 + 31 in
			// row 0. Each arrow at this column position starts 8 px after its field ends: 15 + 123
			// + 151 = 289, and the arrow is at 297.
			py = y0 + top + (rowH - hCboxBtn) / 2;
			fontLcdBtn = new GUIPanel(gui);
			fontLcdBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			// Every arrow gets extendTouchArea(10, 15) before it is hidden and drawn.
			fontLcdBtn.extendTouchArea(10, 15);
			fontLcdBtn.setVisible(false);
			fontLcdBtn.draw();

			wid = 115;
			hei = 20;
			px = x0 + left;
			py = y0 + top + rowH + (rowH - hei) / 2;
			sizeLcdLab = new GUILabel(gui);
			sizeLcdLab.setBackColor(backColor_panel);
			sizeLcdLab.init("SIZE", px, py, z, wid, hei, display);
			sizeLcdLab.setTextColor(foreColor_panel);
			sizeLcdLab.setTextFont(new GL_Font(fontName, 22));
			sizeLcdLab.setVisible(false);
			sizeLcdLab.draw();
			Program.help.@add(sizeLcdLab, "size");

			wid = 151;
			hei = 19;
			px = x0 + left + 123;
			py = y0 + top + rowH + (rowH - hei) / 2 + 4;
			sizeLcdValLab = new GUILabel(gui);
			sizeLcdValLab.setBackColor(backColor_field);
			sizeLcdValLab.init("Normal", px, py, z, wid, hei - 4, display);
			sizeLcdValLab.setTextColor(foreColor_field);
			sizeLcdValLab.setTextFont(new GL_Font(fontName, 19));
			sizeLcdValLab.setVisible(false);
			sizeLcdValLab.draw();
			Program.help.@add(sizeLcdValLab, "size");

			// Same 297 px column as the other LCD arrows, given x0 = 0.
			px = left + 282;
			py = y0 + top + rowH + (rowH - hCboxBtn) / 2;
			sizeLcdBtn = new GUIPanel(gui);
			sizeLcdBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			sizeLcdBtn.extendTouchArea(10, 15);
			sizeLcdBtn.setVisible(false);
			sizeLcdBtn.draw();

			wid = 115;
			hei = 20;
			px = x0 + left;
			py = y0 + top + 2 * rowH + (rowH - hei) / 2;
			alignLcdLab = new GUILabel(gui);
			alignLcdLab.setBackColor(backColor_panel);
			alignLcdLab.init("ALIGNEMENT", px, py, z, wid, hei, display);
			alignLcdLab.setTextColor(foreColor_panel);
			alignLcdLab.setTextFont(new GL_Font(fontName, 22));
			alignLcdLab.setVisible(false);
			alignLcdLab.draw();
			Program.help.@add(alignLcdLab, "alignment");

			wid = 151;
			hei = 19;
			px = x0 + left + 123;
			py = y0 + top + 2 * rowH + (rowH - hei) / 2 + 4;
			alignLcdValLab = new GUILabel(gui);
			alignLcdValLab.setBackColor(backColor_field);
			alignLcdValLab.init("Left", px, py, z, wid, hei - 4, display);
			alignLcdValLab.setTextColor(foreColor_field);
			alignLcdValLab.setTextFont(new GL_Font(fontName, 19));
			alignLcdValLab.setVisible(false);
			alignLcdValLab.draw();
			Program.help.@add(alignLcdValLab, "alignment");

			px = x0 + left + 282;
			py = y0 + top + 2 * rowH + (rowH - hCboxBtn) / 2;
			alignLcdBtn = new GUIPanel(gui);
			alignLcdBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			alignLcdBtn.extendTouchArea(10, 15);
			alignLcdBtn.setVisible(false);
			alignLcdBtn.draw();

			// Colours row: three swatch and arrow pairs start 80, 160 and 241 px from the column
			// edge, for text, highlight and background colour in that order.
			wid = 73;
			hei = 20;
			px = x0 + left;
			py = y0 + top + 3 * rowH + (rowH - hei) / 2;
			colorLcdLab = new GUILabel(gui);
			colorLcdLab.setBackColor(backColor_panel);
			colorLcdLab.init("COLORS", px, py, z, wid, hei, display);
			colorLcdLab.setTextColor(foreColor_panel);
			colorLcdLab.setTextFont(new GL_Font(fontName, 22));
			colorLcdLab.setVisible(false);
			colorLcdLab.draw();
			Program.help.@add(colorLcdLab, "colors");

			wid = 33;
			hei = 15;
			px = x0 + left + 80;
			py = y0 + top + 3 * rowH + (rowH - hei) / 2;
			txtColLcdVal = new GUIPanel(gui);
			// The colour given here is replaced from Setup by loadValFromSetup each time the panel
			// is shown.
			txtColLcdVal.init(16711680u, px, py, z, wid, hei, display);
			txtColLcdVal.setVisible(false);
			txtColLcdVal.draw();
			Program.help.@add(txtColLcdVal, "colors");

			px = x0 + left + 121;
			py = y0 + top + 3 * rowH + (rowH - hCboxBtn) / 2;
			txtColLcdBtn = new GUIPanel(gui);
			txtColLcdBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			txtColLcdBtn.extendTouchArea(10, 15);
			txtColLcdBtn.setVisible(false);
			txtColLcdBtn.draw();

			wid = 33;
			hei = 15;
			px = x0 + left + 160;
			py = y0 + top + 3 * rowH + (rowH - hei) / 2;
			karColLcdVal = new GUIPanel(gui);
			karColLcdVal.init(65280u, px, py, z, wid, hei, display);
			karColLcdVal.setVisible(false);
			karColLcdVal.draw();
			Program.help.@add(karColLcdVal, "colors");

			px = x0 + left + 201;
			py = y0 + top + 3 * rowH + (rowH - hCboxBtn) / 2;
			karColLcdBtn = new GUIPanel(gui);
			karColLcdBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			karColLcdBtn.extendTouchArea(10, 15);
			karColLcdBtn.setVisible(false);
			karColLcdBtn.draw();

			wid = 33;
			hei = 15;
			px = x0 + left + 241;
			py = y0 + top + 3 * rowH + (rowH - hei) / 2;
			bkgColLcdVal = new GUIPanel(gui);
			bkgColLcdVal.init(255u, px, py, z, wid, hei, display);
			bkgColLcdVal.setVisible(false);
			bkgColLcdVal.draw();
			Program.help.@add(bkgColLcdVal, "colors");

			px = x0 + left + 282;
			py = y0 + top + 3 * rowH + (rowH - hCboxBtn) / 2;
			bkgColLcdBtn = new GUIPanel(gui);
			bkgColLcdBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			bkgColLcdBtn.extendTouchArea(10, 15);
			bkgColLcdBtn.setVisible(false);
			bkgColLcdBtn.draw();

			// TV
			left = 355;

			// The TV column repeats the LCD layout from x0 + 355; rowH and top carry over
			// unchanged.
			wid = 115;
			hei = 20;
			px = x0 + left;
			py = y0 + top + (rowH - hei) / 2;
			fontTvLab = new GUILabel(gui);
			fontTvLab.setBackColor(backColor_panel);
			fontTvLab.init("FONT", px, py, z, wid, hei, display);
			fontTvLab.setTextColor(foreColor_panel);
			fontTvLab.setTextFont(new GL_Font(fontName, 22));
			fontTvLab.setVisible(false);
			fontTvLab.draw();
			Program.help.@add(fontTvLab, "font");

			wid = 151;
			hei = 19;
			px = x0 + left + 123;
			py = y0 + top + (rowH - hei) / 2 + 4;
			fontTvValLab = new GUILabel(gui);
			fontTvValLab.setBackColor(backColor_field);
			fontTvValLab.init("Times New Roman", px, py, z, wid, hei - 4, display);
			fontTvValLab.setTextColor(foreColor_field);
			fontTvValLab.setTextFont(new GL_Font(fontName, 19));
			fontTvValLab.setVisible(false);
			fontTvValLab.draw();
			Program.help.@add(fontTvValLab, "font");

			px = x0 + left + 282;
			py = y0 + top + (rowH - hCboxBtn) / 2;
			fontTvBtn = new GUIPanel(gui);
			fontTvBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			fontTvBtn.extendTouchArea(10, 15);
			fontTvBtn.setVisible(false);
			fontTvBtn.draw();

			// The SCROLL caption sits at the right end of the TV size row. To leave room for it,
			// the size and alignment value fields in this column are 81 px narrower (151 - 81 =
			// 70).
			wid = 85;
			hei = 20;
			px = x0 + left + 230;
			py = y0 + top + rowH + (rowH - hei) / 2;
			scrollTvLab = new GUILabel(gui);
			scrollTvLab.setBackColor(backColor_panel);
			scrollTvLab.init("SCROLL", px, py, z, wid, hei, display);
			scrollTvLab.setTextColor(foreColor_panel);
			scrollTvLab.setTextFont(new GL_Font(fontName, 22));
			scrollTvLab.setVisible(false);
			scrollTvLab.setHorizAlign(6);
			scrollTvLab.draw();
			Program.help.@add(scrollTvLab, "scroll");

			// Placed in row 2 at x0 + 630, to the right of the toggle that setCheckImage puts at
			// x0 + 599, y0 + 82.
			wid = 30;
			hei = 20;
			px = x0 + left + 275;
			py = y0 + top + 2 * rowH + (rowH - hei) / 2;
			labScroll_val = new GUILabel(gui);
			labScroll_val.setBackColor(backColor_panel);
			labScroll_val.init("", px, py, z, wid, hei, display);
			labScroll_val.setTextColor(foreColor_field);
			labScroll_val.setTextFont(new GL_Font(fontName, 20));
			labScroll_val.setHorizAlign(0);
			labScroll_val.setVisible(false);
			labScroll_val.draw();
			Program.help.@add(labScroll_val, "scroll");

			wid = 115;
			hei = 20;
			px = x0 + left;
			py = y0 + top + rowH + (rowH - hei) / 2;
			sizeTvLab = new GUILabel(gui);
			sizeTvLab.setBackColor(backColor_panel);
			sizeTvLab.init("SIZE", px, py, z, wid, hei, display);
			sizeTvLab.setTextColor(foreColor_panel);
			sizeTvLab.setTextFont(new GL_Font(fontName, 22));
			sizeTvLab.setVisible(false);
			sizeTvLab.draw();
			Program.help.@add(sizeTvLab, "size");

			wid = 151;
			hei = 19;
			px = x0 + left + 123;
			py = y0 + top + rowH + (rowH - hei) / 2 + 4;
			sizeTvValLab = new GUILabel(gui);
			sizeTvValLab.setBackColor(backColor_field);
			// 70 px wide: the field spans 478 to 548 within the panel.
			sizeTvValLab.init("Normal", px, py, z, wid - 81, hei - 4, display);
			sizeTvValLab.setTextColor(foreColor_field);
			sizeTvValLab.setTextFont(new GL_Font(fontName, 19));
			sizeTvValLab.setVisible(false);
			sizeTvValLab.draw();
			Program.help.@add(sizeTvValLab, "size");

			// The arrow moves left by the same 81 px to 556, keeping the 8 px gap after the
			// shortened field.
			px = x0 + left + 282 - 81;
			py = y0 + top + rowH + (rowH - hCboxBtn) / 2;
			sizeTvBtn = new GUIPanel(gui);
			sizeTvBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			sizeTvBtn.extendTouchArea(10, 15);
			sizeTvBtn.setVisible(false);
			sizeTvBtn.draw();

			wid = 115;
			hei = 20;
			px = x0 + left;
			py = y0 + top + 2 * rowH + (rowH - hei) / 2;
			alignTvLab = new GUILabel(gui);
			alignTvLab.setBackColor(backColor_panel);
			alignTvLab.init("ALIGNEMENT", px, py, z, wid, hei, display);
			alignTvLab.setTextColor(foreColor_panel);
			alignTvLab.setTextFont(new GL_Font(fontName, 22));
			alignTvLab.setVisible(false);
			alignTvLab.draw();
			Program.help.@add(alignTvLab, "alignment");

			wid = 151;
			hei = 19;
			px = x0 + left + 123;
			py = y0 + top + 2 * rowH + (rowH - hei) / 2 + 4;
			alignTvValLab = new GUILabel(gui);
			alignTvValLab.setBackColor(backColor_field);
			alignTvValLab.init("Left", px, py, z, wid - 81, hei - 4, display);
			alignTvValLab.setTextColor(foreColor_field);
			alignTvValLab.setTextFont(new GL_Font(fontName, 19));
			alignTvValLab.setVisible(false);
			alignTvValLab.draw();
			Program.help.@add(alignTvValLab, "alignment");

			px = x0 + left + 282 - 81;
			py = y0 + top + 2 * rowH + (rowH - hCboxBtn) / 2;
			alignTvBtn = new GUIPanel(gui);
			alignTvBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			alignTvBtn.extendTouchArea(10, 15);
			alignTvBtn.setVisible(false);
			alignTvBtn.draw();

			wid = 73;
			hei = 20;
			px = x0 + left;
			py = y0 + top + 3 * rowH + (rowH - hei) / 2;
			colorTvLab = new GUILabel(gui);
			colorTvLab.setBackColor(backColor_panel);
			colorTvLab.init("COLORS", px, py, z, wid, hei, display);
			colorTvLab.setTextColor(foreColor_panel);
			colorTvLab.setTextFont(new GL_Font(fontName, 22));
			colorTvLab.setVisible(false);
			colorTvLab.draw();
			Program.help.@add(colorTvLab, "colors");

			wid = 33;
			hei = 15;
			px = x0 + left + 80;
			py = y0 + top + 3 * rowH + (rowH - hei) / 2;
			txtColTvVal = new GUIPanel(gui);
			txtColTvVal.init(16711680u, px, py, z, wid, hei, display);
			txtColTvVal.setVisible(false);
			txtColTvVal.draw();
			Program.help.@add(txtColTvVal, "colors");

			px = x0 + left + 121;
			py = y0 + top + 3 * rowH + (rowH - hCboxBtn) / 2;
			txtColTvBtn = new GUIPanel(gui);
			txtColTvBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			txtColTvBtn.extendTouchArea(10, 15);
			txtColTvBtn.setVisible(false);
			txtColTvBtn.draw();

			wid = 33;
			hei = 15;
			px = x0 + left + 160;
			py = y0 + top + 3 * rowH + (rowH - hei) / 2;
			karColTvVal = new GUIPanel(gui);
			karColTvVal.init(65280u, px, py, z, wid, hei, display);
			karColTvVal.setVisible(false);
			karColTvVal.draw();
			Program.help.@add(karColTvVal, "colors");

			px = x0 + left + 201;
			py = y0 + top + 3 * rowH + (rowH - hCboxBtn) / 2;
			karColTvBtn = new GUIPanel(gui);
			karColTvBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			karColTvBtn.extendTouchArea(10, 15);
			karColTvBtn.setVisible(false);
			karColTvBtn.draw();

			wid = 33;
			hei = 15;
			px = x0 + left + 241;
			py = y0 + top + 3 * rowH + (rowH - hei) / 2;
			bkgColTvVal = new GUIPanel(gui);
			bkgColTvVal.init(255u, px, py, z, wid, hei, display);
			bkgColTvVal.setVisible(false);
			bkgColTvVal.draw();
			Program.help.@add(bkgColTvVal, "colors");

			px = x0 + left + 282;
			py = y0 + top + 3 * rowH + (rowH - hCboxBtn) / 2;
			bkgColTvBtn = new GUIPanel(gui);
			bkgColTvBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			bkgColTvBtn.extendTouchArea(10, 15);
			bkgColTvBtn.setVisible(false);
			bkgColTvBtn.draw();

			// Row 4 has an image row only in the TV column; the LCD column uses that row for the
			// Presets and Preview buttons.
			wid = 70;
			hei = 20;
			px = x0 + left;
			py = y0 + top + 4 * rowH + (rowH - hei) / 2;
			imageTvLab = new GUILabel(gui);
			imageTvLab.setBackColor(backColor_panel);
			imageTvLab.init("IMAGE", px, py, z, wid, hei, display);
			imageTvLab.setTextColor(foreColor_panel);
			imageTvLab.setTextFont(new GL_Font(fontName, 22));
			imageTvLab.setVisible(false);
			imageTvLab.draw();
			Program.help.@add(imageTvLab, "image");

			wid = 110;
			hei = 19;
			px = x0 + left + 80;
			py = y0 + top + 4 * rowH + (rowH - hei) / 2;
			imageTvValLab = new GUILabel(gui);
			imageTvValLab.setBackColor(backColor_field);
			imageTvValLab.init("Sunset.jpg", px, py, z, wid, hei, display);
			imageTvValLab.setTextColor(foreColor_field);
			imageTvValLab.setTextFont(new GL_Font(fontName, 19));
			imageTvValLab.setVisible(false);
			imageTvValLab.draw();
			Program.help.@add(imageTvValLab, "image");

			px = x0 + left + 201;
			py = y0 + top + 4 * rowH + (rowH - hCboxBtn) / 2;
			imageTvBtn = new GUIPanel(gui);
			imageTvBtn.init("combobox_btn_dn.png", px, py, z, wCboxBtn, hCboxBtn, 1, true, display);
			imageTvBtn.extendTouchArea(10, 15);
			imageTvBtn.setVisible(false);
			imageTvBtn.draw();

			// PREVIEW AND RESET
			GUIPanel previewBtnImg = new GUIPanel(gui);
			// Image created at x 1000, outside the 679 px panel, and used only as the skin handed
			// to GUIButton.init. previewBtn and resetBtn share it, and its getCurH centres both
			// buttons in row 4.
			previewBtnImg.init("setup_video_preview_btn_?.png", 1000, 100, z, 107, 27, 2, true, display);
			previewBtnImg.setVisible(false);
			previewBtnImg.draw();

			px = x0 + 216;
			py = y0 + top + 4 * rowH + (rowH - previewBtnImg.getCurH()) / 2;
			previewBtn = new GUIButton(gui);
			previewBtn.init(previewBtnImg, px, py, z, display);
			previewBtn.setBackColor(backColor_panel);
			previewBtn.setText("Preview");
			previewBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			previewBtn.setTextColorForState(1775670u, GUIButton.States.DEFAULT);
			previewBtn.setTextColorForState(16777215u, GUIButton.States.SELECTED);
			previewBtn.setTextColorForState(8487297u, GUIButton.States.DISABLED);
			previewBtn.setHorizAlign(6);
			previewBtn.setState(GUIButton.States.DEFAULT);
			previewBtn.setVisible(false);
			previewBtn.draw();
			Program.help.@add(previewBtn, "preview");

			// Built once with z 2 and the full 800x480 size so it is drawn over the panel. The
			// cell length set here comes from lcdSizeListFullKar for the current Setup font and
			// size, so both Setup values must be valid indices at construction.
			previewKaraoke = new GUIKaraoke(gui);
			previewKaraoke.setBorderSize(0, 0, 0, 0);
			previewKaraoke.init(0u, 0, 0, 2, 800, 480, display);
			int karSize = lcdSizeListFullKar[Setup.lcdFont, Setup.lcdSize];
			previewKaraoke.setCellLength((int)(((float)karSize) * 1.1f));
			previewKaraoke.setVisible(false);
			previewKaraoke.draw();

			// Presets sits at the left of row 4 and Preview at x0 + 216; both use the same skin,
			// colours and centring.
			px = x0 + 15;
			py = y0 + top + 4 * rowH + (rowH - previewBtnImg.getCurH()) / 2;
			resetBtn = new GUIButton(gui);
			resetBtn.init(previewBtnImg, px, py, z, display);
			resetBtn.setBackColor(backColor_panel);
			resetBtn.setText("Presets");
			resetBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			resetBtn.setTextColorForState(1775670u, GUIButton.States.DEFAULT);
			resetBtn.setTextColorForState(16777215u, GUIButton.States.SELECTED);
			resetBtn.setTextColorForState(8487297u, GUIButton.States.DISABLED);
			resetBtn.setHorizAlign(6);
			resetBtn.setState(GUIButton.States.DEFAULT);
			resetBtn.setVisible(false);
			resetBtn.draw();
			Program.help.@add(resetBtn, "presets");

			// Separate 74 px skin for the New button, which sits at x0 + 590 at the end of the
			// image row.
			GUIPanel browseBtnImg = new GUIPanel(gui);
			browseBtnImg.init("setup_video_browse_btn_?.png", 1000, 100, z, 74, 27, 2, true, display);
			browseBtnImg.setVisible(false);
			browseBtnImg.draw();

			px = x0 + 590;
			py = y0 + top + 4 * rowH + (rowH - browseBtnImg.getCurH()) / 2;
			browseImgBtn = new GUIButton(gui);
			browseImgBtn.init(browseBtnImg, px, py, z, display);
			browseImgBtn.setBackColor(backColor_panel);
			browseImgBtn.setText("New");
			browseImgBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			browseImgBtn.setTextColorForState(1775670u, GUIButton.States.DEFAULT);
			browseImgBtn.setTextColorForState(16777215u, GUIButton.States.SELECTED);
			browseImgBtn.setTextColorForState(8487297u, GUIButton.States.DISABLED);
			browseImgBtn.setHorizAlign(6);
			browseImgBtn.setState(GUIButton.States.DEFAULT);
			browseImgBtn.setVisible(false);
			browseImgBtn.draw();
			Program.help.@add(browseImgBtn, "new");
		}

		/// <summary>
		/// Builds a toggle skinned with the buttonCheck field, so setCheckImage assigns that field
		/// before calling it. The toggle shows white text in DEFAULT and another colour when
		/// SELECTED, and its mouse-down event is enabled here rather than in showComponents.
		/// </summary>
		private GUIButton createCheckButton(int x, int y, GUIPanel bgButton, string text)
		{
			GUIButton btn = new GUIButton(gui);
			btn.init(buttonCheck, x, y, z, display);
			btn.setBackColor(backColor_panel);
			btn.setHorizAlign(6);
			btn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			btn.setText(text);
			btn.setTextColorForState(16777215u, GUIButton.States.DEFAULT);
			btn.setTextColorForState(23747u, GUIButton.States.SELECTED);
			btn.setState(GUIButton.States.DEFAULT);
			btn.enableMouseDownEvent();
			btn.setVisible(false);
			btn.draw();
			return btn;
		}
            
		/// <summary>
		/// Builds the controls first, then the shared drop-down and colour cell, then fills the
		/// static LCD size tables from tvSizeList.
		/// </summary>
		public SetupVideo(GUIController gCtrl) : base(gCtrl)
		{
            initializeComponents();     

		    combobox = new ComboboxView(gui);
            comboboxColoListCell = new ComboboxColorListCell(gui);

		    // calcolo dimensioni
		    for (int i = 0; i < 17; i++)
		    {
		        // 17 font rows by 3 sizes with integer scaling, e.g. 40 gives 4400 / 100 = 44 for
		        // lcdSizeListFullKar and 3800 / 100 = 38 for lcdSizeList. The tables are static,
		        // so every new instance rewrites them with the same values.
		        for (int j = 0; j < 3; j++)
		        {
                    lcdSizeListFullKar[i,j] = (tvSizeList[i,j] * 110) / 100;
                    lcdSizeList[i,j] = (tvSizeList[i,j] * 95) / 100;
		        }
		    }
        }

        /// <summary>
        /// Applies val to every control and redraws each one at once so the change is visible.
        /// previewKaraoke is hidden in both directions, so a preview never survives showing or
        /// hiding the panel.
        /// </summary>
        protected void setComponentsVisible(bool val)
		{
			bgPanel.setVisible(val);
            bgPanel.draw();

			titleLcdLab.setVisible(val);
            titleLcdLab.draw();
			titleTvLab.setVisible(val);
            titleTvLab.draw();

			// LCD
			fontLcdLab.setVisible(val);
            fontLcdLab.draw();
			fontLcdValLab.setVisible(val);
            fontLcdValLab.draw();
			fontLcdBtn.setVisible(val);
            fontLcdBtn.draw();

			sizeLcdLab.setVisible(val);
            sizeLcdLab.draw();
			sizeLcdValLab.setVisible(val);
            sizeLcdValLab.draw();
			sizeLcdBtn.setVisible(val);
            sizeLcdBtn.draw();

			alignLcdLab.setVisible(val);
            alignLcdLab.draw();
			alignLcdValLab.setVisible(val);
            alignLcdValLab.draw();
			alignLcdBtn.setVisible(val);
            alignLcdBtn.draw();

			colorLcdLab.setVisible(val);
            colorLcdLab.draw();
			txtColLcdVal.setVisible(val);
            txtColLcdVal.draw();
			txtColLcdBtn.setVisible(val);
            txtColLcdBtn.draw();
			karColLcdVal.setVisible(val);
            karColLcdVal.draw();
			karColLcdBtn.setVisible(val);
            karColLcdBtn.draw();
			bkgColLcdVal.setVisible(val);
            bkgColLcdVal.draw();
			bkgColLcdBtn.setVisible(val);
            bkgColLcdBtn.draw();

			// TV
			fontTvLab.setVisible(val);
            fontTvLab.draw();
			fontTvValLab.setVisible(val);
            fontTvValLab.draw();
			fontTvBtn.setVisible(val);
            fontTvBtn.draw();

			sizeTvLab.setVisible(val);
            sizeTvLab.draw();

			scrollTvLab.setVisible(val);
            scrollTvLab.draw();
            labScroll_val.setVisible(val);
            labScroll_val.draw();
		    // butScroll is dereferenced here, so setCheckImage must have run before the first show
		    // or hide.
		    butScroll.setVisible(val);
            butScroll.draw();
			
			sizeTvValLab.setVisible(val);
            sizeTvValLab.draw();
			sizeTvBtn.setVisible(val);
            sizeTvBtn.draw();

			alignTvLab.setVisible(val);
            alignTvLab.draw();
			alignTvValLab.setVisible(val);
            alignTvValLab.draw();
			alignTvBtn.setVisible(val);
            alignTvBtn.draw();

			colorTvLab.setVisible(val);
            colorTvLab.draw();
			txtColTvVal.setVisible(val);
            txtColTvVal.draw();
			txtColTvBtn.setVisible(val);
            txtColTvBtn.draw();
			karColTvVal.setVisible(val);
            karColTvVal.draw();
			karColTvBtn.setVisible(val);
            karColTvBtn.draw();
			bkgColTvVal.setVisible(val);
            bkgColTvVal.draw();
			bkgColTvBtn.setVisible(val);
            bkgColTvBtn.draw();

			imageTvLab.setVisible(val);
            imageTvLab.draw();
			imageTvValLab.setVisible(val);
            imageTvValLab.draw();
			imageTvBtn.setVisible(val);
            imageTvBtn.draw();

			// PREVIEW AND RESET
			previewBtn.setVisible(val);
            previewBtn.draw();
            previewKaraoke.setVisible(false);
            previewKaraoke.draw();
			resetBtn.setVisible(val);
            resetBtn.draw();

			browseImgBtn.setVisible(val);
            browseImgBtn.draw();
		}

		/// <summary>
		/// Order matters: controls become visible, any leftover drop-down is closed, and the values
		/// are loaded from Setup before the handlers that change them are attached.
		/// </summary>
		protected override void showComponents()
		{
			setComponentsVisible(true);
			combobox.Hide();

			loadValFromSetup();


			// LCD
			fontLcdLab.enableMouseDownEvent();
			fontLcdValLab.enableMouseDownEvent();
			fontLcdBtn.enableMouseDownEvent();
			// Caption, value and arrow of a row share one handler, so a tap anywhere on the row
			// opens that row's list.
			fontLcdLab.OnMouseDown += this.fontLcd_OnMouseDown;		
			fontLcdValLab.OnMouseDown += this.fontLcd_OnMouseDown;		
			fontLcdBtn.OnMouseDown += this.fontLcd_OnMouseDown;		

			sizeLcdLab.enableMouseDownEvent();
			sizeLcdValLab.enableMouseDownEvent();
			sizeLcdBtn.enableMouseDownEvent();
			sizeLcdLab.OnMouseDown += this.sizeLcd_OnMouseDown;		
			sizeLcdValLab.OnMouseDown += this.sizeLcd_OnMouseDown;		
			sizeLcdBtn.OnMouseDown += this.sizeLcd_OnMouseDown;		
	
			alignLcdLab.enableMouseDownEvent();
			alignLcdValLab.enableMouseDownEvent();
			alignLcdBtn.enableMouseDownEvent();
			alignLcdLab.OnMouseDown += this.alignLcd_OnMouseDown;		
			alignLcdValLab.OnMouseDown += this.alignLcd_OnMouseDown;		
			alignLcdBtn.OnMouseDown += this.alignLcd_OnMouseDown;		

			txtColLcdVal.enableMouseDownEvent();
			txtColLcdBtn.enableMouseDownEvent();
			txtColLcdVal.OnMouseDown += this.txtColLcd_OnMouseDown;		
			txtColLcdBtn.OnMouseDown += this.txtColLcd_OnMouseDown;		

			karColLcdVal.enableMouseDownEvent();
			karColLcdBtn.enableMouseDownEvent();
			karColLcdVal.OnMouseDown += this.karColLcd_OnMouseDown;		
			karColLcdBtn.OnMouseDown += this.karColLcd_OnMouseDown;		

			bkgColLcdVal.enableMouseDownEvent();
			bkgColLcdBtn.enableMouseDownEvent();
			bkgColLcdVal.OnMouseDown += this.bkgColLcd_OnMouseDown;		
			bkgColLcdBtn.OnMouseDown += this.bkgColLcd_OnMouseDown;		

			// TV
			fontTvLab.enableMouseDownEvent();
			fontTvValLab.enableMouseDownEvent();
			fontTvBtn.enableMouseDownEvent();
			fontTvLab.OnMouseDown += this.fontTv_OnMouseDown;		
			fontTvValLab.OnMouseDown += this.fontTv_OnMouseDown;		
			fontTvBtn.OnMouseDown += this.fontTv_OnMouseDown;		

			sizeTvLab.enableMouseDownEvent();
			sizeTvValLab.enableMouseDownEvent();
			sizeTvBtn.enableMouseDownEvent();
			sizeTvLab.OnMouseDown += this.sizeTv_OnMouseDown;		
			sizeTvValLab.OnMouseDown += this.sizeTv_OnMouseDown;		
			sizeTvBtn.OnMouseDown += this.sizeTv_OnMouseDown;		 

		    // The SCROLL caption and the yes/no label forward to the toggle's own handler.
		    // butScroll itself was wired in setCheckImage and is not attached or detached here.
		    scrollTvLab.enableMouseDownEvent();
		    scrollTvLab.OnMouseDown += this.butScroll_OnMouseDown;
            labScroll_val.enableMouseDownEvent();
            labScroll_val.OnMouseDown += this.butScroll_OnMouseDown;

			alignTvLab.enableMouseDownEvent();
			alignTvValLab.enableMouseDownEvent();
			alignTvBtn.enableMouseDownEvent();
			alignTvLab.OnMouseDown += this.alignTv_OnMouseDown;		
			alignTvValLab.OnMouseDown += this.alignTv_OnMouseDown;		
			alignTvBtn.OnMouseDown += this.alignTv_OnMouseDown;		

			txtColTvVal.enableMouseDownEvent();
			txtColTvBtn.enableMouseDownEvent();
			txtColTvVal.OnMouseDown += this.txtColTv_OnMouseDown;		
			txtColTvBtn.OnMouseDown += this.txtColTv_OnMouseDown;		

			karColTvVal.enableMouseDownEvent();
			karColTvBtn.enableMouseDownEvent();
			karColTvVal.OnMouseDown += this.karColTv_OnMouseDown;		
			karColTvBtn.OnMouseDown += this.karColTv_OnMouseDown;	

			bkgColTvVal.enableMouseDownEvent();
			bkgColTvBtn.enableMouseDownEvent();
			bkgColTvVal.OnMouseDown += this.bkgColTv_OnMouseDown;		
			bkgColTvBtn.OnMouseDown += this.bkgColTv_OnMouseDown;

			imageTvLab.enableMouseDownEvent();
			imageTvValLab.enableMouseDownEvent();
			imageTvBtn.enableMouseDownEvent();
			imageTvLab.OnMouseDown += this.imageTv_OnMouseDown;		
			imageTvValLab.OnMouseDown += this.imageTv_OnMouseDown;		
			imageTvBtn.OnMouseDown += this.imageTv_OnMouseDown;		
	
			// PREVIEW AND RESET
			previewBtn.enableMouseDownEvent();
			previewBtn.OnMouseDown += this.previewBtn_OnMouseDown;		

			previewKaraoke.enableMouseDownEvent();
			previewKaraoke.OnMouseDown += this.previewKaraoke_OnMouseDown;		

			resetBtn.enableMouseDownEvent();
			resetBtn.OnMouseDown += this.resetBtn_OnMouseDown;		

			browseImgBtn.enableMouseDownEvent();
			browseImgBtn.OnMouseDown += this.browseImgBtn_OnMouseDown;				

            // Switches the help window to the video topic; closeBrowserForm sets the same topic
            // back after image browsing.
            Program.helpForm.setWindow("video");
		}

		/// <summary>
		/// Mirror of showComponents: each handler attached there is detached here, so repeated show
		/// and hide cycles do not stack handlers. A control added to one method needs the matching
		/// lines in the other.
		/// </summary>
		protected override void hideComponents()
		{
			setComponentsVisible(false);
			combobox.Hide();

			// Runs even when the browser is not open; it resets the LED, the browse button, the
			// delete key and the help topic.
			closeBrowserForm();

			// LCD
			fontLcdLab.disableMouseDownEvent();
			fontLcdValLab.disableMouseDownEvent();
			fontLcdBtn.disableMouseDownEvent();
			// Removing a delegate with -= that is not attached does nothing, so hiding twice in a
			// row causes no error.
			fontLcdLab.OnMouseDown -= this.fontLcd_OnMouseDown;		
			fontLcdValLab.OnMouseDown -= this.fontLcd_OnMouseDown;		
			fontLcdBtn.OnMouseDown -= this.fontLcd_OnMouseDown;		

			sizeLcdLab.disableMouseDownEvent();
			sizeLcdValLab.disableMouseDownEvent();
			sizeLcdBtn.disableMouseDownEvent();
			sizeLcdLab.OnMouseDown -= this.sizeLcd_OnMouseDown;		
			sizeLcdValLab.OnMouseDown -= this.sizeLcd_OnMouseDown;		
			sizeLcdBtn.OnMouseDown -= this.sizeLcd_OnMouseDown;		
	
			alignLcdLab.disableMouseDownEvent();
			alignLcdValLab.disableMouseDownEvent();
			alignLcdBtn.disableMouseDownEvent();
			alignLcdLab.OnMouseDown -= this.alignLcd_OnMouseDown;		
			alignLcdValLab.OnMouseDown -= this.alignLcd_OnMouseDown;		
			alignLcdBtn.OnMouseDown -= this.alignLcd_OnMouseDown;		

			txtColLcdVal.disableMouseDownEvent();
			txtColLcdBtn.disableMouseDownEvent();
			txtColLcdVal.OnMouseDown -= this.txtColLcd_OnMouseDown;		
			txtColLcdBtn.OnMouseDown -= this.txtColLcd_OnMouseDown;		

			karColLcdVal.disableMouseDownEvent();
			karColLcdBtn.disableMouseDownEvent();
			karColLcdVal.OnMouseDown -= this.karColLcd_OnMouseDown;		
			karColLcdBtn.OnMouseDown -= this.karColLcd_OnMouseDown;		

			bkgColLcdVal.disableMouseDownEvent();
			bkgColLcdBtn.disableMouseDownEvent();
			bkgColLcdVal.OnMouseDown -= this.bkgColLcd_OnMouseDown;		
			bkgColLcdBtn.OnMouseDown -= this.bkgColLcd_OnMouseDown;		

			// TV
			fontTvLab.disableMouseDownEvent();
			fontTvValLab.disableMouseDownEvent();
			fontTvBtn.disableMouseDownEvent();
			fontTvLab.OnMouseDown -= this.fontTv_OnMouseDown;		
			fontTvValLab.OnMouseDown -= this.fontTv_OnMouseDown;		
			fontTvBtn.OnMouseDown -= this.fontTv_OnMouseDown;		

			sizeTvLab.disableMouseDownEvent();
			sizeTvValLab.disableMouseDownEvent();
			sizeTvBtn.disableMouseDownEvent();
			sizeTvLab.OnMouseDown -= this.sizeTv_OnMouseDown;		
			sizeTvValLab.OnMouseDown -= this.sizeTv_OnMouseDown;		
			sizeTvBtn.OnMouseDown -= this.sizeTv_OnMouseDown;		 

            scrollTvLab.disableMouseDownEvent();
            scrollTvLab.OnMouseDown -= this.butScroll_OnMouseDown;
            labScroll_val.disableMouseDownEvent();
            labScroll_val.OnMouseDown -= this.butScroll_OnMouseDown;

			alignTvLab.disableMouseDownEvent();
			alignTvValLab.disableMouseDownEvent();
			alignTvBtn.disableMouseDownEvent();
			alignTvLab.OnMouseDown -= this.alignTv_OnMouseDown;		
			alignTvValLab.OnMouseDown -= this.alignTv_OnMouseDown;		
			alignTvBtn.OnMouseDown -= this.alignTv_OnMouseDown;		

			txtColTvVal.disableMouseDownEvent();
			txtColTvBtn.disableMouseDownEvent();
			txtColTvVal.OnMouseDown -= this.txtColTv_OnMouseDown;		
			txtColTvBtn.OnMouseDown -= this.txtColTv_OnMouseDown;		

			karColTvVal.disableMouseDownEvent();
			karColTvBtn.disableMouseDownEvent();
			karColTvVal.OnMouseDown -= this.karColTv_OnMouseDown;		
			karColTvBtn.OnMouseDown -= this.karColTv_OnMouseDown;	

			bkgColTvVal.disableMouseDownEvent();
			bkgColTvBtn.disableMouseDownEvent();
			bkgColTvVal.OnMouseDown -= this.bkgColTv_OnMouseDown;		
			bkgColTvBtn.OnMouseDown -= this.bkgColTv_OnMouseDown;

			imageTvLab.disableMouseDownEvent();
			imageTvValLab.disableMouseDownEvent();
			imageTvBtn.disableMouseDownEvent();
			imageTvLab.OnMouseDown -= this.imageTv_OnMouseDown;		
			imageTvValLab.OnMouseDown -= this.imageTv_OnMouseDown;		
			imageTvBtn.OnMouseDown -= this.imageTv_OnMouseDown;		
	
			// PREVIEW AND RESET
			previewBtn.disableMouseDownEvent();
			previewBtn.OnMouseDown -= this.previewBtn_OnMouseDown;		

			previewKaraoke.disableMouseDownEvent();
			previewKaraoke.OnMouseDown -= this.previewKaraoke_OnMouseDown;		

			resetBtn.disableMouseDownEvent();
			resetBtn.OnMouseDown -= this.resetBtn_OnMouseDown;		

			browseImgBtn.disableMouseDownEvent();
			browseImgBtn.OnMouseDown -= this.browseImgBtn_OnMouseDown;				
		}

		/// <summary>
		/// tvOutView stays null until this is called; each TV commit checks for null and then only
		/// updates Setup and this panel.
		/// </summary>
		public void setTVOutView(TVOutView tvOut)
		{
			tvOutView = tvOut;
		}

		/// <summary>
		/// Stores the toggle skin and creates butScroll from it at x0 + 679 / 2 + 260 = 599 and y0
		/// + 82, which puts it in the TV column's alignment row.
		/// </summary>
		public void setCheckImage(GUIPanel check)
		{
			buttonCheck = check;
			// w / 2 is integer division: 679 / 2 = 339.
			butScroll = createCheckButton(x0 + w / 2 + 260, y0 + 82, buttonCheck, "");
            butScroll.OnMouseDown += this.butScroll_OnMouseDown;
            Program.help.@add(butScroll, "scroll");
		}

		/// <summary>
		/// Copies every Setup value into the panel. Each Setup byte is used directly as an array
		/// index, so a value past the end of its table throws IndexOutOfRangeException.
		/// </summary>
		private void loadValFromSetup()
		{
			// LCD
			string s = fontListNames[Setup.lcdFont];
			fontLcdValLab.setText(s);
            fontLcdValLab.draw();

			s = sizeListDescr[Setup.lcdSize];
			sizeLcdValLab.setText(s);
            sizeLcdValLab.draw();
			
			s = alignListDescr[Setup.lcdAlign];
			alignLcdValLab.setText(s);
            alignLcdValLab.draw();

            // Text and highlight swatches read colorList, while the background swatches below read
            // colorListBack.
            uint val = colorList[Setup.lcdTxtCol];
			txtColLcdVal.setBackgroundColor(val);
            txtColLcdVal.draw();
			
			val = colorList[Setup.lcdKarCol];
			karColLcdVal.setBackgroundColor(val);
            karColLcdVal.draw();

            val = colorListBack[Setup.lcdBkgCol];
			bkgColLcdVal.setBackgroundColor(val);
            bkgColLcdVal.draw();

			// TV
			s = fontListNames[Setup.tvFont];
			fontTvValLab.setText(s);
            fontTvValLab.draw();
			
			s = sizeListDescr[Setup.tvSize];
			sizeTvValLab.setText(s);
            sizeTvValLab.draw();

			s = alignListDescr[Setup.tvAlign];
			alignTvValLab.setText(s);
            alignTvValLab.draw();

			val = colorList[Setup.tvTxtCol];
			txtColTvVal.setBackgroundColor(val);
            txtColTvVal.draw();
			
			val = colorList[Setup.tvKarCol];
			karColTvVal.setBackgroundColor(val);
            karColTvVal.draw();

			val = colorListBack[Setup.tvBkgCol];
			bkgColTvVal.setBackgroundColor(val);
            bkgColTvVal.draw();
				
			// An empty path shows "no image"; otherwise only the file name is shown while Setup
			// keeps the full path.
			if (Setup.tvBkgImage.Equals(""))
			{
				s = "no image";
			}
			else
			{
				s = Path.GetFileName(Setup.tvBkgImage);
			}
			
		    // Mode 1 is shown as scroll off (toggle in DEFAULT, label "no"); any other value is
		    // shown as on (SELECTED, "yes").
		    if (Setup.tvKaraokeMode == 1)
		    {
		        butScroll.setState(GUIButton.States.DEFAULT);
                labScroll_val.setText("no");
		    }
		    else
		    {
                butScroll.setState(GUIButton.States.SELECTED);
                labScroll_val.setText("yes");
		    }
            butScroll.draw();
            labScroll_val.draw();

			imageTvValLab.setText(s);
            imageTvValLab.draw();
		}

        /// <summary>
        /// Flips the mode using the toggle's current state as the source of truth. From DEFAULT it
        /// sets mode 0, SELECTED, "yes" and setFadeMode(false, true); from SELECTED it sets mode 1,
        /// DEFAULT, "no" and setFadeMode(true, true). The TV karaoke is reached through
        /// Program.tvOutView, not the tvOutView field.
        /// </summary>
        void butScroll_OnMouseDown(object sender, int x, int y)
		{
            if (butScroll.getState() == GUIButton.States.DEFAULT)
			{
			    Setup.tvKaraokeMode = 0;
			    butScroll.setState(GUIButton.States.SELECTED);
                butScroll.draw();
				if (Program.tvOutView != null) Program.tvOutView.karaokeTV.setFadeMode(false, true);
                labScroll_val.setText("yes");
                labScroll_val.draw();
			}
			else
			{
			    Setup.tvKaraokeMode = 1;
                butScroll.setState(GUIButton.States.DEFAULT);
                butScroll.draw();
				if (Program.tvOutView != null) Program.tvOutView.karaokeTV.setFadeMode(true, true);
                labScroll_val.setText("no");
                labScroll_val.draw();
			}
		}

		/// <summary>
		/// Routes encoder steps to whichever overlay is active: an open drop-down first, then the
		/// browser list when visible and focused; otherwise the step is ignored.
		/// </summary>
		public void encoder(int val)
		{
			if (combobox.isVisible())
			{
				combobox.scroll(val);
			}
			else if (browserForm.isVisible() && browserForm.library_hasFocus())
			{
				browserForm.scrollCurrentList(val);
			}
		}

		/// <summary>
		/// Uses the same priority as encoder: an open drop-down commits its highlighted item,
		/// otherwise the browser's current item is acted on.
		/// </summary>
		public void select()
		{
			if (combobox.isVisible())
			{
				combobox.enter();
			}
			else if (browserForm.isVisible() && browserForm.library_hasFocus())
			{
				SongInfos i = (SongInfos) browserForm.getCurrentSelectedItem();
				// Directories are entered, and a file becomes the TV background image.
				if (i.type == EntryType.Directory)
				{
					browserForm.enter();
				}
				else if (i.type == EntryType.File)
				{
					string imageToSelect = i.path;
					// Images on a removable drive are first written into imagesPathHD, scaled to
					// 720x576, and the written copy is used from then on. Any exception returns
					// early with the browser still open and Setup unchanged.
					if (browserForm.mediaBrowser.driveType == DriveType.Removable)
					{
						try
						{
							// copy file to sd
							string imageIn = imageToSelect;
							string imageOut = Path.Combine(imagesPathHD, Path.GetFileName(imageIn));
							Program.scaleBitmap(imageOut, imageToSelect, 720, 576);
							imageToSelect = imageOut;
						}
						catch (Exception)
						{
							return;
						}
					}
					
                    // verifico la dimensione
					if (!Program.checkImageSize(imageToSelect))
					{
                        // An image that fails Program.checkImageSize is scaled to 720x576 with the
                        // same path passed as both source and destination.
                        string imageScaled = imageToSelect;
                        Program.scaleBitmap(imageScaled, imageToSelect, 720, 576);
					}
					  
					// Setup keeps the full path, and the label shows only the file name.
					Setup.tvBkgImage = imageToSelect;
					imageTvValLab.setText(Path.GetFileName(imageToSelect));
                    imageTvValLab.draw();

					if (tvOutView != null)
					{
						// All four TV layers reload the same file and are redrawn before the
						// sprite font and the karaoke view are rebuilt.
						tvOutView.backgroundTV.reloadImageFromFile(imageToSelect);
						tvOutView.panelFade.reloadImageFromFile(imageToSelect);
						tvOutView.panelFadeUp.reloadImageFromFile(imageToSelect);
						tvOutView.panelFadeDown.reloadImageFromFile(imageToSelect);

				        tvOutView.backgroundTV.draw();
				        tvOutView.panelFade.draw();
						tvOutView.panelFadeUp.draw();
						tvOutView.panelFadeDown.draw();

						tvOutView.setupSpriteFont();
						tvOutView.rewriteKaraokeView();
					}

					// Closing also returns the New button, LED, delete key and help topic to their
					// normal state.
					closeBrowserForm();
				}
			}
		}

		/// <summary>
		/// Closes the topmost overlay, in order drop-down, preview, browser, and returns true when
		/// it closed one; false means Esc was not handled by this panel.
		/// </summary>
		public bool escPressed()
		{
			if (combobox.isVisible())
			{
				combobox.Hide();
				return true;
			}
			else if (previewKaraoke.isVisible())
			{
				// This path hides the preview without calling setRealtimeLabelBarBeat(true),
				// unlike the tap handler.
				previewKaraoke.setVisible(false);
                previewKaraoke.draw();
				return true;
			}
			else if (browserForm.isVisible() && browserForm.library_hasFocus())
			{
				closeBrowserForm();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Item delegates return object. The drop-down shows these display names, and the commit
		/// receives only the index.
		/// </summary>
		private object getFontItemNames(int index)
		{
			return fontListNames[index];
		}

		private object getFontItem(int index)
		{
			return fontList[index];
		}

        /// <summary>
        /// Stores the index as a byte and shows its display name. Nothing is redrawn on the LCD
        /// here; the next Preview reads the new Setup.lcdFont.
        /// </summary>
        private void fontLcdSelectedFromCombobox(int val) {
            string no = (string)getFontItem(val);

            Setup.lcdFont = (byte)val;
            fontLcdValLab.setText((string)getFontItemNames(val));
            fontLcdValLab.draw();
        }

		/// <summary>
		/// The drop-down opens just below the value label, spans from the label's left edge to the
		/// arrow's right edge and is 102 px high, with the current Setup index preselected.
		/// </summary>
		private void fontLcd_OnMouseDown(object sender, int x, int y)
		{
			int px = fontLcdValLab.getPosX();
			int py = fontLcdValLab.getPosY() + fontLcdValLab.getCurH();
			int wid = (fontLcdBtn.getPosX() + fontLcdBtn.getCurW()) - fontLcdValLab.getPosX();
			int hei = 102;

			combobox.clear();
			combobox.setCellType(null);
			combobox.setItemCount(fontList.Length);
			// The second argument of setItemDelegate is false for fonts, colours, images and
			// presets and true for sizes and alignments.
			combobox.setItemDelegate(new ListItemDelegate(getFontItemNames), false);
			combobox.setCommitDelegate(new ComboboxCommitDelegate(this.fontLcdSelectedFromCombobox));
            combobox.Open(px, py, wid, hei, Setup.lcdFont);
		}

		private object getSizeItem(int index)
		{
			return sizeListDescr[index];
		}

        /// <summary>
        /// Like the other LCD commits, this only updates Setup and the label.
        /// </summary>
        private void sizeLcdSelectedFromCombobox(int val)
		{
		    string no = (string)sizeListDescr[val];

            Setup.lcdSize = (byte)val;
            sizeLcdValLab.setText(no);
            sizeLcdValLab.draw();
		}

		private void sizeLcd_OnMouseDown(object sender, int x, int y)
		{
			int px = sizeLcdValLab.getPosX();
			int py = sizeLcdValLab.getPosY() + sizeLcdValLab.getCurH();
			int wid = (sizeLcdBtn.getPosX() + sizeLcdBtn.getCurW()) - sizeLcdValLab.getPosX();
			// Height grows with the entry count: 62 px for the three sizes, 42 px for the two
			// alignments and 102 or 124 px for the longer lists.
			int hei = 62;

			combobox.clear();
			combobox.setCellType(null);
			combobox.setItemCount(sizeListDescr.Length);
			combobox.setItemDelegate(new ListItemDelegate(getSizeItem), true);
			combobox.setCommitDelegate(new ComboboxCommitDelegate(this.sizeLcdSelectedFromCombobox));
			combobox.Open(px, py, wid, hei, Setup.lcdSize);
		}

		private object getAlignItem(int index)
		{
			return alignListDescr[index];
		}

		private void alignLcdSelectedFromCombobox(int val)
		{
            string no = (string)getAlignItem(val);

            Setup.lcdAlign = (byte)val;
            alignLcdValLab.setText(no);
            alignLcdValLab.draw();
		}

		private void alignLcd_OnMouseDown(object sender, int x, int y)
		{
			int px = alignLcdValLab.getPosX();
			int py = alignLcdValLab.getPosY() + alignLcdValLab.getCurH();
			int wid = (alignLcdBtn.getPosX() + alignLcdBtn.getCurW()) - alignLcdValLab.getPosX();
			int hei = 42;

			combobox.clear();
			combobox.setCellType(null);
			combobox.setItemCount(alignListDescr.Length);
            combobox.setItemDelegate(new ListItemDelegate(getAlignItem), true);
            combobox.setCommitDelegate(new ComboboxCommitDelegate(this.alignLcdSelectedFromCombobox));
            combobox.Open(px, py, wid, hei, Setup.lcdAlign);
		}

		/// <summary>
		/// Returns the uint boxed as object; commits unbox it with (uint), which works only because
		/// the boxed value is exactly a uint.
		/// </summary>
		private object getColorItem(int index)
		{
		    return colorList[index];
		}

        private object getColorItemBack(int index)
        {
            return colorListBack[index];
        }

        /// <summary>
        /// The colour index goes to Setup, and the swatch is repainted with the colour itself.
        /// </summary>
        private void txtColorLcdSelectedFromCombobox(int val)
		{
		    uint no = (uint)getColorItem(val);

            Setup.lcdTxtCol = (byte)val;
            txtColLcdVal.setBackgroundColor(no);
            txtColLcdVal.draw();
		}

		private void txtColLcd_OnMouseDown(object sender, int x, int y)
		{
			int px = txtColLcdVal.getPosX();
			int py = txtColLcdVal.getPosY() + txtColLcdVal.getCurH();
			int wid = (txtColLcdBtn.getPosX() + txtColLcdBtn.getCurW()) - txtColLcdVal.getPosX();
			int hei = 102;

			combobox.clear();
			combobox.setCellType(comboboxColoListCell);
			combobox.setItemCount(colorList.Length);
			combobox.setItemDelegate(new ListItemDelegate(this.getColorItem), false);
			combobox.setCommitDelegate(new ComboboxCommitDelegate(this.txtColorLcdSelectedFromCombobox));
			combobox.Open(px, py, wid, hei, Setup.lcdTxtCol);
		}

        private void karColorLcdSelectedFromCombobox(int val)
        {
            uint no = (uint)getColorItem(val);

            Setup.lcdKarCol = (byte)val;
            karColLcdVal.setBackgroundColor(no);
            karColLcdVal.draw();
        }

		private void karColLcd_OnMouseDown(object sender, int x, int y)
		{
			int px = karColLcdVal.getPosX();
			int py = karColLcdVal.getPosY() + karColLcdVal.getCurH();
			int wid = (karColLcdBtn.getPosX() + karColLcdBtn.getCurW()) - karColLcdVal.getPosX();
			int hei = 102;

			combobox.clear();
			combobox.setCellType(comboboxColoListCell);
			combobox.setItemCount(colorList.Length);
			combobox.setItemDelegate(new ListItemDelegate(this.getColorItem), false);
			combobox.setCommitDelegate(new ComboboxCommitDelegate(this.karColorLcdSelectedFromCombobox));
            combobox.Open(px, py, wid, hei, Setup.lcdKarCol);
		}

        /// <summary>
        /// Background commits look the colour up in colorListBack, matching the list the drop-down
        /// showed.
        /// </summary>
        private void bkgColorLcdSelectedFromCombobox(int val)
        {
            uint no = (uint)getColorItemBack(val);;

            Setup.lcdBkgCol = (byte)val;
            bkgColLcdVal.setBackgroundColor(no);
            bkgColLcdVal.draw();
        }

		private void bkgColLcd_OnMouseDown(object sender, int x, int y)
		{
			int px = bkgColLcdVal.getPosX();
			int py = bkgColLcdVal.getPosY() + bkgColLcdVal.getCurH();
			int wid = (bkgColLcdBtn.getPosX() + bkgColLcdBtn.getCurW()) - bkgColLcdVal.getPosX();
			int hei = 102;

			combobox.clear();
            combobox.setCellType(comboboxColoListCell);
            combobox.setItemCount(colorListBack.Length);
            combobox.setItemDelegate(new ListItemDelegate(this.getColorItemBack), false);
            combobox.setCommitDelegate(new ComboboxCommitDelegate(this.bkgColorLcdSelectedFromCombobox));
			combobox.Open(px, py, wid, hei, Setup.lcdBkgCol);
		}

        /// <summary>
        /// Besides Setup and the label, rebuilds the TV font at the tvSizeList size for the current
        /// size index. The cell length is 120 percent of that size: font 0 at Medium is 55, giving
        /// (int)(55 * 1.2f) = 66. The sprite font and the view are then rebuilt.
        /// </summary>
        private void fontTvSelectedFromCombobox(int val)
        {
            string no = (string)getFontItem(val);

            Setup.tvFont = (byte)val;
            fontTvValLab.setText((string)getFontItemNames(val));
            fontTvValLab.draw();

            if (tvOutView != null)
            {
                // Setup.tvFont was just set to val, so this reads the new font's row.
                int size = tvSizeList[Setup.tvFont, Setup.tvSize];
                tvOutView.karaokeTV.setTextFont(new GL_Font(no, size, false, true));
                tvOutView.karaokeTV.setCellLength((int)(((float)size) * 1.2f));
                tvOutView.setupSpriteFont();
                tvOutView.rewriteKaraokeView();
            }
        }

		private void fontTv_OnMouseDown(object sender, int x, int y)
		{
			int px = fontTvValLab.getPosX();
			int py = fontTvValLab.getPosY() + fontTvValLab.getCurH();
			int wid = (fontTvBtn.getPosX() + fontTvBtn.getCurW()) - fontTvValLab.getPosX();
			int hei = 102;

			combobox.clear();
			combobox.setCellType(null);
			combobox.setItemCount(fontList.Length);
			combobox.setItemDelegate(new ListItemDelegate(this.getFontItemNames), false);
			combobox.setCommitDelegate(new ComboboxCommitDelegate(this.fontTvSelectedFromCombobox));
            combobox.Open(px, py, wid, hei, Setup.tvFont);
		}

        /// <summary>
        /// val and Setup.tvSize are the same here, because Setup.tvSize is set to val first; the
        /// size picks a column of tvSizeList in the current font's row.
        /// </summary>
        private void sizeTvSelectedFromCombobox(int val)
        {
            string no = (string)sizeListDescr[val];

            Setup.tvSize = (byte)val;
            sizeTvValLab.setText(no);
            sizeTvValLab.draw();

            if (tvOutView != null)
            {
                // The family comes from fontList (not the display name) for the current
                // Setup.tvFont.
                string font = (string)fontList[Setup.tvFont];
                tvOutView.karaokeTV.setTextFont(new GL_Font(font, tvSizeList[Setup.tvFont, val], false, true));

                int size = tvSizeList[Setup.tvFont, Setup.tvSize];
                tvOutView.karaokeTV.setCellLength((int)(((float)size) * 1.2f));

                tvOutView.setupSpriteFont();
                tvOutView.rewriteKaraokeView();
            }
        }

		private void sizeTv_OnMouseDown(object sender, int x, int y)
		{
			int px = sizeTvValLab.getPosX();
			int py = sizeTvValLab.getPosY() + sizeTvValLab.getCurH();
			int wid = (sizeTvBtn.getPosX() + sizeTvBtn.getCurW()) - sizeTvValLab.getPosX();
			int hei = 62;

			combobox.clear();
			combobox.setCellType(null);
			combobox.setItemCount(sizeListDescr.Length);
			combobox.setItemDelegate(new ListItemDelegate(this.getSizeItem), true);
			combobox.setCommitDelegate(new ComboboxCommitDelegate(this.sizeTvSelectedFromCombobox));
            combobox.Open(px, py, wid, hei, Setup.tvSize);
		}

        /// <summary>
        /// Setup keeps the index, while the TV karaoke receives the alignment code from
        /// alignListVal, e.g. index 1 gives 6.
        /// </summary>
        private void alignTvSelectedFromCombobox(int val)
        {
            string no = (string)getAlignItem(val);

            Setup.tvAlign = (byte)val;
            alignTvValLab.setText(no);
            alignTvValLab.draw();

            if (tvOutView != null)
            {
                // Only the alignment changes, so the sprite font is not rebuilt before the view is
                // rewritten.
                tvOutView.karaokeTV.setHorizAlign(alignListVal[val]);
                tvOutView.rewriteKaraokeView();
            }
        }

		private void alignTv_OnMouseDown(object sender, int x, int y)
		{
			int px = alignTvValLab.getPosX();
			int py = alignTvValLab.getPosY() + alignTvValLab.getCurH();
			int wid = (alignTvBtn.getPosX() + alignTvBtn.getCurW()) - alignTvValLab.getPosX();
			int hei = 42;

			combobox.clear();
			combobox.setCellType(null);
			combobox.setItemCount(alignListDescr.Length);
			combobox.setItemDelegate(new ListItemDelegate(this.getAlignItem), true);
			combobox.setCommitDelegate(new ComboboxCommitDelegate(this.alignTvSelectedFromCombobox));
			combobox.Open(px, py, wid, hei, Setup.tvAlign);
		}

        /// <summary>
        /// Stores and shows the new text colour, then gives it to the TV karaoke, rebuilds the
        /// sprite font and calls scrollToTarget instead of rewriteKaraokeView.
        /// </summary>
        private void txtColorTvSelectedFromCombobox(int val)
		{
		    uint no = (uint)getColorItem(val);

			Setup.tvTxtCol = (byte)val;
            txtColTvVal.setBackgroundColor(no);
            txtColTvVal.draw();

            if (tvOutView != null)
            {
                tvOutView.karaokeTV.setTextColor(no);
                tvOutView.setupSpriteFont();
                tvOutView.karaokeTV.scrollToTarget();
            }

		}

		private void txtColTv_OnMouseDown(object sender, int x, int y)
		{
			int px = txtColTvVal.getPosX();
			int py = txtColTvVal.getPosY() + txtColTvVal.getCurH();
			int wid = (txtColTvBtn.getPosX() + txtColTvBtn.getCurW()) - txtColTvVal.getPosX();
			int hei = 102;

			combobox.clear();
			combobox.setCellType(comboboxColoListCell);
			combobox.setItemCount(colorList.Length);
			combobox.setItemDelegate(new ListItemDelegate(this.getColorItem), false);
			combobox.setCommitDelegate(new ComboboxCommitDelegate(this.txtColorTvSelectedFromCombobox));
			combobox.Open(px, py, wid, hei, Setup.tvTxtCol);
		}

        /// <summary>
        /// Same flow as the text colour, but the colour goes to setTextColorHighlight.
        /// </summary>
        private void karColorTvSelectedFromCombobox(int val)
		{
		    uint no = (uint)getColorItem(val);

			Setup.tvKarCol = (byte)val;
            karColTvVal.setBackgroundColor(no);
            karColTvVal.draw();

			if (tvOutView != null)
			{
				tvOutView.karaokeTV.setTextColorHighlight(no);
				tvOutView.setupSpriteFont();
				tvOutView.karaokeTV.scrollToTarget();
			}
		}

		private void karColTv_OnMouseDown(object sender, int x, int y)
		{
			int px = karColTvVal.getPosX();
			int py = karColTvVal.getPosY() + karColTvVal.getCurH();
			int wid = (karColTvBtn.getPosX() + karColTvBtn.getCurW()) - karColTvVal.getPosX();
			int hei = 102;

			combobox.clear();
			combobox.setCellType(comboboxColoListCell);
			combobox.setItemCount(colorList.Length);
			combobox.setItemDelegate(new ListItemDelegate(this.getColorItem), false);
			combobox.setCommitDelegate(new ComboboxCommitDelegate(this.karColorTvSelectedFromCombobox));
			combobox.Open(px, py, wid, hei, Setup.tvKarCol);
		}

		/// <summary>
		/// Choosing a background colour also clears tvBkgImage and resets the image label, so Setup
		/// never holds both a chosen colour and an image from this path.
		/// </summary>
		private void bkgColorTvSelectedFromCombobox(int val)
		{
		    uint no = (uint)getColorItemBack(val);

			Setup.tvBkgCol = (byte)val;
			Setup.tvBkgImage = "";
            bkgColTvVal.setBackgroundColor(no);
            bkgColTvVal.draw();

            imageTvValLab.setText("no image");
            imageTvValLab.draw();

			if (tvOutView != null)
			{
				// Only backgroundTV and panelFade get the new colour; panelFadeUp and
				// panelFadeDown are only redrawn.
				tvOutView.backgroundTV.setBackgroundColor(no);
				tvOutView.panelFade.setBackgroundColor(no);
			    tvOutView.backgroundTV.draw();
			    tvOutView.panelFade.draw();
				tvOutView.panelFadeUp.draw();
				tvOutView.panelFadeDown.draw();

				tvOutView.setupSpriteFont();
				tvOutView.karaokeTV.scrollToTarget();
			}
		}

		private void bkgColTv_OnMouseDown(object sender, int x, int y)
		{
			int px = bkgColTvVal.getPosX();
			int py = bkgColTvVal.getPosY() + bkgColTvVal.getCurH();
			int wid = (bkgColTvBtn.getPosX() + bkgColTvBtn.getCurW()) - bkgColTvVal.getPosX();
			int hei = 102;

			combobox.clear();
			combobox.setCellType(comboboxColoListCell);
            combobox.setItemCount(colorListBack.Length);
            combobox.setItemDelegate(new ListItemDelegate(this.getColorItemBack), false);
            combobox.setCommitDelegate(new ComboboxCommitDelegate(this.bkgColorTvSelectedFromCombobox));
			combobox.Open(px, py, wid, hei, Setup.tvBkgCol);
		}

		/// <summary>
		/// Bounds-checked because the list length depends on the folder contents; outside the range
		/// it returns null. Index 0 gives the placeholder's name, "No Image".
		/// </summary>
		private object getImageItem(int index)
		{
			if (index >= 0 && index < imageList.Length)
			{
				return imageList[index].Name;
			}
			return null;
		}

        /// <summary>
        /// Ignores indices outside imageList. Index 0 clears the image and restores the TV
        /// background colour from Setup.tvBkgCol; any other index selects that file from
        /// imagesPathHD.
        /// </summary>
        private void imagetvSelectedFromCombobox(int val)
        {
            if (val >= 0 && val < imageList.Length)
		    {  
				// The placeholder FileInfo is never opened; only its position in the list is used.
				if (val == 0) // no image
				{
					Setup.tvBkgImage = "";
					imageTvValLab.setText("no image");
                    imageTvValLab.draw();

					if (tvOutView != null)
					{
					tvOutView.backgroundTV.setBackgroundColor((uint) getColorItemBack(Setup.tvBkgCol));
					tvOutView.panelFade.setBackgroundColor((uint) getColorItemBack(Setup.tvBkgCol));
				    tvOutView.backgroundTV.draw();
                    tvOutView.panelFade.draw();
                    tvOutView.panelFadeUp.draw();
                    tvOutView.panelFadeDown.draw();

					tvOutView.setupSpriteFont();
					tvOutView.rewriteKaraokeView();
					}
				}   
	            else
	            {
					// The activity indicator stays up during the size check, a possible rescale
					// and the layer reload, and is hidden at the end of this branch.
					Program.activityIndicator.Show();

                    // verifico la dimensione
					if (!Program.checkImageSize(imageList[val].FullName))
					{
                        // An image that fails checkImageSize is rescaled to 720x576 in place, as
                        // in select().
                        string imageScaled = imageList[val].FullName;
                        Program.scaleBitmap(imageScaled, imageList[val].FullName, 720, 576);
					}

				    // Unlike select(), only backgroundTV and panelFade reload the file here;
				    // panelFadeUp and panelFadeDown are just redrawn.
				    FileInfo fi = imageList[val];
					Setup.tvBkgImage = fi.FullName;
					imageTvValLab.setText(fi.Name);
                    imageTvValLab.draw();

		            if (tvOutView != null)
		            {
						tvOutView.backgroundTV.reloadImageFromFile(fi.FullName);
						tvOutView.panelFade.reloadImageFromFile(fi.FullName);
				        tvOutView.backgroundTV.draw();
				        tvOutView.panelFade.draw();
				        tvOutView.panelFadeUp.draw();
				        tvOutView.panelFadeDown.draw();
						tvOutView.setupSpriteFont();
						tvOutView.rewriteKaraokeView();
		            }
					Program.activityIndicator.Hide();
	            }
            }
		}

		/// <summary>
		/// Rescans the folder each time the image drop-down opens. It is wider than the others,
		/// reaching the New button's right edge, and 124 px high, and index 0 is preselected rather
		/// than the current image.
		/// </summary>
		private void imageTv_OnMouseDown(object sender, int x, int y)
		{
			int px = imageTvValLab.getPosX();
			int py = imageTvValLab.getPosY() + imageTvValLab.getCurH();
			int wid = (browseImgBtn.getPosX() + browseImgBtn.getCurW()) - imageTvValLab.getPosX();
			int hei = 124;

			// Creating the folder first keeps GetFiles from failing when the folder does not exist
			// yet.
			if (!Directory.Exists(imagesPathHD))
			{
			    Directory.CreateDirectory(imagesPathHD);
			}
			
			List<FileInfo> tempList = new List<FileInfo>(); 
			DirectoryInfo directory = new DirectoryInfo(imagesPathHD);
			// The placeholder goes first so the drop-down index 0 always means no image.
			tempList.Add( new FileInfo("No Image"));
            // Each pattern is searched in turn, so files are grouped by extension (jpg, jpeg, png,
            // bmp) rather than sorted together.
            tempList.AddRange(directory.GetFiles("*.jpg"));
            tempList.AddRange(directory.GetFiles("*.jpeg"));
            tempList.AddRange(directory.GetFiles("*.png"));
            tempList.AddRange(directory.GetFiles("*.bmp"));
			imageList = tempList.ToArray();

			combobox.clear();
			combobox.setCellType(null);
			combobox.setItemCount(imageList.Length);
            combobox.setItemDelegate(new ListItemDelegate(this.getImageItem), false);
            combobox.setCommitDelegate(new ComboboxCommitDelegate(this.imagetvSelectedFromCombobox));
			// The commit checks its index against this same imageList, which stays unchanged until
			// the drop-down is opened again.
			combobox.Open(px, py, wid, hei, 0);
		}

		/// <summary>
		/// Opens the preview only when it is not already visible. It closes the drop-down and the
		/// browser, applies the LCD font, size, alignment and colours from Setup, then highlights
		/// sample rows to show the highlight colour.
		/// </summary>
		private void previewBtn_OnMouseDown(object sender, int x, int y)
		{
			if (!previewKaraoke.isVisible())
			{
			    // setRealtimeLabelBarBeat(false) here is reversed by previewKaraoke_OnMouseDown.
			    Program.headerForm.setRealtimeLabelBarBeat(false);
			    
                combobox.Hide();
                closeBrowserForm();

                previewKaraoke.setItemDelegate(new ListItemDelegate(this.previewKaraokeRow));
				// 10 items are declared, but previewKaraokeRow has text only for rows 0 to 7; rows
				// 8 and 9 return empty strings.
				previewKaraoke.setItemsCount(10);

				string font = fontList[Setup.lcdFont];
				// Size comes from the 95 percent table: font 0 at Large is 62 * 95 / 100 = 58, and
				// the cell length is (int)(58 * 1.1f) = 63.
				int size = lcdSizeList[Setup.lcdFont, Setup.lcdSize];
				previewKaraoke.setTextFont(new GL_Font(font, size));
				
				previewKaraoke.setHorizAlign(alignListVal[Setup.lcdAlign]);
				int cellLength = (int) (((float) size) * 1.1f);
				previewKaraoke.setCellLength(cellLength);

                uint txCol = colorList[Setup.lcdTxtCol];
                uint karCol = colorList[Setup.lcdKarCol];
                uint bkgCol = colorListBack[Setup.lcdBkgCol];
				previewKaraoke.setTextColor(txCol);
				previewKaraoke.setTextColorHighlight(karCol);
				// The background colour is used both behind highlighted text and for the widget
				// itself, so highlighting changes only the text colour.
				previewKaraoke.setBackColorHighlight(bkgCol);
				previewKaraoke.setBackColor(bkgCol);

		        previewKaraoke.setVisible(true);

				previewKaraoke.scrollToItem(0);
				string s = (string) previewKaraokeRow(0);
				previewKaraoke.highlightText(0, s.Length, true, true, false);
				s = (string) previewKaraokeRow(1);
				previewKaraoke.highlightText(1, s.Length, true, true, false);
				s = (string) previewKaraokeRow(2);
				previewKaraoke.highlightText(2, s.Length, true, true, false);
				s = (string) previewKaraokeRow(3);
				// Rows 0 to 2 are fully highlighted and row 3 up to half its length by integer
				// division, e.g. 33 characters gives 16.
				previewKaraoke.highlightText(3, s.Length/2, true, true, false);
			}
        }

		/// <summary>
		/// Opens the preset names below the Presets button, 124 px high, with the first preset
		/// preselected.
		/// </summary>
		private void resetBtn_OnMouseDown(object sender, int x, int y)
		{
			int px = resetBtn.getPosX();
			int py = resetBtn.getPosY() + resetBtn.getCurH();
			int wid = resetBtn.getPosX() + resetBtn.getCurW();
			int hei = 124;

			combobox.clear();
			combobox.setCellType(null);
			combobox.setItemCount(presetVideoList.Length);
			combobox.setItemDelegate(new ListItemDelegate(this.getPresetDescr), false);
            combobox.setCommitDelegate(new ComboboxCommitDelegate(this.presetSelectedFromCombobox));
			combobox.Open(px, py, wid, hei, 0);
		}

		private object getPresetDescr(int i)
		{
			return presetVideoList[i].name;
		}

        /// <summary>
        /// Ignores indices outside the preset list. Otherwise it copies all thirteen preset
        /// settings into Setup, refreshes the panel and rebuilds the TV karaoke. tvKaraokeMode is
        /// not part of a preset and keeps its value.
        /// </summary>
        private void presetSelectedFromCombobox(int val)
        {
            if (val >= 0 && val < presetVideoList.Length)
            {
                PresetVideo pv = presetVideoList[val];

                Setup.lcdFont = pv.lcdFont;
                Setup.lcdSize = pv.lcdSize;
                Setup.lcdAlign = pv.lcdAlign;
                Setup.lcdTxtCol = pv.lcdTxtCol;
                Setup.lcdKarCol = pv.lcdKarCol;
                Setup.lcdBkgCol = pv.lcdBkgCol;

                Setup.tvFont = pv.tvFont;
                Setup.tvSize = pv.tvSize;
                Setup.tvAlign = pv.tvAlign;
                Setup.tvTxtCol = pv.tvTxtCol;
                Setup.tvKarCol = pv.tvKarCol;
                Setup.tvBkgCol = pv.tvBkgCol;
                Setup.tvBkgImage = pv.tvBkgImage;

                // The karaoke engine is suspended while the panel is refreshed and the TV karaoke
                // is rebuilt, then resumed.
                Program.engine.suspendKaraoke(true);

                loadValFromSetup();

                if (tvOutView != null)
                {
                    // setupKaraokeTv reapplies the TV settings as a whole instead of the
                    // single-field updates the other commits make.
                    tvOutView.setupKaraokeTv();
                    tvOutView.rewriteKaraokeView();
                }

                Program.engine.suspendKaraoke(false);
            }
        }

		/// <summary>
		/// Holds one preset. The byte fields are indices into fontList, sizeListDescr,
		/// alignListDescr, colorList and colorListBack and are copied one for one into the Setup
		/// fields of the same names.
		/// </summary>
		public class PresetVideo
		{
			public string name;
			public byte lcdFont;
			public byte lcdSize;
			public byte lcdAlign;
			public byte lcdTxtCol;
			public byte lcdKarCol;
			public byte lcdBkgCol;
			public byte tvFont;
			public byte tvSize;
			public byte tvAlign;
			public byte tvTxtCol;
			public byte tvKarCol;
			public byte tvBkgCol;
			public string tvBkgImage;

			public PresetVideo(string name, byte lcdFont, byte lcdSize, byte lcdAlign, byte lcdTxtCol, byte lcdKarCol, byte lcdBkgCol, byte tvFont, byte tvSize, byte tvAlign, byte tvTxtCol, byte tvKarCol, byte tvBkgCol, string tvBkgImage)
			{
				this.name = name;
				this.lcdFont = lcdFont;
				this.lcdSize = lcdSize;
				this.lcdAlign = lcdAlign;
				this.lcdTxtCol = lcdTxtCol;
				this.lcdKarCol = lcdKarCol;
				this.lcdBkgCol = lcdBkgCol;
				this.tvFont = tvFont;
				this.tvSize = tvSize;
				this.tvAlign = tvAlign;
				this.tvTxtCol = tvTxtCol;
				this.tvKarCol = tvKarCol;
				this.tvBkgCol = tvBkgCol;
				this.tvBkgImage = tvBkgImage;
			}
		}

		/// <summary>
		/// Sample text for the preview: rows 0 to 7 have fixed lines and any other row gives an
		/// empty string. Each result is uppercased.
		/// </summary>
		private object previewKaraokeRow(int row)
		{
			string s = "";
	        switch (row)
	        {
                case 0:
	                s = "Lorem ipsum dolor sit amet,";
                    break;
                case 1:
                    s = "consectetur adipisicing elit,";
                    break;
                case 2:
                    s = "sed eiusmod tempor incididunt";
	                break;
                case 3:
                    s = "ut labore et dolore magna aliqua.";
                    break;
                case 4:
                    s = "Ut enim ad minim veniam,";
                    break;
                case 5:
                    s = "quis nostrud exercitation ";
                    break;
                case 6:
                    s = "ullamco laboris nisi ut aliquip";
                    break;
                case 7:
                    s = "ex ea commodi consequat.";
                    break;
	        }
			// ToUpper is applied to every row, so the lengths used for highlighting match the
			// displayed text.
			return s.ToUpper();
		}

		/// <summary>
		/// A tap on the preview hides it and turns the header's realtime beat label back on.
		/// </summary>
		private void previewKaraoke_OnMouseDown(object sender, int x, int y)
		{
		    Program.headerForm.setRealtimeLabelBarBeat(true);

            previewKaraoke.setVisible(false);
		    previewKaraoke.draw();
		}


		/// <summary>
		/// Must be set before the panel is first hidden, since hideComponents closes the browser.
		/// encoder, select, escPressed and the image handlers also use it.
		/// </summary>
		public void setBrowserForm(BrowserForm brwForm)
		{
			browserForm = brwForm;
		}

		/// <summary>
		/// Toggles the media browser used to pick or import an image: it opens when hidden and
		/// closes when already visible.
		/// </summary>
		private void browseImgBtn_OnMouseDown(object sender, int x, int y)
		{
			// Closes any drop-down first so that only one overlay is open at a time.
			combobox.Hide();

			if (!Directory.Exists(imagesPathHD))
			{
			    Directory.CreateDirectory(imagesPathHD);
			}

			if (!browserForm.isVisible())
			{
				// Limits the browser to images, disables the artist, on-the-fly and playlist
				// filters and starts in folder mode at the root, with the song list active.
				browserForm.mediaBrowser.setImageFilter();
				
				browserForm.disableFilters(FilterBarForm.KeyCode.ARTIST);
				browserForm.disableFilters(FilterBarForm.KeyCode.ONTHEFLY);
				browserForm.disableFilters(FilterBarForm.KeyCode.PLAYLIST);

				browserForm.songListMode = BrowserForm.SONGLIST_MODE.FOLDERS;
				browserForm.activeWin = BrowserForm.FUNCTION_AREA.SONGLIST;
				browserForm.backToRoot(false);

				// With a removable drive connected, that drive is selected and Program.ActualPath
				// is scanned. Otherwise the user is asked whether to continue, and on yes the
				// internal drive's image root is shown.
				if (browserForm.mediaBrowser.isRemovableDriveConnected())
				{
				    Program.SelectNewMedia(DriveType.Removable);
				    browserForm.mediaBrowser.ScanActualFolder(Program.ActualPath, false);
				}
				else
				{
					// ShowModal is read as blocking: result is checked immediately after it
					// returns.
					Program.messageBox.ShowModal("Import new images", "Insert usb pen to import\n new images, continue anyway?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.INFO);
				    if (!Program.messageBox.result)
				    {
				        return;
				    }

				    // A "no" answer returns above this line, leaving the browser hidden and the
				    // New button unchanged.
				    Program.SelectNewMedia(DriveType.Internal);
					browserForm.mediaBrowser.ScanActualFolder(browserForm.mediaBrowser.RootImages, false);
					browserForm.SetHeaderListText("Images");
				}

				browserForm.Show();
                browserForm.library_setHalfScreen(false);
                browserForm.backButton_setDisabled();
				browserForm.filterBarForm.SetButtonText(FilterBarForm.KeyCode.FOLDER,"IMAGES");

                // While the browser is open the New button stays SELECTED and the LED is set to
                // FLASH; DeleteKey(true) and the LED setting are undone in closeBrowserForm.
                browseImgBtn.setState(GUIButton.States.SELECTED);
                browseImgBtn.draw();
				Program.mainBarForm.DeleteKey(true);
				Program.panel.LedEnter = Panel.LED_MODE.FLASH;

                Program.helpForm.setWindow("selimmagine");
			}
			else
			{
				closeBrowserForm();
			}
		}

		/// <summary>
		/// Undoes what browseImgBtn_OnMouseDown set when opening: LED off, the folder button text
		/// back to FILES, the New button to DEFAULT, DeleteKey(false) and the help topic back to
		/// video. It is also reached when the browser was never opened, e.g. from hideComponents.
		/// </summary>
		private void closeBrowserForm()
		{
			Program.panel.LedEnter = Panel.LED_MODE.OFF;

			browserForm.Hide();
			browserForm.filterBarForm.SetButtonText(FilterBarForm.KeyCode.FOLDER,"FILES");

		    browseImgBtn.setState(GUIButton.States.DEFAULT);
            browseImgBtn.draw();
			Program.mainBarForm.DeleteKey(false);

            Program.helpForm.setWindow("video");
		}

		/// <summary>
		/// Uses the same visible-and-focused test as encoder, select and escPressed.
		/// </summary>
		public bool isBrowserFormVisible()
		{
			if (browserForm.isVisible() && browserForm.library_hasFocus())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deletes only the selected entry and only when it is a file, and only while the browser
		/// list has focus. Any exception from delete is caught and dropped, so the panel keeps
		/// running.
		/// </summary>
		public void deleteKeyHit()
		{
			if (browserForm.isVisible() && browserForm.library_hasFocus())
			{
				// The selected item is cast to SongInfos, as in select().
				SongInfos i = (SongInfos) browserForm.getCurrentSelectedItem();
				if (i.type == EntryType.File)
				{
					try
					{
						browserForm.delete();
					}
					catch
					{
					}
				}
			}
		}
    }
}
