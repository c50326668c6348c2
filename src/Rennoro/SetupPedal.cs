/*
 * Lets the user pick a pedal action for a first press and a double press from the four names in
 * vetPedal. Each choice is shown in a value label with a drop-down list below it. Choices are
 * stored in Setup.pedalMode and Setup.pedalMode2 as Setup.PedalAction values, where a list index,
 * the enum value and the position in vetPedal are the same number, and LoadInfo turns them back
 * into label text. Clicking a row's name, value or click label focuses the value label and toggles
 * that row's list over a shared background panel, closing the other list. An open list answers
 * mouse clicks directly, and keyboard-style input through changeValue, select and escPressed.
 * showComponents fills both lists and attaches their handlers, and hideComponents removes them.
 */
using static Rennoro.PanelTouch;
using GUI;
using System.Drawing.Drawing2D;

namespace Rennoro
{
    class SetupPedal:GUIView
    {
        public event touchEventHandler KeyHit;
        protected virtual void OnKeyHit(virtualKey code)
        {
            virtualKeybEventArgs touchEventArgs = new
                                            virtualKeybEventArgs(code);
            if (KeyHit != null)
                KeyHit(this, touchEventArgs);
        }
        public static int WIDTH = 679;
        /// <summary>
        /// The x0 initializer is overwritten with 0 by initializeComponents. With h_row = 32 and
        /// y_off = 8, row 0 sits at y0 + 8 and row 1 at y0 + 40.
        /// </summary>
        private int x0 = 169, y0, x0_btn = 10, zLevel = 1, y_off = 8, h_row = 32, h_field = 22;
        private byte display;
        /// <summary>
        /// foreColor_field_sel is the text colour of the focused value label.
        /// </summary>
        uint backColor_panel = GraphicLib.RGB(255, 182, 0), backColor_field = GraphicLib.RGB(255, 255, 255), foreColor_panel = GraphicLib.RGB(255, 255, 255), foreColor_field = GraphicLib.RGB(27, 24, 54), foreColor_field_sel = 0xFF5200;
        string fontName = "TitilliumMaps26L-750wt";

        private GUIPanel backPanel = null;
        /// <summary>
        /// The click labels are 25 by 20 hit areas to the right of each value label, and
        /// label_OnMouseDown treats them as clicks on that value label.
        /// </summary>
        private GUILabel labPedal = null, labPedal_val = null, labPedal_click = null, labPedal2 = null, labPedal2_val = null, labPedal2_click = null;
        private GUILabel labFocussed = null;
        /// <summary>
        /// One background panel serves both lists. It is resized and moved to whichever list opens.
        /// </summary>
        private GUIPanel comboboxListBg;
        private GUICursorList listPedal = null, listPedal2 = null;
        /// <summary>
        /// Entry i is the name of (Setup.PedalAction)i. LoadInfo and the list handlers index and
        /// cast on that basis.
        /// </summary>
        string[] vetPedal = null;

        public SetupPedal(GUIController gCtrl)
            : base(gCtrl)
        {
            initializeComponents();
            // initializeComponents does not read vetPedal, so filling the array after it is fine.
            // It must exist before LoadInfo or showComponents runs.
            int i = 0;
            vetPedal = new string[4];
            vetPedal[i++] = 
                "Disabled";
            vetPedal[i++] =
                "Play/Pause";
            vetPedal[i++] =
                "Smooth";
            vetPedal[i++] =
                "Harmonizer";
        }

        int getFieldYFromRow(int row)
        {
            return y0 + y_off + row * h_row;
        }

        /// <summary>
        /// With x0 = 0, value labels start at x 140 and, at width 110, end at 250, and the click
        /// labels start at 260.
        /// </summary>
        int getFieldXFromCol(int col)
        {
            int ret_x = 0;
            switch (col)
            {
                case 0:
                    ret_x = 10;
                    break;
                case 1:
                    ret_x = 140;
                    break;
            }
            return x0 + ret_x;
        }

        int getFieldWFromCol(int col)
        {
            int width = 0;
            switch (col)
            {
                case 0:
                    width = 120;
                    break;
                case 1:
                    width = 110;
                    break;
            }
            return width;
        }

