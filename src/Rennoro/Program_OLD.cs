/*
 * Runs a copy screen and picks jump points between songs' section markers. When CopyForm is shown,
 * it swaps the normal header for a shared copy header and disables every main-bar key except SONGS
 * and delete. It also passes navigation keys, encoder turns and Enter to the browser copy form,
 * and returns to the main form on Escape or SONGS. Wizard scans lists of MARKER_EV by bar and
 * reports each result twice: as the returned bar and through its destMarkerName or startMarkerName
 * field. Each method resets those fields first, so callers should read them right after the call.
 */
using System;
using System.Collections;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;


namespace Rennoro
{
    internal class CopyForm : Form
    {
        public static int WIDTH = 679;
        public static int HEIGHT = 413;
        int z;
        byte display;
        int x0;
        int y0 = 67;

        /// <summary>
        /// Static, so every CopyForm shares one header; initializeComponents creates it only for
        /// the first instance.
        /// </summary>
        static CopyHeaderForm copyHeaderForm = null;

        KeyboardDisposeDelegate keyDisp;

        SearchForm keyboardForm;

        // this form is a class that provide copy features
        BrowserCopyForm browserCopyForm = null;

        public CopyForm(GUI.GUIController gCtrl, Engine e) : base(gCtrl, e)
        {
            // Must run before showComponents uses copyHeaderForm, and Program.browserCopyForm must
            // already exist or setCopyForm throws a NullReferenceException.
            initializeComponents();
            keyboardForm = Program.searchForm;
            browserCopyForm = Program.browserCopyForm;
            browserCopyForm.setCopyForm(this);
        }


