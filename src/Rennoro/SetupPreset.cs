/*
 * Shows a setup-preset strip made of a background panel, a caption, a label with the active preset
 * and a small picture panel, and lets the user pick a custom preset from a shared combobox.
 * showComponents fills the label and, unless song settings apply, wires mouse-down on three
 * controls to open the list; hideComponents unwires them. Choosing an entry may first restore the
 * old preset from its ".bak" copy, then loads the new preset, snapshots it to a fresh ".bak",
 * refreshes views and the delete key, and reloads four equalizers. setMidiEq must supply those
 * equalizers before any preset is chosen.
 */
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using GUI;

namespace Rennoro
{
	internal class SetupPreset : GUIView
	{
		public static int WIDTH = 679;
	 	private int y0;
	 	private int x0 = 169;
	 	private byte display = 0;
	 		 	
		GUIPanel backPanel;
		GUILabel labPreset;
		GUILabel labPreset_val;
		GUIPanel pictPreset;
	 	
	 	private int zLevel = 1;
	 	
	 	private uint backColor_panel = GraphicLib.RGB(255, 182, 0);
	 	private uint backColor_field = GraphicLib.RGB(255, 255, 255);
		
	 	private uint foreColor_panel = GraphicLib.RGB(255, 255, 255);
	 	private uint foreColor_field = GraphicLib.RGB(27, 24, 54);
	 	
		private string fontName = "TitilliumMaps26L-750wt";
		private ComboboxView combobox;
		private string[] presetList;
		
		private SoundEq midiEq;
		private SoundEq mp3Eq;
		private SoundEq in1Eq;
		private SoundEq in2Eq;
		
		public SetupPreset(GUIController gCtrl) : base(gCtrl)
		{
			this.initializeComponents();
			
			// The shared combobox is fetched after the controls are built; setVisible hides it, so
			// showing or hiding this view relies on this assignment.
			combobox = Program.getCombobox();
		}

		#region "pannelli di servizio"
	 	/// <summary>
	 	/// Every control starts hidden and is placed relative to x0 = 169 and y0 = 190, so the
	 	/// value label sits at (309, 205) and the picture panel at (472, 205).
	 	/// </summary>
	 	protected override void initializeComponents() 
	 	{	
		 	y0 = 190;
		 	
		 	backPanel = new GUIPanel(this.gui);
		 	backPanel.init( "back_setup_preset.png", x0, y0, zLevel, 339, 50, 0, false, display);
		 	backPanel.setVisible(false);
		 	backPanel.draw();
		 	
		 	labPreset = new GUILabel(this.gui);
		 	labPreset.setBackColor(backColor_panel);
		 	labPreset.init("ACTIVE SETUP", x0+5, y0+17, zLevel, 120, 22, display);
		 	labPreset.setTextColor(foreColor_field);
		 	labPreset.setTextFont( new GL_Font( fontName, 20));
		 	labPreset.setVisible(false);
		 	
		 	labPreset.draw();
		 	
		 	Program.help.add( labPreset, "labPreset");
		 	

		 	labPreset_val = new GUILabel(this.gui);
		 	labPreset_val.setBackColor(backColor_field);
		 	labPreset_val.init("DEFAULT", x0 + 140, y0+15, zLevel, 158, 22, display);
		 	labPreset_val.setTextColor(foreColor_field);
		 	labPreset_val.setTextFont( new GL_Font( fontName, 20));
		 	labPreset_val.setHorizAlign(GraphicLib.TEXT_ALIGN_LEFT);
		 	labPreset_val.setVisible(false);

		 	labPreset_val.draw();
		 	
		 	Program.help.add( labPreset_val, "labPreset");
		 	
		 	pictPreset = new GUIPanel(this.gui);
		 	pictPreset.init( 0xFF000000u, x0 + 303, y0+15, zLevel, 24, 21, display);
		 	
		 	pictPreset.setVisible(false);
		 	
		 	pictPreset.draw();
	 	}
	 	
	 	private void setVisible( bool mode)
	 	{
	 		// The list is closed whether the strip is shown or hidden, so a list left open earlier
	 		// never stays over it.
	 		combobox.Hide();
	 		
	 		this.backPanel.setVisible(mode);
	 		this.labPreset.setVisible(mode);
	 		this.labPreset_val.setVisible(mode);
	 		this.pictPreset.setVisible(mode);
	 		
	 		this.backPanel.draw();
	 		this.labPreset.draw();
	 		this.labPreset_val.draw();
	 		this.pictPreset.draw();
	 	}
	 	
		protected override void showComponents()
		{
			this.setVisible(true);
			
			// When a ".DAT" file exists beside the playing song's path, the label reads SONG
			// SETTINGS and the method returns before any handler is attached, so the preset cannot
			// be picked while those settings apply.
			if( TestDirs.FileExists(Program.engine.actualPath + ".DAT") && Program.engine.isPlaying)
			{
				this.labPreset_val.setText("SONG SETTINGS");
				this.labPreset_val.draw();
				
				pictPreset.setBackgroundColor(0x00FFFFFFu);
				pictPreset.draw();
				
				return;
			}
			
			this.labPreset.enableMouseDownEvent();
			this.labPreset_val.enableMouseDownEvent();
			this.pictPreset.enableMouseDownEvent();
			
			// Handlers are added on each show and removed in hideComponents, so shows and hides
			// have to alternate or one click opens the list more than once.
			labPreset.OnMouseDown += labPreset_OnMouseDown;
			labPreset_val.OnMouseDown += labPreset_OnMouseDown;
			pictPreset.OnMouseDown += labPreset_OnMouseDown;
			
			pictPreset.setBackgroundColor(0xFF000000u);
			pictPreset.draw();
			
			string str = Setup.getCustomPresetName( Setup.getActiveCustomPresetPath());
			
			this.labPreset_val.setText( str);
			this.labPreset_val.draw();
		}
		
