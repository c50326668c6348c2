/*
 * Keeps a bar of 14 chord buttons, in two rows of seven, that remember the chords recently added
 * for the current song. add fills free slots in order, and once all are full it replaces a slot
 * picked by low frequency and an expired countdown; each button shows the chord in the slot with
 * the same index. show clears every slot when the current song path differs from the one last
 * seen. Clicking a button passes its chord to the edit form, unless the engine is paused or busy
 * with a jump.
 */
using System;
using GUI;

namespace Rennoro {
    internal class ChordsKeyboard : GUIView {
        public const int HEIGHT = 150;
        public const int WIDTH = 679;

        private GUIPanel bkgPanel;
        private GUIPanel bkgButtPanel;
        private GUIButton[] buttChords;
        private GUIPanel iconFormat;
        private int wIcons = 32;
        private int hIcons = 26;
        private string fontName = "TitilliumMaps26L-750wt";
        /// <summary>
        /// Top edge of the bar; the two button rows sit 12 and 82 pixels below it.
        /// </summary>
        private int y0 = 330;
        private int x0 = 0;
        private int z = 1;
        private byte display = 0;
        EditChordsForm2 editChords;

        /// <summary>
        /// Path of the song whose chords are held; show compares it with the current song to detect
        /// a change.
        /// </summary>
        private string song;

        public ChordsKeyboard(EditChordsForm2 ecf,GUIController gCtrl)
            : base(gCtrl) {

            initializeComponents();
            editChords = ecf;
            lista = new ChordLast[14];
            song = "";
        }



        /// <summary>
        /// One remembered chord: its text, a countdown that starts at 4 and drops by one each time
        /// a different chord is added, and how many times it has been added.
        /// </summary>
        private struct ChordLast {
            public string chord;
            public int number;
            public int freq;
        }
        /// <summary>
        /// Slot i backs buttChords[i]; a null chord marks an empty slot.
        /// </summary>
        private ChordLast[] lista;
        /// <summary>
        /// Count of filled slots, which are always the first numberTot slots; it is also the index
        /// of the next free slot.
        /// </summary>
        private int numberTot;
        protected override void initializeComponents() {

            uint colorKeyButt = 0x454545;
            bkgPanel = new GUIPanel(gui);
            bkgPanel.init("chordbar_bg.png", x0, y0, z, WIDTH, HEIGHT, 1, false, display);
            bkgPanel.setVisible(false);
            bkgPanel.draw();
            bkgButtPanel = new GUIPanel(gui);
            bkgButtPanel.init("chords_key_?.png", 1000, 10000, z, 83, 61, 3, true, display);
            bkgButtPanel.setVisible(false);
            bkgButtPanel.draw();
            buttChords = new GUIButton[14];

            for (int i = 0; i < buttChords.Length; i++) {
                buttChords[i] = new GUIButton(gui);
                // Slots run left to right, then down: slot 9 is column 2, row 1, at x 12+190=202
                // and y 330+12+70=412.
                buttChords[i].init(bkgButtPanel, x0 + 12 + 95 * (i % 7), y0 + 12 + 70 * (i / 7), z, 0);
                buttChords[i].setBackColor(colorKeyButt);
                buttChords[i].setText("");
                buttChords[i].setTextFont(new GL_Font(fontName, 22));
                // Buttons stay disabled and blank until add puts a chord in their slot.
                buttChords[i].setState(GUIButton.States.DISABLED);
                buttChords[i].setVisible(false);
                buttChords[i].draw();
                Program.help.add(buttChords[i], "chords_keyboard");
            }

        }

        private void show(bool val) {


            bkgPanel.setVisible(val);
            bkgPanel.draw();
            for (int i = 0; i < buttChords.Length; i++) {
                // A changed song path empties every slot and disables its button, so chords never
                // carry over between songs; song is updated only after the loop, so every slot
                // sees the change.
                if (!song.Equals(Program.CurrentSongInfo.path)) {
                    numberTot = 0;
                    buttChords[i].setState(GUIButton.States.DISABLED);
                    buttChords[i].setText("");
                    lista[i].chord = null;
                    lista[i].freq = 0;
                    lista[i].number = 0;
                }
                buttChords[i].setVisible(val);
                buttChords[i].draw();
            }
            song = Program.CurrentSongInfo.path;
        }

