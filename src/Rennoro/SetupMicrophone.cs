/*
 * Builds and runs a touch-screen setup page for microphone effect presets. The page has six preset
 * buttons, reverb and delay parameters, and a compressor choice for each of two microphones, all
 * read from and written to a shared Microphone object. initializeComponents creates every widget
 * once, hidden. showComponents refreshes the values through LoadInfo, shows the page and wires the
 * four drop-down lists; hideComponents hides the page and unwires them. A click on a label goes
 * through label_OnMouseDown, which stores the edited value label in labFocussed; changeValue and
 * select, called from outside, then act on that label or on whichever list is open. setMicrophone
 * must run before the page is shown, because every refresh and handler dereferences mic.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Threading;

using GUI;

namespace Rennoro
{
    /// <summary>
    /// Page view built on GUIView; the base constructor takes the controller, and every widget here
    /// is created against the inherited gui object.
    /// </summary>
    class SetupMicrophone : GUIView
    {        
        #region COSTANTI
            /// <summary>
            /// Top edge of the preset button grid; button rows sit at this y plus multiples of hBtn
            /// + yBtnSpace, that is 72, 128 and 184.
            /// </summary>
            private int y0_btn = 72;

            /// <summary>
            /// Left edge of the button grid; the second column starts at x0_btn + wBtn + xBtnSpace
            /// = 7 + 77 + 5 = 89.
            /// </summary>
            private int x0_btn = 7;
            private int yBtnSpace = 4;
            private int xBtnSpace = 5;

            /// <summary>
            /// Drawing layer for the page widgets; the drop-down lists and their backdrop use
            /// zLevel + 1 so they cover the fields.
            /// </summary>
            private int zLevel = 1;
            /// <summary>
            /// Offset from y0 to the first field row; with h_row, row n sits at y0 + y_off + n *
            /// h_row, so with y0 at 67 row 0 is at 96 and row 4 at 216.
            /// </summary>
            private int y_off = 29;
            private int h_row = 30;
            /// <summary>
            /// Height of caption labels; value boxes use h_field - 7 = 15 and sit 4 pixels lower,
            /// so they fit inside the caption row.
            /// </summary>
            private int h_field = 22;

            /// <summary>
            /// Size of one preset button, also given to bkgBtn, whose image all six buttons share.
            /// </summary>
            private int wBtn = 77;
            private int hBtn = 52;

            /// <summary>
            /// Page width; matches the width given to backPanel in initializeComponents.
            /// </summary>
            public static int WIDTH = 679;            
            
            private uint backColor_panel = GraphicLib.RGB(255,182,0);
            private uint backColor_field = GraphicLib.RGB(255,255,255);
            private uint foreColor_panel = GraphicLib.RGB(255,255,255);
            private uint foreColor_field = GraphicLib.RGB(27,24,54);
            /// <summary>
            /// Text colour of the value label under edit; label_OnMouseDown sets it, and every path
            /// that drops focus puts back foreColor_field.
            /// </summary>
            private uint foreColor_field_sel = 0xFF5200;

            /// <summary>
            /// Font for every caption and value label; the preset buttons use a different font set
            /// in createMenuButton.
            /// </summary>
            private String fontName = "TitilliumMaps26L-750wt";
            
         
        #endregion

        
        #region CAMPI
            /// <summary>
            /// Wraps doEditOp and is handed to the shared search form, so the form can report back
            /// when the preset-name editor closes.
            /// </summary>
            private KeyboardDisposeDelegate keyDisp = null;

            private GUIPanel backPanel;
            /// <summary>
            /// Model holding preset names, effect parameters and the name tables; set through
            /// setMicrophone and read by nearly every method here.
            /// </summary>
            private Microphone mic;
            /// <summary>
            /// Page origin used by getFieldYFromRow, getFieldXFromCol and the list positions;
            /// assigned at the start of initializeComponents, before any of them runs.
            /// </summary>
            private int y0;
            private int x0;

            /// <summary>
            /// Display id passed unchanged to every widget init call; this class never assigns it.
            /// </summary>
            private byte display;
            
            /// <summary>
            /// Caption labels in the first and third columns; a click on one is redirected to its
            /// value label.
            /// </summary>
            private GUILabel labRev_type;
            private GUILabel labRev_time;
            private GUILabel labRev_pred;		    
          	private GUILabel labRev_low;
          	private GUILabel labRev_tone;
          	private GUILabel labDel_type;
          	private GUILabel labDel_time;
          	private GUILabel labDel_pred;
          	private GUILabel labCompr_mic1;
          	private GUILabel labCompr_mic2;
          	private GUILabel labPres_name;

          	/// <summary>
          	/// Value labels: a click on a type or compressor label opens a list, and the numeric
          	/// ones are stepped by changeValue.
          	/// </summary>
          	private GUILabel labRev_type_val;
            private GUILabel labRev_time_val;
            private GUILabel labRev_pred_val;	    
          	private GUILabel labRev_low_val;
          	private GUILabel labRev_tone_val;
          	private GUILabel labDel_type_val;
          	private GUILabel labDel_time_val;
          	private GUILabel labDel_pred_val;
          	private GUILabel labCompr_mic1_val;
            private GUILabel labCompr_mic2_val;

            /// <summary>
            /// Small click areas beside the type and compressor value boxes; label_OnMouseDown maps
            /// each to the matching value label.
            /// </summary>
            private GUILabel labCompr_mic1_click;
            private GUILabel labCompr_mic2_click;


            private GUILabel labRevType_click;
          	private GUILabel labDelType_click;

          	private GUILabel labPres_name_val;
          	          	
          	/// <summary>
          	/// Value label being edited, or null when none is; changeValue dispatches on it, and
          	/// clearing it must also restore its text colour.
          	/// </summary>
          	private GUILabel labFocussed = null;
          	
          	/// <summary>
          	/// Drop-down lists for reverb type, delay type and the two microphone compressors;
          	/// label_OnMouseDown hides the others whenever it opens one.
          	/// </summary>
          	private GUICursorList listRev;
          	private GUICursorList listDel;
          	private GUICursorList listComp1;
          	private GUICursorList listComp2;
          	
          	/// <summary>
          	/// Backdrop drawn behind whichever list is open; moved and resized to fit that list
          	/// each time one opens, and hidden along with it.
          	/// </summary>
          	private GUIPanel comboboxListBg = null;
          	
            /// <summary>
            /// Offscreen image panel that createMenuButton gives to every preset button as its
            /// background.
            /// </summary>
            private GUIPanel bkgBtn;

            /// <summary>
            /// Edit cursor image shown beside a numeric value label while that label has focus;
            /// hidden whenever focus moves or is cleared.
            /// </summary>
            private GUIPanel sliderImage;

            /// <summary>
            /// Six preset buttons; the array index is the preset number passed to mic.SelectPreset
            /// and compared with mic.actualPreset.
            /// </summary>
            private GUIButton[] but = null;

        #endregion

            
        #region DELEGATES
           /// <summary>
           /// Item callback for listRev; the list asks for indexes below the count set in
           /// showComponents, which is mic.ReverbNames.Length.
           /// </summary>
           private Object revListAtIndex(int i) 
            { 
                return mic.ReverbNames[i];
            }

          /// <summary>
          /// Item callback for listDel, bounded by mic.DelayNames.Length as set in showComponents.
          /// </summary>
          private Object delListAtIndex(int i)
            {
                return mic.DelayNames[i];
            }

          /// <summary>
          /// Both compressor lists read the same mic.comprNames table, so they offer the same
          /// choices; each microphone keeps its own selected index.
          /// </summary>
          private Object comp1ListAtIndex(int i)
            {
              
               return mic.comprNames[i];
            }

            private Object comp2ListAtIndex(int i)
            {

                return mic.comprNames[i];
            }

        #endregion    
    
    
        #region COSTRUTTORI
                      
			/// <summary>
			/// Widgets are built here once and kept; showing and hiding the page only toggles their
			/// visibility. keyDisp is used only when the name editor opens.
			/// </summary>
			public SetupMicrophone(GUIController gCtrl) 
               : base(gCtrl)
            {
               	initializeComponents();
				keyDisp = new KeyboardDisposeDelegate(doEditOp);              	
            }


			/// <summary>
			/// Must be called before the page is first shown, since LoadInfo and every handler
			/// dereference mic without a null check.
			/// </summary>
			public void setMicrophone(Microphone m)
            {
                mic = m;
            }

          #endregion
          /// <summary>
          /// Shows or hides every caption, value and preset button at once. Whatever the mode, all
          /// four lists, their backdrop and the edit cursor end up hidden and focus is cleared, so
          /// the page always opens with nothing under edit.
          /// </summary>
          private void setVisible(Boolean mode)
          {
              backPanel.setVisible(mode);
              labRev_type.setVisible(mode);
              labRev_time.setVisible(mode);
              labRev_pred.setVisible(mode);
              labRev_low.setVisible(mode);
              labRev_tone.setVisible(mode);
              labDel_type.setVisible(mode);
              labDel_time.setVisible(mode);
              labDel_pred.setVisible(mode);
              labCompr_mic1.setVisible(mode);
              labCompr_mic2.setVisible(mode);
              labPres_name.setVisible(mode);

              labRev_type_val.setVisible(mode);
              labRev_time_val.setVisible(mode); 
              labRev_pred_val.setVisible(mode);
              labRev_low_val.setVisible(mode);
              labRev_tone_val.setVisible(mode);
              labDel_type_val.setVisible(mode);
              labDel_time_val.setVisible(mode);
              labDel_pred_val.setVisible(mode);
              labCompr_mic1_val.setVisible(mode);
              labCompr_mic2_val.setVisible(mode);

              labDelType_click.setVisible(mode);
              labRevType_click.setVisible(mode);
              labCompr_mic1_click.setVisible(mode);
              labCompr_mic2_click.setVisible(mode);
              labPres_name_val.setVisible(mode);


              but[0].setVisible(mode);
              but[1].setVisible(mode);
              but[2].setVisible(mode);
              but[3].setVisible(mode);
              but[4].setVisible(mode);
              but[5].setVisible(mode);


              // The lists and backdrop are set to false rather than to mode, so showing the page
              // never brings back an old drop-down.
              comboboxListBg.setVisible(false);
              comboboxListBg.draw();

              listDel.setVisible(false);
              listComp1.setVisible(false);
              listComp2.setVisible(false);
              listRev.setVisible(false);
              listDel.draw();
              listRev.draw();
              listComp1.draw();
              listComp2.draw();

              // Focus is dropped with removeFocus as well as a colour reset; the cursor is hidden
              // only in this branch, because label_OnMouseDown shows it only after setting
              // labFocussed.
              if (labFocussed != null)
              {
                  labFocussed.removeFocus();
                  labFocussed.setTextColor(foreColor_field);
                  labFocussed = null;


                  sliderImage.setVisible(false);
                  sliderImage.draw();
              }

              // The background panel is drawn before the labels and buttons so they paint over it.
              backPanel.draw();
              labRev_type.draw();
              labRev_time.draw();
              labRev_pred.draw();
              labRev_low.draw();
              labRev_tone.draw();
              labDel_type.draw();

              labRevType_click.draw();
              labDelType_click.draw();

              labCompr_mic1_click.draw();
              labCompr_mic2_click.draw();

              labDel_time.draw();
              labDel_pred.draw();
              labCompr_mic1.draw();
              labCompr_mic2.draw();
              labPres_name.draw();

              labRev_type_val.draw();
              labRev_time_val.draw();
              labRev_pred_val.draw();
              labRev_low_val.draw();
              labRev_tone_val.draw();
              labDel_type_val.draw();
              labDel_time_val.draw();
              labDel_pred_val.draw();
              labCompr_mic1_val.draw();
              labCompr_mic2_val.draw();
              labPres_name_val.draw();

              but[0].draw();
              but[1].draw();
              but[2].draw();
              but[3].draw();
              but[4].draw();
              but[5].draw();

          }



        #region HANDLER
            /// <summary>
            /// Mouse pick in the reverb list. The picked index becomes the reverb type and is saved
            /// into the current preset and written to disc. LoadInfo then rereads the parameters so
            /// the type label shows the new name before the list closes. The index is cast to byte,
            /// so the list must hold at most 256 items.
            /// </summary>
            private void revList_OnMouseDown(Object sender, int x, int y)
            { 
                int n = listRev.getSelectedItemIndex();
                mic.revInUse.Type = (byte)n;
                mic.SaveActualFxPreset();
                mic.WriteToDisc();
                LoadInfo();
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listRev.setVisible(false);
                listRev.draw();
            }

            /// <summary>
            /// Mouse pick in the delay list; same steps as the reverb handler, applied to
            /// mic.delInUse.Type.
            /// </summary>
            private void delList_OnMouseDown(Object sender, int x, int y)
            {
               
                int n = listDel.getSelectedItemIndex();
                mic.delInUse.Type = (byte)n;
                mic.SaveActualFxPreset();
                mic.WriteToDisc();
                LoadInfo();
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listDel.setVisible(false);
                listDel.draw();
            }

            /// <summary>
            /// Mouse pick for microphone 1's compressor; the index goes straight into
            /// mic.comprInUseMic1, which LoadInfo then uses to index mic.comprNames.
            /// </summary>
            private void comp1List_OnMouseDown(Object sender, int x, int y)
            {

                int n = listComp1.getSelectedItemIndex();
                mic.comprInUseMic1 = (byte)n;
				mic.SaveActualFxPreset();
			    mic.WriteToDisc();
                LoadInfo();
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listComp1.setVisible(false);
                listComp1.draw();
            }

            /// <summary>
            /// Mouse pick for microphone 2's compressor, stored in mic.comprInUseMic2 and handled
            /// like the microphone 1 list.
            /// </summary>
            private void comp2List_OnMouseDown(Object sender, int x, int y)
            {

                int n = listComp2.getSelectedItemIndex();
                mic.comprInUseMic2 = (byte)n;
				mic.SaveActualFxPreset();
				mic.WriteToDisc();
                LoadInfo();
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                listComp2.setVisible(false);
                listComp2.draw();
            }


            /// <summary>
            /// Opens the shared search form as a text editor for the preset name. The focused
            /// label's colour is reset and the edit cursor hidden first, so changeValue has no
            /// target while the editor is up.
            /// </summary>
            public void tastiera_OnMouseDown(Object sender, int x, int y)
            {

                if (labFocussed != null)
                {
                    labFocussed.setTextColor(foreColor_field);
                    labFocussed.draw();
                    labFocussed = null;
                }

                sliderImage.setVisible(false);
                sliderImage.draw();                

                // Title, dispose delegate and current name are set before Show; the name is
                // preloaded so the user edits it rather than typing it again, and doEditOp
                // receives the outcome.
                Program.searchForm.setTitleString("PRESET NAME:");
				Program.searchForm.setDisposeDelegate(keyDisp);                
                Program.searchForm.setSearchString(labPres_name_val.getText());
                  
                Program.searchForm.Show();
            }
            
            /// <summary>
            /// Handles Esc for this page. It returns true when it closed an open reverb or delay
            /// list, and false otherwise so the caller can treat the key itself. Only those two
            /// lists are checked.
            /// </summary>
            public Boolean escPressed()
            {
                //combobox open
                if (listDel.isVisible() || listRev.isVisible())
                {
                    comboboxListBg.setVisible(false);
                    comboboxListBg.draw();
                    listDel.setVisible(false);
                    listDel.draw();
                    listRev.setVisible(false);
                    listRev.draw();
                    // A list only becomes visible through label_OnMouseDown, which sets
                    // labFocussed first, but the keyboard handler may have cleared it since.
                    if (labFocussed != null)
                    {
                        labFocussed.removeFocus();
                        labFocussed.setTextColor(foreColor_field);
                        labFocussed.draw();
                        labFocussed=null;
                    }
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Shared click handler for every caption, value and click-area label. It hides the
            /// search form, unhighlights the old focus and maps the sender to its value label. It
            /// then either toggles the matching drop-down list or, for numeric values, places the
            /// edit cursor. Clicking the same type label twice opens and then closes its list,
            /// because visibility is toggled, not set.
            /// </summary>
            private void label_OnMouseDown(Object sender, int x, int y)
            {
                if (Program.searchForm.isVisible())
                {
                    Program.searchForm.Hide();
                }

                // The old label is only recoloured here; labFocussed is overwritten just below, so
                // it need not be set to null first.
                if (labFocussed != null)
                {
                    labFocussed.setTextColor(foreColor_field);
                    labFocussed.draw();                    
                }

                //devono diventare i relativi val

                if(sender == labDelType_click) sender = labDel_type_val;
                // Click areas and captions are translated to value labels, so one comparison below
                // covers all three ways of reaching a field; the preset name labels never arrive
                // here because they use tastiera_OnMouseDown.
                if(sender == labRevType_click) sender = labRev_type_val;
                if(sender == labCompr_mic1_click) sender = labCompr_mic1_val;
                if(sender == labCompr_mic2_click) sender = labCompr_mic2_val;
                
                if (sender == labRev_type) sender = labRev_type_val;
                if (sender == labDel_type) sender = labDel_type_val;
                if (sender == labRev_time) sender = labRev_time_val;
                if (sender == labRev_pred) sender = labRev_pred_val;
                if (sender == labRev_low) sender = labRev_low_val;
                if (sender == labRev_tone) sender = labRev_tone_val;
                if (sender == labDel_time) sender = labDel_time_val;
                if (sender == labDel_pred) sender = labDel_pred_val;
                if (sender == labCompr_mic1) sender = labCompr_mic1_val;
                if (sender == labCompr_mic2) sender = labCompr_mic2_val;

		        sliderImage.setVisible(false);
                sliderImage.draw();

                // The cast holds because only GUILabel instances are wired to this handler.
                labFocussed = (GUILabel)sender;                         
                labFocussed.setFocus();
                labFocussed.setTextColor(foreColor_field_sel);
                labFocussed.draw();
               
                // Type and compressor fields open a list; each branch below follows the same
                // pattern with its own list and its own stored index from mic.
                if (labFocussed == labDel_type_val)
                {
                    listDel.setVisible(!listDel.isVisible());

                    if(listDel.isVisible())
                    {                     
                        // The backdrop takes the list's current size and sits 2 pixels above it.
                        // The list is then scrolled to the stored type and selects it, so the
                        // cursor starts on the active choice.
                        comboboxListBg.setSize(listDel.getCurW(),listDel.getCurH()); 
                        comboboxListBg.setPos(listDel.getPosX(),listDel.getPosY()-2);                       
                        comboboxListBg.setVisible(true);
                        comboboxListBg.draw();

                        listDel.scrollToItem(mic.delInUse.Type);
                        listDel.selectItemByIndex(mic.delInUse.Type);

                        listDel.setFocus();
                    }
                    else
                    {
                        comboboxListBg.setVisible(false);
                        comboboxListBg.draw();
                    }

                    // The other lists are closed so only one drop-down shows, and the chosen list
                    // is drawn after them.
                    listRev.setVisible(false);
                    listRev.draw();
                    listComp1.setVisible(false);
                    listComp1.draw();
                    listComp2.setVisible(false);
                    listComp2.draw();
                    listDel.draw();
                }
                else if (labFocussed == labRev_type_val)
                {
                    listRev.setVisible(!listRev.isVisible());
                    
                      if(listRev.isVisible())
                    {
                        comboboxListBg.setPos(listRev.getPosX(),listRev.getPosY()-2);                        
                        comboboxListBg.setSize(listRev.getCurW(),listRev.getCurH()); 
                        comboboxListBg.setVisible(true);
                        comboboxListBg.draw();
                        
                        listRev.scrollToItem(mic.revInUse.Type);
                        listRev.selectItemByIndex(mic.revInUse.Type);
                        listRev.setFocus();
                    }
                    else
                    {
                        comboboxListBg.setVisible(false);
                        comboboxListBg.draw();
                    }

                    listDel.setVisible(false);
                    listDel.draw();
                    listComp1.setVisible(false);
                    listComp1.draw();
                    listComp2.setVisible(false);
                    listComp2.draw();
                    listRev.draw();
                }
                else if (labFocussed == labCompr_mic1_val)
                {
                    listComp1.setVisible(!listComp1.isVisible());

                    if (listComp1.isVisible())
                    {
                        comboboxListBg.setPos(listComp1.getPosX(), listComp1.getPosY() - 2);
                        comboboxListBg.setSize(listComp1.getCurW(), listComp1.getCurH());
                        comboboxListBg.setVisible(true);
                        comboboxListBg.draw();

                        listComp1.scrollToItem(mic.comprInUseMic1);
                        listComp1.selectItemByIndex(mic.comprInUseMic1);
                        listComp1.setFocus();
                    }
                    else
                    {
                        comboboxListBg.setVisible(false);
                        comboboxListBg.draw();
                    }

                    listDel.setVisible(false);
                    listDel.draw();
                    listRev.setVisible(false);
                    listRev.draw();
                    listComp2.setVisible(false);
                    listComp2.draw();
                    listComp1.draw();
                }
                else if (labFocussed == labCompr_mic2_val)
                {
                    listComp2.setVisible(!listComp2.isVisible());

                    if (listComp2.isVisible())
                    {
                        comboboxListBg.setPos(listComp2.getPosX(), listComp2.getPosY() - 2);
                        comboboxListBg.setSize(listComp2.getCurW(), listComp2.getCurH());
                        comboboxListBg.setVisible(true);
                        comboboxListBg.draw();

                        listComp2.scrollToItem(mic.comprInUseMic2);
                        listComp2.selectItemByIndex(mic.comprInUseMic2);
                        listComp2.setFocus();
                    }
                    else
                    {
                        comboboxListBg.setVisible(false);
                        comboboxListBg.draw();
                    }

                    listDel.setVisible(false);
                    listDel.draw();
                    listComp1.setVisible(false);
                    listComp1.draw();
                    listRev.setVisible(false);
                    listRev.draw();
                    listComp2.draw();
                }
                else
                {
                    // Numeric fields fall through to here; no list applies, so the edit cursor is
                    // shown and every list closed.
                    Thread.Sleep(50);
                    
                                                                               
                    // The cursor sits 34 pixels left of and 4 pixels above the value box; for
                    // reverb time, whose box is at x 380 and y 126 + 4 = 130, it lands at 346,
                    // 126.
                    sliderImage.setPos(labFocussed.getPosX()-34,labFocussed.getPosY()-4);
			        sliderImage.setVisible(true);
                    sliderImage.draw();                   

                    comboboxListBg.setVisible(false);
                    comboboxListBg.draw();
                    listComp1.setVisible(false);
                    listComp1.draw();
                    listComp2.setVisible(false);
                    listComp2.draw();
                    listDel.setVisible(false);
                    listDel.draw();
                    listRev.setVisible(false);
                    listRev.draw();
                }
            }

            /// <summary>
            /// Picks a preset. It closes the reverb and delay lists, marks the clicked button
            /// SELECTED and the others DEFAULT, then loads the preset into mic, sends it, writes to
            /// disc and refreshes. Focus and the edit cursor are cleared afterwards, since the
            /// field being edited now belongs to another preset.
            /// </summary>
            private void BtnPreset_OnMouseDown(Object sender, int x, int y)
            {
                if (Program.searchForm.isVisible())
                {
                    Program.searchForm.Hide();
                }

                listDel.setVisible(false);
                listDel.draw();
                listRev.setVisible(false);
                listRev.draw();
                

                for (int i = 0; i < but.Length; i++)
                {
                    // Buttons are matched by reference; the loop index becomes the preset number
                    // passed to SelectPreset, cast to byte.
                    if ((GUIButton)sender == but[i])
                    {
                        but[i].setState(GUIButton.States.SELECTED);                        
                        but[i].draw();      
                     
                        mic.SelectPreset((byte)i);                        
                        mic.SendMicPreset();
						mic.WriteToDisc();
                        // LoadInfo also resets every button's state from mic.actualPreset in the
                        // middle of the loop; later iterations then draw the remaining buttons as
                        // DEFAULT again.
                        LoadInfo();
 
                    }
                    else
                    {
                        but[i].setState(GUIButton.States.DEFAULT);                        
                        but[i].draw();                       
                    }
                }

                if (labFocussed != null)
                {
                    labFocussed.removeFocus();
                    labFocussed.setTextColor(foreColor_field);
                    labFocussed.draw();
                    labFocussed = null;
                                                          

                    sliderImage.setVisible(false);
                    sliderImage.draw();

                }
            }

       #endregion
			
        #region METODI OVERRIDE
            
            
            /// <summary>
            /// LoadInfo runs before setVisible so the labels hold current values when first drawn.
            /// The list wiring is repeated on every show because hideComponents removes the
            /// handlers, and the item counts are reread from the name tables each time. The help
            /// window is switched to this page's topic last.
            /// </summary>
            protected override void showComponents()
            {
                LoadInfo();

                setVisible(true);

                listRev.setItemsCount(mic.ReverbNames.Length);
                listRev.setItemDelegate(new ListItemDelegate(revListAtIndex));
                listRev.enableMouseDownEvent();
                listRev.OnMouseDown += new GUIBase.MouseDownEventHandler(revList_OnMouseDown);
                listDel.setItemsCount(mic.DelayNames.Length);
                listDel.setItemDelegate(new ListItemDelegate(delListAtIndex));
                listDel.enableMouseDownEvent();
                listDel.OnMouseDown += new GUIBase.MouseDownEventHandler(delList_OnMouseDown);
                listComp1.setItemsCount(mic.comprNames.Length);
                listComp1.setItemDelegate(new ListItemDelegate(comp1ListAtIndex));
                listComp1.enableMouseDownEvent();
                listComp1.OnMouseDown += new GUIBase.MouseDownEventHandler(comp1List_OnMouseDown);
                listComp2.setItemsCount(mic.comprNames.Length);
                listComp2.setItemDelegate(new ListItemDelegate(comp2ListAtIndex));
                listComp2.enableMouseDownEvent();
                listComp2.OnMouseDown += new GUIBase.MouseDownEventHandler(comp2List_OnMouseDown);

                Program.helpForm.setWindow("microphone");
            }
            /// <summary>
            /// Hides the page and detaches the four list handlers. Removing with a fresh delegate
            /// works because C# delegate equality compares target and method, so each show-and-hide
            /// pair leaves at most one handler per list.
            /// </summary>
            protected override void hideComponents()
            {
                
                setVisible(false);                
                listRev.OnMouseDown -= new GUIBase.MouseDownEventHandler(revList_OnMouseDown);
                listDel.OnMouseDown -= new GUIBase.MouseDownEventHandler(delList_OnMouseDown);
                listComp1.OnMouseDown -= new GUIBase.MouseDownEventHandler(comp1List_OnMouseDown);
                listComp2.OnMouseDown -= new GUIBase.MouseDownEventHandler(comp2List_OnMouseDown);
            }

		#endregion
        #region METODI

			/// <summary>
			/// Greedy word wrap. It splits on single spaces and adds words to a part while the
			/// part's length plus the next word's length stays below partLength; the joining space
			/// is not counted. For "MY VOICE PRESET" with 8: "MY" (0+2&lt;8), then "MY VOICE"
			/// (2+5&lt;8), then 8+6 is not below 8, giving "MY VOICE" and "PRESET". A first word of
			/// 8 or more characters yields an empty first part: "MICROPHONES" gives "" and
			/// "MICROPHONES".
			/// </summary>
			private String[] splitWords(String sentence, Int32 partLength)
            {
                String[] words = sentence.Split(' ');
                ArrayList parts = new ArrayList();
                String part = String.Empty;
                Int32 j = 0;
                foreach (String word in words)
                {
                    if ((part.Length + word.Length) < partLength)
                    {
                        part += (String.IsNullOrEmpty(part) ? word : " " + word);
                    }
                    else
                    {
                        parts.Add(part);
                         part = word; j++;
                        
                    }
                }

                // The last part is added after the loop, so the result always has at least one
                // entry; an empty sentence gives a single empty string.
                parts.Add(part);
                

                return (String[])parts.ToArray(typeof(string));
            }




            /// <summary>
            /// Rereads the stored parameters from mic, then redraws the preset buttons and all
            /// value labels. A button shows "&lt;new&gt;" for an unnamed preset, or else at most
            /// two wrapped lines of its name, with "..." when more would follow. Every effect index
            /// from mic is used directly as an index into its name table.
            /// </summary>
            public void LoadInfo()
            {
                String[] lineWords;
                String str;
                Boolean firstLineOnly=false;
                 
                mic.reloadParameters();

                // Indexes but with every preset index, so mic.Name must not have more entries than
                // the six buttons.
                for(int i=0;i<mic.Name.Length;i++)
                {
                    str="";
                    firstLineOnly = false;
                      
                    if (mic.actualPreset == i)
                    {
                        but[i].setState(GUIButton.States.SELECTED);
                    }
                    else
                    {

                        but[i].setState(GUIButton.States.DEFAULT);

                    }
                    // A null or empty name counts as an empty slot and gets the "<new>" text.
                    if(mic.Name[i]==null || mic.Name[i].Equals(""))
                    {

                        but[i].setText("<new>");
                    }
                    else
                    {
                        lineWords = this.splitWords(mic.Name[i],8);
                        

                        // Example: "MY VOICE PRESET TWO" wraps to "MY VOICE", "PRESET", "TWO". The
                        // first part starts the text, the second adds a line break, and the third
                        // appends "..." and stops, giving "MY VOICE\nPRESET...".
                        for (int j = 0; j < lineWords.Length; j++)
                        {
                            // An empty first part from splitWords leaves str empty, so the next
                            // part still becomes the first line.
                            if (str.Equals(""))
                            {
                                str += "" + lineWords[j];
                            }
                            else
                            {
                                if (firstLineOnly)
                                {
                                    str += "...";
                                    break;
                                }
                                else
                                {
                                    firstLineOnly = true;
                                    str += "\n";
                                    str += (lineWords[j]);
                                }


                            }
                            
                        }
                       
                        but[i].setText(str); 
                    }

                   
                  
                    but[i].draw();
                                  
                    
                }


                
                // Type names are looked up by the stored type index, so revInUse.Type must be
                // below mic.ReverbNames.Length; numeric parameters are shown as plain numbers.
                labRev_type_val.setText(""+mic.ReverbNames[mic.revInUse.Type]);
                labRev_type_val.draw();
                
                labRev_time_val.setText(""+mic.revInUse.Time);
                labRev_time_val.draw();


                labRev_pred_val.setText(""+mic.revInUse.PreDelay);
                labRev_pred_val.draw();

                labRev_low_val.setText(""+mic.revInUse.LowCut);
                labRev_low_val.draw();

                labRev_tone_val.setText(""+mic.revInUse.Tone);
                labRev_tone_val.draw();

                labDel_type_val.setText(""+mic.DelayNames[mic.delInUse.Type]);
                labDel_type_val.draw();

                labDel_time_val.setText("" + mic.delInUse.Time);
                labDel_time_val.draw();

                labDel_pred_val.setText("" + mic.delInUse.FeedBack);
                labDel_pred_val.draw();


                // The name label shows the active preset's full name without wrapping;
                // concatenating a null name with "" yields an empty string.
                labPres_name_val.setText("" + mic.Name[mic.actualPreset]);
                labPres_name_val.draw();

                labCompr_mic1_val.setText("" + mic.comprNames[mic.comprInUseMic1]);
                labCompr_mic1_val.draw();

                labCompr_mic2_val.setText("" + mic.comprNames[mic.comprInUseMic2]);
                labCompr_mic2_val.draw();
               

            }



            /// <summary>
            /// Steps the focused numeric parameter by value (negative to decrease) and clamps it to
            /// 0..127. It then shows the new value, stores it through the matching Setup setter for
            /// Setup.micUserPreset, and sends the reverb or delay block. When no numeric label has
            /// focus, the sign of value moves the cursor of whichever list is open instead, and the
            /// size of value is ignored.
            /// </summary>
            public void changeValue(int value)
            {
                if (labFocussed == labRev_time_val)
                {
                    // The range check uses int arithmetic before any cast, so a step below zero
                    // clamps to 0: Time 3 with value -5 gives -2, stored as 0.
                    if ((mic.revInUse.Time + value) < 0)
                    {
                        mic.revInUse.Time = 0;                        
                    }
                    else
                    {
                        // A decrease relies on byte wraparound in an unchecked context. Time 10
                        // with value -3 casts -3 to 253, 10 + 253 = 263, and the outer cast to
                        // Byte keeps 7. An increase past 127 is capped below: 120 + 10 = 130
                        // becomes 127.
                        mic.revInUse.Time = (Byte)(mic.revInUse.Time +(Byte) value);
                    if (mic.revInUse.Time >127)
                        {
                            mic.revInUse.Time = 127;                            
                        }
                    }

                    labRev_time_val.setText("" + mic.revInUse.Time);
                    labRev_time_val.draw();
                    Setup.setMicRevTime(Setup.micUserPreset, mic.revInUse.Time);

                    mic.SendReverb();


                }
                else if (labFocussed == labRev_pred_val)
                {
                    // Same clamp rule as reverb time, applied to pre-delay, followed by a reverb
                    // send.
                    if ((mic.revInUse.PreDelay + value) < 0)
                    {
                        mic.revInUse.PreDelay= 0;
                    }
                    else
                    {
                        mic.revInUse.PreDelay = (Byte)(mic.revInUse.PreDelay + (Byte)value);

                        if (mic.revInUse.PreDelay > 127)
                        {
                            mic.revInUse.PreDelay = 127;
                            
                        }
                    }

                    labRev_pred_val.setText("" + mic.revInUse.PreDelay);
                    labRev_pred_val.draw();
                    Setup.setMicRevPreDelay(Setup.micUserPreset, mic.revInUse.PreDelay);
                    mic.SendReverb();
                    

                }
                else if (labFocussed == labRev_low_val)
                {
                    if ((mic.revInUse.LowCut + value) <0)
                    {
                        mic.revInUse.LowCut = 0;

                    }
                    else
                    {
                        mic.revInUse.LowCut = (Byte)(mic.revInUse.LowCut + (Byte)value);
                        if (mic.revInUse.LowCut > 127)
                        {
                            mic.revInUse.LowCut = 127;
                        }
                    }

                    labRev_low_val.setText("" + mic.revInUse.LowCut);
                    labRev_low_val.draw();
                    Setup.setMicRevLowCut(Setup.micUserPreset, mic.revInUse.LowCut);
                    mic.SendReverb();
                }
                else if (labFocussed == labRev_tone_val)
                {
                    if ((mic.revInUse.Tone + value) <  0)
                    {
                        mic.revInUse.Tone = 0;

                    }
                    else
                    {
                        mic.revInUse.Tone = (Byte)(mic.revInUse.Tone + (Byte)value);

                        if (mic.revInUse.Tone > 127)
                        {
                            mic.revInUse.Tone = 127;
                        }

                    }

                    labRev_tone_val.setText("" + mic.revInUse.Tone);
                    labRev_tone_val.draw();
                    Setup.setMicRevTone(Setup.micUserPreset, mic.revInUse.Tone);
                    mic.SendReverb();

                    
                }
                else if (labFocussed == labDel_time_val)
                {
                    // Delay parameters follow the same clamp but end with SendDelay instead of
                    // SendReverb.
                    if ((mic.delInUse.Time + value) <0)
                    {
                        mic.delInUse.Time = 0;

                    }
                    else
                    {
                        mic.delInUse.Time = (Byte)(mic.delInUse.Time + (Byte)value);
                        if (mic.delInUse.Time > 127)
                        {
                            mic.delInUse.Time = 127;
                        }
                    }

                    labDel_time_val.setText("" + mic.delInUse.Time);
                    labDel_time_val.draw();
                    Setup.setMicDelTime(Setup.micUserPreset, mic.delInUse.Time);
                    mic.SendDelay();
                }
                else if (labFocussed == labDel_pred_val)
                {
                    if ((mic.delInUse.FeedBack + value) < 0)
                    {
                        mic.delInUse.FeedBack = 0;

                    }
                    else
                    {
                        mic.delInUse.FeedBack = (Byte)(mic.delInUse.FeedBack + (Byte)value);
                        if (mic.delInUse.FeedBack > 127)
                        {
                            mic.delInUse.FeedBack = 127;
                        }
                    }

                    
                    labDel_pred_val.setText("" + mic.delInUse.FeedBack);
                    labDel_pred_val.draw();
                    Setup.setMicDelFeedB(Setup.micUserPreset, mic.delInUse.FeedBack);
                    mic.SendDelay();
                }
                else if (listRev.isVisible())
                {
                    if (value < 0)
                    {
                        listRev.moveCursorBkw();
                    }
                    else
                    {
                        listRev.moveCursorFrw();
                    }
                }
                else if (listDel.isVisible())
                {
                    if (value < 0)
                    {
                        listDel.moveCursorBkw();
                    }
                    else
                    {
                        listDel.moveCursorFrw();
                    }
                }
                else if (listComp1.isVisible())
                {
                    if (value < 0)
                    {
                        listComp1.moveCursorBkw();
                    }
                    else
                    {
                        listComp1.moveCursorFrw();
                    }
                }
                else if (listComp2.isVisible())
                {
                    if (value < 0)
                    {
                        listComp2.moveCursorBkw();
                    }
                    else
                    {
                        listComp2.moveCursorFrw();
                    }
                }
            }

            /// <summary>
            /// Confirms the highlighted item of the open list. It stores the item's index in the
            /// matching field of mic, saves the preset, writes to disc, sends the changed block and
            /// refreshes. The compressor lists close here; the reverb and delay lists stay open.
            /// </summary>
            public void select()
            {
                int n;
                if (listRev.isVisible())
                {
                    n = listRev.getSelectedItemIndex();
                    mic.revInUse.Type = (byte)n;
                    mic.SaveActualFxPreset();
                    mic.WriteToDisc();
                   
                    mic.SendReverb();
                    LoadInfo();
                }
                else if (listDel.isVisible())
                {
                    n = listDel.getSelectedItemIndex();
                    mic.delInUse.Type = (byte)n;
                    mic.SaveActualFxPreset();
                    mic.WriteToDisc();
                   
                    mic.SendDelay();
                    LoadInfo();
                }
                else if (listComp1.isVisible())
                {
                    n = listComp1.getSelectedItemIndex();
                    mic.comprInUseMic1 = (byte)n;
					mic.SaveActualFxPreset();
					mic.WriteToDisc();
                    
                    mic.SendCompressor();
                        LoadInfo();
                   
                    comboboxListBg.setVisible(false);
                    comboboxListBg.draw();
                    listComp1.setVisible(false);
                    listComp1.draw();
                }
                else if (listComp2.isVisible())
                {
                    n = listComp2.getSelectedItemIndex();
                    mic.comprInUseMic2 = (byte)n;
					mic.SaveActualFxPreset();
					mic.WriteToDisc();
                    
                    mic.SendCompressor();
                        LoadInfo();
                    
                    comboboxListBg.setVisible(false);
                    comboboxListBg.draw();
                    listComp2.setVisible(false);
                    listComp2.draw();
                }

                // Runs on every call, even when no list is open.
                mic.SendMicPreset();
            }


            /// <summary>
            /// Callback from the search form. When ok is true, the entered text becomes the active
            /// preset's name and is saved, written to disc and shown through LoadInfo. The form is
            /// hidden in both cases, so a cancel just closes the editor.
            /// </summary>
            private void doEditOp(Boolean ok)
            {


			
                if (ok)
                {                   
                    mic.Name[mic.actualPreset] = Program.searchForm.getSearchString();
                    mic.SaveActualName();
					mic.WriteToDisc();
                    LoadInfo();                    
                }
              

                Program.searchForm.Hide();
                
            }

            /// <summary>
            /// Asks for confirmation with a yes/no box naming the active preset. The result is read
            /// right after ShowModal, so that call must return only once the user has answered. On
            /// yes, Setup resets the preset, LoadInfo rereads it through reloadParameters, and the
            /// reverb, delay and compressor blocks are sent.
            /// </summary>
            public void restoreCurrentPreset()
            {
                Program.messageBox.ShowModal("Restore", Program.translate("Restore preset") + " '" + mic.Name[mic.actualPreset] + "'\n " + Program.translate("to default?"), MessageBoxForm.Mode.YESNO,MessageBoxForm.Icon.WARNING);

                if (Program.messageBox.result)
                {
                    Setup.resetToFactoryMicPerset(mic.actualPreset);
                    LoadInfo();
                    mic.SendReverb();
                    mic.SendDelay();
                    mic.SendCompressor();
                }
            }

        #endregion
        #region METODI UTILI

            /// <summary>
            /// Top of a field row; for example row 2 with y0 at 67 gives 67 + 29 + 60 = 156.
            /// </summary>
            private int getFieldYFromRow(int row)
            {
                int row_y = y0 + y_off + (row * h_row);
                return row_y;
            }

            /// <summary>
            /// Left edge for the four columns: captions at 185 and 450, value boxes at 380 and 625,
            /// each offset by x0. Any other column gets x0 alone.
            /// </summary>
            private int getFieldXFromCol(int col)
            {
                int col_x = 0;

                switch (col)
                {
                    case 0:
                        col_x = 185;
                        break;
                    case 1:
                        col_x = 380;
                        break;
                    case 2:
                        col_x = 450;
                        break;
                    case 3:
                        col_x = 625;
                        break;
                }

                return (x0 + col_x);
            }

            /// <summary>
            /// Base width for each column; createField widens value boxes and narrows captions on
            /// some rows. Any other column gives 0.
            /// </summary>
            private int getFieldWFromCol(int col)
            {
                int col_w = 0;

                switch (col)
                {
                    case 0:
                        col_w = 160;
                        break;
                    case 1:
                        col_w = 35;
                        break;
                    case 2:
                        col_w = 140;
                        break;
                    case 3:
                        col_w = 35;
                        break;
                }
                return col_w;
            }

        #endregion
        #region COMPONENTI

            /// <summary>
            /// Builds one label of a grid with two caption columns and two value columns. Columns 0
            /// and 2 are captions on the panel colour in size 22. Columns 1 and 3 are right-aligned
            /// value boxes on white in size 19, placed 4 pixels lower and 15 pixels high. Every
            /// label is wired to label_OnMouseDown, created hidden and registered with the help
            /// system.
            /// </summary>
            private GUILabel createField(int row, int col, String txt, Boolean editable)
            {
                GUILabel label = null;
                int delta_x = 0;
                int delta_x2 = 0;

                if (col == 0)
                {

                    delta_x = 0;
                    // The row 0 caption in column 0 is 37 pixels narrower, 160 - 37 = 123, leaving
                    // room for the wider reverb type box.
                    if (row == 0)
                    {
                        delta_x = 37;
                    }

                    label = new GUILabel(gui);
                    label.setBackColor(this.backColor_panel);
                    label.init(txt, getFieldXFromCol(col), getFieldYFromRow(row), this.zLevel, getFieldWFromCol(col) - delta_x, this.h_field, this.display);
                    label.setTextColor(this.foreColor_field);
                    label.enableMouseDownEvent();
                    label.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                    label.setTextFont(new GL_Font(fontName, 22));
                    label.setVisible(false);
                    label.draw();

                }
                else if (col == 1)
                {

                    delta_x = 0;
                    delta_x2 = 0;
                    // The row 0 value box in column 1 holds a type name, so it moves left by 63
                    // and widens by 40: x 380 - 63 = 317, width 35 + 40 = 75.
                    if (row == 0)
                    {
                        delta_x = 40;
                        delta_x2 = 63;
                    }

                    label = new GUILabel(gui);
                    label.setBackColor(this.backColor_field);
                    label.init(txt, getFieldXFromCol(col) - delta_x2, getFieldYFromRow(row) + 4, this.zLevel, getFieldWFromCol(col) + delta_x, this.h_field-7, this.display);
                    label.setTextColor(this.foreColor_field);
                    label.enableMouseDownEvent();
                    label.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                    label.setTextFont(new GL_Font(fontName, 19));
                    label.setVisible(false);
                    label.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
                    label.draw();
                }
                else if (col == 2)
                {

                    delta_x = 0;
                    // Rows 0, 3 and 4 in column 2 are delay type and the two compressors, whose
                    // captions shrink by 35 to 105.
                    if ((row == 0) || (row == 4) || (row == 3))
                    {
                        delta_x = 35;
                    }

                    label = new GUILabel(gui);
                    label.setBackColor(this.backColor_panel);
                    label.init(txt, getFieldXFromCol(col), getFieldYFromRow(row), this.zLevel, getFieldWFromCol(col) - delta_x, this.h_field, this.display);
                    label.setTextColor(this.foreColor_field);
                    label.enableMouseDownEvent();
                    label.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                    label.setTextFont(new GL_Font(fontName, 22));
                    label.setVisible(false);
                    label.draw();
                }
                else if (col == 3)
                {

                    delta_x = 0;
                    delta_x2 = 0;
                    // Their value boxes move left by 64 and widen by 40: x 625 - 64 = 561, width
                    // 75.
                    if ((row == 0) || (row == 4) || (row == 3))
                    {
                        delta_x = 40;
                        delta_x2 = 64;
                    }

                    label = new GUILabel(gui);
                    label.setBackColor(this.backColor_field);
                    label.init(txt, getFieldXFromCol(col) - delta_x2, getFieldYFromRow(row) + 4, this.zLevel, getFieldWFromCol(col) + delta_x, this.h_field-7, this.display);
                    label.setTextColor(this.foreColor_field);
                    label.enableMouseDownEvent();
                    label.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                    label.setTextFont(new GL_Font(fontName, 19));
                    label.setVisible(false);
                    label.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
                    label.draw();
                }
                

				// All parameter labels share one help key.
				Program.help.add(label,"parametri");
                
                return label;

            }

				
            /// <summary>
            /// Creates every widget once, all hidden, in this order: page background, button image,
            /// edit cursor, preset buttons, captions, value boxes, click areas, name labels, list
            /// backdrop and the four lists. y0 and x0 must be set first, because the field and list
            /// positions are derived from them.
            /// </summary>
            protected override void initializeComponents()
            {
                


                y0 = 67;
                x0 = 0;


                backPanel = new GUIPanel(gui);
                backPanel.init("back_setup_mic.png", x0, y0, zLevel, 679, 173, (Byte)0, false, this.display);                
                backPanel.setVisible(false);               
                backPanel.draw();



                bkgBtn = new GUIPanel(gui);
                // The button template is placed far outside the page at 1100, 1300 and hidden; the
                // buttons use only its image.
                bkgBtn.init("mic_preset_btn_?.png", 1100, 1300, zLevel, wBtn, hBtn, 2, true, this.display);
                bkgBtn.setVisible(false);
                bkgBtn.draw();

                sliderImage = new GUIPanel(gui);
                // The edit cursor also starts outside the page; label_OnMouseDown moves it next to
                // the focused field.
                sliderImage.init("edit_cursor.png", 1000, 1000, this.zLevel, 26, 24, 0, true, this.display);
                sliderImage.setVisible(false);
                sliderImage.draw();


                // The buttons form two columns of three rows; buttons 4 and 5 get a different help
                // key from the first four.
                but = new GUIButton[6];


                int btn_x = x0_btn;
                int btn_y = y0_btn;
                but[0] = createMenuButton(btn_x, btn_y, bkgBtn, "");
                Program.help.add(but[0], "setupstandard");

                btn_x = x0_btn + wBtn + xBtnSpace;
                btn_y = y0_btn;
                but[1] = createMenuButton(btn_x, btn_y, bkgBtn, "");
                Program.help.add(but[1], "setupstandard");

                btn_x = x0_btn;
                btn_y = y0_btn + hBtn + yBtnSpace;
                but[2] = createMenuButton(btn_x, btn_y, bkgBtn, "");
                Program.help.add(but[2], "setupstandard");

                btn_x = x0_btn + wBtn + xBtnSpace;
                btn_y = y0_btn + hBtn + yBtnSpace;
                but[3] = createMenuButton(btn_x, btn_y, bkgBtn, "");
                Program.help.add(but[3], "setupstandard");

                btn_x = x0_btn;
                btn_y = y0_btn + 2 * (hBtn + yBtnSpace);
                but[4] = createMenuButton(btn_x, btn_y, bkgBtn, "");
                Program.help.add(but[4], "setupnew");
                btn_x = x0_btn + wBtn + xBtnSpace;
                btn_y = y0_btn + 2 * (hBtn + yBtnSpace);

                but[5] = createMenuButton(btn_x, btn_y, bkgBtn, "");
                Program.help.add(but[5], "setupnew");


                // All buttons share one handler, which finds the clicked button's index by
                // comparing it with the sender.
                for (int i = 0; i < but.Length; i++)
                {
                    
                    but[i].enableMouseDownEvent();
                    but[i].OnMouseDown += new GUIBase.MouseDownEventHandler(BtnPreset_OnMouseDown);
                                    
                }


                        
                
                labRev_type = createField(0, 0, "REVERB TYPE", true);

                labRev_time = createField(1, 0, "REVERB TIME", true);

                labRev_pred = createField(2, 0, "REVERB PREDEL.", true);

                labRev_low = createField(3, 0, "REVERB LOW CUT", true);

                labRev_tone = createField(4, 0, "REVERB TONE", true);

                labDel_type = createField(0, 2, "DELAY TYPE", true);

                labDel_time = createField(1, 2, "DELAY TIME", true);

                labDel_pred = createField(2, 2, "DELAY FEEDB.", true);

                labCompr_mic1 = createField(3, 2, "COMP. MIC 1", true);

                labCompr_mic2 = createField(4, 2, "COMP. MIC 2", true);

                // The preset name caption sits 25 pixels above row 0 in column 0, and a click on
                // it opens the name editor instead of focusing a field.
                labPres_name = new GUILabel(gui);
                labPres_name.setBackColor(this.backColor_panel);
                labPres_name.init("PRESET NAME", getFieldXFromCol(0), getFieldYFromRow(0) - 25, this.zLevel, 125, this.h_field, this.display);
                labPres_name.setTextColor(this.foreColor_field);                
                labPres_name.enableMouseDownEvent();
                labPres_name.OnMouseDown += new GUIBase.MouseDownEventHandler(tastiera_OnMouseDown);
                labPres_name.setTextFont(new GL_Font(fontName, 22));
                labPres_name.setVisible(false);
                labPres_name.draw();




                labRev_type_val = createField(0, 1, "", true);
                labRev_time_val = createField(1, 1, "", true);
                labRev_pred_val = createField(2, 1, "", true);
                labRev_low_val = createField(3, 1, "", true);
                labRev_tone_val = createField(4, 1, "", true);
                labDel_type_val = createField(0, 3, "", true);
                labDel_time_val = createField(1, 3, "", true);
                labDel_pred_val = createField(2, 3, "", true);
                labCompr_mic1_val = createField(3, 3, "0", true);
                labCompr_mic2_val = createField(4, 3, "+1", true);


                // Click area to the right of the reverb type box, at x 380 + 15 = 395 on row 0 and
                // 25 by 20 in size; it reaches label_OnMouseDown just as the box does.
                labRevType_click = new GUILabel(gui);
                labRevType_click.setBackColor(0xFF000000);
                labRevType_click.init("", getFieldXFromCol(1) + 15, getFieldYFromRow(0), zLevel, 25, 20, this.display);
                labRevType_click.setTextColor(this.foreColor_field);
                labRevType_click.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labRevType_click.enableMouseDownEvent();
                labRevType_click.setVisible(false);
                labRevType_click.draw();
                
                labDelType_click = new GUILabel(gui);
                labDelType_click.setBackColor(0xFF000000);
                labDelType_click.init("", getFieldXFromCol(3) + 15, getFieldYFromRow(0), zLevel, 25, 20, this.display);
                labDelType_click.setTextColor(this.foreColor_field);
                labDelType_click.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labDelType_click.enableMouseDownEvent();
                labDelType_click.setVisible(false);
                labDelType_click.draw();

                labCompr_mic1_click = new GUILabel(gui);
                labCompr_mic1_click.setBackColor(0xFF000000);
                labCompr_mic1_click.init("", getFieldXFromCol(3) + 15, getFieldYFromRow(3), zLevel, 25, 20, this.display);
                labCompr_mic1_click.setTextColor(this.foreColor_field);
                labCompr_mic1_click.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labCompr_mic1_click.enableMouseDownEvent();
                labCompr_mic1_click.setVisible(false);
                labCompr_mic1_click.draw();

                labCompr_mic2_click = new GUILabel(gui);
                labCompr_mic2_click.setBackColor(0xFF000000);
                labCompr_mic2_click.init("", getFieldXFromCol(3) + 15, getFieldYFromRow(4), zLevel, 25, 20, this.display);
                labCompr_mic2_click.setTextColor(this.foreColor_field);
                labCompr_mic2_click.OnMouseDown += new GUIBase.MouseDownEventHandler(label_OnMouseDown);
                labCompr_mic2_click.enableMouseDownEvent();
                labCompr_mic2_click.setVisible(false);
                labCompr_mic2_click.draw();


                // The name box spans 310 pixels from x 380 - 55 = 325, level with its caption, and
                // a click on it also opens the editor.
                labPres_name_val = new GUILabel(gui);
                labPres_name_val.setBackColor(this.backColor_field);
                labPres_name_val.init("NAME", getFieldXFromCol(1) - 55, getFieldYFromRow(0) - 25 + 4, this.zLevel, (310), this.h_field - 7, this.display);
                labPres_name_val.setTextColor(this.foreColor_field);
                labPres_name_val.setTextFont(new GL_Font(fontName, 19));
                labPres_name_val.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
                labPres_name_val.setVisible(false);
                labPres_name_val.enableMouseDownEvent();
                labPres_name_val.OnMouseDown += new GUIBase.MouseDownEventHandler(tastiera_OnMouseDown);
                labPres_name_val.draw();

                // Created on layer zLevel + 1 so it covers the fields; its real size and place are
                // set each time a list opens.
                comboboxListBg = new GUIPanel(gui);
                comboboxListBg.init(0, 200, 200, this.zLevel + 1, 1000, 1000, this.display);
                comboboxListBg.setVisible(false);
                comboboxListBg.draw();
                
                

                // Lists sit on layer zLevel + 1 with 20-pixel cells. Reverb is at x 311 and y0 +
                // 49 = 116 with height 124, delay at x 555 with height 104, and the compressors at
                // y0 + 140 = 207 and y0 + 170 = 237 with height 85.
                listRev = new GUICursorList(gui,new ComboboxSimpleListCell(gui,true), GUIScrollList.ScrollType.Vertical);
                listRev.setBorderSize(1,1,1,1);
                listRev.init(GraphicLib.RGB(255, 255, 255), 311, y0+49, this.zLevel+1, 113, 124,this.display);
                listRev.setCellLength(20);
                listRev.setVisible(false);
                listRev.draw();

                listDel = new GUICursorList(gui, new ComboboxSimpleListCell(gui, true), GUIScrollList.ScrollType.Vertical);
                listDel.setBorderSize(1, 1, 1, 1);
                listDel.init(GraphicLib.RGB(255, 255, 255), 555, y0+49, this.zLevel+1, 113, 104, this.display);
                listDel.setCellLength(20);
                listDel.setVisible(false);
                listDel.draw();

                listComp1 = new GUICursorList(gui, new ComboboxSimpleListCell(gui, true), GUIScrollList.ScrollType.Vertical);
                listComp1.setBorderSize(1, 1, 1, 1);
                listComp1.init(GraphicLib.RGB(255, 255, 255), 555, y0 + 140, this.zLevel + 1, 113, 85, this.display);
                listComp1.setCellLength(20);
                listComp1.setVisible(false);
                listComp1.draw();

                listComp2 = new GUICursorList(gui, new ComboboxSimpleListCell(gui, true), GUIScrollList.ScrollType.Vertical);
                listComp2.setBorderSize(1, 1, 1, 1);
                listComp2.init(GraphicLib.RGB(255, 255, 255), 555, y0 + 170, this.zLevel + 1, 113, 85, this.display);
                listComp2.setCellLength(20);
                listComp2.setVisible(false);
                listComp2.draw();
            }

            /// <summary>
            /// Builds one hidden preset button using bkgBtn as its image, with right-aligned text.
            /// The DEFAULT and SELECTED states get separate text colours, and each button starts as
            /// DEFAULT, so LoadInfo decides which one shows as selected.
            /// </summary>
            private GUIButton createMenuButton(int x, int y, GUIPanel bgButton, String text)
            {
                GUIButton btn = new GUIButton(gui);
                btn.init(this.bkgBtn, x, y, this.zLevel, this.display);
                btn.setBackColor(this.backColor_panel);
                btn.setHorizAlign(GraphicLib.TEXT_ALIGN_RIGHT);
                btn.setTextFont(new GL_Font("Titillium WebSemiBold", 21));
                btn.setText(text);
                btn.setRowHeight(15);
                btn.setTextColorForState(0x00FFFFFF, GUIButton.States.DEFAULT);
                btn.setTextColorForState(0x00005CC3, GUIButton.States.SELECTED);
                btn.setState(GUIButton.States.DEFAULT);
                btn.setVisible(false);
                btn.draw();
                
                return btn;
            }





        #endregion
    }
}
