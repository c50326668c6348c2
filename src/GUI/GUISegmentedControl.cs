using System;
using System.Collections;


namespace GUI
{
    /// <summary>
    /// EventArgs for rising GUISegmentedControlBtnSelect event. Contains SEGMENTED CONTROL ID.
    /// </summary>
    public class SelectedBtnEventArgs : System.EventArgs
    {
        private int _n;

        public SelectedBtnEventArgs(int n)
        {
            this._n = n;
        }

        /// <summary>
        /// Get the SEGMENTED CONTROL ID
        /// </summary>
        public int Selected { get { return _n; } }
        
    }

    /// <summary>
    /// Custom GUI for selecting one of a group of options.
    /// </summary>
   internal class GUISegmentedControl
    {
        private GUIController   gui;                             //reference to the GUIController

        private ArrayList       buttonList;                         //button list

        GUIPanel buttonBkg;                                         //background of the buttons
        
        //initialization common parameters
        int                     x0;
        int                     y0;
        int                     height;
        int                     width;
        
        int                     nButtons;

        int                     ButtonWidth;

        int                     zLevel;

        //currently selected button
        int                     selected;

        //indexes of the buttons disabled through SetEnableButton
        Hashtable               disabledButtons = new Hashtable();

        GL_Font txtFont = new GL_Font("TitilliumMaps26L-750wt", 16);
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="gCtrl"></param>
        public GUISegmentedControl(GUIController gCtrl)
        {
            this.gui = gCtrl;
            buttonList = new ArrayList();
        }

        /// <summary>
        /// create the segmented control structure
        /// </summary>
        /// <returns></returns>
        public void Init(string nomeFilePanel, int x, int y, int z, int w, int h, int n)
        {
            // initialise common parameters
                x0 = x;
                y0= y;
                height= h;
                width = w;
                nButtons = n;
                // Integer division, so any remainder of w / n is dropped: w = 100 and n = 3 give
                // buttons 33 wide, leaving 1 pixel unused at the right; n must not be zero.
                ButtonWidth = w / n;
                zLevel = z;

                //create background panel
                this.buttonBkg = new GUIPanel(gui);
                // The background panel is placed at a fixed position and only lends its images and
                // size to the buttons; it stays hidden.
                this.buttonBkg.init(nomeFilePanel , 1100, 100, zLevel, ButtonWidth, height, 3, true, 0);
                this.buttonBkg.setVisible(false);
                buttonBkg.draw();

                //create buttons in an arraylist
                for (int i = 0; i < n; i++)
                {
                    // Buttons are laid out left to right, each ButtonWidth apart starting at x0,
                    // and their list index is the id reported by Pushed.
                    GUIButton myBtn = CreateButton(i);
                    this.buttonList.Add(myBtn);
                }
        }

        public void setTextFont(GL_Font font)
        {
            // These loops run to nButtons, so they must only be called after Init has filled
            // buttonList.
            for (int i = 0; i < this.nButtons; i++)
            {
                GUIButton myBtn = (GUIButton)this.buttonList[i];
                myBtn.setTextFont(font);
            }
        }

        public void setTextColor(uint txtColor)
        {
            for (int i = 0; i < this.nButtons; i++)
            {
                GUIButton myBtn = (GUIButton)this.buttonList[i];
                myBtn.setTextColor(txtColor);
            }
        }

        /// <summary>
        /// set the i button string to s
        /// </summary>
        /// <param name="s"></param>
        /// <param name="i"></param>
        public void SetName(string s, int i)
        {
            GUIButton btn = (GUIButton)this.buttonList[i];
            btn.setText(s);
        }

        /// <summary>
        /// set buttons' strings from an array of string
        /// </summary>
        /// <param name="s"></param>
        public void SetNames(String[] s)
        {
            // The array must hold at least nButtons entries; extra entries are ignored.
            for (int i = 0; i < nButtons; i++)
            {
                this.SetName(s[i], i);
            }
        }

