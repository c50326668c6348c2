/*
 * Runs the TV output screen of a karaoke display. It stacks a background panel, a scrolling lyrics
 * view, a chords strip, a CDG view and three alpha-blended fade panels at fixed pixel positions,
 * creating all of them once in initializeComponents. setupKaraokeTv is the reconfiguration entry
 * point. It reads the Setup TV values for font, colors and background, then chooses between sprite
 * fonts and a plain font, and recomputes the layout through showChordsWin. The layout keeps the
 * lyrics height a whole number of text rows and splits those rows between an upper and a lower
 * fade panel. The fade methods step alpha by 40 with Thread.Sleep between steps, so they block the
 * calling thread. Sprite fonts are cached in idSpriteFont one family row at a time.
 */
using System;
using System.Threading;
using System.IO;
using System.Drawing;
using GUI;

namespace Rennoro
{
    class TVOutView : GUIView
    {
        /// <summary>
        /// Inset in pixels between the background panel and the karaoke area on every side. 40 - 30
        /// and 25 - 15 are both 10, 643 + 2 × 10 = 663 and 530 + 2 × 10 = 550. showChords also adds
        /// it to the height budget, and it is the alpha floor at which the fade-in loops stop
        /// stepping.
        /// </summary>
        private const int tvKaraokeBorder = 10;
        /// <summary>
        /// Column count of idSpriteFont, matching the eight p_sf_col_ indices 0 to 7.
        /// getGLSpriteFont and loadSpriteFont reject any color outside 0..7.
        /// </summary>
        private const int tot_color = 8;
        /// <summary>
        /// Row count of idSpriteFont and the exclusive upper bound for family indices.
        /// loadSpriteFont has branches only for indices 0 to 16, so index 17 passes the range
        /// checks but loads nothing and yields -1.
        /// </summary>
        private const int tot_family = 18;

        private bool counterActive = false;
        /// <summary>
        /// Chooses which half panel the half fades animate: true picks panelFadeUp and false picks
        /// panelFadeDown. Only fadeKaraokeOutHalf and fadeKaraokeInHalf write it, and fadeOutHalf
        /// and fadeInHalf read it. A half fade therefore acts on the half chosen by the most recent
        /// of those two setters.
        /// </summary>
        private bool up = true;
        /// <summary>
        /// Passed as the last argument to every component init, to createNewFontSprite and to
        /// createNewCdgView, so every element and sprite font of this view is created with the same
        /// display value.
        /// </summary>
        private byte display = 1;
        private int tickFine;
        private int tickInizio;
        /// <summary>
        /// With 0, showChords uses a 79-pixel chord strip; any positive value gives a 217-pixel
        /// strip. The value is also passed to chordsTV.setCellType, and it takes effect at the next
        /// showChordsWin.
        /// </summary>
        private int chordsType = 0;
        /// <summary>
        /// Height in pixels of one karaoke row and the unit for all layout arithmetic in showChords
        /// and hideChords. It starts at 87 for initializeComponents, and setupKaraokeTv replaces it
        /// with the font size times 1.2, truncated. It must stay at least 1 because it is an
        /// integer divisor: zero would throw DivideByZeroException.
        /// </summary>
        private int cellHeight = 87;

        private Thread tvIn, tv;

        /// <summary>
        /// Karaoke area geometry: width 643 and a full height budget of 530 at position (40, 25).
        /// The height actually applied is this budget rounded down to whole rows plus one pixel.
        /// </summary>
        private int wKar = 643;
        private int hKar = 530;
        private int xKar = 40;
        private int yKar = 25;

        // idFamVal, idColVal, GLFontId
        private int[,] idSpriteFont;
 
        // Sprite - Font numbers
        private int p_sf_col_white = 0;
        private int p_sf_col_red = 1;
        private int p_sf_col_violet = 2;
        private int p_sf_col_yellow = 3;
        private int p_sf_col_green = 4;
        private int p_sf_col_cyano = 5;
        private int p_sf_col_blue = 6;
        private int p_sf_col_black = 7;

        /// <summary>
        /// Row indices 0 to 16 of idSpriteFont, one per sprite-font family. loadSpriteFont compares
        /// the requested family against these in turn, and the p_sf_col_ fields above give the
        /// column indices 0 to 7 in the same way.
        /// </summary>
        private int p_sf_fam_Trebuchet = 0;
        private int p_sf_fam_Coolvetica = 1;
        private int p_sf_fam_Obelix = 2;
        private int p_sf_fam_Times = 3;
        private int p_sf_fam_Days = 4;
        private int p_sf_fam_Rounds = 5; 
        private int p_sf_fam_Script1 = 6;
        private int p_sf_fam_Senta = 7;
        private int p_sf_fam_Gramoph = 8;
        private int p_sf_fam_Scara = 9;
        private int p_sf_fam_Boris = 10;
        private int p_sf_fam_Unicorn = 11;
        private int p_sf_fam_OldPress = 12;
        private int p_sf_fam_EastMarket = 13;
        private int p_sf_fam_ThickDeco = 14;
        private int p_sf_fam_Propaganda = 15;
        private int p_sf_fam_MrSinatra = 16;

