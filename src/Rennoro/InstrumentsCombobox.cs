/*
 * Drop-down instrument picker that runs one list widget in four modes: all of MidiEditor.GsNames,
 * the family names, one family's instruments, or the drum kits. The mode is held in
 * enableFamilyBrowser and actualFamilyID, where -1 means the flat list or the family level, 0 to
 * GSInstrFamilies.Length - 1 means a family, and GSInstrFamilies.Length means the drum kits. The
 * Open methods set the mode, the item count and the item and cell-length delegates, then call
 * locOpen to place the list under its header. In browser mode enter descends into a family, esc or
 * a header click climbs back, and chosen rows go to commitDelegate.
 */
using GUI;

namespace Rennoro
{
	class InstrumentsCombobox: ComboboxView
	{
		public const int WIDTH = 290;
		public const int HEIGHT = 196;

		private GUIPanel backBtn;
		private GUILabel comboboxHeader;

		private ComboboxGroupedListCell comboboxGroupedListCell;

		/// <summary>
		/// When true, enter on a family opens its instruments, and esc or a header click returns to
		/// the family list.
		/// </summary>
		private bool enableFamilyBrowser = false;
		/// <summary>
		/// Adds a Drum Kit row after the families in family mode; only OpenFamilyBrowser can set it
		/// to true.
		/// </summary>
		private bool addDrumkitToFamilyList = false;
		private int actualFamilyID = -1;

		public InstrumentsCombobox( GUIController gCtrl )
			:base(gCtrl)
		{
			comboboxGroupedListCell = new ComboboxGroupedListCell(gui);
            actualFamilyID = -1;
            enableFamilyBrowser = false;
            addDrumkitToFamilyList = false;

            this.setCellType(comboboxGroupedListCell);
			this.setItemsCount(MidiEditor.GsNames.Length);

            this.setItemDelegate(this.instrumentListItemDelegate, false); 
			this.setCellLengthDelegate(this.instrumentListCellLengthDelegate);
		}

		protected override void initializeComponents()
		{
			// Assigned before base.initializeComponents runs; the header height and the cell
			// lengths below are taken from it.
			comboboxCellHeight = 24;

			base.initializeComponents();

			comboboxListBg.setBackgroundColor(0x3F3F3F);
			comboboxList.setBorderSize(0x2, 0x2, 0x2, 0x2);

			comboboxHeader = new GUILabel(gui);
			comboboxHeader.setBackColor(0x3F3F3F);
			comboboxHeader.init("INSTRUMENTS", x0 + 2 ,y0 , z, WIDTH - 4 ,comboboxCellHeight, display);
			comboboxHeader.setTextOffset(0, 2);
			comboboxHeader.setTextColor(0xFFFFFF);
			comboboxHeader.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 20));
			comboboxHeader.setHorizAlign(6);
			comboboxHeader.setVisible(false);
			comboboxHeader.draw();