        protected override void showComponents() {
            show(true);
            for (int i = 0; i < buttChords.Length; i++) {
                buttChords[i].enableMouseDownEvent();
                // hideComponents removes this same handler, so each show is paired with one
                // subscription.
                buttChords[i].OnMouseDown += new GUIBase.MouseDownEventHandler(buttChords_OnClick);
            }
        }

        public void add(string key) {
            int i;
            for (i = 0; i < 14; i++) {
                // A chord already held only gains frequency; its own countdown is not reset, while
                // every other filled slot counts down.
                if (lista[i].chord != null && lista[i].chord.Equals(key)) {
                    lista[i].freq++;
                    decrementa(i);
                    return;
                }
            }

            // While free slots remain, the chord goes into the next one; decrementa runs before
            // numberTot grows, so it only touches slots filled earlier.
            if (numberTot < 14) {
                lista[numberTot].chord = key;
                lista[numberTot].number = 4;
                lista[numberTot].freq = 1;
                buttChords[numberTot].setState(GUIButton.States.DEFAULT);
                buttChords[numberTot].setText(ExtractInterface.divideChord(ExtractInterface.FormatChord(key, 0, (!((Setup.internChordMode == 0)))), "\n"));
                buttChords[numberTot].draw();
                decrementa(numberTot);
                numberTot++;
                return;
            }

            // All slots are full: slot 0 is the default target, and a later slot replaces it only
            // if its frequency is strictly lower than the best so far and its countdown is
            // negative, meaning five or more other add calls since it was filled. Example:
            // frequencies 3,1,2 with countdowns 0,-2,-1 pick slot 1.
            int min = 0;

            int freq = lista[0].freq;
            for (int j = 1; j < 14; j++) {
                if (lista[j].freq < freq && lista[j].number < 0) {
                    freq = lista[j].freq;
                    min = j;
                }
            }



            // The button state is left as it is: every slot is filled, so this button was enabled
            // when its slot was first filled.
            lista[min].chord = key;
            lista[min].number = 4;
            lista[min].freq = 1;
            buttChords[min].setText(ExtractInterface.divideChord(ExtractInterface.FormatChord(key, 0, (!((Setup.internChordMode == 0)))), "\n"));
            buttChords[min].draw();
            decrementa(min);
        }


        /// <summary>
        /// Counts down every filled slot except indice; a slot whose countdown is negative can be
        /// replaced in add.
        /// </summary>
        private void decrementa(int indice) {

            for (int i = 0; i < numberTot; i++)
                if (i != indice)
                    lista[i].number--;
        }

        protected override void hideComponents() {
            show(false);
            for (int i = 0; i < buttChords.Length; i++) {
                buttChords[i].enableMouseDownEvent();
                buttChords[i].OnMouseDown -= new GUIBase.MouseDownEventHandler(buttChords_OnClick);
            }
        }

        private void buttChords_OnClick(object sender, int x, int y) {
            // Clicks are ignored while the engine is paused or busy with a jump.
            if (!(Program.engine.isPause || Program.engine.IsBusy4Jump)) {

                for (int i = 0; i < buttChords.Length; i++) {
                    if (buttChords[i].Equals(sender)) {
                        // SELECTED is drawn before the chord is passed on and DEFAULT after,
                        // giving a brief press highlight.
                        buttChords[i].setState(GUIButton.States.SELECTED);
                        buttChords[i].draw();
                        editChords.addChord(lista[i].chord);
                        buttChords[i].setState(GUIButton.States.DEFAULT);
                        buttChords[i].draw();
                    }
                }

            }
        }



    }
}