        /// <summary>
        /// These seven components are created once in initializeComponents and then reused.
        /// setupKaraokeTv, showChords and hideChords only resize, recolor or reload them.
        /// </summary>
        public GUIPanel backgroundTV;
        public GUIKaraoke karaokeTV;
        public GUIChords chordsTV;
        public GUICdg cdgTV;
        public GUIPanel panelFade;
        public GUIPanel panelFadeUp;
        public GUIPanel panelFadeDown;

        /// <summary>
        /// Chord strip rectangle. initializeComponents fixes wChord at 663 and xChord at 30,
        /// matching the background. showChords recomputes hChord and yChord so the strip's bottom
        /// edge stays at 565, the background's bottom (15 + 550).
        /// </summary>
        private int wChord;
        private int hChord;
        private int yChord;
        private int xChord;


        /// <summary>
        /// Builds every component first, then allocates the sprite-font cache with every slot set
        /// to -1, meaning not yet loaded. initializeComponents does not read idSpriteFont, so the
        /// cache can be created after it.
        /// </summary>
        public TVOutView(GUIController gCtrl) : base(gCtrl)
        {
            initializeComponents();
           
            // The literal 8 equals tot_color, which the filling loop below uses as its bound.
            idSpriteFont = new int[tot_family, 8];

            // Inizializzo la matrice delle GL_font a -1
            for(int f = 0; f < tot_family; f++)
                for (int c = 0; c < tot_color; c++)
                    idSpriteFont[f,c] = -1;            
        }

        /// <summary>
        /// Shows and draws the background, then the karaoke view, then the full-area fade panel,
        /// bottom layer first. The chords strip, the CDG view and the half-fade panels keep
        /// whatever visibility they already had.
        /// </summary>
        protected override void showComponents()
        {
            backgroundTV.setVisible(true);
            backgroundTV.draw();

            karaokeTV.setVisible(true);
            karaokeTV.draw();

            panelFade.setVisible(true);
            panelFade.draw();
        }

        /// <summary>
        /// Counterpart of showComponents that hides the same three components in the same order.
        /// The chords strip, the CDG view and the half panels are left as they are.
        /// </summary>
        protected override void hideComponents()
        {
            backgroundTV.setVisible(false);
            backgroundTV.draw();

            karaokeTV.setVisible(false);
            karaokeTV.draw();

            panelFade.setVisible(false);
            panelFade.draw();
        }

        /// <summary>
        /// Applies the current Setup TV values to the karaoke view and background. The order
        /// matters. cellHeight is updated before showChordsWin recomputes the layout from it. The
        /// background is loaded before setupSpriteFont, which uses the same image-file test to
        /// decide between sprite fonts and a plain font.
        /// </summary>
        public void setupKaraokeTv()
        {
            // The size is looked up by font index and size index together, so the same size index
            // can give a different pixel size for each font.
            int fontSize = (int) SetupVideo.tvSizeList[(int)Setup.tvFont, (int)Setup.tvSize];

            karaokeTV.setHorizAlign(SetupVideo.alignListVal[(int) Setup.tvAlign]);
            // Row height is 1.2 times the font size, truncated; a 40-pixel font gives 48. The
            // layout in showChords and hideChords divides by this value.
            cellHeight = (int)(((float)fontSize) * 1.2f);
            karaokeTV.setCellLength(cellHeight);

            uint txtCol = SetupVideo.colorList[(int) Setup.tvTxtCol];
            uint karCol = SetupVideo.colorList[(int) Setup.tvKarCol];
            // The background color comes from a separate list, colorListBack, with its own index.
            // It is applied only when no background image file exists.
            uint backCol = SetupVideo.colorListBack[(int) Setup.tvBkgCol];
            karaokeTV.setTextColor(txtCol);
            karaokeTV.setTextColorHighlight(karCol);

            String pathTVImg = Setup.tvBkgImage;

            // backgroundTV is drawn, and the thread pauses 50 ms, before its image or color is
            // replaced below.
            backgroundTV.draw();
            Thread.Sleep(50);

            // When the image exists, both panelFade and backgroundTV load it, so a fully opaque
            // panelFade shows the same picture as the background rather than a flat color.
            // Otherwise both get backCol. File.Exists returns false for a null or empty path,
            // which also leads to the color branch.
            if (File.Exists(pathTVImg))
            {
                panelFade.reloadImageFromFile(pathTVImg);
                backgroundTV.reloadImageFromFile(pathTVImg);
            }
            else
            {
                panelFade.setBackgroundColor(backCol);
                backgroundTV.setBackgroundColor(backCol);
            }

            panelFade.draw();

            // Runs after the background is set up. It uses sprite fonts only when the image file
            // exists, and otherwise a font built from the font list at fontSize.
            setupSpriteFont();

            // Fade mode is on only when tvKaraokeMode is exactly 1; any other value turns it off.
            // The second argument is always false here.
            karaokeTV.setFadeMode(Setup.tvKaraokeMode == 1, false);

            // Recomputes the karaoke height and the half-panel split from the new cellHeight, so a
            // font-size change also changes how many rows fit.
            showChordsWin();
        }

