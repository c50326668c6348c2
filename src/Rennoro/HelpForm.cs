/*
 * Shows a full-screen 800x480 help page and, on request, a popup window with a title and a
 * scrollable description taken from Program.help. Touches on the background, hardware key presses,
 * dial turns and slider changes each pick a help entry (d) and open the popup through showWindow.
 * While the popup is open, a touch on it or on the background closes it through hideWindow. An
 * entry chosen beforehand with setWindow (b) opens as soon as the form is shown. Description text
 * is split into display lines by truncate and handed to the scroll list one row at a time through
 * listAtIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Rennoro.PanelTouch;
using GUI;
using static Rennoro.Help;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Rennoro
{
    class HelpForm : GUIView
    {
        public const int HEIGHT = 480;
        public const int WIDTH = 800;
           
        /// <summary>
        /// Adding and removing handlers locks the instance, so handlers can be changed from
        /// different threads without losing an update to cc.
        /// </summary>
        public event touchEventHandler Touched
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                cc += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                cc -= value;
            }
        }

        /// <summary>
        /// Wraps the key code in virtualKeybEventArgs and calls the handlers in cc with this form
        /// as sender. Nothing happens when no handler is subscribed.
        /// </summary>
        protected virtual void OnTouched(virtualKey code)
        {
            virtualKeybEventArgs e = new virtualKeybEventArgs(code);
            if (cc != null)
            {
                cc(this, e);
            }
        }

        private touchEventHandler cc;

        private string[] vetDesc;
        private GUILabel labTitle;
        private GUIPanel bkgPanel;

        private GUIPanel bkgWin;
        private GUIPanel iconPanel;

        private GUIScrollList listDesc;

        private int x0;
        private int y0;
        private byte display;

        /// <summary>
        /// d is the entry currently shown in the popup; b is the entry chosen by setWindow to open
        /// together with the form.
        /// </summary>
        private Help_descr d, b;

        /// <summary>
        /// Set to true by showComponents and cleared by the first key press, so that press cannot
        /// close the popup opened at start.
        /// </summary>
        private bool first = true;

        /// <summary>
        /// Drawing layer passed to every component's init.
        /// </summary>
        private int z = 2;

        public HelpForm(GUIController gCtrl)
            :base(gCtrl)
        {
            initializeComponents();
        }

        /// <summary>
        /// A touch while the popup is open only closes it, wherever it lands. Otherwise the entry
        /// for the touch point is looked up, and an empty code means the point has no help, so
        /// nothing opens.
        /// </summary>
        private void panel_OnClick(object sender, int x, int y)
        {
            if (labTitle.isVisible())
            {
                hideWindow();
                return;
            }

            d = Program.help.checkHelp(x, y);
            if (!d.code.Equals(""))
            {
                showWindow();
            }
        }

        private void listDesc_OnClick(object sender, int x, int y)
        {
            hideWindow();
        }

        /// <summary>
        /// Item delegate for listDesc: row i is the i-th line produced by truncate in the last
        /// showWindow or showWindowBegin.
        /// </summary>
        private object listAtIndex(int i)
        {
            return vetDesc[i];
        }

        /// <summary>
        /// With the popup open, the dial scrolls the description ten units per step, so value -2
        /// scrolls by -20. With it closed, any turn opens the entry with code "dial".
        /// </summary>
        public void scroll(int value)
        {
            if (labTitle.isVisible())
            {
                listDesc.scroll(value * 10);
            }
            else
            {
                d = Program.help.getByCode("dial");
                showWindow();
            }

        }

        /// <summary>
        /// Metodo chiamato per mostrare la schermata di help su un cambio delle gambe
        /// </summary>
        /// <param name="codice">codice per identificare l'help</param>
        public void sliderChanged(String codice)
        {
            // If the same entry is already open, it is left as is. If a different entry is open,
            // the popup is hidden and there is a 100 ms pause before the new one is shown. If no
            // popup is open, the entry is shown directly.
            if (labTitle.isVisible() && d.Equals(Program.help.getByCode(codice)))
                return;
            else if (labTitle.isVisible() && !d.Equals(Program.help.getByCode(codice)))
            {
                hideWindow();
                Thread.Sleep(100);
                d = Program.help.getByCode(codice);
                showWindow();
            }
            else
            {
                d = Program.help.getByCode(codice);
                showWindow();
            }

        }

        /// <summary>
        /// Metodo per settare la finestra di help da visualizzare all'apertura della schermata
        /// </summary>
        /// <param name="code">codice per identificare l'help</param>
        public void setWindow(String code)
        {
            if (code.Equals("nowindow"))
                b.code = "";

            // showComponents opens b only when its code is non-empty.
            b = Program.help.getByCode(code);
        }

        /// <summary>
        /// Resets the view: hides every popup part, shows or hides the background as val says, and
        /// returns it to frame 0. Each component is then redrawn so the changes reach the screen.
        /// </summary>
        private void show(bool val)
        {
            labTitle.setVisible(false);
            listDesc.setVisible(false);
            bkgWin.setVisible(false);
            iconPanel.setVisible(false);
            bkgPanel.setVisible(val);
            bkgPanel.setFrameNumber(0);

            bkgPanel.draw();
            bkgWin.draw();
            labTitle.draw();
            listDesc.draw();
            iconPanel.draw();
        }

        protected override void showComponents()
        {
            show(true);

            // Each handler added here is removed in hideComponents; otherwise showing the form
            // again would attach it once more and one touch would run it twice. Touches on the
            // list, title and icon all close the popup.
            bkgPanel.enableMouseDownEvent();
            bkgPanel.OnMouseDown += panel_OnClick;

            listDesc.enableMouseDownEvent();
            listDesc.OnMouseDown += listDesc_OnClick;

            labTitle.enableMouseDownEvent();
            labTitle.OnMouseDown += listDesc_OnClick;

            iconPanel.enableMouseDownEvent();
            iconPanel.OnMouseDown += listDesc_OnClick;

            if (!b.code.Equals(""))
                showWindowBegin();

            first = true;

            Program.panel.LedEnter = Panel.LED_MODE.BIP;
        }
        
        protected override void hideComponents()
        {
            show(false);

            bkgPanel.disableMouseDownEvent();
            bkgPanel.OnMouseDown -= panel_OnClick;
            listDesc.disableMouseDownEvent();
            listDesc.OnMouseDown -= listDesc_OnClick;

            labTitle.disableMouseDownEvent();
            labTitle.OnMouseDown -= listDesc_OnClick;

            iconPanel.disableMouseDownEvent();
            iconPanel.OnMouseDown -= listDesc_OnClick;

            Program.panel.LedEnter = Panel.LED_MODE.OFF;
        }

        public void buttonPressed(Panel.keyCode k)
        {
            // Right after the form opens, first is true, so the first key press looks up help for
            // that key even when the start popup is visible, instead of closing it.
            if (labTitle.isVisible() && !first)
            {
                hideWindow();
                return;
            }

            first = false;

            d = Program.help.checkHelp(k);
            if (!d.code.Equals(""))
            {
                showWindow();
            }
        }

        private void showWindow()
        {
            // Frame 1 of the two-frame background is the look used while the popup is open;
            // hideWindow returns to frame 0.
            bkgPanel.setFrameNumber(1);
            bkgPanel.draw();
            bkgWin.setVisible(true);
            bkgWin.draw();

            labTitle.setText(" " + d.title);
            labTitle.setVisible(true);
            labTitle.draw();

            listDesc.clear();

            // The item count is set to the number of lines, so the list asks listAtIndex for
            // exactly those rows.
            vetDesc = truncate(d.descr, 57);

            listDesc.setItemsCount(vetDesc.Length);
            listDesc.setVisible(true);
            listDesc.draw();

            iconPanel.setVisible(true);
            iconPanel.draw();
        }

        /// <summary>
        /// Returns the lines in order; an empty str gives an empty array.
        /// </summary>
        private string[] truncate(string str, int maxLength)
        {
            List<string> vet = new List<string>();
            
            // Splits the text into display lines of at most 57 characters plus one. A '_' in the
            // text forces a line break; otherwise the cut falls at the last space in the first 58
            // characters. Each consumed line is cut from the front of the text together with its
            // separator.
            while (!str.Equals(""))
            {
                // Example: a 70-character text with its only space at index 50 and no '_' gives a
                // 50-character first line. The space is dropped, and the remaining 19 characters
                // become the second line.
                if (str.Length > maxLength)
                {
                    string head = str.Substring(0, maxLength + 1);

                    // A '_' within the first 58 characters ends the line just before it, and the
                    // '_' itself is dropped. For example, "ab_cd…" gives "ab" and continues from
                    // "cd…".
                    if (head.IndexOf("_") >= 0)
                    {
                        head = head.Substring(0, Math.Min(head.Length, head.IndexOf("_") == -1 ? 0 : head.IndexOf("_")));
                        str = str.Substring(head.Length + 1);
                    }
                    else
                    {
                        // If the first 58 characters hold no space, the line is cut after
                        // maxLength characters.
                        head = head.Substring(0, Math.Min(head.Length, head.LastIndexOf(" ") == -1 ? maxLength : head.LastIndexOf(" ")));
                        str = str.Substring(head.Length + (str[head.Length] == ' ' ? 1 : 0));
                    }
                    vet.Add(head);
                }
                else
                {
                    // Short remainders still honour '_': "Ab_Cd" becomes "Ab" and then "Cd". A
                    // text ending in '_' leaves an empty remainder, so the loop stops without
                    // adding an empty line.
                    if (str.IndexOf("_") >= 0)
                    {
                        string tmp = (string)str.Clone();

                        if (tmp.IndexOf("_") >= 0)
                        {
                            tmp = tmp.Substring(0, Math.Min(tmp.Length, tmp.IndexOf("_") == -1 ? 0 : tmp.IndexOf("_")));
                            str = str.Substring(tmp.Length + 1);
                        }

                        vet.Add(tmp);
                    }
                    else
                    {
                        vet.Add(str);
                        return vet.ToArray();
                    }
                    
                }
            }

            return vet.ToArray();
        }

        /// <summary>
        /// Same steps as showWindow but for b, the entry chosen by setWindow; d is left unchanged.
        /// </summary>
        private void showWindowBegin()
        {
            bkgPanel.setFrameNumber(1);
            bkgPanel.draw();
            bkgWin.setVisible(true);
            bkgWin.draw();

            labTitle.setText(" " + b.title);
            labTitle.setVisible(true);
            labTitle.draw();

            listDesc.clear();
            vetDesc = truncate(b.descr, 57);

            listDesc.setItemsCount(vetDesc.Length);
            listDesc.setVisible(true);
            listDesc.draw();

            iconPanel.setVisible(true);
            iconPanel.draw();

        }

        /// <summary>
        /// The background stays visible and all touch handlers stay attached, so the next touch or
        /// key can open another entry.
        /// </summary>
        private void hideWindow()
        {
            bkgPanel.setFrameNumber(0);
            bkgPanel.draw();
            labTitle.setVisible(false);
            listDesc.setVisible(false);
            bkgWin.setVisible(false);
            iconPanel.setVisible(false);

            iconPanel.draw();
            bkgWin.draw();
            labTitle.draw();
            listDesc.draw();
        }




        protected override void initializeComponents()
        {
            // The black bkgWin (99,79, 602x322) is one pixel larger on every side than the title
            // bar (100,80, 600x46) plus the list below it (100,126, 600x274), so it shows as a
            // thin frame. The icon is drawn inside the title bar area.
            uint ARANCIO = 0xffb600;
            bkgPanel = new GUIPanel(gui);
            // x0 and y0 are never assigned in this class, so the background is placed at their
            // default of 0,0 and covers WIDTH x HEIGHT.
            bkgPanel.init("help_?.png",x0, y0, z, WIDTH, HEIGHT, 2, true, display);
            bkgPanel.setVisible(false);
            bkgPanel.draw();

            bkgWin = new GUIPanel(gui);
            bkgWin.init(0x000000, 99, 79, z, 602, 322, display);
            bkgWin.setVisible(false);
            bkgWin.draw();

            labTitle = new GUILabel(gui);
            labTitle.setBackColor(ARANCIO);
            labTitle.init("", 100, 80, z, 600, 46, display);
            labTitle.setTextColor(0x000000);            
            labTitle.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
            labTitle.setTextFont(new GL_Font("TitilliumMaps26L-750wt", 27));
            labTitle.setVisible(false);
            labTitle.draw();

            // The list starts hidden and empty; showWindow and showWindowBegin fill it by setting
            // the item count, and rows come from listAtIndex.
            listDesc = new GUIScrollList(gui, new HelpSimpleListCell(gui), GUIScrollList.ScrollType.Vertical);
            listDesc.setBorderSize(0, 0, 0, 0);
            listDesc.setOffset(0, 15);
            listDesc.init(0xfff0cc,100,126,z, 600, 274, display);
            listDesc.setItemDelegate(listAtIndex);
            listDesc.setCellLength(30);
            listDesc.setVisible(false);
            listDesc.draw();

            iconPanel = new GUIPanel(gui);
            iconPanel.init("help_icon.png", 115, 87, z, 36, 36, 0, true, 0);
            iconPanel.setVisible(false);
            iconPanel.draw();


        }
    }
}
