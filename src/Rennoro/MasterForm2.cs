/*
 * Runs a two-view master keyboard screen. In the instrument view, sixteen category buttons each
 * open one shared popup list of GS instruments or drum kits, and committing a row writes that
 * sound into the engine's actual master. In the patch view, sixteen slot buttons show one page of
 * the patchBrowser list, with First/Prev/Next/Last paging, an add button that names and creates a
 * patch file, and backup/import copying between path_rennoro and path_extdrive. masterWin decides
 * which buttons link_events wires, so unlink_events must run before it changes. send_page, page2,
 * selected_patch and selected_page carry paging and selection between handlers.
 */
using System;
using System.IO;
using System.Threading;
using GUI;

namespace Rennoro
{
    /// <summary>
    /// The constructor builds every widget hidden through initializeComponents. showComponents
    /// makes the screen live and hideComponents or Hide_All take it down again. Input reaches the
    /// form through mouse-down handlers, the overridden key and encoder callbacks, and
    /// mainBarForm_KeyHit.
    /// </summary>
    class MasterForm2 : Form
    {
        public static int WIDTH = 679;
        /// <summary>
        /// HEIGHT is read once, as the initial height of the popup list built in
        /// initializeComponents; openComboBoxList later resizes the list to the size each category
        /// asks for.
        /// </summary>
        public static int HEIGHT = 391;

		/// <summary>
		/// Pairs one patch-view button with the PatchInfos it shows. showallPatch swaps pInfo for
		/// each page, and Button_Patch_Pressed and the Patches view button read pInfo.FileName to
		/// load the patch.
		/// </summary>
		class GUIButtonPatches
		{
            public GUIButton PatchBtn = null;
            /// <summary>
            /// Starts as an empty PatchInfos so that showallPatch can clear FileName and Name on
            /// every slot before any page has been filled.
            /// </summary>
            public PatchInfos pInfo = new PatchInfos();
			
			public GUIButtonPatches(GUIButton pbn)
			{
				// The button is created by createMenuButton in initializeComponents; the slot
				// object keeps it for the life of the form.
				PatchBtn = pbn;
			}
		}

        /// <summary>
        /// One value per category button, plus None. The order is not the GS family number:
        /// Button_Pressed sets ProgramChange explicitly, for example Bass uses family 4 although it
        /// is third here.
        /// </summary>
        enum ComboboxType
        {
            /// <summary>
            /// None means no instrument choice is active; editParamFromCombobox clears
            /// selectedLabel for it, and choosing a patch sets the type back to None.
            /// </summary>
            None,
            Keyboards,
            Bass,
            Guitars,
            Organs,
            Percussion,
            Strings,
            Brass,
            Reed,
            Pipe,
            Synth_Lead,
            Synth_Pad_Efx,
            Ensemble,
            Drum,
            Ethnic,
            Percussive,
            Sound_Efx
        };

        /// <summary>
        /// Chooses which of the two views showComponents opens and which buttons link_events and
        /// unlink_events wire.
        /// </summary>
        public enum MasterWindowShown
        {
            Instruments,
			Patches
        }

        /// <summary>
        /// Used for the labels; the buttons pass the same font name as a literal.
        /// </summary>
        string fontName = "TitilliumMaps26L-750wt";
        /// <summary>
        /// Height of every popup list row, returned by instrumentListCellLengthDelegate.
        /// openComboBoxList also uses it to place the header strip and its background one row above
        /// the list.
        /// </summary>
        int comboboxCellHeight = 24;
		/// <summary>
		/// hPanel only feeds the y of the paging row: hPanel * 2 - 50 = 428 for the buttons and 423
		/// for the page labels. wPanel is the width of the background panel.
		/// </summary>
		int hPanel = 239, wPanel = 679;
		/// <summary>
		/// y0 is the vertical origin for the popup list and the button grids. wsl1 and hsl1 are the
		/// list background's placeholder size before openComboBoxList resizes it.
		/// </summary>
		int y0 = 167, wsl1 = 150, hsl1 = 11;
		/// <summary>
		/// Back color shared by the category buttons, the patch buttons and the two view buttons.
		/// </summary>
		uint bgColor = 8487297;

        /// <summary>
        /// Grid pitch: each column is wBtn + xBtnSpace = 170 px to the right of the previous one.
        /// </summary>
        int wBtn = 138, hBtn = 26;
        /// <summary>
        /// Each category row is hBtn + yBtnSpace = 91 px below the previous one.
        /// </summary>
        int xBtnSpace = 32, yBtnSpace = 65;

        /// <summary>
        /// Full-width background image shown for both views.
        /// </summary>
        GUIPanel background;
        /// <summary>
        /// Page shows "Page n/m"; its text is always rebuilt from PageL's text plus the numbers.
        /// </summary>
        GUILabel Page;
        /// <summary>
        /// PageL holds the word used as the prefix of Page's text, read back through getText.
        /// </summary>
        GUILabel PageL;

        /// <summary>
        /// The sixteen category buttons of the instrument view; each opens the popup list for its
        /// family through Button_Pressed.
        /// </summary>
        GUIButton Keyboards ;
        GUIButton Bass ;
        GUIButton Guitars ;
        GUIButton Organs ;
        GUIButton Percussion ;
        GUIButton Strings ;
        GUIButton Brass ;
        GUIButton Reed ;
        GUIButton Pipe ;
        GUIButton Synth_Lead ;
        GUIButton Synth_Pad_Efx ;
        GUIButton Ensemble ;
        GUIButton Drum ;
        GUIButton Ethnic ;
        GUIButton Percussive ;
        GUIButton Sound_Efx ;
        /// <summary>
        /// Paging buttons for the patch view; their enabled states are recomputed by showallPatch
        /// and the four paging handlers.
        /// </summary>
        GUIButton Prev ;
        GUIButton Next ;
        GUIButton First ;
        GUIButton Last ;

		/// <summary>
		/// bkgBtn backs the category buttons and bkgBtn2 backs the patch slot buttons; both come
		/// from Program.
		/// </summary>
		GUIPanel bkgBtn;
		GUIPanel bkgBtn2;
		/// <summary>
		/// Icon image drawn behind the category grid; showall toggles it together with the category
		/// buttons.
		/// </summary>
		GUIPanel bkgSuoni;
		/// <summary>
		/// Opens the patch-name entry form; it is enabled only in the patch view.
		/// </summary>
		GUIButton addBtn;
		/// <summary>
		/// A single popup list is reused by every category. Button_Pressed swaps its cell type,
		/// item delegate, cell-length delegate and item count before each open.
		/// </summary>
		GUICursorList comboboxList;
		GUIPanel comboboxListBg;
        GUILabel comboboxHeader;
        GUIButton MasterBtnInstruments;
        GUIButton MasterBtnPatches;
		/// <summary>
		/// The simple cell is only the constructor's initial cell type; every category switches the
		/// list to comboboxGroupedListCell before opening it.
		/// </summary>
		ComboboxSimpleListCell comboboxSimpleListCell ;
		ComboboxGroupedListCell comboboxGroupedListCell;
		/// <summary>
		/// Background image reference for the two view buttons; the panel itself stays hidden.
		/// </summary>
		GUIPanel ButtonPanel;
        GUIButton backup ;
        GUIButton import;

        /// <summary>
        /// x0 is not assigned anywhere in this class, so it stays 0 and every "x0 + n" position is
        /// simply n.
        /// </summary>
        int x0;
        /// <summary>
        /// Layer and display index passed to every widget init.
        /// </summary>
        int z = 0;
        byte display = (byte)0;
        /// <summary>
        /// A field, not a local. initializeComponents uses it to number the patch slots and
        /// showallPatch uses it as its loop index; both reset it to 0 when they finish. The loops
        /// in Button_Pressed declare their own local i.
        /// </summary>
        int i = 0;

        HeaderMasterForm headerMaster;
        /// <summary>
        /// Null until setPatchEditor is called. showComponents, showallPatch and the paging
        /// handlers dereference it, so it must be set before the form is first shown.
        /// </summary>
        RefPatchEditor patchBrowser = null;
		/// <summary>
		/// Fetched from Program in showComponents; the key, encoder and Esc handlers forward to it
		/// only while it is visible.
		/// </summary>
		EditMidiTrackAdv advTrackView;
		
		// Combobox gestion
		bool isComboBoxOpen = false;
        /// <summary>
        /// Set by the backup and import scans when a patch file already exists at the destination.
        /// It is cleared by Save_Patches or when the user declines to overwrite.
        /// </summary>
        bool exists;
        bool ax;
        /// <summary>
        /// Outcome of the last Save_Patches or failed Delete_Patches. Button_Pressed reads it after
        /// backup or import to choose between the success message and a list refresh.
        /// </summary>
        bool result;
        /// <summary>
        /// Set by Delete_Patches. Backup copies into the external folder only when the preceding
        /// deletion succeeded.
        /// </summary>
        bool result_deleted;
        MasterWindowShown masterWin;
		/// <summary>
		/// comboboxType is the category whose button is drawn selected. comboboxType_2 is the list
		/// currently open and lets a second tap on the same button close it. comboboxTemp is the
		/// category of the last committed instrument, replayed when the instrument view is shown
		/// again.
		/// </summary>
		ComboboxType comboboxType = ComboboxType.None;
		ComboboxType comboboxType_2 = ComboboxType.None;
		ComboboxType comboboxTemp = ComboboxType.None;
        /// <summary>
        /// Wraps doEditOp; the add button hands it to Program.searchForm, which calls it back when
        /// the name entry is closed.
        /// </summary>
        KeyboardDisposeDelegate keyDisp;

        /// <summary>
        /// Shows the name of the last committed instrument or drum kit; editParamFromCombobox sets
        /// it.
        /// </summary>
        GUILabel selectedLabel;

        /// <summary>
        /// Creates and positions every widget of both views, all hidden. The constructor calls it
        /// once, before showComponents makes anything visible. Handlers are not attached here;
        /// link_events does that each time the form is shown.
        /// </summary>
        override protected void initializeComponents()
        {
			int innerGapX=16, innerGapY=9;
			// With x0 = 0 and y0 = 167 this gives gapX = 16 and gapY = 176, the origin of both
			// button grids.
			int gapX = x0 + innerGapX;
			int gapY = y0 + innerGapY;
			
			// Background shared by backup, import and the four paging buttons.
			GUIPanel BkgBtnPanel = Program.getMasterPatchBtnBgPanel();
			
            background = new GUIPanel(gui);
            background.init("MasterKeyboardBg.png", x0, 0, z, wPanel, H_LCD, 0, false, display);
            background.setVisible(false);
            background.draw();

            selectedLabel = new GUILabel(gui);
            selectedLabel.setBackColor(0x00333333);
            selectedLabel.init("Selected instrument", 325, 70, z, 350, 21, display);
            selectedLabel.setTextFont(new GL_Font(fontName, 26));
            selectedLabel.setTextColor(0x00FFE100);
            selectedLabel.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            selectedLabel.setRowHeight(28);
            selectedLabel.setVisible(false);
            selectedLabel.draw();
            Program.help.add(selectedLabel, "instrumentinuse");

            backup = new GUIButton(gui);
            // y = gapY - 72 - 39 = 65. Backup sits at x 380 and import at x 510 on the same row.
            backup.init(BkgBtnPanel, 380, gapY - 72 - 39, z, display);
            backup.setBackColor(0x00333333);
            backup.setText("Backup");
            backup.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 18));
            backup.setTextColorForState(0x001B1836, GUIButton.States.DEFAULT);
            backup.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            backup.setState(GUIButton.States.DEFAULT);
            backup.setVisible(false);
            backup.draw();
            Program.help.add(backup, "backup_master");