        /// <summary>
        /// Only stores the type. The strip height and cell type change at the next showChordsWin.
        /// </summary>
        public void setChordsType(int type)
        {
            chordsType = type;
        }

        /// <summary>
        /// The chord strip is shown only when Setup.tvChords is nonzero, Program.chords is not null
        /// and isLoaded returns true. Every other case hides it, so a null Program.chords hides the
        /// strip instead of throwing.
        /// </summary>
        public void showChordsWin()
        {
            bool canShowChordsWin = false;
            if (Setup.tvChords != 0)
            {
                if (Program.chords != null)
                    canShowChordsWin = Program.chords.isLoaded();
            }

            if (canShowChordsWin)
                showChords();
            else
                hideChords();
        }

        /// <summary>
        /// Blocking fade to opaque. Alpha goes 0, 40, 80, up to 240 with a 100 ms pause after each
        /// of the seven steps (about 700 ms), then lands on exactly 255. The loop's largest value,
        /// 240, fits in a byte, so the cast cannot wrap.
        /// </summary>
        public void fadeOut()
        {
            DebugPrint.WriteLine("START fade out TV");

            int fadeScore;

            for (fadeScore = 0; fadeScore < 255; fadeScore += 40)
            {
                panelFade.setAlpha((byte)fadeScore);
                panelFade.draw();
                Thread.Sleep(100);
            }

            fadeScore = 255;
            panelFade.setAlpha((byte)fadeScore);
            panelFade.draw();

            DebugPrint.WriteLine("FINISH fade out TV");
        }

        /// <summary>
        /// Blocking fade back to transparent. Alpha goes 255, 215, 175, 135, 95, 55, 15; the next
        /// value, -25, fails the test against 10. That gives seven 100 ms steps and then a final 0.
        /// Each step force-redraws the background, the karaoke view and the fade panel, bottom to
        /// top.
        /// </summary>
        public void fadeIn()
        {
            DebugPrint.WriteLine("START fade in TV");

            int fadeScore;

            for (fadeScore = 255; fadeScore > tvKaraokeBorder; fadeScore -= 40)
            {
                panelFade.setAlpha((byte)((fadeScore > 255) ? 255 : fadeScore));
                backgroundTV.forceDraw();
                karaokeTV.forceDraw();
                panelFade.forceDraw();
                Thread.Sleep(100);
            }
            panelFade.setAlpha(0);
            backgroundTV.forceDraw();
            karaokeTV.forceDraw();
            panelFade.forceDraw();

            DebugPrint.WriteLine("FINISH fade in TV");
        }

        /// <summary>
        /// Same alpha schedule as fadeOut, but applied to one half panel with 50 ms steps, about
        /// 350 ms in total. The half comes from the up field as last set by fadeKaraokeOutHalf or
        /// fadeKaraokeInHalf. The panel's visibility is not changed here.
        /// </summary>
        public void fadeOutHalf()
        {
            GUIPanel panel;
            if(up)
                panel = panelFadeUp;
            else
                panel = panelFadeDown;
            
            DebugPrint.WriteLine("START fade out half TV");

            int fadeScore;

            for (fadeScore = 0; fadeScore < 255; fadeScore += 40)
            {
                panel.setAlpha((byte)fadeScore);
                panel.draw();
                Thread.Sleep(50);
            }

            fadeScore = 255;
            panel.setAlpha((byte)fadeScore);
            panel.draw();

            DebugPrint.WriteLine("FINISH fade out TV");
        }

        /// <summary>
        /// Half-panel counterpart of fadeIn. After an initial 50 ms pause, alpha steps down from
        /// 255 to 15 in seven 50 ms steps and then to 0. Each step redraws the background, the
        /// karaoke view and the chosen panel.
        /// </summary>
        public void fadeInHalf()
        {
            Thread.Sleep(50);

            GUIPanel panel;
            if (up)
                panel = panelFadeUp;
            else
                panel = panelFadeDown;            

            DebugPrint.WriteLine("START fade in half TV");
          
            for (int fadeScore = 255; fadeScore > tvKaraokeBorder; fadeScore -= 40)
            {
                panel.setAlpha((byte)((fadeScore > 255) ? 255 : fadeScore));
                backgroundTV.forceDraw();
                karaokeTV.forceDraw();
                panel.forceDraw();

                Thread.Sleep(50);
            }
            panel.setAlpha(0);
            backgroundTV.forceDraw();
            karaokeTV.forceDraw();
            panel.forceDraw();

            DebugPrint.WriteLine("FINISH fade in half TV");
        }