        private GUIButton CreateButton(int i)
        {
            GUIButton myBtn = new GUIButton(gui);
            myBtn.init(this.buttonBkg, x0+ButtonWidth*i, y0, zLevel, 0);
            myBtn.enableMouseDownEvent();
            myBtn.setTextFont(this.txtFont);
            myBtn.setTextColor(0xFFFFFF);
            myBtn.draw();
            // Every button shares this one handler, which finds the pressed button by comparing it
            // against the list.
            myBtn.OnMouseDown += new GUIBase.MouseDownEventHandler(button1_OnMouseDown);

            return myBtn;
        }

        public void SetEnableButton(int n, bool value)
        {
            GUIButton btn = (GUIButton)this.buttonList[n];
                      
            if(value)
            { 
                // Re-enabling restores the selected look only for the current selection, so
                // enabling a button does not move the selection.
                disabledButtons.Remove(n);
                if(this.Selected == n)
                    btn.setState(GUIButton.States.SELECTED);
                else
                    btn.setState(GUIButton.States.DEFAULT);
            }
            else 
            {
                disabledButtons[n] = true;
                btn.setState(GUIButton.States.DISABLED);
            }
        }
        
        /// <summary>
        /// change the visibility 
        /// </summary>
        /// <param name="mode"></param>
        public void SetVisible(Boolean mode)
        {
            for (int i = 0; i < nButtons; i++)
            {
                GUIButton b = (GUIButton)buttonList[i];
                b.setVisible(mode);
                b.draw();

            }
        }

        /// <summary>
        /// change the position
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetPos(int x, int y)
        {
            for (int i = 0; i < nButtons; i++)
            {

                 GUIButton b = (GUIButton)buttonList[i];
                // Buttons keep their ButtonWidth spacing from the new left edge.
                int xx = x + i * ButtonWidth;
                
                b.setPos(xx, y);
                b.draw();
            }
        }


        /// <summary>
        /// Set up the status of the buttons
        /// </summary>
        /// <param name="n">selected button index</param>
        public void SetStatusSelected(int n)
        {
 
            for (int i = 0; i < nButtons; i++)
            {
                GUIButton b = (GUIButton)buttonList[i];
                // Exactly one button ends up SELECTED; an index outside 0..nButtons-1 leaves none
                // SELECTED. Other buttons go to DEFAULT, except disabled ones, which stay DISABLED.
                b.setState(i == n ? GUIButton.States.SELECTED : (disabledButtons.ContainsKey(i) ? GUIButton.States.DISABLED : GUIButton.States.DEFAULT));
                
                b.draw();
            }

         }

        /// <summary>
        /// select one of the buttons and 
        /// put it in sunken mode
        /// </summary>
        /// <param name="n"></param>
        private void sel(int n)
        {
            GUIButton btn = (GUIButton)this.buttonList[n];
            this.SetStatusSelected(n);
            // Pushed is raised on every selection, even when the same button is pressed again.
            OnPushed(n);
       

        }

        /// <summary>
        /// Handle the buttons click
        /// </summary>
        /// <param name="sender">button sender of the event</param>
        /// <param name="x">x point location touched</param>
        /// <param name="y">y point location touched</param>
        private void button1_OnMouseDown(object sender, int x, int y)
        {
            //  check for all buttons, to see which one has been pressed
            for(int i = 0; i < this.nButtons; i++)
            {
                GUIButton temp = (GUIButton)buttonList[i];
                if(temp == (GUIButton)sender)
                {
                    // Going through the Selected setter both redraws the states and raises Pushed.
                    this.Selected = i;
                    break;
                }
            }
        }

        public int Selected
        {
            get {return this.selected; }
            set
            {
                // Setting Selected from code also raises Pushed, the same as a touch does.
                this.selected = value;
                this.sel(this.selected);
            }

        }

        // event section
        public event touchedEventHandler Pushed;

        protected virtual void OnPushed(int n)
        {
            SelectedBtnEventArgs args = new SelectedBtnEventArgs(n);

            // With no subscribers, selecting still redraws the buttons but nothing is reported.
            if (Pushed != null)
            {
                Pushed(this, args);
            }
        }

    }
}