            import = new GUIButton(gui);
            import.init(BkgBtnPanel, 510, gapY - 72 - 39, z, display);
            import.setBackColor(0x00333333);
            import.setText("Import");
            import.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 18));
            import.setTextColorForState(0x001B1836, GUIButton.States.DEFAULT);
            import.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            import.setState(GUIButton.States.DEFAULT);
            import.setVisible(false);
            import.draw();
            Program.help.add(import, "import_master");

            Prev = new GUIButton(gui);
            // All four paging buttons share y = 428 and sit at x 20, 140, 430 and 550. They start
            // disabled until showallPatch works out their real states.
            Prev.init(BkgBtnPanel, 20, hPanel * 2 - 50, z, display);
            Prev.setText("< PREV");
            Prev.setBackColor(0x00818181);
            Prev.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 18));
            Prev.setTextColorForState(0x001B1836, GUIButton.States.DEFAULT);
            Prev.setTextColorForState(0x00B2B2B2, GUIButton.States.DISABLED);
            Prev.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            Prev.setState(GUIButton.States.DISABLED);
            Prev.setVisible(false);
            Prev.draw();
            Program.help.add(Prev, "PREV");

            First = new GUIButton(gui);
            First.init(BkgBtnPanel, 140, hPanel * 2 - 50, z, display);
            First.setBackColor(0x00818181);
            First.setText("<< FIRST");
            First.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 18));
            First.setTextColorForState(0x001B1836, GUIButton.States.DEFAULT);
            First.setTextColorForState(0x00B2B2B2, GUIButton.States.DISABLED);
            First.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            First.setState(GUIButton.States.DISABLED);
            First.setVisible(false);
            First.draw();
            Program.help.add(First, "First");

            Last = new GUIButton(gui);
            Last.init(BkgBtnPanel, 430, hPanel * 2 - 50, z, display);
            Last.setBackColor(0x00818181);
            Last.setText("LAST >>");
            Last.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 18));
            Last.setTextColorForState(0x001B1836, GUIButton.States.DEFAULT);
            Last.setTextColorForState(0x00B2B2B2, GUIButton.States.DISABLED);
            Last.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            Last.setState(GUIButton.States.DISABLED);
            Last.setVisible(false);
            Last.draw();
            Program.help.add(Last, "Last");

            Next = new GUIButton(gui);
            Next.init(BkgBtnPanel, 550, hPanel * 2 - 50, z, display);
            Next.setBackColor(0x00818181);
            Next.setText("NEXT >");
            Next.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 18));
            Next.setTextColorForState(0x001B1836, GUIButton.States.DEFAULT);
            Next.setTextColorForState(0x00B2B2B2, GUIButton.States.DISABLED);
            Next.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            Next.setState(GUIButton.States.DISABLED);
            Next.setVisible(false);
            Next.draw();
            Program.help.add(Next, "Next");

            Page = new GUILabel(gui);
            // Page is placed at x 300 and PageL at x 295 on the same row, one layer above the
            // buttons. Both are registered under the same help key.
            Page.init("", 300, hPanel * 2 - 55, z + 1, 90, 40, display);
            Page.setBackColor(0x00818181);
            Page.setTextFont(new GL_Font(fontName, 18));
            Page.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            Page.setVisible(false);
            Page.draw();
            Program.help.add(Page, "Page");

            PageL = new GUILabel(gui);
            PageL.init("Page", 295, hPanel * 2 - 55, z + 1, 90, 40, display);
            PageL.setBackColor(0x00818181);
            PageL.setTextFont(new GL_Font(fontName, 18));
            PageL.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            PageL.setVisible(false);
            PageL.draw();
            Program.help.add(PageL, "Page");

            bkgBtn = Program.getMasterBtnBgPanelSmall();
            bkgBtn2 = Program.getMasterBtnBgPanel();

            bkgSuoni = new GUIPanel(gui);
            // Icon panel at y 103, 679 x 377, drawn behind the category grid.
            bkgSuoni.init("master_icons.png", 0, 103, 0, 679, 377, 1, false, display);
            bkgSuoni.setVisible(false);

            GUIPanel addBtnBkg = Program.getAddBtnBkg();

            addBtn = new GUIButton(gui);
            // The add button uses its own background from Program, at 687, 421.
            addBtn.init(addBtnBkg, 687, 421, 1, display);
            addBtn.setBackColor(0x00454545);
            addBtn.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            addBtn.setTextOffsetY(17);
            addBtn.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 15));
            addBtn.setRowHeight(12);
            addBtn.setText("PATCH");
            addBtn.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.DEFAULT);
            addBtn.setTextColorForState(GraphicLib.RGB(0, 0, 0), GUIButton.States.SELECTED);
            addBtn.setTextColorForState(GraphicLib.RGB(69, 69, 69), GUIButton.States.DISABLED);
            addBtn.setState(GUIButton.States.DEFAULT);
            addBtn.setVisible(false);
            addBtn.draw();
            Program.help.change(addBtn, "add");

			ButtonPanel = new GUIPanel(gui);
			ButtonPanel.init("MasterBtn_?.png", 1100, 100, 1, 134, 36, 2, false, (byte)0);
			ButtonPanel.setVisible(false);
			ButtonPanel.draw();
			
			int wsl2 = 400;
			// Initial popup list size 400 x 391; openComboBoxList replaces it with the
			// per-category size.
			int hsl2 = HEIGHT;
			
			// Init combobox list and cell for temporal use
			comboboxSimpleListCell = new ComboboxSimpleListCell(gui, true);
			comboboxGroupedListCell = new ComboboxGroupedListCell(gui);
			
            comboboxHeader = new GUILabel(gui);
            comboboxHeader.setBackColor(0x00444444);
            // Header strip that titles the popup list; openComboBoxList moves it just above the
            // list each time it opens.
            comboboxHeader.init("  INSTRUMENTS", x0+2, y0, z+1, 283, comboboxCellHeight, display);
            comboboxHeader.setTextColor(0x00FFFFFF);
            comboboxHeader.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            comboboxHeader.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            comboboxHeader.setVisible(false);
            comboboxHeader.draw();

            comboboxListBg = new GUIPanel(gui);
			// Placeholder position and size only; openComboBoxList moves and resizes this panel so
			// that it frames both the header and the list.
			comboboxListBg.init(0, 1000, 300, z+1, wsl1, hsl1, display);
			comboboxListBg.setVisible(false);
			comboboxListBg.draw();

			comboboxList = new GUICursorList(gui, comboboxSimpleListCell, GUIScrollList.ScrollType.Vertical);
			comboboxList.setBorderSize(1, 1, 1, 1);
			comboboxList.setCellLength(comboboxCellHeight);
			// The list starts empty with no item delegate, so no row is requested until a category
			// button supplies a delegate and a count.
			comboboxList.init(0x00FFFFFF, x0, y0, z+1, wsl2, hsl2, display);
			comboboxList.setItemDelegate(null);
			comboboxList.setItemsCount(0);
			comboboxList.setVisible(false);
			comboboxList.draw();
            Program.help.add(comboboxList, "master_list");

            int StartBtn_X = gapX;
            int newBtnY;
            // Row of the two view buttons: Instruments at x 16 and Patches at x 16 + 143 = 159,
            // both at y 67.
            int StartBtn_Y = 67;

            MasterBtnInstruments = new GUIButton(gui);
            MasterBtnInstruments.init(ButtonPanel, StartBtn_X, StartBtn_Y, z, display);
            MasterBtnInstruments.setBackColor(bgColor);
            MasterBtnInstruments.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            MasterBtnInstruments.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            MasterBtnInstruments.setText("INSTRUMENTS");
            MasterBtnInstruments.setTextColorForState(0x00DFDFDF, GUIButton.States.DEFAULT);
            MasterBtnInstruments.setTextColorForState(0x00FFFFFF, GUIButton.States.SELECTED);
            // Starts selected to match the constructor, which opens in the instrument view.
            MasterBtnInstruments.setState(GUIButton.States.SELECTED);
            MasterBtnInstruments.setVisible(false);
            MasterBtnInstruments.draw();
            Program.help.add(MasterBtnInstruments, "master_instruments");

            MasterBtnPatches = new GUIButton(gui);
            MasterBtnPatches.init(ButtonPanel, StartBtn_X + 143, StartBtn_Y, z, display);
            MasterBtnPatches.setBackColor(bgColor);
            MasterBtnPatches.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
            MasterBtnPatches.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            MasterBtnPatches.setText("PATCHES");
            MasterBtnPatches.setTextColorForState(0x00DFDFDF, GUIButton.States.DEFAULT);
            MasterBtnPatches.setTextColorForState(0x00FFFFFF, GUIButton.States.SELECTED);
            MasterBtnPatches.setState(GUIButton.States.DEFAULT);
            MasterBtnPatches.setVisible(false);
            MasterBtnPatches.draw();
            Program.help.add(MasterBtnPatches, "master_patches");

            // deltaY lifts the patch grid above the category grid, and deltaX is the vertical step
            // between patch rows.
            int deltaX = 79;
            int deltaY = 59;
			// gapY becomes 173. Category rows land at 173, 264, 355 and 446, and patch rows at 173
			// - 59 + row * 79, that is 114, 193, 272 and 351.
			gapY = gapY - 3;
			newBtnY = gapY; 

            // Each category button is created together with the patch slot in the same column.
            // visibleButtonPatches is filled in order 0..15, so slot index = row * 4 + column and
            // i / 4 gives the row.
            Keyboards = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Keyboards");
            Program.help.add(Keyboards, "Keyboards");
            // i is still 0 here, so this is slot 0, row 0.
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Keyboards"));
            Program.help.add(Keyboards, "Keyboards");
            // Column x positions are 16, 186, 356 and 526 (gapX plus multiples of 170).
            StartBtn_X = gapX + (wBtn + xBtnSpace);
            newBtnY = gapY; 
            Bass = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Bass");
            // i is advanced before each later slot so that i / 4 picks the right patch row.
            i++;
            Program.help.add(Bass, "Bass");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Bass"));
            StartBtn_X = gapX + 2 * (wBtn + xBtnSpace);
            newBtnY = gapY; 
            Guitars = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Guitars");
            i++;
            Program.help.add(Guitars, "Guitars");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Guitars"));
            StartBtn_X = gapX + 3 * (wBtn + xBtnSpace);
            newBtnY = gapY; 
            Organs = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Organs");
            i++;
            Program.help.add(Organs, "Organs");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Organs"));
            StartBtn_X = gapX + 0;
            // The second category row starts here, so i = 4 gives patch row 1.
            newBtnY = gapY + (hBtn + yBtnSpace) ;
            Percussion = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Percussion");
            i++;
            Program.help.add(Percussion, "Percussion");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Percussion"));
            StartBtn_X = gapX + (wBtn + xBtnSpace);
            newBtnY = gapY + (hBtn + yBtnSpace) ;  
            Strings = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Strings");
            i++;
            Program.help.add(Strings, "Strings");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Strings"));
            StartBtn_X = gapX + 2 * (wBtn + xBtnSpace);
            newBtnY = gapY + (hBtn + yBtnSpace) ;  
            Brass = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Brass");
            i++;
            Program.help.add(Brass, "Brass");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Brass"));
            StartBtn_X = gapX + 3 * (wBtn + xBtnSpace); 
            newBtnY = gapY + (hBtn + yBtnSpace) ;  
            Reed = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Reed");
            i++;
            Program.help.add(Reed, "Reed");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Reed"));
            StartBtn_X = gapX + 0;
            newBtnY = gapY + 2 * (hBtn + yBtnSpace);
            Pipe = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Pipe");
            i++;
            Program.help.add(Pipe, "Pipe");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Pipe"));
            StartBtn_X = gapX + (wBtn + xBtnSpace);
            newBtnY = gapY + 2 * (hBtn + yBtnSpace);
            Synth_Lead = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Synth Lead");
            i++;
            Program.help.add(Synth_Lead, "Synth Lead");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Synth Lead"));
            StartBtn_X = gapX + 2 * (wBtn + xBtnSpace);
            newBtnY = gapY + 2 * (hBtn + yBtnSpace);
            Synth_Pad_Efx = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Synth Pad");
            i++;
            Program.help.add(Synth_Pad_Efx, "Synth Pad");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Synth Pad"));
            StartBtn_X = gapX + 3 * (wBtn + xBtnSpace);
            newBtnY = gapY + 2 * (hBtn + yBtnSpace);
            Ensemble = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Ensemble");
            i++;
            Program.help.add(Ensemble, "Ensemble");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Ensemble"));
            StartBtn_X = gapX + 0;
            newBtnY = gapY + 3 * (hBtn + yBtnSpace);
            // From Drum on, newBtnY is not reassigned, so Ethnic, Percussive and Sound_Efx share
            // Drum's fourth row.
            Drum = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Drum");
            i++;
            Program.help.add(Drum, "Drum");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Drum"));
            StartBtn_X = gapX + (wBtn + xBtnSpace);
            Ethnic = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Ethnic");
            i++;
            Program.help.add(Ethnic, "Ethnic");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Ethnic"));
            StartBtn_X = gapX + 2 * (wBtn + xBtnSpace);
            Percussive = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Percussive");
            i++;
            Program.help.add(Percussive, "Percussive");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Percussive"));
            StartBtn_X = gapX + 3 * (wBtn + xBtnSpace);  
            Sound_Efx = createMenuButton(StartBtn_X, newBtnY, bkgBtn, "Sound Efx");
            i++;
            Program.help.add(Sound_Efx, "Sound Efx");
            visibleButtonPatches[i] = new GUIButtonPatches(createMenuButton(StartBtn_X, gapY - deltaY + i / 4 * deltaX, bkgBtn2, "Sound Efx"));
            // Resets the shared field so that showallPatch starts from a known value.
            i = 0;                                    
        }

        /// <summary>
        /// Builds one hidden grid button on the given background, at layer z. Text is drawn in one
        /// color for both default and selected states. The caller registers help and link_events
        /// attaches the handler.
        /// </summary>
        GUIButton createMenuButton(int x, int y, GUIPanel bgButton, string text)
        {
            GUIButton button = new GUIButton(gui);
            button.init(bgButton, x, y, z, display);
            button.setBackColor(bgColor);
			button.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
			button.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
            button.setText(text);
            button.setTextColorForState(0x00000000, GUIButton.States.DEFAULT);
            button.setTextColorForState(0x00000000, GUIButton.States.SELECTED);
            button.setState(GUIButton.States.DEFAULT);
            button.setVisible(false);
            button.draw();
  
            return button;
        }

        /// <summary>
        /// One page of sixteen slots. Every slot is filled in initializeComponents, so the loops
        /// over Length dereference PatchBtn and pInfo without null checks.
        /// </summary>
        GUIButtonPatches[] visibleButtonPatches = new GUIButtonPatches[16];
        /// <summary>
        /// Slot index 0..15 of the highlighted patch on selected_page, or -1 when none is selected.
        /// </summary>
        int selected_patch = -1;
        /// <summary>
        /// Zero-based page on which selected_patch lives, or -1. The paging handlers re-highlight
        /// the patch only when send_page equals it.
        /// </summary>
        int selected_page = -1;
        /// <summary>
        /// File name of the patch last loaded into the engine. The EDIT key hands it to
        /// Program.showEditPatch; empty means nothing to edit.
        /// </summary>
        string File_N = "";

        /// <summary>
        /// Internal patch folder. Backup copies from here to path_extdrive and import copies the
        /// other way.
        /// </summary>
        string path_rennoro = "\\SDMemory\\System\\Rennoro\\MasterK";
        string path_extdrive = "\\Hard Disk\\Patches";
        /// <summary>
        /// Zero-based page currently shown in the patch view.
        /// </summary>
        int send_page;
        /// <summary>
        /// Slot cursor for showallPatch and doEditOp, wrapping from 15 back to 0.
        /// </summary>
        int j;
        /// <summary>
        /// Zero-based index of the last page, computed as (count - 1) / 16. For example 17 patches
        /// give 1 and 16 give 0; 0 patches give 0, because C# integer division truncates -1 / 16 to
        /// 0.
        /// </summary>
        int page2;
        /// <summary>
        /// Number of slots filled by the last showallPatch run.
        /// </summary>
        int last;
        /// <summary>
        /// Index of the last committed list row. It is passed as currPos to openComboBoxList, which
        /// still opens every list on item 0.
        /// </summary>
        int p;
        /// <summary>
        /// The base constructor runs first. The form then starts in the instrument view and builds
        /// its widgets. patchBrowser is still null afterwards and must be supplied through
        /// setPatchEditor before the form is shown.
        /// </summary>
        public MasterForm2(GUIController gCtrl, Engine e, HeaderMasterForm header): base(gCtrl, e)
        {
            masterWin = MasterWindowShown.Instruments;
			headerMaster = header;
            initializeComponents();
        }

        /// <summary>
        /// Must be called before the first showComponents, which refreshes the patch list through
        /// this reference.
        /// </summary>
        public void setPatchEditor(RefPatchEditor pe)
        {
            patchBrowser = pe;
        }

        /// <summary>
        /// Only records the view; it takes effect on the next showComponents, which branches on
        /// masterWin.
        /// </summary>
        public void set_mode(MasterWindowShown masterWindow)
        {
            masterWin = masterWindow;
        }

        /// <summary>
        /// Makes the form live. It refreshes the patch list, relabels the shared main bar,
        /// subscribes to its keys, and then shows and wires one of the two views according to
        /// masterWin. It finishes by recomputing page2 and preparing the add-patch callback.
        /// </summary>
        override protected void showComponents()
        {
            base.showComponents();

            headerForm.Hide();
            
            // The patch counts used by showallPatch below come from this refresh.
            patchBrowser.refreshPatchesList();
			
			// Fetched on every show because the key, encoder and EDIT handlers all dereference it.
			advTrackView = Program.editMidiTrackAdvView;

            // adjust main bar
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT");
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUIButton.States.SELECTED);
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KLIBRARY, "KEY-\nBOARD");
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMEDIA, GUIButton.States.DEFAULT);
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMEDIA, "COM-\nPUTER");
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUIButton.States.DEFAULT);
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KCHORDS, "ACCOR-\nDION");
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUIButton.States.DEFAULT);
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMENU, "EXIT\nMASTER");
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, true);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE, false);
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUIButton.States.DISABLED);
            mainBarForm.Show();
            // Paired with the -= in hideComponents and Hide_All; without that removal, each show
            // would add another subscription and key presses would be handled more than once.
            mainBarForm.KeyHit += new touchEventHandler(mainBarForm_KeyHit);
            background.setVisible(true);
            background.draw();

            headerMaster.setHeight(false);
            headerMaster.setKeyboardTitle();
            headerMaster.Show();
            MasterBtnInstruments.setVisible(true);
            MasterBtnInstruments.draw();
            MasterBtnPatches.setVisible(true);
            MasterBtnPatches.draw();
            backup.setVisible(false);
            backup.draw();
            import.setVisible(false);
            import.draw();

            // The instrument view is shown first; the patches branch below hides it again.
            set_Buttons_Name();

			showall(true);
            addBtn.setVisible(true);

            // Instrument view: wire the category buttons, hide the paging widgets, and replay the
            // last committed instrument so its button and label reappear.
            if (masterWin == MasterWindowShown.Instruments)
            {
                masterWin = MasterWindowShown.Instruments;
                link_events();
                showallPatch(false, send_page);
                set_Buttons_Name();
                showall(true);
				MasterBtnInstruments.setState(GUIButton.States.SELECTED);
				MasterBtnPatches.setState(GUIButton.States.DEFAULT);
				set_buttons_state();
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
                // editParamFromCombobox highlights the button for comboboxType, so the saved
                // category must be restored first. With None it simply clears selectedLabel.
                comboboxType = comboboxTemp;
                editParamFromCombobox(ValTemp);
                // Adding patches is only offered in the patch view.
                addBtn.setState(GUIButton.States.DISABLED);
            }
            else
            {
                // Patch view: wire the slot buttons, hide the category grid and show page
                // send_page.
                masterWin = MasterWindowShown.Patches;
                link_events();
                showall(false);
                showallPatch(true, send_page);
                MasterBtnInstruments.setState(GUIButton.States.DEFAULT);
                MasterBtnPatches.setState(GUIButton.States.SELECTED);
				set_buttons_state();
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
                set_all_buttons_to_default();
				
				// Re-highlight the stored patch only if the last action was choosing a patch
				// (comboboxTemp is None), a selection exists and it lies on the page now shown.
				// Only then are delete and edit enabled.
				if (comboboxTemp == ComboboxType.None && selected_page != -1 && selected_patch != -1 && send_page == selected_page)
				{					
					Select_Button_Patch(selected_patch,send_page);
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
				}
                addBtn.setState(GUIButton.States.DEFAULT);
            }
            // For example, 33 patches give page2 = 32 / 16 = 2, the third page.
            page2 = (patchBrowser.getPatchInfoCount() - 1) / 16;
            // Kept in a field so the same delegate is handed to searchForm each time the add
            // button is pressed.
            keyDisp = new KeyboardDisposeDelegate(doEditOp);

            mainBarForm.setHelpButton1("master_keyboard");
            mainBarForm.setHelpButton2("master_computer");
            mainBarForm.setHelpButton3("master_accordion");
            mainBarForm.setHelpButton4("master_edit");
            mainBarForm.setHelpButton5("master_exit");
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE, false);
            addBtn.draw();
            Program.helpForm.setWindow("master_keyboard_form");
        }

        /// <summary>
        /// Takes the form down. It detaches the list handlers and main-bar subscription, hides the
        /// delete key again, and unwires buttons before hiding both views. unlink_events picks
        /// which buttons to unwire from masterWin, so masterWin must still hold the value
        /// link_events used.
        /// </summary>
        override protected void hideComponents()
        {
            comboboxList.disableMouseDownEvent();
            comboboxList.OnMouseDown -= new GUIBase.MouseDownEventHandler(comboboxList_OnMouseDown);
            comboboxList.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(comboboxList_OnFocusChanged);
            mainBarForm.KeyHit -= new touchEventHandler(mainBarForm_KeyHit);

            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KDELETE, false);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);

            unlink_events();
            headerMaster.Hide();
            base.hideComponents();

            backup.setVisible(false);
            backup.draw();
            import.setVisible(false);
            import.draw();

			background.setVisible(false);
			background.draw();
            MasterBtnInstruments.setVisible(false);
            MasterBtnInstruments.draw();
            MasterBtnPatches.setVisible(false);
            MasterBtnPatches.draw();
			showall(false);
			// Hides the slots of the current page; showallPatch(false) only hides slots that hold
			// a patch.
			showallPatch(false, send_page);
        }

        /// <summary>
        /// Shows or hides the instrument view: the icon background, the sixteen category buttons
        /// and the selected-instrument label. The view buttons and addBtn are handled by the
        /// callers.
        /// </summary>
        void showall(bool val)
        {
			bkgSuoni.setVisible(val);
			bkgSuoni.draw();


			Keyboards.setVisible(val);
			Keyboards.draw();
            Bass.setVisible(val);
			Bass.draw();
            Guitars.setVisible(val);
			Guitars.draw();
            Organs.setVisible(val);
			Organs.draw();
            Percussion.setVisible(val);
			Percussion.draw();
            Strings.setVisible(val);
			Strings.draw();
            Brass.setVisible(val);
			Brass.draw();
            Reed.setVisible(val);
			Reed.draw();
            Pipe.setVisible(val);
			Pipe.draw();
            Synth_Lead.setVisible(val);
			Synth_Lead.draw();
            Synth_Pad_Efx.setVisible(val);
			Synth_Pad_Efx.draw();
            Ensemble.setVisible(val);
			Ensemble.draw();
            Drum.setVisible(val);
			Drum.draw();
            Ethnic.setVisible(val);
			Ethnic.draw();
            Percussive.setVisible(val);
			Percussive.draw();
            Sound_Efx.setVisible(val);
			Sound_Efx.draw();
            selectedLabel.setVisible(val);
            selectedLabel.draw();
        }

		/// <summary>
		/// Shows (val true) or hides the patch view for one page. It sets the paging widgets,
		/// closes the popup list, and works out button states from the fields send_page and page2.
		/// It then refills the slots from patch index 16 * page. Callers either pass send_page or
		/// set send_page to the page they pass.
		/// </summary>
		void showallPatch(bool val, int page)
		{            
            First.setVisible(val);
            Next.setVisible(val);
            Prev.setVisible(val);
            Last.setVisible(val);
            Page.setVisible(val);
            backup.setVisible(val);
            backup.draw();
            import.setVisible(val);
            import.draw();
			
            First.draw();
            Next.draw();
            Prev.draw();
            Last.draw();
            Page.draw();
			
			// Hides the popup list's parts directly; isComboBoxOpen is left as it is.
			if (comboboxListBg.isVisible() || comboboxList.isVisible() || comboboxHeader.isVisible())
			{
				comboboxListBg.setVisible(false);
				comboboxListBg.draw();
				comboboxList.setVisible(false);
				comboboxList.draw();
				comboboxHeader.setVisible(false);
				comboboxHeader.draw();
			}
			// With no patches there is nothing to keep selected, so highlights are cleared and
			// selected_patch reset.
			if (patchBrowser.getPatchInfoCount() == 0)
			{
				set_all_buttons_to_default();
				selected_patch = -1;
			}
			// Up to 16 patches fit on one page, so the label reads "Page 1/1". The later checks
			// still run; with send_page = page2 = 0 they first enable First/Prev and then disable
			// them again, so all four end disabled.
			if (patchBrowser.getPatchInfoCount() < 17)
			{
				Last.setState(GUIButton.States.DISABLED);
				Next.setState(GUIButton.States.DISABLED);
				Prev.setState(GUIButton.States.DISABLED);
				First.setState(GUIButton.States.DISABLED);
                Last.draw();
				Next.draw();
				Prev.draw();
				First.draw();
				Page.setText(PageL.getText() + " 1" + "/" + "1");
				Page.draw();
			}
			else 
            {
                // For example, 40 patches viewed on send_page 1 with page2 = 2 give "Page 2/3".
                Page.setText(PageL.getText() + " " + (send_page + 1) + "/" + (page2 + 1));
                Page.draw();
            }

            // On the last page there is nothing further, so Next and Last are disabled; First and
            // Prev are enabled here and the send_page == 0 check below may disable them again.
            if (send_page == page2)
            {
                Last.setState(GUIButton.States.DISABLED);
                Last.draw();
                Next.setState(GUIButton.States.DISABLED);
                Next.draw();
                First.setState(GUIButton.States.DEFAULT);
                Prev.setState(GUIButton.States.DEFAULT);
                First.draw();
                Prev.draw();
            }
            else
            {
                Last.setState(GUIButton.States.DEFAULT);
                Last.draw();
                Next.setState(GUIButton.States.DEFAULT);
                Next.draw();
            }
            if (send_page == 0)
            {
                First.setState(GUIButton.States.DISABLED);
                Prev.setState(GUIButton.States.DISABLED);
                First.draw();
                Prev.draw();
            }
            else
            {
                First.setState(GUIButton.States.DEFAULT);
                Prev.setState(GUIButton.States.DEFAULT);
                First.draw();
                Prev.draw();
            }
            j = 0;
            last = -1;
            // Clears the file name and label of all sixteen slots, so a slot past the end of the
            // list holds no name from an earlier page.
            for (int x = 0; x < 16; x++)
            {
                visibleButtonPatches[x].pInfo.FileName = null;
                visibleButtonPatches[x].pInfo.Name = null;
            }
			// Walks at most one page of patches, for example indexes 32..47 for page 2, and stops
			// early at the end of the list. Slots past the end are neither shown nor hidden, which
			// is why page changes first call this with val false for the old page.
			for (i = 16*page; i < patchBrowser.getPatchInfoCount() ; ++i) {
                if ((i != 0) && (i / 16 != page))
                {
                    j = 0;
                    last = 0;
                    Page.setText(PageL.getText() + " " + (page + 1) + "/" + ((patchBrowser.getPatchInfoCount() / 16) + 1));
                    Page.draw();
                    for (int x = 0; x < 15; x++)
                    {
                        visibleButtonPatches[x].pInfo.FileName = null;
                        visibleButtonPatches[x].pInfo.Name = null;
                    }
                }
                if (val)
                {
                    // The slot keeps the browser's PatchInfos itself; its FileName is what a later
                    // tap loads.
                    PatchInfos pInfo = patchBrowser.getPatchInfoAt(i);
                    visibleButtonPatches[j].pInfo = pInfo;
                    visibleButtonPatches[j].PatchBtn.setText(pInfo.Name);
                    visibleButtonPatches[j].PatchBtn.setVisible(true);
                    visibleButtonPatches[j].PatchBtn.draw();
                }
                else
                {
                    visibleButtonPatches[j].PatchBtn.setVisible(false);
                    visibleButtonPatches[j].PatchBtn.draw();
                }
                last++;
                // Stops after the sixteenth slot, slot 15.
                if (j == 15) break;
				j++;
			}
            // Resets the shared field i, which this loop used as its index.
            i = 0;
		}

        /// <summary>
        /// Attaches mouse-down handlers for the current view. The shared controls are always wired;
        /// category buttons are wired only in the instrument view and patch slots only in the patch
        /// view. Each call adds new subscriptions, so it must be balanced by unlink_events under
        /// the same masterWin before being called again, or a tap would fire its handler twice.
        /// </summary>
        void link_events()
        {
            MasterBtnInstruments.enableMouseDownEvent();
            MasterBtnInstruments.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
            MasterBtnPatches.enableMouseDownEvent();
            MasterBtnPatches.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);

            addBtn.enableMouseDownEvent();
            addBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
            Prev.enableMouseDownEvent();
            Prev.OnMouseDown += new GUIBase.MouseDownEventHandler(Prev_OnMouseDown);
            First.enableMouseDownEvent();
            First.OnMouseDown += new GUIBase.MouseDownEventHandler(First_OnMouseDown);                     
            Next.enableMouseDownEvent();
            Next.OnMouseDown += new GUIBase.MouseDownEventHandler(Next_OnMouseDown);
            Last.enableMouseDownEvent(); 
            Last.OnMouseDown += new GUIBase.MouseDownEventHandler(Last_OnMouseDown);

            if (masterWin == MasterWindowShown.Instruments)
            {
                Keyboards.enableMouseDownEvent();
                Keyboards.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Bass.enableMouseDownEvent();
                Bass.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Guitars.enableMouseDownEvent();
                Guitars.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Organs.enableMouseDownEvent();
                Organs.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Percussion.enableMouseDownEvent();
                Percussion.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Strings.enableMouseDownEvent();
                Strings.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Brass.enableMouseDownEvent();
                Brass.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Reed.enableMouseDownEvent();
                Reed.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Pipe.enableMouseDownEvent();
                Pipe.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Synth_Lead.enableMouseDownEvent();
                Synth_Lead.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Synth_Pad_Efx.enableMouseDownEvent();
                Synth_Pad_Efx.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Ensemble.enableMouseDownEvent();
                Ensemble.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Drum.enableMouseDownEvent();
                Drum.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Ethnic.enableMouseDownEvent();
                Ethnic.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Percussive.enableMouseDownEvent();
                Percussive.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
                Sound_Efx.enableMouseDownEvent();
                Sound_Efx.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
            }
            else if (masterWin == MasterWindowShown.Patches)
            {
                for (int x = 0; x < visibleButtonPatches.Length; x++)
                {
                    visibleButtonPatches[x].PatchBtn.enableMouseDownEvent();
                    visibleButtonPatches[x].PatchBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Patch_Pressed);
                }
            }
			// A tap on a list row commits it, and losing focus closes the list.
			comboboxList.enableMouseDownEvent();
			comboboxList.OnMouseDown += new GUIBase.MouseDownEventHandler(comboboxList_OnMouseDown);
            comboboxList.OnFocusChanged += new GUIBase.FocusChangedEventHandler(comboboxList_OnFocusChanged);
            import.enableMouseDownEvent();
            import.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
            backup.enableMouseDownEvent();
            backup.OnMouseDown += new GUIBase.MouseDownEventHandler(Button_Pressed);
        }

		/// <summary>
		/// Steps one page back when not already on page 0. It hides the old page's slots, updates
		/// the paging states and label, and shows the new page. It then re-highlights the stored
		/// patch if it lives on this page; otherwise it clears highlights and disables delete and
		/// edit.
		/// </summary>
		void Prev_OnMouseDown(object sender, int x, int y)
        {
            if (send_page > 0)
            {
                showallPatch(false, send_page);
                send_page--;
                if (send_page == 0)
                {
                    First.setState(GUIButton.States.DISABLED);
                    First.draw();
                    Prev.setState(GUIButton.States.DISABLED);
                    Prev.draw();
                }
                Next.setState(GUIButton.States.DEFAULT);
                Next.draw();
                Last.setState(GUIButton.States.DEFAULT);
                Last.draw();
                // The page total here is computed as count / 16 + 1.
                Page.setText(PageL.getText() + " " + (send_page + 1) + "/" + ((patchBrowser.getPatchInfoCount() / 16) + 1));
                Page.draw();
                showallPatch(true, send_page);
            }
            // Runs even when no page change happened; with no selection, selected_page is -1 and
            // can never equal send_page, so the else branch clears the highlights.
            if (send_page == selected_page)
            {
                Select_Button_Patch(selected_patch, send_page);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
                return;
            }
            else
            {
                set_all_buttons_to_default();
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            }
        }

        /// <summary>
        /// Jumps to page 0. The old page's slots are hidden with the old send_page before send_page
        /// is reset, then page 0 is shown and the stored selection re-applied if it lives there.
        /// </summary>
        void First_OnMouseDown(object sender, int x, int y)
        {
            First.setState(GUIButton.States.DISABLED);
            First.draw();
            Prev.setState(GUIButton.States.DISABLED);
            Prev.draw();
            Next.setState(GUIButton.States.DEFAULT);
            Next.draw();
            Last.setState(GUIButton.States.DEFAULT);
            Last.draw();
            Page.setText(PageL.getText() + " 1" + "/" + ((patchBrowser.getPatchInfoCount() / 16) + 1));
            Page.draw();
            showallPatch(false, send_page);
            send_page = 0;
            showallPatch(true, 0);
            if (send_page == selected_page)
            {
                Select_Button_Patch(selected_patch, send_page);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
                return;
            }
            else
            {
                set_all_buttons_to_default();
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            }
        }

        /// <summary>
        /// Steps one page forward while send_page is below count / 16. For example, 20 patches
        /// allow pages 0 and 1, and Next and Last disable on reaching page 1.
        /// </summary>
        void Next_OnMouseDown(object sender, int x, int y)
        {
            if (send_page < patchBrowser.getPatchInfoCount() / 16)
            {
                showallPatch(false, send_page);
                send_page++;
                if (send_page == (patchBrowser.getPatchInfoCount() / 16))
                {
                    Last.setState(GUIButton.States.DISABLED);
                    Last.draw();
                    Next.setState(GUIButton.States.DISABLED);
                    Next.draw();
                }
                Prev.setState(GUIButton.States.DEFAULT);
                Prev.draw();
                First.setState(GUIButton.States.DEFAULT);
                First.draw();
                Page.setText(PageL.getText() + " " + (send_page + 1) + "/" + ((patchBrowser.getPatchInfoCount() / 16) + 1));
                Page.draw();
                showallPatch(true, send_page);
            }

            if (send_page == selected_page)
            {
                Select_Button_Patch(selected_patch, send_page);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
                return;
            }
            else
            {
                set_all_buttons_to_default();
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            }
        }

		/// <summary>
		/// Jumps to page page2, the last page. Highlights are cleared first and then re-applied
		/// only if the stored patch is on that page.
		/// </summary>
		void Last_OnMouseDown(object sender, int x, int y)
		{
            First.setState(GUIButton.States.DEFAULT);
			First.draw();
			Prev.setState(GUIButton.States.DEFAULT);
			Prev.draw();
			Next.setState(GUIButton.States.DISABLED);
			Next.draw();
			Last.setState(GUIButton.States.DISABLED);
			Last.draw();            
            // Must run before send_page changes so the slots of the page being left are hidden.
            showallPatch(false, send_page);

            Page.setText(PageL.getText() + " " + ((patchBrowser.getPatchInfoCount() / 16) + 1) + "/" + ((patchBrowser.getPatchInfoCount() / 16) + 1));
            Page.draw();
            send_page = page2;
			showallPatch(true, page2);            
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            set_all_buttons_to_default();
            if (send_page == selected_page)
            {
                Select_Button_Patch(selected_patch, send_page);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
            }
        }

        /// <summary>
        /// Mirror of link_events. Removing with a new delegate instance works because C# delegate
        /// equality compares target and method. Category buttons or patch slots are chosen by
        /// masterWin, so this must run before masterWin changes.
        /// </summary>
        void unlink_events()
        {
            if (masterWin == MasterWindowShown.Instruments)
            {
                Keyboards.disableMouseDownEvent();
                Keyboards.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Bass.disableMouseDownEvent();
                Bass.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Guitars.disableMouseDownEvent(); 
                Guitars.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Organs.disableMouseDownEvent();
                Organs.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Percussion.disableMouseDownEvent();
                Percussion.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Strings.disableMouseDownEvent();
                Strings.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Brass.disableMouseDownEvent();
                Brass.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Reed.disableMouseDownEvent();
                Reed.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Pipe.disableMouseDownEvent();
                Pipe.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Synth_Lead.disableMouseDownEvent();
                Synth_Lead.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Synth_Pad_Efx.disableMouseDownEvent();
                Synth_Pad_Efx.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Ensemble.disableMouseDownEvent();
                Ensemble.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Drum.disableMouseDownEvent();
                Drum.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Ethnic.disableMouseDownEvent();
                Ethnic.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Percussive.disableMouseDownEvent();
                Percussive.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
                Sound_Efx.disableMouseDownEvent();
                Sound_Efx.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
            }
            else if (masterWin == MasterWindowShown.Patches)
            {
                for (int x = 0; x < visibleButtonPatches.Length; x++)
                {
                    visibleButtonPatches[x].PatchBtn.disableMouseDownEvent();
                    visibleButtonPatches[x].PatchBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Patch_Pressed);
                }
            }

            addBtn.disableMouseDownEvent();
            addBtn.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
            Prev.enableMouseDownEvent();
            Prev.OnMouseDown -= new GUIBase.MouseDownEventHandler(Prev_OnMouseDown);
            First.enableMouseDownEvent();
            First.OnMouseDown -= new GUIBase.MouseDownEventHandler(First_OnMouseDown);
            Next.enableMouseDownEvent();
            Next.OnMouseDown -= new GUIBase.MouseDownEventHandler(Next_OnMouseDown);
            Last.enableMouseDownEvent();
            Last.OnMouseDown -= new GUIBase.MouseDownEventHandler(Last_OnMouseDown);
            MasterBtnInstruments.disableMouseDownEvent();
            MasterBtnInstruments.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
            MasterBtnPatches.disableMouseDownEvent();
            MasterBtnPatches.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
			comboboxList.enableMouseDownEvent();
			comboboxList.OnMouseDown -= new GUIBase.MouseDownEventHandler(comboboxList_OnMouseDown);
			comboboxList.OnFocusChanged -= new GUIBase.FocusChangedEventHandler(comboboxList_OnFocusChanged);
			// Nothing is selected after unwiring, so delete and edit are disabled.
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
			mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
            import.enableMouseDownEvent();
            import.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
            backup.enableMouseDownEvent();
            backup.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
        }

        /// <summary>
        /// Closes the popup: clears the open flag, hides the list, its header and its background,
        /// and drops focus so keys and the encoder stop going to it.
        /// </summary>
        void closeComboBoxList()
        {
            isComboBoxOpen = false;
            comboboxHeader.setVisible(false);
            comboboxHeader.draw();
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            comboboxList.setVisible(false);
            comboboxList.draw();
            comboboxList.removeFocus();
        }
		
		/// <summary>
		/// Routes encoder turns once the base form has had them, and only while the header's
		/// LinkInPlayCursorBarPosition flag is set. A focused popup list moves its cursor by the
		/// sign of the value (0 does nothing); otherwise a focused header gets the value, or the
		/// track editor if it is visible.
		/// </summary>
		protected override void encoderChanged(int value)
		{
			base.encoderChanged(value);
			
			if (!headerForm.LinkInPlayCursorBarPosition) return;
			
			if (comboboxList.hasFocus())
			{
				if (value > 0)
					comboboxList.moveCursorFrw();
				else if (value < 0)
					comboboxList.moveCursorBkw();
			}
			else
			{
				if (headerMaster.hasFocus())
				{
					headerMaster.encoder(value);
				}
				else
				{
					if (advTrackView.isVisible())
						advTrackView.encoderChanged(value);
				}
			}
		}

        /// <summary>
        /// The base handler runs and its result is not used. The popup list, when open, takes the
        /// key; otherwise the visible track editor decides the result. The method returns true in
        /// the other cases.
        /// </summary>
        protected override bool keyUpPressed()
        {
            base.keyUpPressed();
			if (isComboBoxOpen)
				comboboxList.moveCursorBkw();
			else
                if (advTrackView.isVisible())
                    return advTrackView.keyUp();
            return true;
        }

        /// <summary>
        /// Returns early if the base form handled the key; otherwise it routes like keyUpPressed,
        /// moving forward in the list.
        /// </summary>
        protected override bool keyDownPressed()
        {
            if (base.keyDownPressed()) return true;

			if (isComboBoxOpen)
				comboboxList.moveCursorFrw();
			else
                if (advTrackView.isVisible())
                    return advTrackView.keyDown();
            return true;
        }
		
		/// <summary>
		/// Page keys only matter to the track editor; they are dropped when it is hidden.
		/// </summary>
		protected override void keyPageUpPressed()
		{
            if (advTrackView.isVisible())
                advTrackView.keyPgUp();
		}
		
		protected override void keyPageDownPressed()
		{
            if (advTrackView.isVisible())
                advTrackView.keyPgDown();
		}
		
		// Combobox delegates
		int instrumentListCellLengthDelegate(int i)
		{
			MidiEditor.GS_INSTRUMENT_NAME name = MidiEditor.GsNames[i];

			return comboboxCellHeight;
		}
		
		/// <summary>
		/// Row i of the drum list shows the name of entry i of GSshrtDrumKit, with no group header.
		/// </summary>
		object drumkitListItemDelegate(int i)
		{
			GroupedListCellItem item = new GroupedListCellItem();	
			MidiEditor.GS_INSTRUMENT_NAME name = MidiEditor.GSshrtDrumKit[i];

			item.header = null;	
			item.content = name.Name;	

			return item;
		}
		
		/// <summary>
		/// Row i shows the i-th instrument of family ProgramChange. The field is read when the row
		/// is drawn, so Button_Pressed sets ProgramChange before opening the list.
		/// </summary>
		object instrumentListItemDelegate(int i)
		{
			GroupedListCellItem item = new GroupedListCellItem();
            MidiEditor.GS_INSTRUMENT_NAME name = MidiEditor.GetInstrumentByFamilyPos(ProgramChange,i);
            item.header = null;
			item.content = name.Name;

			return item;
		}

		/// <summary>
		/// Tapping anywhere that takes focus away from the list closes it.
		/// </summary>
		void comboboxList_OnFocusChanged(object sender, bool focus)
		{
			if (!focus)
				closeComboBoxList();
		}
		
		/// <summary>
		/// A tap on a row acts like Enter: keyEnterPressed commits the row that is now selected.
		/// </summary>
		void comboboxList_OnMouseDown(object sender, int x, int y)
		{
			int index = comboboxList.getSelectedItemIndex();
			
			keyEnterPressed();
		}
		
		/// <summary>
		/// Opens the shared popup for a category; tapping the open category again closes it
		/// instead. The background panel is placed one row plus 2 px above the list and sized h +
		/// 24, so it frames the header strip too. For Keyboards, list (150, 60) 287 x 198,
		/// background (150, 34) 286 x 222, header (152, 38).
		/// </summary>
		void openComboBoxList(ComboboxType type, int x, int y, int w, int h, int currPos, bool showHeader)
		{
			if (isComboBoxOpen && comboboxType_2 == type)
			{
				// Just close
				closeComboBoxList();
				return;
			}

			// Recorded so that a second tap on the same category can close the list, and so that
			// keyEnterPressed knows which category was committed.
			comboboxType_2 = type;
			isComboBoxOpen = true;
			
			comboboxListBg.setBackgroundColor(0x00B4B4B4);
			comboboxList.setBorderSize(2, 2, 4, 2);
			
			comboboxListBg.setPos(x, y - comboboxCellHeight - 2);
			comboboxListBg.setSize(w, h+comboboxCellHeight);
			
			comboboxList.setPos(x, y);
			comboboxList.setSize(w+1, h);
			
			// Show and draw, and select item
			comboboxListBg.setVisible(true);
			comboboxList.setVisible(true);
			if (showHeader)
			{
				comboboxHeader.setPos(x+2, y - comboboxCellHeight+2);
				comboboxHeader.setVisible(true);
			}
			else
				comboboxHeader.setVisible(false);
			comboboxListBg.draw();
			// The list opens scrolled to and selecting the first row, whatever currPos is.
			comboboxList.scrollToItem(0);
            comboboxList.selectItemByIndex(0);
			// Focus sends encoder turns to the list and lets comboboxList_OnFocusChanged close it
			// when focus moves away.
			comboboxList.setFocus();
			comboboxHeader.draw();
		}
		
        /// <summary>
        /// Row index of the last committed instrument, replayed by showComponents and the
        /// Instruments view button.
        /// </summary>
        int ValTemp;
		/// <summary>
		/// Redraws the instrument view for a committed choice. It clears all highlights, restores
		/// the button labels, and looks up the name through ProgramChange_Temp (or the drum kit
		/// table for Drum). It puts the name in selectedLabel and highlights the button for
		/// comboboxType. Every category also enables the EDIT key.
		/// </summary>
		void editParamFromCombobox(int selectedVal)
		{
            ValTemp = selectedVal;
			set_all_buttons_to_default();
            set_Buttons_Name();
            // Default lookup so SelInstrument has a value before either branch replaces it.
            MidiEditor.GS_INSTRUMENT_NAME SelInstrument = MidiEditor.GetInstrumentByFamilyPos(0, 0);
			if (comboboxType != ComboboxType.Drum)
			{
				GroupedListCellItem item = new GroupedListCellItem();
                // Uses ProgramChange_Temp, the family of the last commit, not ProgramChange, which
                // belongs to whichever list was opened most recently.
                SelInstrument = MidiEditor.GetInstrumentByFamilyPos(ProgramChange_Temp,selectedVal);
				item.header = null;	
                item.content = SelInstrument.Name;   
			}
			else
			{
				GroupedListCellItem item = new GroupedListCellItem();	
                // For drum kits the row index indexes GSshrtDrumKit directly.
                SelInstrument = MidiEditor.GSshrtDrumKit[selectedVal];
				item.header = null;	
                item.content = SelInstrument.Name;	

			}
            selectedLabel.setText(SelInstrument.Name);
			switch (comboboxType)
			{
                case ComboboxType.Keyboards:    Keyboards.setState(GUIButton.States.SELECTED); 
					Keyboards.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Bass:   Bass.setState(GUIButton.States.SELECTED);     
					Bass.draw();    
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Guitars:    Guitars.setState(GUIButton.States.SELECTED);    
					Guitars.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Organs:    Organs.setState(GUIButton.States.SELECTED);     
					Organs.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Percussion:  Percussion.setState(GUIButton.States.SELECTED);         
					Percussion.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
				case ComboboxType.Strings:   Strings.setState(GUIButton.States.SELECTED);    
					Strings.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Brass:   Brass.setState(GUIButton.States.SELECTED);      
					Brass.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Reed:   Reed.setState(GUIButton.States.SELECTED);      
					Reed.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Pipe:  Pipe.setState(GUIButton.States.SELECTED); 
					Pipe.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Synth_Lead:  Synth_Lead.setState(GUIButton.States.SELECTED);
					Synth_Lead.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Synth_Pad_Efx:  Synth_Pad_Efx.setState(GUIButton.States.SELECTED);   
					Synth_Pad_Efx.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Ensemble:   Ensemble.setState(GUIButton.States.SELECTED);  
					Ensemble.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Drum:   Drum.setState(GUIButton.States.SELECTED);   
					Drum.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Ethnic:   Ethnic.setState(GUIButton.States.SELECTED);  
					Ethnic.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
                case ComboboxType.Percussive:   Percussive.setState(GUIButton.States.SELECTED);
					Percussive.draw();
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);			
					break;
				case ComboboxType.Sound_Efx:   Sound_Efx.setState(GUIButton.States.SELECTED);    
					Sound_Efx.draw();
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
					break;
                // No category: the label is emptied, and EDIT is left as it was.
                case ComboboxType.None: selectedLabel.setText("");
                    break;
			}
            selectedLabel.draw();
		}

		/// <summary>
		/// Returns every category button and every patch slot to the default state and hides the
		/// popup's parts. The popup is hidden directly rather than through closeComboBoxList, so
		/// isComboBoxOpen and list focus are left as they were.
		/// </summary>
		void set_all_buttons_to_default()
		{		
            if (Keyboards.getState() == GUIButton.States.SELECTED)
			{
                Keyboards.setState(GUIButton.States.DEFAULT);
				Keyboards.draw();				
			}
            if (Bass.getState() == GUIButton.States.SELECTED)
			{
                Bass.setState(GUIButton.States.DEFAULT);
				Bass.draw();			
			}
            if (Guitars.getState() == GUIButton.States.SELECTED)
			{
                Guitars.setState(GUIButton.States.DEFAULT);
				Guitars.draw();			
			}
            if (Organs.getState() == GUIButton.States.SELECTED)
			{
                Organs.setState(GUIButton.States.DEFAULT); 
				Organs.draw(); 
			}
            if (Percussion.getState() == GUIButton.States.SELECTED)
			{
                Percussion.setState(GUIButton.States.DEFAULT);
				Percussion.draw(); 
			}
            if (Strings.getState() == GUIButton.States.SELECTED)
			{
                Strings.setState(GUIButton.States.DEFAULT); 
				Strings.draw(); 
			}
            if (Brass.getState() == GUIButton.States.SELECTED)
			{
                Brass.setState(GUIButton.States.DEFAULT);  
				Brass.draw(); 
			}
            if (Reed.getState() == GUIButton.States.SELECTED)
			{
                Reed.setState(GUIButton.States.DEFAULT); 
				Reed.draw(); 
			}
            if (Pipe.getState() == GUIButton.States.SELECTED)
			{
                Pipe.setState(GUIButton.States.DEFAULT); 
				Pipe.draw(); 
			}
            if (Synth_Lead.getState() == GUIButton.States.SELECTED)
			{
                Synth_Lead.setState(GUIButton.States.DEFAULT);
				Synth_Lead.draw(); 
			}
            if (Synth_Pad_Efx.getState() == GUIButton.States.SELECTED)
			{
                Synth_Pad_Efx.setState(GUIButton.States.DEFAULT);  
				Synth_Pad_Efx.draw(); 
			}
            if (Ensemble.getState() == GUIButton.States.SELECTED)
			{
                Ensemble.setState(GUIButton.States.DEFAULT); 
				Ensemble.draw(); 
			}
            if (Drum.getState() == GUIButton.States.SELECTED)
			{
                Drum.setState(GUIButton.States.DEFAULT);  
				Drum.draw(); 
			}
            if (Ethnic.getState() == GUIButton.States.SELECTED)
			{
                Ethnic.setState(GUIButton.States.DEFAULT);  
				Ethnic.draw(); 
			}
            if (Percussive.getState() == GUIButton.States.SELECTED)
			{
                Percussive.setState(GUIButton.States.DEFAULT); 
				Percussive.draw(); 
			}
            if (Sound_Efx.getState() == GUIButton.States.SELECTED)
			{
                Sound_Efx.setState(GUIButton.States.DEFAULT);  
				Sound_Efx.draw(); 
			}
			if (comboboxListBg.isVisible() || comboboxList.isVisible() || comboboxHeader.isVisible())
			{
				comboboxListBg.setVisible(false);
				comboboxListBg.draw();
				comboboxList.setVisible(false);
				comboboxList.draw();
				comboboxHeader.setVisible(false);
				comboboxHeader.draw();
			}
			// All sixteen slots are reset, visible or not; callers re-highlight the chosen one
			// afterwards.
			for (int x = 0; x < visibleButtonPatches.Length; x++)
			{
				visibleButtonPatches[x].PatchBtn.setState(GUIButton.States.DEFAULT);
				visibleButtonPatches[x].PatchBtn.draw();
			}
		}

        /// <summary>
        /// Returns true only when the engine, its MIDI parameters, the track array and the given
        /// track all exist and the index is in range; for example, -1 or an index equal to the
        /// track count gives false.
        /// </summary>
        bool assertMidiTrack(int midiTrack)
        {
            if (engine == null) return false;
            if (engine.midiParameters == null) return false;
            if (engine.midiParameters.track == null) return false;
            if (midiTrack < 0 || midiTrack >= engine.midiParameters.track.Length) return false;
            if (engine.midiParameters.track[midiTrack] == null) return false;
            return true;
        }

        /// <summary>
        /// Creates a patch file. The engine's actual patch is reset, named, saved as filename and
        /// sent. The browser list is refreshed so the new file appears, and the patch is reloaded
        /// from the file. File_N then points at it for the EDIT key. The filename is returned
        /// unchanged.
        /// </summary>
        string NewPatch(string name, string filename)
        {
            engine.InitActualPatch();
            engine.SetMasterName(name);
            engine.SaveActualPatch(filename);
            engine.SendMasterActualPatch();
            patchBrowser.refreshPatchesList();
            engine.LoadActualPatch(filename);
            File_N = filename;
            return filename;
        }

        /// <summary>
        /// If the engine deletes the file, the actual patch is cleared and sent. The selection is
        /// dropped, the browser list is refreshed, and delete/edit are disabled. If the deletion
        /// fails, nothing is changed and false is returned.
        /// </summary>
        bool deletePatch(string filename)
        {
            if (engine.DeleteMaster(filename))
            {
                File_N = "";
                engine.ClearActualPatch();
                engine.SendMasterActualPatch();
                selected_patch = -1;
                selected_page = -1;
                patchBrowser.refreshPatchesList();
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
                set_all_buttons_to_default();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Family of the list currently open: GS program number / 8, so 0 covers programs 0..7.
        /// Drum kits use -1.
        /// </summary>
        int ProgramChange = 0;
        /// <summary>
        /// Family of the last committed instrument, copied from ProgramChange in keyEnterPressed
        /// and read by editParamFromCombobox.
        /// </summary>
        int ProgramChange_Temp = 0;
		/// <summary>
		/// Handles every plain button by comparing sender; the ifs are independent, so exactly the
		/// block for the pressed button runs. A category block positions the popup, sets the
		/// family, installs the delegates and the row count, then opens the list. The other blocks
		/// switch views, add a patch, or back up and import patch files.
		/// </summary>
		void Button_Pressed(object sender, int x, int y)
		{           
            // Row count for the category list; only one category block runs per press, so it
            // starts from 0 each time.
            int count = 0;
            int x1;
			int y1;
			int w1;
			int h1;
            MidiEditor.GS_INSTRUMENT_NAME name;
			if (sender == Keyboards)
			{
				x1 = x0 + 150;
				// Popup rows by category row: y0 - 107 = 60, y0 - 30 = 137, y0 + 38 = 205, y0 +
				// 104 = 271. Columns are x 150, 319, 68 and 237.
				y1 = y0 - 107;
				w1 = 286;
				h1 = 198;
                ProgramChange = 0;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                // Counts the GS entries whose program number / 8 equals the family; for example,
                // program 13 belongs to family 1. This count becomes the list length, and
                // instrumentListItemDelegate then asks for positions 0..count-1 within that
                // family.
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  KEYBOARDS");
                openComboBoxList(ComboboxType.Keyboards, x1, y1, w1, h1, p, true);
			}
			if (sender == Bass)
			{
				x1 = x0 + 319;
                y1 = y0 - 107;
				w1 = 286;
				h1 = 198;
                ProgramChange = 4;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  BASS");
                openComboBoxList(ComboboxType.Bass, x1, y1, w1, h1, p, true);
			}
			if (sender == Guitars)
			{
				x1 = x0 + 68;
				y1 = y0 - 107;
				w1 = 286;
				h1 = 198;
                ProgramChange = 3;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  GUITARS");
                openComboBoxList(ComboboxType.Guitars, x1, y1, w1, h1, p, true);
			}
			if (sender == Organs)
			{
				x1 = x0 + 237;
				y1 = y0 - 107;
				w1 = 286;
				h1 = 198;
                ProgramChange = 2;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  ORGANS");
                openComboBoxList(ComboboxType.Organs, x1, y1, w1, h1, p, true);
			}
			if (sender == Percussion)
			{
				x1 = x0 + 150;
                y1 = y0 - 30;
				w1 = 286;
				h1 = 198;
                ProgramChange = 1;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  PERCUSSION");
                openComboBoxList(ComboboxType.Percussion, x1, y1, w1, h1, p, true);
			}
			if (sender == Strings)
			{
				x1 = x0 + 319;
                y1 = y0 - 30;
				w1 = 286;
				h1 = 198;
                ProgramChange = 5;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  STRINGS");
                openComboBoxList(ComboboxType.Strings, x1, y1, w1, h1, p, true);
			}
			if (sender == Brass)
			{
				x1 = x0 + 68;
                y1 = y0 - 30;
				w1 = 286;
				h1 = 198;
                ProgramChange = 7;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  BRASS");
                openComboBoxList(ComboboxType.Brass, x1, y1, w1, h1, p, true);
			}
			if (sender == Reed)
			{
				x1 = x0 + 237;
                y1 = y0 - 30;
				w1 = 286;
				h1 = 198;
                ProgramChange = 8;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  REED");
                openComboBoxList(ComboboxType.Reed, x1, y1, w1, h1, p, true);
			}
			if (sender == Pipe)
			{
				x1 = x0 + 150;
                y1 = y0 + 38;
				w1 = 286;
				h1 = 198;
                ProgramChange = 9;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  PIPE");
                openComboBoxList(ComboboxType.Pipe, x1, y1, w1, h1, p, true);
			}
			if (sender == Synth_Lead)
			{
				x1 = x0 + 319;
				y1 = y0 + 38;
				w1 = 286;
				h1 = 198;
                ProgramChange = 10;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  SYNTH LEAD");
                openComboBoxList(ComboboxType.Synth_Lead, x1, y1, w1, h1, p, true);
			}
			if (sender == Synth_Pad_Efx)
			{
				x1 = x0 + 68;
                y1 = y0 + 38;
				w1 = 286;
				h1 = 198;
                ProgramChange = 11;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    // This category counts two families, 11 and 12, into one list; the item
                    // delegate is still called with family 11 and positions across both.
                    if (ProgramChange == name.PrgCh / 8 || (ProgramChange + 1) == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  SYNTH PAD & EFX");
                openComboBoxList(ComboboxType.Synth_Pad_Efx, x1, y1, w1, h1, p, true);
			}
			if (sender == Ensemble)
			{
				x1 = x0 + 237;
                y1 = y0 + 38;
				w1 = 286;
				h1 = 198;
                ProgramChange = 6;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  ENSEMBLE");
				comboboxHeader.draw();
                openComboBoxList(ComboboxType.Ensemble, x1, y1, w1, h1, p, true);
			}
			if (sender == Drum)
			{
				x1 = x0 + 150;
                y1 = y0 + 104;
				w1 = 286;
				h1 = 198;
                // -1 tells keyEnterPressed to commit from the drum kit table. The rows are drawn
                // by drumkitListItemDelegate, and with no length delegate they use the list's
                // fixed cell length.
                ProgramChange = -1;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(drumkitListItemDelegate));
				comboboxList.setCellLengthDelegate(null);
				comboboxList.setItemsCount(MidiEditor.GSshrtDrumKit.Length);
				comboboxHeader.setText("  DRUM KIT");
                comboboxHeader.draw();
                openComboBoxList(ComboboxType.Drum, x1, y1, w1, h1, p, true);
			}
			if (sender == Ethnic)
			{
				x1 = x0 + 319;
                y1 = y0 + 104;
				w1 = 286;
				h1 = 198;
                ProgramChange = 13;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  ETHNIC");
                openComboBoxList(ComboboxType.Ethnic, x1, y1, w1, h1, p, true);
			}
			if (sender == Percussive)
			{
				x1 = x0 + 68;
                y1 = y0 + 104;
				w1 = 286;
				h1 = 198;
                ProgramChange = 14;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  PERCUSSIVE");
				openComboBoxList(ComboboxType.Percussive, x1, y1, w1, h1, p, true);
			}
			if (sender == Sound_Efx)
			{
				x1 = x0 + 237;
                y1 = y0 + 104;
				w1 = 286;
				h1 = 198;
                ProgramChange = 15;
				comboboxList.setCellType(comboboxGroupedListCell);
				comboboxList.setItemDelegate(new GUI.ListItemDelegate(instrumentListItemDelegate));
				comboboxList.setCellLengthDelegate(new GUI.ListCellLengthDelegate(instrumentListCellLengthDelegate));
                for (int i = 0; i < MidiEditor.GsNames.Length; ++i)
                {
                    name = MidiEditor.GsNames[i];
                    if (ProgramChange == name.PrgCh / 8)
                        count++;
                }
                comboboxList.setItemsCount(count);
				comboboxHeader.setText("  SOUND EFFECTS");
                openComboBoxList(ComboboxType.Sound_Efx, x1, y1, w1, h1, p, true);
			}

            // Switch to the instrument view. Handlers are unwired under the old masterWin before
            // it changes, then rewired. The last committed instrument is replayed, as in
            // showComponents.
            if (sender == MasterBtnInstruments)
			{                
				unlink_events();
                masterWin = MasterWindowShown.Instruments;
				link_events();
				showallPatch(false, send_page);
                set_Buttons_Name();
                showall(true);
                MasterBtnInstruments.setState(GUIButton.States.SELECTED);
                MasterBtnPatches.setState(GUIButton.States.DEFAULT);
				set_buttons_state();
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
                comboboxType = comboboxTemp;
                editParamFromCombobox(ValTemp);
                addBtn.setState(GUIButton.States.DISABLED);
                addBtn.draw();
			}
            MasterForm2.GUIButtonPatches GUIpatchBtn;
			FileInfo MasterPatch;
            // Switch to the patch view, hiding the category grid and showing page send_page.
            if (sender == MasterBtnPatches)
			{
				unlink_events();
                masterWin = MasterWindowShown.Patches;
				link_events();
				showall(false);
				showallPatch(true, send_page);
			    MasterBtnInstruments.setState(GUIButton.States.DEFAULT);
			    MasterBtnPatches.setState(GUIButton.States.SELECTED);
			    MasterBtnInstruments.draw();
			    MasterBtnPatches.draw();
			    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
				mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
				set_all_buttons_to_default();
                // When the last choice was a patch and it lies on the shown page, it is loaded and
                // sent to the engine again and re-highlighted.
                if (comboboxTemp == ComboboxType.None && selected_page != -1 && selected_patch != -1 && send_page == selected_page)
				{
                    // Guards the slot index before it is used to index visibleButtonPatches.
                    if (selected_patch >= 0 && selected_patch < visibleButtonPatches.Length)
                    {
                        GUIpatchBtn = visibleButtonPatches[selected_patch];
                        // FileInfo.Name strips any directory, so the engine receives the bare file
                        // name.
                        MasterPatch = new FileInfo(GUIpatchBtn.pInfo.FileName);
                        engine.LoadActualPatch(MasterPatch.Name);
                        engine.SendMasterActualPatch();
                        File_N = GUIpatchBtn.pInfo.FileName;
                    }
					Select_Button_Patch(selected_patch,send_page);
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
					mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
				}
                addBtn.setState(GUIButton.States.DEFAULT);
                addBtn.draw();
			}

            // Opens the name entry form preset to "PATCH"; when it closes, keyDisp calls doEditOp
            // with whether the entry was confirmed.
            if (sender == addBtn)              
            {
                Program.searchForm.setTitleString("PATCH NAME:");
                Program.searchForm.setDisposeDelegate(keyDisp);
                Program.searchForm.setSearchString("PATCH");
                Program.searchForm.Show();
            }
            // Backup copies the internal patch files to the external folder. It needs a removable
            // drive and "\Hard Disk" and creates the Patches folder if missing. If any patch file
            // name already exists there, the user is asked before the external copies are deleted
            // and replaced.
            if (sender == backup)
            {
                Program.activityIndicator.Show();
                // Thread.Sleep blocks the calling thread, here the UI handler, for 5000 ms while
                // the activity indicator is shown.
                System.Threading.Thread.Sleep(5000);
                if (Program.mediaBrowser.isRemovableDriveConnected() && TestDirs.DirExists("\\Hard Disk") == true)
                {
                    if (TestDirs.DirExists("\\Hard Disk\\Patches") == false)
                    {
                        DirectoryInfo dirPath = new DirectoryInfo("\\Hard Disk\\Patches");
                        dirPath.Create();
                        Program.activityIndicator.Hide();
                    }
                } 
                else
                {
                    Program.activityIndicator.Hide();
                    messageBox.ShowModal("Error", Program.translate("No external device connected"),MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    return;
                }
                Program.activityIndicator.Hide();
                // Word inserted into the success message.
                resultp = "exported";
                DirectoryInfo dir1 = new DirectoryInfo(path_rennoro);
                FileInfo[] dirf = dir1.GetFiles();

                foreach (FileInfo file1 in dirf)
                {
                    string path2 = System.IO.Path.Combine(path_extdrive, file1.Name);
                    if (TestDirs.FileExists(path2) == true)
                    {
                        // Only files whose extension is exactly ".PTC" (string comparison is
                        // case-sensitive) or named XREFPATCH.DAT count as patches.
                        if (file1.Extension == ".PTC" || file1.Name == "XREFPATCH.DAT")
                            exists = true;
                    }
                }
                if (exists == true)
                {
                    Program.activityIndicator.Hide();
                    messageBox.ShowModal("Warning", Program.translate("There are patches with the same name\n") + Program.translate("Overwrite your patches?"), MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                    if (messageBox.result)
                    {
                        // Save_Patches copies without overwriting, so the matching destination
                        // files are deleted first; the copy runs only if the deletion reported
                        // success.
                        Delete_Patches(path_extdrive);
                        if (result_deleted == true) Save_Patches(path_rennoro, path_extdrive);
                    }
                    else
                    {
                        exists = false;
                        return;
                    }
                }
                else Save_Patches(path_rennoro, path_extdrive);
                // result comes from Save_Patches. On success a confirmation is shown; otherwise
                // the patch view is redrawn from a fresh list.
                if (result == true)
                {
                    Program.activityIndicator.Hide();
                    messageBox.ShowModal("Done", Program.translate("Patches successfully " + resultp + "!"), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                }
                else
                {
                    patchBrowser.refreshPatchesList();
                    showall(false);
                    showallPatch(true, send_page);
                }
            }
            // Import copies the external patch files into the internal folder. It needs "\Hard
            // Disk" and the external Patches folder, and asks before replacing internal files with
            // the same names.
            if (sender == import)
            {
                if (TestDirs.DirExists("\\Hard Disk") == true)
                {
                    Program.activityIndicator.Show();
                    if (TestDirs.DirExists(path_extdrive) == false)
                    {
                        Program.activityIndicator.Hide();
                        messageBox.ShowModal("Info", Program.translate("No patch found."), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                        return;
                    }
                }
                else
                {
                    Program.activityIndicator.Hide();
                    messageBox.ShowModal("Error", Program.translate("No external device connected"), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                    return;
                }
                resultp = "imported";
                DirectoryInfo dir1 = new DirectoryInfo(path_extdrive);
                FileInfo[] dirf = dir1.GetFiles();
                foreach (FileInfo file1 in dirf)
                {
                    string path2 = System.IO.Path.Combine(path_rennoro, file1.Name);
                    if(TestDirs.FileExists(path2) == true)
                    {
                        if (file1.Extension == ".PTC" || file1.Name == "XREFPATCH.DAT")
                            exists = true;
                    }
                }
                if (exists == true)
                {
                    Program.activityIndicator.Hide();
                    messageBox.ShowModal("Warning", Program.translate("There are patches with the same name\n") + Program.translate("Overwrite the existing patches?"), MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                    if (messageBox.result)
                    {
                        Delete_Patches(path_rennoro);
                        Save_Patches(path_extdrive, path_rennoro);
                    }
                    else
                    {
                        exists = false;
                        return;
                    }
                }
                else Save_Patches(path_extdrive, path_rennoro);
                // After a successful import the view is forced to the patch view on page 0, with
                // no selection and page2 recomputed from the new count.
                if (result==true)
                {
                    patchBrowser.refreshPatchesList();
					unlink_events();
                    masterWin = MasterWindowShown.Patches;
                    link_events();
                    showall(false);
                    page2 = (patchBrowser.getPatchInfoCount() - 1) / 16;
                    selected_patch = -1;
                    selected_page = -1;
                    send_page = 0;
                    showallPatch(true, send_page);
                    MasterBtnInstruments.setState(GUIButton.States.DEFAULT);
                    MasterBtnPatches.setState(GUIButton.States.SELECTED);
                    set_buttons_state();
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
                    set_all_buttons_to_default();
                    Program.activityIndicator.Hide();
                    messageBox.ShowModal("Done", Program.translate("Patches successfully " + resultp + "!"), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                }
                else
                {
                    patchBrowser.refreshPatchesList();
                    showall(false);
                    showallPatch(true, send_page);
                }
            }
        }

        /// <summary>
        /// Deletes every ".PTC" file and XREFPATCH.DAT in path and sets result_deleted to true. Any
        /// exception shows an error and sets result and result_deleted to false. On success the
        /// activity indicator is left showing for the caller to hide.
        /// </summary>
        void Delete_Patches(string path)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);
                FileInfo[] dirfile = dir.GetFiles();

                Program.activityIndicator.Show();
                foreach (FileInfo File in dirfile)
                {
                    string PathInt = System.IO.Path.Combine(path, File.Name);
                    if (File.Extension == ".PTC" || File.Name == "XREFPATCH.DAT")
                        System.IO.File.Delete(PathInt);
                }
                result_deleted = true; 
            }
            catch
            {
                Program.activityIndicator.Hide();
                messageBox.ShowModal("Error", Program.translate("Unexpected error.\nMake sure that your external memory\nis still connected to Rennoro."), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                result = false;
                result_deleted = false;
            }
        }

        /// <summary>
        /// Copies the patch files (".PTC" or XREFPATCH.DAT) from path1 into path2 and counts them
        /// in the counter field. At least one copy sets result to true and clears exists. None
        /// reports "No patch found." and sets result to false. Any exception shows an error and
        /// sets result to false.
        /// </summary>
        void Save_Patches(string path1, string path2)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(path1);
                FileInfo[] dirfile = dir.GetFiles();

                Program.activityIndicator.Show();
                foreach (FileInfo File in dirfile)
                {

                    string PathInt = System.IO.Path.Combine(path2, File.Name);
                    if (File.Extension == ".PTC" || File.Name == "XREFPATCH.DAT")
                    {
                        // FileInfo.CopyTo(string) does not overwrite and throws if the target
                        // exists; that throw lands in the catch, which is why callers delete
                        // matching destination files first.
                        File.CopyTo(PathInt);
                        counter++;
                    }
                }
                if (counter != 0)
                {
                    exists = false;
                    counter = 0;
                    result = true;
                }
                else
                {
                    Program.activityIndicator.Hide();
                    messageBox.ShowModal("Info", Program.translate("No patch found."), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.INFO);
                    exists = false;
                    result = false;
                    return;
                }
            }
            catch
            {
                Program.activityIndicator.Hide();
                messageBox.ShowModal("Error", Program.translate("Unexpected error.\nMake sure that your external memory\nis still connected to Rennoro."), MessageBoxForm.Mode.OK, MessageBoxForm.Icon.ERROR);
                result = false;
            }
        }

        /// <summary>
        /// Loads the tapped patch. Sound is stopped, highlights cleared, and the slot matching
        /// sender is loaded and sent to the engine and remembered in File_N and selected_patch. Its
        /// page is recorded through Select_Button_Patch. Clearing comboboxType and comboboxTemp
        /// stops the instrument view from replaying an older instrument choice.
        /// </summary>
        void Button_Patch_Pressed(object sender, int x, int y)
        {
            engine.soundBoard.AllSoundOff();
            set_all_buttons_to_default();
            for (int i = 0; i < visibleButtonPatches.Length; i++)
            {
                MasterForm2.GUIButtonPatches GUIpatchBtn = visibleButtonPatches[i];
                if (sender == GUIpatchBtn.PatchBtn)
                {
                    FileInfo MasterPatch = new FileInfo(GUIpatchBtn.pInfo.FileName);
                    engine.LoadActualPatch(MasterPatch.Name);
                    engine.SendMasterActualPatch();
                    GUIpatchBtn.PatchBtn.setState(GUIButton.States.SELECTED);
                    File_N = GUIpatchBtn.pInfo.FileName;
                    selected_patch = i;
                    Select_Button_Patch(i, send_page);
                    comboboxType = ComboboxType.None;
                    GUIpatchBtn.PatchBtn.draw();
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
                    comboboxTemp = ComboboxType.None;
                    engine.soundBoard.AllSoundOff();
                    break;
                }
            }
        }

        /// <summary>
        /// Clears highlights, then highlights slot n and records previous_page as selected_page,
        /// unless nothing is selected. Every call in this class passes send_page as previous_page,
        /// so the page check holds whenever a selection exists.
        /// </summary>
        void Select_Button_Patch(int n, int previous_page)
        {
            set_all_buttons_to_default();
            if (selected_patch < 0)
            {
                return;
            }
            if (send_page == previous_page)
            {                
                visibleButtonPatches[n].PatchBtn.setState(GUIButton.States.SELECTED);
                visibleButtonPatches[n].PatchBtn.draw();
                selected_page = previous_page;
                engine.soundBoard.AllSoundOff();
            }
        }
        /// <summary>
        /// Number of files copied by the current Save_Patches run.
        /// </summary>
        int counter = 0;
        /// <summary>
        /// Called by the name entry form. When confirmed, it creates a patch with a random
        /// "P&lt;number&gt;.PTC" file name and the entered name. It then finds the new file in the
        /// refreshed list, moves to its page and selects it. The entry form is hidden either way.
        /// </summary>
        void doEditOp(bool ok)
        {
            if (ok == true)
            {
                j = patchBrowser.getPatchInfoCount();
                // A count that is a non-zero multiple of 16 means the new patch starts a new page;
                // for example, with 32 patches the 33rd goes on page index 2, so send_page and
                // page2 are advanced.
                if(j >= 16 && j % 16 == 0)
                {
                    showallPatch(false, send_page);
                    send_page++;
                    page2++;
                    Prev.setState(GUIButton.States.DEFAULT);
                    First.setState(GUIButton.States.DEFAULT);
                    Prev.draw();
                    First.draw();
                    Page.setText(PageL.getText() + " " + (send_page + 1) + "/" + ((patchBrowser.getPatchInfoCount() / 16) + 1));
                    Page.draw();
                }
                showallPatch(false, send_page);
                PatchInfos newPInfo = new PatchInfos();
                // The random generator is seeded from the tick count; r.Next() gives a
                // non-negative int for the file name.
                Random r = new Random(Convert.ToInt32(System.Environment.TickCount));
                string FileNam = String.Format("P{0}.PTC", r.Next());
                newPInfo.Name = Program.searchForm.getSearchString();
                newPInfo.FileName = FileNam;
                NewPatch(newPInfo.Name, FileNam);
                j = 0;
                int l = -1;
                // Walks the whole list to find the new file. l is the position within its page (i
                // % 16) and becomes selected_patch, while send_page becomes i / 16. For example,
                // the new patch at index 21 gives page 1, slot 5. showallPatch afterwards rewrites
                // the slots for that page.
                for (int i = 0; i < patchBrowser.getPatchInfoCount(); i++)
                {
                    l++;
                    if (l > 15)
                        l = 0;
                    visibleButtonPatches[j].pInfo = patchBrowser.getPatchInfoAt(i);
                    FileInfo MasterPatch = new FileInfo(visibleButtonPatches[j].pInfo.FileName);
                    // Compares bare file names so that a stored path with directories still
                    // matches the generated name.
                    if (MasterPatch.Name == (String) newPInfo.FileName)
                    {
                        send_page = (int)i / 16;
                        Page.setText(PageL.getText() + " " + (send_page + 1) + "/" + page2);
                        Page.draw();
                        selected_patch = l;
                    }
                    if (j == 15)
                        j = -1;
                    j++;
                }
                showallPatch(true, send_page);
                Select_Button_Patch(selected_patch,send_page);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
                mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
            }
            Program.searchForm.Hide();
        }
        
        /// <summary>
        /// Only redraws the two view buttons so that state changes made just before become visible.
        /// </summary>
        void set_buttons_state()
        {
            MasterBtnInstruments.draw();
            MasterBtnPatches.draw();
        }

        /// <summary>
        /// Restores the fixed category labels.
        /// </summary>
        void set_Buttons_Name()
        {
            Keyboards.setText("Keyboards");
            Bass.setText("Bass");
            Guitars.setText("Guitars");
            Organs.setText("Organs");
            Percussion.setText("Percussion");
            Strings.setText("Strings");
            Brass.setText("Brass");
            Reed.setText("Reed");
            Pipe.setText("Pipe");
            Synth_Lead.setText("Synth Lead");
            Synth_Pad_Efx.setText("Synth Pad");
            Ensemble.setText("Ensemble");
            Drum.setText("Drum");
            Ethnic.setText("Ethnic");
            Percussive.setText("Percussive");
            Sound_Efx.setText("Sound Efx");
        }

        /// <summary>
        /// Activates master slot 0, sends the actual patch to the engine and saves it.
        /// </summary>
        void ActivateActualPatch()
        {
            engine.SendMasterActivate(0, true);
            engine.SendMasterActualPatch();
            engine.SaveActualPatch();
        }

		/// <summary>
		/// Leaves the master screen for the main form. It turns the panel LEDs off and resets the
		/// view buttons to Instruments. It then hides both views, removes the main-bar subscription
		/// and handlers, closes the entry form and track editor, restores the main bar's FX-page
		/// key and shows the main form.
		/// </summary>
		void Hide_All()
		{
			Program.panel.LedSmooth = Panel.LED_MODE.OFF;
			MasterBtnInstruments.setState(GUIButton.States.SELECTED);
			MasterBtnPatches.setState(GUIButton.States.DEFAULT);		
			Hide();
			Program.HideMasterForm2();
			background.setVisible(false);
			showallPatch(false, send_page);
			showall(false);
			ax = false;
			mainBarForm.KeyHit -= new touchEventHandler(mainBarForm_KeyHit);
            MasterBtnInstruments.enableMouseDownEvent();
            MasterBtnInstruments.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
            MasterBtnPatches.enableMouseDownEvent();
            MasterBtnPatches.OnMouseDown -= new GUIBase.MouseDownEventHandler(Button_Pressed);
            addBtn.setVisible(false);
            addBtn.draw();
			// unlink_events picks the buttons to unwire from masterWin, which this method does not
			// change.
			unlink_events();
			Program.searchForm.Hide();
			advTrackView.Hide();
			mainBarForm.Hide();
            mainBarForm.setButtonVisible(PanelTouch.virtualKey.KSEL_FX_PAGE, true);
            addBtn.setVisible(false);
            addBtn.draw();
			Program.showMainForm();
		}

		/// <summary>
		/// Enter commits the focused popup list. The current master track is read first so its mix
		/// can be restored after the instrument changes. The new instrument or drum kit is applied,
		/// activated and saved. The saved volume, pan, reverb and chorus are sent again, and the
		/// patch selection is cleared because the sound no longer matches a stored patch. When the
		/// list is not open, Enter goes to the visible track editor.
		/// </summary>
		protected override bool keyEnterPressed()
		{			
			if (base.keyEnterPressed()) return true;

			if (isComboBoxOpen)
			{
				// The committed category is the one whose list is open, not the one last
				// highlighted.
				comboboxType = comboboxType_2;
                if (comboboxList.hasFocus())
                {
                    set_Buttons_Name();
                    int selectedIndex = comboboxList.getSelectedItemIndex();
                    MidiEditor.Track Track = new MidiEditor.Track();
                    // Snapshot of master track 0 before the instrument changes; its mix values are
                    // sent again below.
                    engine.getActualMasterFromInstrument(Track, 0);
                    if (ProgramChange == -1)
                    {
                        MidiEditor.GS_INSTRUMENT_NAME val = MidiEditor.GSshrtDrumKit[selectedIndex];
                        engine.SetActualMasterFromDrumKit(val);
                    }
                    else 
                    {
                        MidiEditor.GS_INSTRUMENT_NAME val = MidiEditor.GetInstrumentByFamilyPos(ProgramChange, selectedIndex);
                        engine.SetActualMasterFromInstrument(val);
                    }
                    ActivateActualPatch();
                    engine.SendMasterParam(0, MidiTrackSettingsParameters.Volume, Track.Volume);
                    engine.SendMasterParam(0, MidiTrackSettingsParameters.Pan, Track.Pan);
                    engine.SendMasterParam(0, MidiTrackSettingsParameters.Reverb, Track.Reverb);
                    engine.SendMasterParam(0, MidiTrackSettingsParameters.Chorus, Track.Chorus);
                    p = selectedIndex;
                    
                    comboboxTemp = comboboxType;
                    // Must be set before editParamFromCombobox, which reads the family from
                    // ProgramChange_Temp.
                    ProgramChange_Temp = ProgramChange;
                    editParamFromCombobox(selectedIndex);
                    closeComboBoxList();
                    selected_page = -1;
                    selected_patch = -1;
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DEFAULT);
                    engine.soundBoard.AllSoundOff();
                    return true;
                }
			}
            else if (advTrackView.isVisible())
                return advTrackView.enter();
            return false;
        }
		
		/// <summary>
		/// Esc closes the innermost layer. The base form gets it first, then an open popup list
		/// closes. Then the track editor either consumes Esc itself or is hidden with the
		/// instrument view restored. If nothing else takes it, the master screen is left through
		/// Hide_All.
		/// </summary>
		protected override bool keyEscPressed()
		{
            if (base.keyEscPressed()) return true;
			if (isComboBoxOpen)
			{
				closeComboBoxList();
				return true;
			}
            else if (advTrackView.isVisible())
            {
                if (advTrackView.esc())
                {
                    Program.helpForm.setWindow("master_keyboard_editinstrument");
                    return true;
                }

                advTrackView.Hide();
                showall(true);
                MasterBtnInstruments.setVisible(true);
                MasterBtnInstruments.draw();
                MasterBtnPatches.setVisible(true);
                MasterBtnPatches.draw();
                closeComboBoxList();
                Program.helpForm.setWindow("master_keyboard_form");
                return true;
            }
			Hide_All();
			Hide();
			Program.showMainForm();
			return true;
		}
		
		/// <summary>
		/// Stop ends playback when the engine is playing; otherwise it silences any sounding notes.
		/// </summary>
		protected override void keyStopPressed()
		{
			if (engine.isPlaying)
				base.keyStopPressed();
			else
				engine.soundBoard.AllSoundOff();
		}
		
		/// <summary>
		/// Handles the relabeled main-bar keys: exit, switch to the computer or accordion screen,
		/// delete the selected patch, or EDIT.
		/// </summary>
		protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
		{			
			PanelTouch.virtualKey key = e.Code;
			switch (key)
			{            
				case PanelTouch.virtualKey.KMENU:
					Hide_All();
					break;
                case PanelTouch.virtualKey.KMEDIA:
                    // The computer screen is only opened with MIDI-in in Sequencer mode; otherwise
                    // the user is asked first, and only a yes sets that mode and switches.
                    if (Setup.midiInEn == Setup.MidiInMode.Sequencer)
                    {
                                Hide();
                                Program.searchForm.Hide();
                                advTrackView.Hide();
                                Program.showMasterComputer();
                    }
                    else
                    {
                        messageBox.ShowModal("MIDI-IN", "Change MIDI-IN to Expander mode?", MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
                        if (messageBox.result)
                        {
                              Setup.midiInEn = Setup.MidiInMode.Sequencer;
                              Hide();
                              Program.searchForm.Hide();
                              advTrackView.Hide();
                              Program.showMasterComputer();
                              addBtn.setVisible(false);
                              addBtn.draw();
                        }
                    }
                    break;
                case PanelTouch.virtualKey.KCHORDS:
                    Hide();
                    Program.searchForm.Hide();
                    advTrackView.Hide();
                    addBtn.setVisible(false);
                    addBtn.draw();
                    Program.masterAccordionForm.Show();
		            break;
				// Deletes the selected patch and keeps paging valid. When (count - 1) % 16 == 0,
				// removing one patch empties the last page. For example, 17 patches with page2 =
				// 1: page2 drops to 0. If the deleted patch was slot 0 of that last page,
				// send_page also steps back. pagecounter keeps the page shown before the
				// adjustment so that its slots can be hidden.
				case PanelTouch.virtualKey.KDELETE:
					int pagecounter = send_page;
                    // count > 1 in the next test keeps page2 at 0 when the only patch is deleted.
                    if (selected_patch == 0 && send_page != 0 && (patchBrowser.getPatchInfoCount() - 1) % 16 == 0 && send_page == page2)
                    {
                        send_page--;
                        page2--;
                    }
                    else if ((patchBrowser.getPatchInfoCount() - 1) % 16 == 0 && patchBrowser.getPatchInfoCount() > 1)
                        page2--;
                    int counter = 0;
                    // Hides the slots of the page shown before the adjustment, at most sixteen.
                    for (int i = 16 * pagecounter; i < patchBrowser.getPatchInfoCount(); ++i)
                    {                        
                        if ((i != 0) && (i / 16 != pagecounter))
                        {
                            counter = 0;
                        }
                        visibleButtonPatches[counter].PatchBtn.setVisible(false);
                        visibleButtonPatches[counter].PatchBtn.draw();
                        if (counter == 15) break;
                        counter++;        
                    }
                    visibleButtonPatches[selected_patch].PatchBtn.setVisible(false);
                    visibleButtonPatches[selected_patch].PatchBtn.draw();
                    // The slot's pInfo is read before deletePatch refreshes the list, so it still
                    // names the selected file.
                    deletePatch(visibleButtonPatches[selected_patch].pInfo.FileName);
                    showallPatch(true, send_page);
                    if (patchBrowser.getPatchInfoCount() == 0)
                    {
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUIButton.States.DISABLED);
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
                    }
					break;
				// EDIT. In the patch view it opens the patch editor on File_N when a patch is
				// loaded. In the instrument view it hides the view and opens the track editor on
				// master track 0, wired to engine.SendMasterParam, with mute, solo and undo
				// disabled.
				case PanelTouch.virtualKey.KADD2ONTHEFLY:
                    if (MasterBtnPatches.getState() == GUIButton.States.SELECTED)
                    {
                        if (File_N != null && File_N != "")
                        {
                            Hide();
                            addBtn.setVisible(false);
                            addBtn.draw();
                            Program.showEditPatch(File_N);
                        }
                    }
                    else
                    {
                        showall(false);
                        backup.setVisible(false);
                        backup.draw();
                        import.setVisible(false);
                        import.draw();
						MasterBtnInstruments.setVisible(false);
						MasterBtnInstruments.draw();
						MasterBtnPatches.setVisible(false);
						MasterBtnPatches.draw();
						closeComboBoxList();
						MidiEditor.Track Track = new MidiEditor.Track();
						// Seeds the track editor with the current master instrument's settings.
						engine.getActualMasterFromInstrument(Track, 0);
						advTrackView.showHarmonizerTrack(false);
						advTrackView.setReadonlyMode(false);
						advTrackView.setTrackNum(0, Track);
						advTrackView.setInstrumentSendDelegate(null);
						advTrackView.setEngineSendDelegate(new EngineSendTrackDelegate(engine.SendMasterParam));
						advTrackView.setUndoDelegate(null);
						advTrackView.setButtonMuteState(GUIButton.States.DISABLED);
						advTrackView.setButtonSoloState(GUIButton.States.DISABLED);
						advTrackView.setButtonUndoState(GUIButton.States.DISABLED);
						advTrackView.setButtonResetState(GUIButton.States.DEFAULT);
						advTrackView.hideUIControl(true, true, true);
						advTrackView.Show();
                        Program.helpForm.setWindow("master_keyboard_editinstrument");
					}
                    break;
			}

		}

        /// <summary>
        /// "exported" or "imported", inserted into the success message after backup or import.
        /// </summary>
        string resultp = "";
		
        /// <summary>
        /// The master key leaves this screen the same way as the EXIT MASTER key.
        /// </summary>
        protected override void keyMasterPressed()
        {
			Hide_All();
        }
    }
}