        protected override void showComponents()
        {
            base.showComponents();

            headerForm.Hide();
            // Each time the screen is shown, the header resets to step one with an empty selection
            // count.
            copyHeaderForm.setMessageText("Press \"ENTER\" to select/deselect an item\nCurrent selection: 0 files, 0 folders");
            copyHeaderForm.Show();
            copyHeaderForm.setTitleText("1. SELECT");

            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUI.GUIButton.States.DEFAULT);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMIXER, GUI.GUIButton.States.DISABLED);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KCHORDS, GUI.GUIButton.States.DISABLED);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KADD2ONTHEFLY, GUI.GUIButton.States.DISABLED);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KMENU, GUI.GUIButton.States.DISABLED);

            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.DISABLED);
            mainBarForm.ButtonSetState(PanelTouch.virtualKey.KSEL_FX_PAGE, GUI.GUIButton.States.DISABLED);

            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KLIBRARY, "SONGS");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMIXER, "MIXER");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KCHORDS, "CHORDS");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KMENU, "SETUP");
            mainBarForm.setButtonTitle(PanelTouch.virtualKey.KADD2ONTHEFLY, "EDIT");

            // Added on every show and removed in hideComponents; removing with a new delegate
            // works because delegates with the same target and method compare equal, so the
            // handler never stacks up across repeated shows.
            mainBarForm.KeyHit += new touchEventHandler(mainBarForm_KeyHit);
            mainBarForm.Show();

            browserCopyForm.Show();
            browserCopyForm.library_setFullScreen(false);

            //  setting help active window
            Program.helpForm.setWindow("copyForm");
        }

        protected override void hideComponents()
        {
            base.hideComponents();

            mainBarForm.KeyHit -= new touchEventHandler(mainBarForm_KeyHit);
            mainBarForm.Hide();

            copyHeaderForm.Hide();

            browserCopyForm.Hide();
        }

        protected override bool keyEscPressed()
        {
            // A first Escape closes an open search overlay and a second one leaves the screen;
            // returning true marks Escape as handled in both cases.
            if(Program.searchForm.isVisible())
            {
                Program.searchForm.Hide();
            }
            else
            {
                Hide();
                Program.showMainForm();
            }
            return true;
        }
        protected override void keyStopPressed()
        {
        }

        protected override void keySearchPressed()
        {
            base.keySearchPressed();
            // saveExp ends up true only when the database is non-empty and isReadyForSearch
            // reports ready; each failing case shows its own warning and skips the toggle.
            bool saveExp = Program.isDatabaseEmpty();
            if(saveExp)
            {
                messageBox.ShowModal("Warning", "The database is empty.\nPlease click Setup->Database->HardDisk", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
                saveExp = false;
            }
            else
            {
                saveExp = Program.isReadyForSearch();
                if(!saveExp)
                {
                    messageBox.ShowModal("Search not complete", "Warning!\nStill analizing archive\nSearch is not complete", MessageBoxForm.Mode.OK, MessageBoxForm.Icon.WARNING);
                }
            }
            if(saveExp)
            {
                browserCopyForm.toggleSearchForm();
            }
        }

        protected override void keyPlayPressed()
        {
        }

        protected override void keyRecPressed()
        {
        }

        protected override void encoderChanged(int value)
        {
            // The encoder value is passed through as the scroll step; turns are ignored while the
            // library lacks focus.
            if (browserCopyForm.library_hasFocus())
            {
                browserCopyForm.scrollCurrentList(value);
            }
        }

        protected override bool keyUpPressed()
        {
            // Returning false while the browser is hidden reports the key as not consumed.
            if (browserCopyForm.isVisible())
            {
                browserCopyForm.scrollCurrentList(-1);
                return true;
            }
            return false;
        }

        protected override void keyPageUpPressed()
        {
            if (browserCopyForm.isVisible())
                browserCopyForm.scrollPage(-1);
        }

        protected override bool keyDownPressed()
        {
            if (browserCopyForm.isVisible())
            {
                browserCopyForm.scrollCurrentList(1);
                return true;
            }
            return false;
        }

        protected override void keyPageDownPressed()
        {
            if (browserCopyForm.isVisible())
                browserCopyForm.scrollPage(1);
        }

        protected override bool keyEnterPressed()
        {
            if (browserCopyForm.library_hasFocus())
            {
                browserCopyForm.enter();
                return true;
            }
            return false;
        }

        protected override void mainBarForm_KeyHit(object sender, virtualKeybEventArgs e)
        {
            // The base handler runs before this screen's own handling of the same key.
            base.mainBarForm_KeyHit(sender, e);

            switch (e.Code)
            {
                case PanelTouch.virtualKey.KSEL_FX_PAGE:
                    break;
                case PanelTouch.virtualKey.KLIBRARY:
                    mainBarForm.ButtonSetState(PanelTouch.virtualKey.KLIBRARY, GUI.GUIButton.States.SELECTED);
                    Hide();
                    Program.showMainForm();
                    break;

                case PanelTouch.virtualKey.KDELETE:
                    if(browserCopyForm.isVisible())
                    {
                        // The button shows as selected for about 50 ms around the delete, and
                        // Sleep blocks the calling thread for that time.
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.SELECTED);
                        browserCopyForm.delete();
                        Thread.Sleep(50);
                        mainBarForm.ButtonSetState(PanelTouch.virtualKey.KDELETE, GUI.GUIButton.States.DEFAULT);
                    }
                    break;

            
                // These keys were disabled in showComponents and do nothing here.
                case PanelTouch.virtualKey.KMIXER:
                case PanelTouch.virtualKey.KCHORDS:
                case PanelTouch.virtualKey.KMENU:
                case PanelTouch.virtualKey.KADD2ONTHEFLY:
                    break;
            }
        }

        /// <summary>
        /// Public so that code outside this form can update the shared header's message and title
        /// lines.
        /// </summary>
        public void setHeaderMessage(String msg)
        {
            copyHeaderForm.setMessageText(msg);
        }

        public void setHeaderTitle(String msg)
        {
            copyHeaderForm.setTitleText(msg);
        }


        protected override void initializeComponents()
        {
            // The header is created lazily, so later instances reuse the first one.
            if (copyHeaderForm == null)
                copyHeaderForm = new CopyHeaderForm(gui);
        }
    }

	class Wizard
	{
		/// <summary>
		/// Each row holds a substring to find in the current marker's name, then a preferred and a
		/// fallback substring to find in the next song's markers; all are lowercase because names
		/// are lower-cased before matching.
		/// </summary>
		string[,] markerConnetions;
		public Wizard ()
		{
			markerConnetions = new string[,]{
				{"intro","interlude","verse"},
				{"verse","verse","chorus"},
				{"chorus","verse","chorus"},
				{"solo","lead reprise","verse"},
				{"instrumental","lead reprise","verse"},
				{"bridge","verse","chorus"},
				{"special","verse","chorus"},
				{"interlude","verse","interlude"},
				{"lead","verse","chorus"},
				{"chorus reprise","verse","chorus"},
				{"coda","interlude","instrumental"},
				{"fine","instrumental","interlude"},
				{"finale","instrumental","interlude"}};
		}

		// Gets the bar number of the marker placed before the requested bar

		public string destMarkerName;
		/// <summary>
		/// These output fields are set as a side effect by the methods below and read after each
		/// call; "&lt;no marker&gt;" means nothing was found.
		/// </summary>
		public string startMarkerName;
		/// <summary>
		/// Returns the bar of the last marker at or before nextBar, but only when some later marker
		/// exists; otherwise it returns 0. With markers at bars 1, 9, 17 and nextBar 12, it returns
		/// 9 and names the bar-9 marker; with nextBar 20 it returns 0.
		/// </summary>
		public int GetNextStartPeriodBar(ArrayList Markers, int nextBar)
		{
			int i;
			// the marker one position before the requested bar
            MARKER_EV bPrec = null;
			destMarkerName = "<no marker>";
			if (Markers != null)
			for (i = 0; i < Markers.Count; i++) {
				if (((MARKER_EV)Markers [i]).Bar > nextBar) {
					if (bPrec == null)
						break;
					destMarkerName = bPrec.Name;
					return bPrec.Bar;
				}
				bPrec = (MARKER_EV)Markers [i];
			}
			return 0;
		}

		// end of period marker

		public int GetEndPeriodBar(ArrayList Markers,int actualBar)
		{
			int i;
			MARKER_EV b = null;
			startMarkerName = "<no marker>";
			if (Markers != null)
			for (i = 0; i < Markers.Count; i++) {
				 b = (MARKER_EV)Markers[i];
				// The first marker past actualBar sets the result to its bar plus one; with
				// markers at 1, 9, 17, 25 and actualBar 12, the marker at 17 gives 18.
				if (b.Bar > actualBar) {
					// return end of bar position
					int barPos = b.Bar + 1;

					// if more marker after and before
					if (i - 1 > 0 && i < Markers.Count - 1) {
						// previous marker
						b = (MARKER_EV)Markers [i - 1];
					}
					startMarkerName = b.Name;

					// return current position
					return barPos;
				}
			}
			return 0;
		}

		int SearchInNextMarkers(ArrayList NextMarkers,int indx)
		{
            int i;
            MARKER_EV b = null;
			// The first pass looks for the preferred substring and only then the fallback; for row
			// "solo", a next song with "Verse A" at bar 9 and no "lead reprise" gives 10. A result
			// of 0 means neither substring was found.
			string cmp = markerConnetions [indx, 1];
			destMarkerName = "<no marker>";
			for (i = 0; i < NextMarkers.Count; i++) {
				b = (MARKER_EV)NextMarkers [i];
				if (b.Name.ToLower().IndexOf (cmp) >= 0) {
					destMarkerName = b.Name;
					return b.Bar + 1;
				}
			}
			cmp = markerConnetions [indx, 2];
			for (i = 0; i < NextMarkers.Count; i++) {
				b = (MARKER_EV)NextMarkers [i];
				if (b.Name.ToLower().IndexOf (cmp) >= 0) {
					destMarkerName = b.Name;
					return b.Bar + 1;
				}
			}
			return 0;
		}

		public int Bar4NextSong(int actualBar,ArrayList CurrentMarkers,ArrayList NextMarkers)
		{
			int i;
            // the marker one position before the requested bar
            MARKER_EV b = null;

			startMarkerName = "<no marker>";
			destMarkerName = "<no marker>";
			// Leaves b as the last marker at or before actualBar; CurrentMarkers must not be null,
			// since it is not checked here.
			for (i = 0; i < CurrentMarkers.Count; i++) {
				if (((MARKER_EV)CurrentMarkers [i]).Bar > actualBar) {
					if (b == null)
						break;
					startMarkerName = b.Name;
					break;
				}
				b = (MARKER_EV)CurrentMarkers [i];
			}
			// Returns 1 when no marker comes at or before actualBar, so the next song plays from
			// its start.
			if (b == null) {
				// start from begining
				return 1;
			}
			// Rows are tried in table order and the first substring hit wins; "Verse 2" becomes
			// "verse 2" and matches row 1.
			for (i = 0; i < markerConnetions.GetLength (0); i++) {
				if (b.Name.ToLower().IndexOf (markerConnetions [i, 0]) >= 0) {
					// return destination bar
					return SearchInNextMarkers (NextMarkers, i);
				}
			}
			// A marker name that matches no row also restarts the next song at bar 1, unlike a
			// failed search in the next song, which gives 0.
			return 1;
		}
	}
}