        // up = alto, !up = basso
        public void fadeKaraokeOutHalf(bool upTr)
        {
            // Stores the choice for the following fadeOutHalf or fadeInHalf calls, then shows the
            // chosen panel at whatever alpha it currently has. Only fadeOutHalf and fadeInHalf
            // animate the alpha.
            up = upTr;
            GUIPanel panel;
            if (up)
                panel = panelFadeUp;
            else
                panel = panelFadeDown;
            panel.setVisible(true);
            panel.draw();
        }

        // up = alto, !up = basso
        public void fadeKaraokeInHalf(bool upTr)
        {
            // Also updates up, so a later half fade acts on the panel hidden here. Hiding does not
            // reset the panel's alpha.
            up = upTr;
            GUIPanel panel;
            if (up)
                panel = panelFadeUp;
            else
                panel = panelFadeDown;
            panel.setVisible(false);
            panel.draw();
        }

        public void waitFade()
        {
        }

        public void rewriteKaraokeView()
        {
            karaokeTV.onlyClear();
            karaokeTV.scrollToTarget();
        }

        private void showChords()
        {
            // Strip height is 79 for type 0 and 217 otherwise. Negative types also get 79, because
            // the test is strictly greater than zero.
            hChord = 79;
            if (chordsType > 0)
                hChord = 217;
            // The karaoke area gets the height budget left above the strip plus the 10-pixel
            // border. With a 79-pixel strip that is 530 - 79 + 10 = 461.
            int maxChordH = hKar - hChord + tvKaraokeBorder;
            // Rounds down to whole rows and adds one pixel. With cellHeight 48, 461 / 48 = 9 rows,
            // so the height is 9 × 48 + 1 = 433.
            int tempH = (maxChordH / cellHeight) * cellHeight + 1;
            // Splits the rows between the halves, giving the upper half the extra row when the
            // count is odd. When cellHeight is above 1, tempH / cellHeight gives back the row
            // count, because the added pixel never completes a row. In the example, 433 / 48 = 9:
            // the upper half gets 4 + 1 = 5 rows (240 px) and the lower half 4 rows (192 px). With
            // cellHeight 1, the extra pixel counts as one more row.
            int fadeUpH = ((tempH / cellHeight / 2) + (tempH / cellHeight % 2)) * cellHeight;
            int fadeDownH = (tempH / cellHeight / 2) * cellHeight;

            karaokeTV.setSize(wKar, tempH);
            karaokeTV.draw();

            // The upper panel starts at the background's top, so its height is stretched by the
            // gap between the background and karaoke tops. With the default positions that gap is
            // 25 - 15 = 10, giving 240 + 10 = 250 in the example. Both panels span the
            // background's full width.
            panelFadeUp.setSize(backgroundTV.getCurW(), fadeUpH + (karaokeTV.getPosY() - backgroundTV.getPosY()));
            panelFadeUp.setPos(backgroundTV.getPosX(), backgroundTV.getPosY());
            panelFadeDown.setSize(backgroundTV.getCurW(), fadeDownH);
            // The lower panel starts where the upper one ends, at 15 + 250 = 265 in the example.
            // Its offset is set to the same 250, which is its distance from the background's top.
            panelFadeDown.setPos(backgroundTV.getPosX(), panelFadeUp.getPosY() + panelFadeUp.getCurH());
            panelFadeDown.setOffset(0, panelFadeUp.getCurH());

            panelFadeUp.draw();
            panelFadeDown.draw();

            // Keeps the strip's bottom at 565, the background's bottom edge (15 + 550). This gives
            // y = 486 for a 79-pixel strip and 348 for a 217-pixel strip.
            yChord = (550 + 15) - (hChord);
            chordsTV.setPos(xChord, yChord);
            chordsTV.setSize(wChord, hChord);
            chordsTV.setCellType(chordsType);
            chordsTV.setVisible(true);
            chordsTV.draw();
        }