			backBtn = new GUIPanel(gui);
			backBtn.init(@"combobox_back.png", x0 + 2, y0 + 2, z, 22, 24, 0, true, display);
			backBtn.setVisible(false);
			backBtn.draw();
		}

        protected override void hideComponents()
        {
            
            // The header's handler is removed here and added in showComponents, so show and hide
            // must alternate to keep exactly one handler attached.
            comboboxHeader.disableMouseDownEvent();
            comboboxHeader.OnMouseDown -= new GUIBase.MouseDownEventHandler(comboboxHeader_OnMouseDown);
        
            base.hideComponents();
            
            comboboxHeader.setVisible(false);
			comboboxHeader.draw();
	
			backBtn.setVisible(false);
			backBtn.draw();
        }

        protected override void showComponents()
        {
           base.showComponents();

            comboboxHeader.enableMouseDownEvent();
            comboboxHeader.OnMouseDown += new GUIBase.MouseDownEventHandler(comboboxHeader_OnMouseDown);
        }

        private void comboboxHeader_OnMouseDown(object sender, int x, int y)
        {
            // A header click acts as a back step only while a family's instruments are listed in
            // browser mode; at the family level or in other modes it does nothing.
            if (enableFamilyBrowser && actualFamilyID != -1)
            {
                this.clear();

                this.setFamilyMode();

                comboboxHeader.draw();
                comboboxList.draw();
                backBtn.draw();
            }
        }
        


		object instrumentListItemDelegate(int i)
		{
			GroupedListCellItem item = new GroupedListCellItem();

            MidiEditor.GS_INSTRUMENT_NAME auxItem = MidiEditor.GsNames[i];

		    item.header = null;
			// A cell taller than one row starts a group and gets the family name as its header.
			if (instrumentListCellLengthDelegate(i) > comboboxCellHeight)
			{
				item.header = MidiEditor.GetInstrumentFamilyName_16(auxItem.PrgCh, auxItem.bank);
			}

			item.content = auxItem.Name;

			return item;
		}

		int instrumentListCellLengthDelegate(int i)
		{
			MidiEditor.GS_INSTRUMENT_NAME auxItem = MidiEditor.GsNames[i];
			// Programs 0, 8, 16 and so on in bank 0 start a family group and get a double-height
			// cell of 48 pixels for the header. Program 9 in bank 0 and program 8 in bank 1 both
			// get 24.
			if ((auxItem.PrgCh % 8 == 0) && (auxItem.bank == 0))
				return comboboxCellHeight * 2;
			else
				return comboboxCellHeight;
		}

		//***********************************************************************
		// External Functions
		public void OpenInstrumentsList(int x, int y, int prgChg, int bank)
		{
			enableFamilyBrowser = false;
			addDrumkitToFamilyList = false;
			actualFamilyID = -1;
			this.setItemsCount( MidiEditor.GsNames.Length );
			this.setItemDelegate( this.instrumentListItemDelegate, false );
			this.setCellLengthDelegate( this.instrumentListCellLengthDelegate );
			comboboxHeader.setText("INSTRUMENTS");

			int currPos = MidiEditor.InstrIndex( prgChg, bank );
			
			this.locOpen(x, y, currPos);
		}

		object familyListItemDelegate( int i )
        {
            GroupedListCellItem item = new GroupedListCellItem();

            item.header = null;
            item.content = "";

            // Index GSInstrFamilies.Length is the extra Drum Kit row, and any other out-of-range
            // index yields an empty item. setFamilyInstrumets also calls this to get the header
            // text, including for the drum kits.
            if (i >= 0 && i < MidiEditor.GSInstrFamilies.Length)
            {
                string fam = MidiEditor.GSInstrFamilies[i];
                item.content = fam;
            }
            else if (i == MidiEditor.GSInstrFamilies.Length)
            {
                item.content = "Drum Kit";
            }

            return item;
        }

		int familyListCellLengthDelegate( int i )
        {
            return comboboxCellHeight;
        }

		public void OpenFamilyInstrumentsList( int x, int y, int family )
        {
            enableFamilyBrowser = false;
            addDrumkitToFamilyList = false;


            // An out-of-range family makes setFamilyInstrumets return early, so the previous list
            // setup stays and the picker opens on it at row 0.
            this.setFamilyInstrumets(family);

            this.locOpen(x, y, 0);
        }

	public void OpenFamilyInstrumentsList(int x, int y, int prgChg, int bank )
        {
            enableFamilyBrowser = false;
            addDrumkitToFamilyList = false;

            // Families are blocks of eight programs, so program 27 gives family 3. The preselected
            // row is the instrument's offset from the family's first entry in GsNames; indices 45
            // and 40 give row 5. This relies on a family's instruments being listed together,
            // starting from program family * 8 in bank 0.
            int family = prgChg / 8;

            int instrPos = MidiEditor.InstrIndex(prgChg, bank);
            int auxPos = MidiEditor.InstrIndex(family * 8, 0);
            int currPos = instrPos - auxPos;

            this.setFamilyInstrumets(family);

            this.locOpen(x, y, currPos);
        }

		public void OpenInstrumentFamilyBrowser(int x, int y, int prgChg, int bank)
        {
            // Positions the list the same way as OpenFamilyInstrumentsList, but in browser mode,
            // so the back button shows and esc or a header click returns to the family list.
            enableFamilyBrowser = true;
            addDrumkitToFamilyList = false;

            int family = prgChg / 8;

            int instrPos = MidiEditor.InstrIndex(prgChg, bank);
            int auxPos = MidiEditor.InstrIndex(family * 8, 0);
            int currPos = instrPos - auxPos;

            this.setFamilyInstrumets(family);

            this.locOpen(x, y, currPos);
        }

		public void OpenDrumKitList(int x, int y, int prgChg, int bank)
        {
            enableFamilyBrowser = false;
            addDrumkitToFamilyList = false;

            // Family ID GSInstrFamilies.Length selects the drum kit list, and the row comes from
            // DrumIndex rather than from an offset.
            this.setFamilyInstrumets(MidiEditor.GSInstrFamilies.Length);

            int instrPos = MidiEditor.DrumIndex(prgChg, bank);
            
            this.locOpen(x, y, instrPos);
        }

		public void OpenFamilyBrowser(int x, int y, bool addDrumkit)
        {
            // setFamilyMode turns browser mode on and resets actualFamilyID to -1, so the picker
            // opens on the family names at row 0.
            addDrumkitToFamilyList = addDrumkit;
            this.setFamilyMode();
            this.locOpen(x, y, 0);
        }

		object familyInstrumentListItemDelegate(int i)
        {
            GroupedListCellItem item = new GroupedListCellItem();

            item.header = null;
            item.content = "";

            // Looks the entry up in the family given by actualFamilyID or in the drum kits; with
            // any other ID it returns an empty item.
            if (actualFamilyID >= 0 && actualFamilyID < MidiEditor.GSInstrFamilies.Length)
            {
                MidiEditor.GS_INSTRUMENT_NAME instr = MidiEditor.GetInstrumentByFamilyPos(actualFamilyID, i);

                item.content = instr.Name; 
            }
            else if (actualFamilyID == MidiEditor.GSInstrFamilies.Length)
            {
                MidiEditor.GS_INSTRUMENT_NAME instr = MidiEditor.GSshrtDrumKit[i];
                item.content = instr.Name;
            }

            return item;
        }

		private void locOpen(int x, int y, int currPos)
        {
            this.clear();
			
            this.Open(x, y, WIDTH, HEIGHT, currPos);
            
           	// Open sizes the list to WIDTH by HEIGHT at (x, y). The background is then pulled up
           	// by one cell plus 2 pixels to hold the header, starting at y - 26 with height 196 +
           	// 26 = 222.
           	comboboxListBg.setPos(x, y - comboboxCellHeight - 2 );
			comboboxListBg.setSize(WIDTH, HEIGHT + comboboxCellHeight + 2);
			comboboxListBg.draw();

			comboboxHeader.setPos( x + 2, y - comboboxCellHeight );
			comboboxHeader.setVisible(true);
			comboboxHeader.draw();

			// The back button's top lines up with the header's (y - 24 for its 24-pixel height)
			// and covers the header's left end; it shows only in browser mode with a family open.
			backBtn.setPos( x + 2, y - backBtn.getCurH() );
            if (enableFamilyBrowser && actualFamilyID != -1)
            {
                backBtn.setVisible(true);
                backBtn.draw();
            }
            else
            {
                backBtn.setVisible(false);
                backBtn.draw();
            }
        }

		private void setFamilyMode()
        {
            enableFamilyBrowser = true;
            actualFamilyID = -1;

            int items = MidiEditor.GSInstrFamilies.Length;
            if (addDrumkitToFamilyList) items = MidiEditor.GSInstrFamilies.Length + 1;

            this.setItemsCount(items);
            this.setItemDelegate(this.familyListItemDelegate, false);
            this.setCellLengthDelegate(this.familyListCellLengthDelegate);
            comboboxHeader.setText("INSTRUMENTS FAMILIES");
            // Only marked hidden here; callers draw it afterwards, either directly or through
            // locOpen.
            backBtn.setVisible(false);
        }

		private void setFamilyInstrumets(int family)
        {
            int items = 0;
            if (family < 0 || family > MidiEditor.GSInstrFamilies.Length)
                return;

            actualFamilyID = family;

            if (actualFamilyID == MidiEditor.GSInstrFamilies.Length)
            {
                items = MidiEditor.GSshrtDrumKit.Length;
            }
            else
            {
                items = MidiEditor.GetFamilyInstrCount(actualFamilyID);
            }
            
            this.setItemsCount(items);
            this.setItemDelegate(this.familyInstrumentListItemDelegate, false);
            this.setCellLengthDelegate(this.familyListCellLengthDelegate);

			GroupedListCellItem item = (GroupedListCellItem)familyListItemDelegate(actualFamilyID);			
			string fam = (string)item.content;
			comboboxHeader.setText(fam);

            // With browser mode off, the button is left as it was here; locOpen sets its
            // visibility again from the same conditions.
            if (enableFamilyBrowser) backBtn.setVisible(true);
        }

		public override void enter()
		{
			this.enter(true);
		}

		public void enter(bool close)
        {
            if (enableFamilyBrowser)
            {
                if (actualFamilyID == -1)
                {
                    // At the family level the selected row number is the family ID, so picking the
                    // extra Drum Kit row at GSInstrFamilies.Length opens the drum kits.
                    int sel = comboboxList.getSelectedItemIndex();

                    this.clear();
                    this.setFamilyInstrumets(sel);
                    
                    comboboxHeader.draw();
                    comboboxList.draw();
                    backBtn.draw();
                }
                else
                {
                    // commitDelegate gets the row index within the current list, and
                    // getSelectedInstrument turns it back into an instrument; enter(false) commits
                    // without closing.
                    commitDelegate(comboboxList.getSelectedItemIndex());
                    if (close) this.Hide();
                }
            }
            else
            {
                commitDelegate(comboboxList.getSelectedItemIndex());
                if (close) this.Hide();
            }
        }
		
		public void esc()
        {
            // In browser mode esc steps back from a family to the family list and closes only from
            // the family level; in other modes it closes at once.
            if (enableFamilyBrowser)
            {
                if (actualFamilyID == -1)
                {
                    this.Hide();
                }
                else
                {
                    this.clear();
                    this.setFamilyMode();

                    comboboxHeader.draw();
                    comboboxList.draw();
                    backBtn.draw();
                }
            }
            else
            {
                this.Hide();
            }
        }

		/// <summary>
		/// Maps a row of the current list to an instrument by the same mode rules as the item
		/// delegates. It returns default values and isDrumkit false for an out-of-range drum kit
		/// row, an out-of-range flat index, or browser mode at the family level.
		/// </summary>
		public MidiEditor.GS_INSTRUMENT_NAME getSelectedInstrument(int pos, out bool isDrumkit)
        {
            MidiEditor.GS_INSTRUMENT_NAME ret = new MidiEditor.GS_INSTRUMENT_NAME();
            isDrumkit = false;

            if (enableFamilyBrowser)
            {
                if (actualFamilyID >= 0 && actualFamilyID < MidiEditor.GSInstrFamilies.Length)
                {
                    ret = MidiEditor.GetInstrumentByFamilyPos(actualFamilyID, pos);
                    isDrumkit = false;
                }
                else if (actualFamilyID == MidiEditor.GSInstrFamilies.Length)
                {
                    if (pos >= 0 && pos < MidiEditor.GSshrtDrumKit.Length)
                    {
                        ret = MidiEditor.GSshrtDrumKit[pos];
                        isDrumkit = true;
                    }
                }
            }
            else if(actualFamilyID == MidiEditor.GSInstrFamilies.Length)
            {
                if (pos >= 0 && pos < MidiEditor.GSshrtDrumKit.Length)
                {
                    ret = MidiEditor.GSshrtDrumKit[pos];
                    isDrumkit = true;
                }
            }
            else if (actualFamilyID >= 0 && actualFamilyID < MidiEditor.GSInstrFamilies.Length)
            {
                ret = MidiEditor.GetInstrumentByFamilyPos(actualFamilyID, pos);
                isDrumkit = false;
            }
            else
            {
                if (pos >= 0 && pos < MidiEditor.GsNames.Length)
                {
                    ret = MidiEditor.GsNames[pos];
                    isDrumkit = false;
                }
            }

            return ret;
        }
	}
}