        /// <summary>
        /// Names get the panel background and values the field background. x_off and w_off are 0,
        /// so value labels take the plain column geometry. Any column other than 0 or 1 leaves ret
        /// null and throws a NullReferenceException at the call after the switch.
        /// </summary>
        GUILabel createField(int row, int col, string txt, bool editable)
        {
            GUILabel ret = null;

            int w_off = 0;
            int x_off = 0;
            switch (col)
            {
                case 0:
                    ret = new GUILabel(gui);
                    ret.setBackColor(backColor_panel);
                    ret.init(txt, getFieldXFromCol(col), getFieldYFromRow(row),
                    zLevel, getFieldWFromCol(col), h_field,
                    display);
                    ret.setTextColor(foreColor_field);
                    ret.enableMouseDownEvent();
                    ret.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                    ret.setTextFont(new GL_Font(fontName, 20));
                    ret.setVisible(false);
                    ret.draw();
                    break;
                case 1:
                
                    ret = new GUILabel(gui);
                    ret.setBackColor(backColor_field);
                    ret.init(txt, getFieldXFromCol(col) + x_off, getFieldYFromRow(row),
                 zLevel, getFieldWFromCol(col) - w_off, h_field,
                 display);
                    ret.setTextColor(foreColor_field);
                    ret.enableMouseDownEvent();
                    ret.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                    ret.setTextFont(new GL_Font(fontName, 
                        20));
                    ret.setHorizAlign(0);
				    ret.setVisible (false);
				    ret.draw();
				    break;
			}
			ret.enableMouseDownEvent ();
			return ret;
		}



        /// <summary>
        /// y0 and x0 are set before any field is created, because createField reads them.
        /// </summary>
        protected override void initializeComponents()
        {
            y0 = 170;
            x0 = 0;
            x0_btn = x0 + 10;
            backPanel = new GUIPanel(gui);
            backPanel.init("back_setup_pedali.png", this.x0,
            this.y0, zLevel,296,70,
            0, false, display);
            backPanel.setVisible(false);
            backPanel.draw();


            labPedal = createField(0, 0, "FIRST PRESS", true);
            Program.help.add(labPedal, "pedal");
            labPedal_val = createField(0, 1, "", true);
            Program.help.add(labPedal_val, "pedal");
            labPedal2 = createField(1, 0, "DOUBLE PRESS", true);
            Program.help.add(labPedal2, "pedal");
            labPedal2_val = createField(1, 1, "", true);
            Program.help.add(labPedal2_val, "pedal");

            labPedal_click = new GUILabel(gui);
            labPedal_click.setBackColor(0xff000000);
            labPedal_click.init("",
                getFieldXFromCol(1) + 120, getFieldYFromRow(0),
                zLevel, 25, 20, display);
            labPedal_click.setTextColor(foreColor_field);
            labPedal_click.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
            labPedal_click.enableMouseDownEvent();
            labPedal_click.setVisible(false);
            labPedal_click.draw();

            labPedal2_click = new GUILabel(gui);
            labPedal2_click.setBackColor(0xff000000);
            labPedal2_click.init("",
                getFieldXFromCol(1) + 120, getFieldYFromRow(1),
                zLevel, 25, 20, display);
            labPedal2_click.setTextColor(foreColor_field);
            labPedal2_click.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
            labPedal2_click.enableMouseDownEvent();
            labPedal2_click.setVisible(false);
            labPedal2_click.draw();

            comboboxListBg = new GUIPanel(gui);
            // The initial 1000 by 1000 size and position are placeholders. label_OnMouseDown
            // resizes and moves the panel before showing it.
            comboboxListBg.init(0x00000000, 200, 200,
              zLevel + 1, 1000, 1000, display);
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            
            // Each list starts just below its value label. Row 0's label spans y 178 to 200 and
            // listPedal starts at y0 + 31 = 201, and row 1's label spans 210 to 232 and listPedal2
            // starts at 233.
            listPedal = new GUICursorList(gui, new ComboboxSimpleListCell(gui, true),
                GUIScrollList.ScrollType.Vertical);
            listPedal.setBorderSize(1, 1, 1, 1);
            listPedal.init(GraphicLib.RGB(255, 255, 255),
                136, y0 + 31,
                zLevel + 1, 154, 90, display);
            listPedal.setCellLength(20);
            listPedal.setVisible(false);
            listPedal.draw();
            
            listPedal2 = new GUICursorList(gui, new ComboboxSimpleListCell(gui, true),
                GUIScrollList.ScrollType.Vertical);
            listPedal2.setBorderSize(1, 1, 1, 1);
            listPedal2.init(GraphicLib.RGB(255, 255, 255),
                136, y0 + 63,
                zLevel + 1, 154, 90, display);
            listPedal2.setCellLength(20);
            listPedal2.setVisible(false);
            listPedal2.draw();
            
        }