        /// <summary>
        /// Layout without the chord strip. It uses the same row rounding and half split as
        /// showChords, but from the full 530-pixel budget with no border added. With cellHeight 87:
        /// 6 rows, height 523, upper 3 rows (261 px), lower 3 rows (261 px). With cellHeight 48: 11
        /// rows, height 529, upper 6 rows (288 px), lower 5 rows (240 px).
        /// </summary>
        private void hideChords()
        {
            int tempH = (hKar / cellHeight) * cellHeight + 1;
            karaokeTV.setSize(wKar, tempH);
            karaokeTV.draw();

            int fadeUpH = ((tempH / cellHeight / 2) + (tempH / cellHeight % 2)) * cellHeight;
            int fadeDownH = (tempH / cellHeight / 2) * cellHeight;

            panelFadeUp.setSize(backgroundTV.getCurW(), fadeUpH + (karaokeTV.getPosY() - backgroundTV.getPosY()));
            panelFadeUp.setPos(backgroundTV.getPosX(), backgroundTV.getPosY());
            panelFadeDown.setSize(backgroundTV.getCurW(), fadeDownH);
            panelFadeDown.setPos(backgroundTV.getPosX(), panelFadeUp.getPosY() + panelFadeUp.getCurH());
            panelFadeDown.setOffset(0, panelFadeUp.getCurH());

            panelFadeUp.draw();
            panelFadeDown.draw();

            // The strip is hidden and redrawn; its size and cell type are kept for the next
            // showChords.
            chordsTV.setVisible(false);
            chordsTV.draw();
        }

        // Returns the Sprite Font
        public GL_Font getGLSpriteFont(int font, int color, int size)
        {
            // Out-of-range family or color indices return null without touching the cache. A
            // cached id is used directly. A slot that is still negative triggers loadSpriteFont,
            // which fills the whole family row, so later requests for other colors of that family
            // hit the cache.
            if (font >= 0 && font < tot_family && color >= 0 && color < tot_color)
            {
                int fontId = idSpriteFont[font, color];
                if (fontId < 0)
                    fontId = loadSpriteFont(font, color, size);

                // Any negative id gives null. This covers -1 from loadSpriteFont and any negative
                // value it stored. Because that slot stays negative, the next request for it
                // reloads the entire family.
                if(fontId >= 0)
                    return new GL_Font("<<<SPRITE_FONT>>>", fontId);
            }

            return null;
        }

        // Create GLFont for KarTv
        public void setupSpriteFont()
        {
            // Sprite fonts are used only when the background image file exists. Without it, one
            // GL_Font built from the font list entry and its size becomes both the normal and the
            // highlight font. The two colors set in setupKaraokeTv then tell the text apart.
            if (!File.Exists(Setup.tvBkgImage))
            {
                String fontName = SetupVideo.fontList[(int)Setup.tvFont];
                int fontSize = (int)SetupVideo.tvSizeList[(int)Setup.tvFont, (int)Setup.tvSize];
                GL_Font newFont = new GL_Font(fontName, fontSize, false, true);
                karaokeTV.setTextFont(newFont);
                karaokeTV.setTextFontHighlight(newFont);
                return;
            }

            // The text and karaoke color settings index the sprite color columns directly, so they
            // must lie in 0..7; any other value makes the lookup return null.
            GL_Font GLFont = getGLSpriteFont((int)Setup.tvFont, Setup.tvTxtCol, Setup.tvSize);
            GL_Font GLFontKar = getGLSpriteFont((int)Setup.tvFont, Setup.tvKarCol, Setup.tvSize);

            // Fonts are replaced only when both lookups succeed. If either is null, the karaoke
            // view keeps whichever fonts it had before, including a plain font from an earlier
            // call.
            if (GLFont != null && GLFontKar != null)
            {
                karaokeTV.setTextFont(GLFont);
                karaokeTV.setTextFontHighlight(GLFontKar);
            }
        }

