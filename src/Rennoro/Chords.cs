/*
 * Keeps a list of chord events and drives every registered GUIChords view from it. LoadChordsList
 * gives each view an item count, and each view gets items through getChordAtIndex, which formats
 * the chord name with the current transpose and parses it into a ChordStruct. During playback,
 * UpdateByTime or UpdateByTick highlights the chord at currChordIndex once its Tick is reached and
 * then advances the index; Seek moves the index directly. All views share chordsList,
 * currChordIndex and traspose, so a transpose change refreshes the visible views and restores the
 * highlight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GUI;

namespace Rennoro
{
    class Chords
    {
        private List<GUI.GUIChords> guiChords;

        private ArrayList chordsList;
        /// <summary>
        /// Index of the next chord that Update waits for; Seek sets it to the chord already under
        /// way, so the next Update highlights that chord again.
        /// </summary>
        private int currChordIndex;

        private ChordParser parser;

        /// <summary>
        /// While true, Update returns at once: no highlight changes and the index stays where it
        /// is.
        /// </summary>
        public bool Suspend;

        private int traspose;

        public Chords()
        {
            currChordIndex = 0;

            parser = new ChordParser();
            guiChords = new List<GUIChords>();
        }

        public void addChordView(GUIChords chordView)
        {
            // A view passed twice is ignored, so each view gets its item delegate exactly once.
            if (!guiChords.Contains(chordView))
            {
                guiChords.Add(chordView);
                guiChords[guiChords.Count - 1].setItemDelegate(new ListItemDelegate(getChordAtIndex));
            }
        }

        public void LoadChordsList(ArrayList chords)
        {
            chordsList = chords;

            foreach (GUIChords chordView in guiChords)
            {
                // Every view learns the new count here, and playback restarts from the first
                // chord.
                chordView.setItemsCount(chordsList.Count);
            }
            currChordIndex = 0;
        }

        public void Draw()
        {
            foreach (GUIChords chordView in guiChords)
            {
                chordView.draw();
            }
        }

        public bool isLoaded()
        {
            // A null list and an empty list both count as not loaded.
            if ((chordsList != null) && (chordsList.Count > 0))
            {
                return true;
            }

            return false;
        }

        private void Update(int localTime)
        {
            if (Suspend)
                return;

            if (!isLoaded())
                return;

            // At most one chord is highlighted per call, so chords that share a tick advance one
            // per update.
            if (currChordIndex < chordsList.Count)
            {
                CHORD_EV chord = (CHORD_EV)chordsList[currChordIndex];
                if (localTime >= chord.Tick)
                {
                    foreach (GUIChords chordView in guiChords)
                    {
                        chordView.highlightItem(currChordIndex);
                    }
                    currChordIndex++;
                }
            }
        }

        public void UpdateByTime(int mSecElapsed)
        {
            // Milliseconds become ticks at 10 ms each, plus 50: 1000 ms gives 100 ticks, and
            // Update receives 150.
            int ticks = mSecElapsed / 10;
            Update(ticks + 50);
        }

        public void UpdateByTick(int ticks)
        {
            Update(ticks);
        }

        /// <summary>
        /// Picks the last chord at or before ticks; if every chord starts at or before ticks,
        /// the last chord is picked.
        /// </summary>
        public void Seek(int ticks)
        {
            if (chordsList == null)
                return;

            // With chords at ticks 0, 100 and 200, seeking 150 stops the scan at index 2 and steps
            // back to 1; if the first chord is at 100, seeking 50 stops at 0 and stays there.
            int nDx = 0;

            for (; nDx < chordsList.Count; nDx++)
            {
                CHORD_EV chord = (CHORD_EV)chordsList[nDx];
                if (chord.Tick > ticks)
                {
                    break;
                }
            }

            // An empty list leaves the index and the views untouched.
            if (chordsList.Count > 0)
            {
                if (nDx > 0)
                {
                    nDx--;
                }
                currChordIndex = nDx;
                foreach (GUIChords chordView in guiChords)
                {
                    chordView.scrollToItem(nDx);
                    chordView.highlightItem(nDx);
                }
            }
        }

        public void Clear()
        {
            chordsList = null;
            foreach (GUIChords chordView in guiChords)
            {
                chordView.setItemsCount(0);
                chordView.clear();
            }
            currChordIndex = 0;
        }
        
        public int getTranspose()
        {
            return traspose;
        }

        public void setChordTraspose(int transpVal)
        {
            traspose = transpVal;
            if (isLoaded())
            {
                foreach (GUIChords chordView in guiChords)
                {
                    // getChordAtIndex reads traspose on every call, so items fetched after this
                    // point use the new value; hidden views are skipped.
                    if (chordView.isVisible())
                    {
                        chordView.refresh(true);
                        chordView.highlightItem(currChordIndex);
                    }
                }
            }
        }

        private Object getChordAtIndex(int index)
        {
            // index must lie within a loaded chordsList; the returned ChordStruct is boxed as an
            // Object for the list delegate.
            CHORD_EV chord = (CHORD_EV)chordsList[index];
            String strChord = ExtractInterface.FormatChord(chord.Name, traspose, true);

            ChordParser.ChordStruct ch;

            parser.parseChord(strChord, out ch);

            return ch;
        }

    }
}