        /// <summary>
        /// The lists and their background are hidden whatever mode is passed, and any focused label
        /// loses focus and highlight. So both showing and hiding leave no list open.
        /// </summary>
        private void setVisible(bool mode)
        {
            backPanel.setVisible(mode);
            labPedal.setVisible(mode);
            labPedal_val.setVisible(mode);
            labPedal_click.setVisible(mode);
            labPedal2.setVisible(mode);
            labPedal2_val.setVisible(mode);
            labPedal2_click.setVisible(mode);

            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            listPedal.setVisible(false);
            listPedal.draw();
            listPedal2.setVisible(false);
            listPedal2.draw();

            if (labFocussed != null)
            {
                labFocussed.removeFocus();
                labFocussed.setTextColor(foreColor_field);
                labFocussed = null;
            }

            backPanel.draw();
            labPedal.draw();
            labPedal_click.draw();
            labPedal_val.draw();
            labPedal2.draw();
            labPedal2_click.draw();
            labPedal2_val.draw();
        }

        protected override void showComponents()
        {
            LoadInfo();
            setVisible(true);

            // Both lists hold the four vetPedal entries through the same item delegate.
            listPedal.setItemsCount(vetPedal.Length);
            listPedal.setItemDelegate(pedalListAtIndex);
            listPedal.enableMouseDownEvent();
            // Handlers are attached on every show and removed in hideComponents, so they do not
            // stack.
            listPedal.OnMouseDown += new GUIBase.MouseDownEventHandler(pedalList_OnMouseDown);

            listPedal2.setItemsCount(vetPedal.Length);
            listPedal2.setItemDelegate(pedalListAtIndex);
            listPedal2.enableMouseDownEvent();
            listPedal2.OnMouseDown += new GUIBase.MouseDownEventHandler(pedal2List_OnMouseDown);

            Program.helpForm.setWindow("pedal");
        }

        protected override void hideComponents()
        {
            setVisible(false);
            listPedal.OnMouseDown -= new GUIBase.MouseDownEventHandler(pedalList_OnMouseDown);
            listPedal2.OnMouseDown -= new GUIBase.MouseDownEventHandler(pedal2List_OnMouseDown);
        }

        /// <summary>
        /// An index outside 0 to 3 throws IndexOutOfRangeException.
        /// </summary>
        object pedalListAtIndex(int i)
        {
            return vetPedal[i];
        }

        /// <summary>
        /// The index selected by the click becomes the first-press action. LoadInfo relabels the
        /// row and the list closes. The value label keeps its focus and highlight.
        /// </summary>
        void pedalList_OnMouseDown(object sender, int x, int y)
        {
            int i = listPedal.getSelectedItemIndex();
            Setup.pedalMode = (Setup.PedalAction)i;
            LoadInfo();
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            listPedal.setVisible(false);
            listPedal.draw();
        }
        void pedal2List_OnMouseDown(object sender, int x, int y)
        {
            int i = listPedal2.getSelectedItemIndex();
            Setup.pedalMode2 = (Setup.PedalAction)i;
            LoadInfo();
            comboboxListBg.setVisible(false);
            comboboxListBg.draw();
            listPedal2.setVisible(false);
            listPedal2.draw();
        }