        /// <summary>
        /// Each branch creates eight sprite fonts from PNG files under the fonts folder, one per
        /// color. All eight use the family's width and height, their ids go into the family's row,
        /// and the id for the requested color is returned. Loading a family that is already loaded
        /// overwrites its row with whatever the new calls return.
        /// </summary>
        public int loadSpriteFont(int font, int color, int size)
        {
            if (font >= 0 && font < tot_family && color >= 0 && color < tot_color)
            {
                // Families are matched against the p_sf_fam_ fields in order. The branches differ
                // only in their image file names and their width and height pair.
                if (font == p_sf_fam_Trebuchet)
                {
                    int width = 459;
                    int height = 686;
                    idSpriteFont[p_sf_fam_Trebuchet, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Trebuchet_white_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Trebuchet, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Trebuchet_red_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Trebuchet, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Trebuchet_violet_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Trebuchet, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Trebuchet_yellow_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Trebuchet, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Trebuchet_green_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Trebuchet, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Trebuchet_cyano_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Trebuchet, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Trebuchet_blue_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Trebuchet, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Trebuchet_black_45.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Trebuchet, color];
                }
                else if (font == p_sf_fam_Coolvetica)
                {
                    int width = 405;
                    int height = 566;
                    idSpriteFont[p_sf_fam_Coolvetica, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Coolvetica_white_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Coolvetica, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Coolvetica_red_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Coolvetica, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Coolvetica_violet_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Coolvetica, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Coolvetica_yellow_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Coolvetica, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Coolvetica_green_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Coolvetica, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Coolvetica_cyano_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Coolvetica, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Coolvetica_blue_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Coolvetica, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Coolvetica_black_36.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Coolvetica, color];
                }
                else if (font == p_sf_fam_Obelix)
                {
                    int width = 504;
                    int height = 746;
                    idSpriteFont[p_sf_fam_Obelix, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Obelix_white_37.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Obelix, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Obelix_red_37.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Obelix, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Obelix_violet_37.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Obelix, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Obelix_yellow_37.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Obelix, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Obelix_green_37.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Obelix, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Obelix_cyano_37.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Obelix, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Obelix_blue_37.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Obelix, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Obelix_black_37.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Obelix, color];
                }
                else if (font == p_sf_fam_Times)
                {
                    int width = 422;
                    int height = 578;
                    idSpriteFont[p_sf_fam_Times, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Times_white_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Times, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Times_red_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Times, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Times_violet_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Times, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Times_yellow_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Times, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Times_green_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Times, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Times_cyano_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Times, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Times_blue_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Times, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Times_black_38.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Times, color];
                }
                else if (font == p_sf_fam_Days)
                {
                    int width = 418;
                    int height = 446;
                    idSpriteFont[p_sf_fam_Days, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Days_white_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Days, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Days_red_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Days, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Days_violet_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Days, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Days_yellow_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Days, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Days_green_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Days, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Days_cyano_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Days, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Days_blue_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Days, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Days_black_28.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Days, color];
                }
                else if (font == p_sf_fam_Rounds)
                {
                    int width = 477;
                    int height = 590;
                    idSpriteFont[p_sf_fam_Rounds, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Rounds_white_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Rounds, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Rounds_red_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Rounds, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Rounds_violet_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Rounds, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Rounds_yellow_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Rounds, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Rounds_green_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Rounds, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Rounds_cyano_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Rounds, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Rounds_blue_38.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Rounds, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Rounds_black_38.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Rounds, color];
                }
                else if (font == p_sf_fam_Script1)
                {
                    int width = 636;
                    int height = 686;
                    idSpriteFont[p_sf_fam_Script1, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Script1_white_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Script1, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Script1_red_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Script1, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Script1_violet_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Script1, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Script1_yellow_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Script1, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Script1_green_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Script1, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Script1_cyano_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Script1, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Script1_blue_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Script1, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Script1_black_40.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Script1, color];
                }
                else if (font == p_sf_fam_Senta)
                {
                    int width = 380;
                    int height = 530;
                    idSpriteFont[p_sf_fam_Senta, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Senta_white_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Senta, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Senta_red_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Senta, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Senta_violet_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Senta, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Senta_yellow_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Senta, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Senta_green_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Senta, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Senta_cyano_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Senta, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Senta_blue_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Senta, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Senta_black_40.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Senta, color];
                }
                else if (font == p_sf_fam_Gramoph)
                {
                    // The Gramoph family index loads images whose names begin with Gramophone.
                    int width = 535;
                    int height = 782;
                    idSpriteFont[p_sf_fam_Gramoph, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Gramophone_white_44.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Gramoph, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Gramophone_red_44.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Gramoph, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Gramophone_violet_44.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Gramoph, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Gramophone_yellow_44.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Gramoph, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Gramophone_green_44.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Gramoph, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Gramophone_cyano_44.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Gramoph, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Gramophone_blue_44.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Gramoph, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Gramophone_black_44.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Gramoph, color];
                }
                else if (font == p_sf_fam_Scara)
                {
                    int width = 405;
                    int height = 626;
                    idSpriteFont[p_sf_fam_Scara, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Scara_white_43.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Scara, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Scara_red_43.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Scara, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Scara_violet_43.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Scara, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Scara_yellow_43.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Scara, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Scara_green_43.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Scara, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Scara_cyano_43.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Scara, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Scara_blue_43.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Scara, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Scara_black_43.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Scara, color];
                }
                else if (font == p_sf_fam_Boris)
                {
                    int width = 636;
                    int height = 866;
                    idSpriteFont[p_sf_fam_Boris, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Boris_white_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Boris, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Boris_red_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Boris, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Boris_violet_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Boris, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Boris_yellow_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Boris, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Boris_green_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Boris, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Boris_cyano_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Boris, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Boris_blue_45.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Boris, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Boris_black_45.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Boris, color];
                }
                else if (font == p_sf_fam_Unicorn)
                {
                    int width = 499;
                    int height = 674;
                    idSpriteFont[p_sf_fam_Unicorn, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Unicorn_white_42.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Unicorn, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Unicorn_red_42.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Unicorn, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Unicorn_violet_42.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Unicorn, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Unicorn_yellow_42.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Unicorn, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Unicorn_green_42.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Unicorn, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Unicorn_cyano_42.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Unicorn, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Unicorn_blue_42.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Unicorn, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Unicorn_black_42.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Unicorn, color];
                }
                else if (font == p_sf_fam_OldPress)
                {
                    int width = 344;
                    int height = 446;
                    // The OldPress family index loads images whose names begin with OldLetter.
                    idSpriteFont[p_sf_fam_OldPress, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\OldLetter_white_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_OldPress, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\OldLetter_red_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_OldPress, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\OldLetter_violet_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_OldPress, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\OldLetter_yellow_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_OldPress, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\OldLetter_green_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_OldPress, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\OldLetter_cyano_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_OldPress, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\OldLetter_blue_28.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_OldPress, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\OldLetter_black_28.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_OldPress, color];
                }

                else if (font == p_sf_fam_EastMarket)
                {
                    int width = 422;
                    int height = 590;
                    // The EastMarket family index loads images whose names begin with Eastmarket,
                    // lower-case m.
                    idSpriteFont[p_sf_fam_EastMarket, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Eastmarket_white_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_EastMarket, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Eastmarket_red_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_EastMarket, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Eastmarket_violet_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_EastMarket, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Eastmarket_yellow_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_EastMarket, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Eastmarket_green_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_EastMarket, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Eastmarket_cyano_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_EastMarket, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Eastmarket_blue_36.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_EastMarket, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Eastmarket_black_36.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_EastMarket, color];
                }
                else if (font == p_sf_fam_ThickDeco)
                {
                    int width = 544;
                    int height = 734;
                    // The ThickDeco family index loads images whose names begin with Thick.
                    idSpriteFont[p_sf_fam_ThickDeco, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Thick_white_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_ThickDeco, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Thick_red_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_ThickDeco, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Thick_violet_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_ThickDeco, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Thick_yellow_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_ThickDeco, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Thick_green_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_ThickDeco, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Thick_cyano_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_ThickDeco, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Thick_blue_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_ThickDeco, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Thick_black_40.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_ThickDeco, color];
                }
                else if (font == p_sf_fam_Propaganda)
                {
                    int width = 575;
                    int height = 782;
                    idSpriteFont[p_sf_fam_Propaganda, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\Propaganda_white_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Propaganda, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\Propaganda_red_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Propaganda, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\Propaganda_violet_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Propaganda, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\Propaganda_yellow_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Propaganda, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\Propaganda_green_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Propaganda, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\Propaganda_cyano_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Propaganda, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\Propaganda_blue_40.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_Propaganda, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\Propaganda_black_40.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_Propaganda, color];
                }
                else if (font == p_sf_fam_MrSinatra)
                {
                    int width = 422;
                    int height = 734;
                    idSpriteFont[p_sf_fam_MrSinatra, p_sf_col_white] = gui.graphic.createNewFontSprite("fonts\\MrSinatra_white_47.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_MrSinatra, p_sf_col_red] = gui.graphic.createNewFontSprite("fonts\\MrSinatra_red_47.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_MrSinatra, p_sf_col_violet] = gui.graphic.createNewFontSprite("fonts\\MrSinatra_violet_47.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_MrSinatra, p_sf_col_yellow] = gui.graphic.createNewFontSprite("fonts\\MrSinatra_yellow_47.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_MrSinatra, p_sf_col_green] = gui.graphic.createNewFontSprite("fonts\\MrSinatra_green_47.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_MrSinatra, p_sf_col_cyano] = gui.graphic.createNewFontSprite("fonts\\MrSinatra_cyano_47.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_MrSinatra, p_sf_col_blue] = gui.graphic.createNewFontSprite("fonts\\MrSinatra_blue_47.png", width, height, 1, 1, true, display);
                    idSpriteFont[p_sf_fam_MrSinatra, p_sf_col_black] = gui.graphic.createNewFontSprite("fonts\\MrSinatra_black_47.png", width, height, 1, 1, true, display);
                    return idSpriteFont[p_sf_fam_MrSinatra, color];
                }
            }

            // Reached for out-of-range indices and for the in-range family index 17, which has no
            // branch; the cache is left unchanged.
            return -1;
        }