		protected override void hideComponents()
		{
			this.setVisible(false);
			
			labPreset.OnMouseDown -= labPreset_OnMouseDown;
			labPreset_val.OnMouseDown -= labPreset_OnMouseDown;
			pictPreset.OnMouseDown -= labPreset_OnMouseDown;
			
			this.labPreset.disableMouseDownEvent();
			this.labPreset_val.disableMouseDownEvent();
			this.pictPreset.disableMouseDownEvent();
		}
		#endregion
		
		/// <summary>
		/// Supplies combobox rows; the index stays below presetList.Length, the count given by
		/// setItemsCount.
		/// </summary>
		private object getPresetItem( int index)
		{
			return this.presetList[ index];
		}
		
		private void presetSelectedFromCombobox( int val)
		{
			// With unsaved edits the user is asked to save; answering No overwrites the preset
			// file with its ".bak" snapshot when both files exist, dropping the edits, while Yes
			// keeps the file as edited.
			if( Setup.changed)
			{
				combobox.Hide();
				
				Program.messageBox.ShowModal("Warning", "Save changes to current settings?", 
					                               MessageBoxForm.Mode.YESNO, MessageBoxForm.Icon.WARNING);
				        	
				if( !Program.messageBox.result)
				{
					if( TestDirs.FileExists( Setup.getActualPresetPath()) &&
						   TestDirs.FileExists( Setup.getActualPresetPath() + ".bak"))
			        {
			        	File.Delete( Setup.getActualPresetPath());
			        	File.Move( Setup.getActualPresetPath() + ".bak", Setup.getActualPresetPath());
			        }
				}
			}
			
			if( TestDirs.FileExists( Setup.getActualPresetPath() + ".bak"))
			{
				File.Delete( Setup.getActualPresetPath() + ".bak");
			}
			
			Setup.loadCustomPreset( presetList[ val], val);
			
			Setup.changed = false;
			
			// The backup is deleted again after loading because File.Copy without overwrite throws
			// when the destination exists; the new copy is the snapshot a later No answer
			// restores.
			if( TestDirs.FileExists( Setup.getActualPresetPath() + ".bak"))
			{
				File.Delete( Setup.getActualPresetPath() + ".bak");
			}
			
			File.Copy( Setup.getActualPresetPath(), Setup.getActualPresetPath() + ".bak");
			
			labPreset_val.setText( presetList[ val]);
			labPreset_val.draw();
			
			Program.refreshKaraokeViews();
			
			// The delete key is disabled while the default preset is active and re-enabled for any
			// other.
			if (Setup.isDefaultPresetActive())
			{
				Program.mainBarForm.ButtonSetState( PanelTouch.virtualKey.KDELETE, GUIButton.States.DISABLED);
			}
			else
			{
				Program.mainBarForm.ButtonSetState( PanelTouch.virtualKey.KDELETE, GUIButton.States.DEFAULT);
			}

			this.reload_eq_parameters();
		}

		public void setMidiEq( SoundEq mid, SoundEq mp3, SoundEq in1, SoundEq in2)
		{
			midiEq = mid;
			mp3Eq = mp3;
			
			in1Eq = in1;
			in2Eq = in2;
		}
		
		/// <summary>
		/// Each equalizer reloads its values from the new preset, saves them and sends them on; all
		/// four must have been set through setMidiEq.
		/// </summary>
		private void reload_eq_parameters()
		{
				midiEq.reloadParameters();
				midiEq.SaveActualEq();
				midiEq.SendEq();
				
				mp3Eq.reloadParameters();
				mp3Eq.SaveActualEq();
				mp3Eq.SendEq();
				
				in1Eq.reloadParameters();
				in1Eq.SaveActualEq();
				in1Eq.SendEq();
				
				in2Eq.reloadParameters();
				in2Eq.SaveActualEq();
				in2Eq.SendEq();
		}
		
		private void labPreset_OnMouseDown( object sender, int x, int y)
		{
			// The list opens just under the value label with the same width and a fixed height of
			// 102; with the label at y 205 and 22 high, its top is 227.
			int x0 = labPreset_val.getPosX();
			int y0 = labPreset_val.getPosY() + labPreset_val.getCurH();
			int w0 = labPreset_val.getPosX() + labPreset_val.getCurW() - labPreset_val.getPosX();
			int 	h0 = 102;
		 	
		 	// The preset list is read again on every click, so presets added or removed since the
		 	// last click appear.
		 	presetList = Setup.getCustomPresetsList();	

		 	combobox.clear();
		 	combobox.setCellType( null);
			combobox.setItemsCount( this.presetList.Length);
			combobox.setItemDelegate( this.getPresetItem, false);
			combobox.setCommitDelegate( this.presetSelectedFromCombobox);
			
			combobox.Open( x0, y0, w0, h0, 0);
		}
		
		/// <summary>
		/// Returns true only when the key was used to close the open list, so the caller can tell
		/// whether it was handled.
		/// </summary>
		public bool escPressed()
		{
			if ( this.combobox.isVisible())
			{
				this.combobox.Hide();
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Encoder turns scroll the list only while it is open; otherwise they are ignored here.
		/// </summary>
		public void encoder( int val)
		{
			if( combobox.isVisible())
			{
				combobox.scroll( val);
				
				return;
			}
		}
		
	    public void select()
	    {
		 	if( combobox.isVisible())
			{
				combobox.enter();
			}		    	
		}
	}
}