        /// <summary>
        /// Name and click labels are folded onto their row's value label first. Then the previous
        /// focus loses its highlight and the new one gains it. Clicking the same row again toggles
        /// its list closed.
        /// </summary>
        void label_OnMouseDown(object sender, int x, int y)
        {
            if (sender == labPedal_click || sender == labPedal)
                sender = labPedal_val;
            if (sender == labPedal2_click || sender == labPedal2)
                sender = labPedal2_val;
            if (labFocussed != null)
            {
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
            }

            // The cast holds because only GUILabel controls are wired to this handler, and the
            // first two checks remap the rest onto value labels.
            labFocussed = (GUILabel)sender;
            labFocussed.setFocus();
            labFocussed.setTextColor(foreColor_field_sel);
            labFocussed.draw();
            if (labFocussed == labPedal_val)
            {
                listPedal.setVisible(!listPedal.isVisible());
                if (listPedal.isVisible())
                {
                    // On opening, the list scrolls to and selects the stored action, so the cursor
                    // starts on the current choice.
                    listPedal.scrollToItem((int)Setup.pedalMode);
                    listPedal.selectItemByIndex((int)Setup.pedalMode);
                    listPedal.setFocus();
                    comboboxListBg.setSize(listPedal.getCurW(), listPedal.getCurH());
                    // The background matches the list's size and starts 2 pixels above it.
                    comboboxListBg.setPos(
                        listPedal.getPosX(),
                        listPedal.getPosY() - 2);
                    comboboxListBg.setVisible(true);
                    comboboxListBg.draw();
                }
                else
                {
                    comboboxListBg.setVisible(false);
                    comboboxListBg.draw();
                }
                listPedal2.setVisible(false);
                listPedal2.draw();
                listPedal.draw();
                return;
            }
            if (labFocussed == labPedal2_val)
            {
                listPedal2.setVisible(!listPedal2.isVisible());
                if (listPedal2.isVisible())
                {
                    listPedal2.scrollToItem((int)Setup.pedalMode2);
                    listPedal2.selectItemByIndex((int)Setup.pedalMode2);
                    listPedal2.setFocus();
                    comboboxListBg.setSize(listPedal2.getCurW(), listPedal2.getCurH());
                    comboboxListBg.setPos(
                        listPedal2.getPosX(),
                        listPedal2.getPosY() - 2);
                    comboboxListBg.setVisible(true);
                    comboboxListBg.draw();
                }
                else
                {
                    comboboxListBg.setVisible(false);
                    comboboxListBg.draw();
                }
                listPedal.setVisible(false);
                listPedal.draw();
                listPedal2.draw();
                return;
            }
        }
        
        /// <summary>
        /// Returns true when Esc closed an open list, and false when none was open. This relies on
        /// labFocussed being set, which label_OnMouseDown does whenever it opens a list.
        /// </summary>
        public bool escPressed()
        {
            if (listPedal.isVisible())
            {
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listPedal.setVisible(false);
                listPedal.draw();
                labFocussed.removeFocus();
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
                labFocussed = null;
                return true;
            }
            if (listPedal2.isVisible())
            {
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listPedal2.setVisible(false);
                listPedal2.draw();
                labFocussed.removeFocus();
                labFocussed.setTextColor(foreColor_field);
                labFocussed.draw();
                labFocussed = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the sign of value matters: negative moves the cursor back, and zero or positive
        /// moves it forward. Nothing happens when no list is open.
        /// </summary>
        public void changeValue(int value)
        {
            if (listPedal.isVisible())
            {
                if (value < 0)
                    listPedal.moveCursorBkw();
                else
                    listPedal.moveCursorFrw();
                return;
			}
            if (listPedal2.isVisible())
            {
                if (value < 0)
                    listPedal2.moveCursorBkw();
                else
                    listPedal2.moveCursorFrw();
                return;
            }
        }

        /// <summary>
        /// Commits the open list's cursor item the same way a mouse click does. When neither list
        /// is open, nothing changes.
        /// </summary>
        public void select()
        {
            int i=0;
            if (listPedal.isVisible())
            {
                i = listPedal.getSelectedItemIndex();
                Setup.pedalMode = (Setup.PedalAction)i;
                LoadInfo();
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listPedal.setVisible(false);
                listPedal.draw();
                return;
            }
            if (listPedal2.isVisible())
            {
                i = listPedal2.getSelectedItemIndex();
                Setup.pedalMode2 = (Setup.PedalAction)i;
                LoadInfo();
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listPedal2.setVisible(false);
                listPedal2.draw();
                return;
            }
        }
        
        #region getters & setters

        /// <summary>
        /// Each stored action is cast to an index into vetPedal, so a value outside 0 to 3 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void LoadInfo()
        {
            labPedal_val.setText(vetPedal[(int)Setup.pedalMode]);
            labPedal_val.draw();
            labPedal2_val.setText(vetPedal[(int)Setup.pedalMode2]);
            labPedal2_val.draw();
        }
        #endregion
    }
}