        /// <summary>
        /// Creates, configures and draws every component once, at fixed positions inside the 663 ×
        /// 550 background at (30, 15). Fonts, colors and row sizes set here are defaults that
        /// setupKaraokeTv later replaces.
        /// </summary>
        protected override void initializeComponents()
        {
            backgroundTV = new GUIPanel(gui);
            // The background spans the whole TV area. The karaoke, chords, CDG and fade elements
            // are all placed relative to its (30, 15) origin and its 663 × 550 size.
            backgroundTV.init(0u, 30, 15, 0, 663, 550, display);
            backgroundTV.draw();
            
            int maxKarH = hKar;
            // Same row rounding as hideChords with the starting cellHeight of 87: 530 / 87 = 6
            // rows, so tempH is 6 × 87 + 1 = 523.
            int tempH = (maxKarH / cellHeight) * cellHeight + 1;

            karaokeTV = new GUIKaraoke(gui);
            karaokeTV.setBorderSize(0,0,0,0);
            // The karaoke view is created at the full 530 height and then shrunk to the rounded
            // 523 by setSize below.
            karaokeTV.init(0xFF000000, xKar, yKar, 1, wKar, hKar, display);
            karaokeTV.setHorizAlign(6);
            // A default 48-size font used until setupSpriteFont installs the configured one.
            karaokeTV.setTextFont(new GL_Font("Comic Sans MS", 48, false, true));
            karaokeTV.setSize(wKar, tempH);
            // Cell length here is 87 × 1.2 = 104.4, truncated to 104. setupKaraokeTv instead
            // passes cellHeight itself, after setting cellHeight to font size × 1.2.
            karaokeTV.setCellLength((int) (((float) cellHeight) * 1.2f));
            karaokeTV.setTextColor(0x00FFFFFF);
            karaokeTV.setBackColorHighlight(0u);
            karaokeTV.setTextColorHighlight(0x00FF0000); 
            karaokeTV.setOverlays(backgroundTV);
            karaokeTV.setKarScrollTime(250);
            karaokeTV.setNumRowsFromTop(1);
            karaokeTV.setNumRowsFromBottom(1);
            karaokeTV.draw();

            // The chord cells share two panels obtained from Program. The text cell gets only the
            // text panel, while the piano and guitar cells get both panels.
            GUIPanel chordSpot = Program.getChordSpotPict();
            GUIPanel chordText = Program.getChordTextPanel();

            // Array order is text, piano, guitar. chordsType is later passed to setCellType, and 0
            // is the cell type set here at start.
            GUIListCellChords[] cellChords = new GUIListCellChords[3];
            cellChords[0] = new ListCellChordsText(gui, chordText);
            cellChords[1] = new ListCellChordsPiano(gui, chordSpot, chordText);
            cellChords[2] = new ListCellChordsGuitar(gui, chordSpot, chordText);

            uint chordCol = 0x00D9DADC;
            // The strip spans the background width, so each of its three cells is 663 / 3 = 221
            // pixels long. The starting height of 217 gives y = 565 - 217 = 348, aligning the
            // strip's bottom with the background's.
            wChord = 663;
            hChord = 217;
            yChord = (550 + 15) - (hChord);
            xChord = 30;

            chordsTV = new GUIChords(gui, cellChords);
            chordsTV.setBorderSize(0, 0, 0, 0);
            chordsTV.setCellLength((int)(wChord / 3));
            chordsTV.init(chordCol, xChord, yChord, 1, wChord, hChord, display);
            // Created hidden; showChordsWin decides later whether it appears.
            chordsTV.setVisible(false);
            chordsTV.draw();
            chordsTV.setCellType(0);

            // The CDG view is zoomed 2× and centered in the background: x = 30 + (663 - 2w) / 2
            // and y = 15 + (550 - 2h) / 2. For a 300 × 216 view that gives x = 30 + 31 = 61 and y
            // = 15 + 59 = 74, with integer division truncating the odd half.
            int newCdgScale = 2;
            cdgTV = Program.cdgReader.createNewCdgView(display, 0);
            int newCdgX = 30 + (663 - (cdgTV.getCurW() * newCdgScale)) / 2;
            int newCdgY = 15 + (550 - (cdgTV.getCurH() * newCdgScale)) / 2;
            cdgTV.setPos(newCdgX, newCdgY);
            // The zoom is passed as the scale times 1000 on both axes, so 2 becomes 2000.
            int newCdgScaleThousand = newCdgScale * 1000;
            cdgTV.setZoom(newCdgScaleThousand, newCdgScaleThousand);

            panelFade = new GUIPanel(gui);
            // Full-area overlay that starts fully transparent. fadeOut raises its alpha to 255 to
            // cover the karaoke view, and fadeIn lowers it back to 0. setupKaraokeTv later gives
            // it the background image or color.
            panelFade.init(0x00FF0000, 30, 15, 2, 663, 550, display);
            panelFade.useAlphaChannel();
            panelFade.setAlpha(0);
            panelFade.setOverlays(karaokeTV);
            panelFade.draw();

            panelFadeUp = new GUIPanel(gui);
            // The half panels start from backgroundTV at (30, 15) with alpha 0. Their split sizes
            // and positions come only from showChords or hideChords, which showChordsWin calls.
            panelFadeUp.init(backgroundTV, 30, 15, 2, display);
            panelFadeUp.useAlphaChannel();
            panelFadeUp.setAlpha(0);
            panelFadeUp.draw();

            panelFadeDown = new GUIPanel(gui);
            panelFadeDown.init(backgroundTV, 30, 15, 2, display);
            panelFadeDown.useAlphaChannel();
            panelFadeDown.setAlpha(0);
            panelFadeDown.draw();
        }
    }
}
