/*
 * Drives a separate graphics process through one named shared-memory mapping split into five fixed
 * regions: an invoke queue for blocking calls, a sprite table, a text/rect request area, an event
 * queue and a CDG area. init must run first: it starts the process if none with the expected
 * executable name is running, maps and wraps every region, then clears everything through the
 * invoke queue. Sprite creation, text measuring, reloads and video calls wait for a reply through
 * invokeFuctionByMMF. Sprite setters and getters touch the shared sprite records directly, and
 * drawing calls only queue requests after reordering ARGB colors. deinit kills the process, unmaps
 * views and closes the mapping handle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rennoro;

namespace GUI
{
    class GraphicLib
    {
        /// <summary>
        /// Used both to find a running instance in compareProcEntry and, joined to
        /// pathApplicationFolder, as the executable that init launches.
        /// </summary>
        const String processName = "GuiProc.exe";
        /// <summary>
        /// Combined with processName by Path.Combine, giving \SDMemory\system\GuiProc\GuiProc.exe
        /// as the launch path.
        /// </summary>
        const String pathApplicationFolder = "\\SDMemory\\system\\GuiProc";

        #region public const

        /// <summary>
        /// getEvent fills these four fields from four ints read in the order type, sprtId, p1, p2;
        /// setEvent writes the same order plus a trailing zero int.
        /// </summary>
        public struct EVENT_INFO
        {
            public int type;
            public int sprtId;
            public int p1;
            public int p2;
        };
        public const int EV_MOUSE_DW = 1000;
        public const int EV_KEY_DW = 1003;
        public const int EV_MOUSE_DCLICK = 1004;

        /// <summary>
        /// Consumed by getTextPosByAlign; any other value makes it return 0.
        /// </summary>
        public const int TEXT_ALIGN_LEFT = 0x00000000;
        public const int TEXT_ALIGN_RIGHT = 0x00000002;
        public const int TEXT_ALIGN_CENTER = 0x00000006;

        public const int SPRITE_FLAG_REALTIME = 0x0001;

        /// <summary>
        /// Also used in colorARGBtoCOLORREF as the mask that isolates the alpha byte.
        /// </summary>
        public const uint TRANSPARENT_COLOR = 0xff000000;
        public const String SPRITE_FONT_ID_STRING = "<<<SPRITE_FONT>>>";

        public const int ANIM_NO_OP = 0x7FFFFFFF;

        #endregion

        #region MMF_DATA

        private const String MapName = "GUI_MMF";

        /// <summary>
        /// The five region sizes add up to MapSize: 1096 + 112004 + 47216 + 2016 + 21616 = 183948.
        /// The invoke size equals the InvokeMMF layout: a 16-byte header plus 10 slots of 108
        /// bytes.
        /// </summary>
        private const int InvokeMapSize = 1096;
        private const int SpriteMapSize = 112004;
        private const int TextRectMapSize = 47216;
        private const int EventsMapSize = 2016;
        private const int CdgMapSize = 21616;
        private const int MapSize = 183948;
        
        /// <summary>
        /// Regions follow each other with no gaps: sprites start at 1096, text/rect at 113100,
        /// events at 160316 and CDG at 162332, ending exactly at 183948. Changing any size shifts
        /// every later offset, and the graphics process must use the same layout.
        /// </summary>
        private const int InvokeMapOffset = 0;
        private const int SpriteMapOffset = InvokeMapSize;
        private const int TextRectMapOffset = SpriteMapOffset + SpriteMapSize;
        private const int EventsMapOffset = TextRectMapOffset + TextRectMapSize;
        private const int CdgMapOffset = EventsMapOffset + EventsMapSize;

        #endregion

        /// <summary>
        /// Handle from CreateFileMapping in init; deinit closes it only after unmapping the views.
        /// </summary>
        private IntPtr hFileMapping;
        // Riferimenti alla memoria condivisa
        private InvokeMMF invokeMMF;
        private SpritesMMF spritesMMF;
        private TextRectMMF textRectMMF;
        private EventsMMF eventsMMF;
        private CdgMMF cdgMMF;
        /******************** METODI STATICI *************************/

        //compone il colore date le sue componenti separate
        //il colore finale ha formato 0xAARRGGBB
        public static uint RGB(int r, int g, int b) {
            // The top byte is left 0, so RGB(255, 0, 0) gives 0x00FF0000.
            return RGB(r, g, b, 0x00);
        }
        //considera anche il extra byte nelle operazioni
        public static uint RGB(int r, int g, int b, int a) {
            // Each component is masked to its low 8 bits before shifting, so 300 becomes 44
            // instead of spilling into the next byte; RGB(0x12, 0x34, 0x56, 0x80) gives
            // 0x80123456.
            uint c = (uint)(a & 0xff) << 24;
            c |= (uint)(r & 0xff) << 16;
            c |= (uint)(g & 0xff) << 8;
            c |= (uint)(b & 0xff) << 0;


            return c;
        }
        /* in base alla variabile di allineamento  del testo, 
         * ritorna l'offset del testo dal bordo sinistro  
         */
        public static int getTextPosByAlign(int gl_txt_align, int w, int offset) {

            /* posizione relativa all'allineamento*/
            int pFontDraw = 0;
            // With w = 100 and offset = 20: left gives 20, center gives 20 + (100 - 20) / 2 = 60,
            // right gives 100 - 20 = 80. The center case computes in double and truncates toward
            // zero when cast back.
            switch (gl_txt_align) {
                case TEXT_ALIGN_LEFT:
                    pFontDraw = (int)(offset);
                    break;
                case TEXT_ALIGN_CENTER:
                    /* w/2 - offset/2 */
                    pFontDraw = (int)(offset + ((double)w - (double)offset) / 2.0);
                    break;
                case TEXT_ALIGN_RIGHT:
                    pFontDraw = (int)(w - offset);
                    break;
                default:
                    pFontDraw = 0;
                    break;
            }
            return pFontDraw;
        }

        



        /// <summary>
        /// Predicate for List.Find; lower-casing both sides makes the executable-name match
        /// case-insensitive.
        /// </summary>
        private bool compareProcEntry(ToolHelpApi.ProcEntry target) {
            String str = GUI.GraphicLib.processName.ToLower();

            return target.ExeName.ToLower().Equals(str);
        }

        //Avvia il processo grafico se non è stato già fatto e configura la memoria condivisa
        public bool init() {

            List<ToolHelpApi.ProcEntry> procList = new List<ToolHelpApi.ProcEntry>();
            ToolHelpApi.ProcessEnumerator.Enumerate(ref procList);

            // Find returns null when no entry matches, which is what triggers the launch.
            ToolHelpApi.ProcEntry proc = procList.Find(compareProcEntry);
            if (proc == null) {

                // avvia processo grafico
                String url = Path.Combine(GUI.GraphicLib.pathApplicationFolder, GUI.GraphicLib.processName);
                // Started with empty arguments; the 100 ms sleep is the only wait before the
                // mapping is set up, and nothing checks that the process actually came up.
                System.Diagnostics.Process.Start(url, "");
                // attende che il processo grafico sia in avvio
                System.Threading.Thread.Sleep(100);
            }

            // --- Memory Mapped File -------------
            // Crea il file mapping
            hFileMapping = MMF.CreateFileMapping(
                MMF.INVALID_HANDLE_VALUE, 
                null, 
                4u, // PAGE_READWRITE
                0,
                MapSize,
                GUI.GraphicLib.MapName);
            // The mapping is backed by the paging file and named GUI_MMF, which is how the
            // graphics process reaches the same memory; if the name already exists, the Win32 call
            // returns a handle to that mapping. A zero handle goes to ErrorAndQuit, and the
            // GetLastError value is discarded.
            if (hFileMapping == IntPtr.Zero) {
                MMF.GetLastError();
                Rennoro.Program.ErrorAndQuit("error in mmf init");

            }

            // Finestra di mapping di invoke
            IntPtr map = MMF.MapViewOfFile(
                hFileMapping,
                0xF001Fu, // FILE_MAP_ALL_ACCESS
                0, (uint)InvokeMapOffset,
                (uint)GUI.GraphicLib.InvokeMapSize);
            // Every view uses FILE_MAP_ALL_ACCESS with the region's own offset and size, and a
            // failed map takes the same ErrorAndQuit path as a failed mapping.
            if (map == IntPtr.Zero) {
                MMF.GetLastError();
                Rennoro.Program.ErrorAndQuit("error in mmf init");
            }
            // The wrappers keep the view pointer as their basePtr, which deinit later passes to
            // UnmapViewOfFile.
            invokeMMF = new InvokeMMF(map);
            // Finestra di mapping degli sprite
            IntPtr mapSprite = MMF.MapViewOfFile(
                hFileMapping,
                0xF001Fu, // FILE_MAP_ALL_ACCESS
                0, (uint)SpriteMapOffset,
                (uint)GUI.GraphicLib.SpriteMapSize);
            if (mapSprite == IntPtr.Zero) {
                MMF.GetLastError();
                Rennoro.Program.ErrorAndQuit("error in mmf init");
            }
            spritesMMF = new SpritesMMF(mapSprite);

            // Finestra di mapping di testo e rettangoli
            IntPtr mapText = MMF.MapViewOfFile(
                hFileMapping,
                0xF001Fu, // FILE_MAP_ALL_ACCESS
                0, (uint)TextRectMapOffset,
                (uint)TextRectMapSize);
            if (mapText == IntPtr.Zero) {
                MMF.GetLastError();
                Rennoro.Program.ErrorAndQuit("error in mmf init");
            }
            textRectMMF = new TextRectMMF(mapText);

            // Finestra di mapping di eventi
            IntPtr mapEvents = MMF.MapViewOfFile(
                hFileMapping,
                0xF001Fu, // FILE_MAP_ALL_ACCESS
                0, (uint)EventsMapOffset,
                (uint)EventsMapSize);
            if (mapEvents == IntPtr.Zero) {
                MMF.GetLastError();
                Rennoro.Program.ErrorAndQuit("error in mmf init");
            }
            eventsMMF = new EventsMMF(mapEvents);

            // Finestra di mapping della grafica cdg
            IntPtr mapCdg = MMF.MapViewOfFile(
                hFileMapping,
                0xF001Fu, // FILE_MAP_ALL_ACCESS
                0, (uint)CdgMapOffset,
                (uint)CdgMapSize);
            if (mapCdg == IntPtr.Zero) {
                MMF.GetLastError();
                Rennoro.Program.ErrorAndQuit("error in mmf init");
            }
            cdgMMF = new CdgMMF(mapCdg);



            // Runs last because it goes through invokeMMF, which must already exist. If the
            // graphics process does not answer, pushInvokeRequest throws from here.
            clearAll();

            return true;
        }
        //chiude il processo grafico grafico e la memoria condivisa
        public bool deinit() {
            // Looks the process up by name again, so it kills a running instance even if init did
            // not start it.
            List<ToolHelpApi.ProcEntry> procList = new List<ToolHelpApi.ProcEntry>();
            ToolHelpApi.ProcessEnumerator.Enumerate(ref procList);

            ToolHelpApi.ProcEntry proc = procList.Find(compareProcEntry);
            if (proc != null) {
                ToolHelpApi.ProcessEnumerator.KillProcess(proc.ID);
            }

            // The views are unmapped before CloseHandle releases the mapping handle.
            MMF.UnmapViewOfFile(invokeMMF.basePtr);
            MMF.UnmapViewOfFile(spritesMMF.basePtr);
            MMF.UnmapViewOfFile(textRectMMF.basePtr);
            MMF.UnmapViewOfFile(eventsMMF.basePtr);
            MMF.CloseHandle(hFileMapping);

            return true;
        }
        /*** Metodi di interfaccia con la GUI ***/
        #region Metodi GUI
        // comanda il processo tramite la coda nella memoria condivisa 
        /* in particolare rende visibili tutte le modifiche all'immagine
         * con lo sprite <id>  
         */
        public void commitSprite(uint id) {
            // Unknown ids give a null SpriteInfo and the call does nothing. Setters only write
            // fields; setting refresh is the separate step this method adds.
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                si.refresh = true;
            }
        }
        // attraverso la funzione di estensione del testo carica le dimensioni 
        // nella struttura font   
        public int measureString(String text, GL_Font font) {
            // The payload is text, font family, flag bits and height in that order; the int
            // returned is whatever the graphics process stores as the reply.
            MessageCreator mc = new MessageCreator();

            mc.writeString(text);
            mc.writeString(font.family);
            mc.writeInt(font.getFontFlags());
            mc.writeInt(font.height);
            byte[] invokeData = mc.getByteArray();
            return invokeFuctionByMMF(InvokeInfo.INVOKE_SPRT_TEXT_EXTENT, invokeData);

        }
        // resetta la memoria condivisa e pulisce anche il processo grafico
        public void clearAll() {
            // Four zero bytes are sent as input; only the request type carries meaning.
            byte[] data = new byte[4];
            invokeFuctionByMMF(InvokeInfo.INVOKE_SPRT_CLEAR_ALL, data);
        }
        // crea uno sprite come immagine caricata da file
        public int createNewSpriteWithImage(String filename, int totx, int toty, int frames, int zlevel, bool alphaChannel, byte display) {
            // The field order here must match what the graphics process parses for
            // INVOKE_SPRT_CREATE_IMG. The whole payload has to fit the 100-byte invoke input area,
            // because InvokeInfo.setInputData drops anything beyond it.
            MessageCreator mc = new MessageCreator();
            mc.writeString(filename); // 40byte
            mc.writeInt(totx);// 4byte
            mc.writeInt(toty);// 4byte 
            mc.writeUInt((uint)frames);// 4byte 
            mc.writeInt(zlevel);// 4byte
            mc.writeBool(alphaChannel);// 1byte
            mc.writeByte(display);// 1byte
            byte[] invokeData = mc.getByteArray();

            int id = invokeFuctionByMMF(InvokeInfo.INVOKE_SPRT_CREATE_IMG, invokeData);
            // Only a negative reply takes the error path; pushInvokeRequest presets the result to
            // -1 before posting the request.
            if (id < 0) {
                Rennoro.Program.ErrorAndQuit("Errore nella creazione dello sprite");
            }
            return id;
        }
        // crea uno sprite come virtual e ne associa un altro
        public int createNewSpriteVirtual(uint idRef, int zlevel, bool alphaChannel, byte display) {
            // idRef names an existing sprite that the new virtual sprite is tied to; no size is
            // sent for it.
            MessageCreator mc = new MessageCreator();

            mc.writeUInt((uint)idRef);// 4byte
            mc.writeInt(zlevel);// 4byte
            mc.writeBool(alphaChannel);// 1byte
            mc.writeByte(display);// 1byte
            byte[] invokeData = mc.getByteArray();
            int id = invokeFuctionByMMF(InvokeInfo.INVOKE_SPRT_CREATE_VIRTUAL, invokeData);
            if (id < 0) {
                Rennoro.Program.ErrorAndQuit("Errore nella creazione dello sprite");
            }

            return id;
        }
        // crea uno sprite riempito di un colore
        public int createNewSpriteWithColor(uint backColor, int totx, int toty, int zlevel, byte display) {
            MessageCreator mc = new MessageCreator();
            // The fill color is converted from ARGB to the alpha-plus-COLORREF order before it is
            // written.
            uint val = colorARGBtoCOLORREF(backColor);
            mc.writeUInt(val);// 4byte
            mc.writeInt(totx);// 4byte
            mc.writeInt(toty);// 4byte
            mc.writeInt(zlevel);// 4byte
            mc.writeByte(display);// 1byte
            byte[] invokeData = mc.getByteArray();
            int id = invokeFuctionByMMF(InvokeInfo.INVOKE_SPRT_CREATE_COL, invokeData);
            if (id < 0) {
                Rennoro.Program.ErrorAndQuit("Errore nella creazione dello sprite");
            }

            return id;
        }
        // comanda il processo grafico affinchè ricarichi una determinata immagine
        public bool reloadImageFromFile(uint id, string filename) {
            MessageCreator mc = new MessageCreator();
            mc.writeUInt(id);// 4byte
            mc.writeString(filename); // 40byte
            byte[] invokeData = mc.getByteArray();

            int ret = invokeFuctionByMMF(InvokeInfo.INVOKE_SPRT_RELOAD_IMG, invokeData);

            // Any nonzero reply counts as success. A reply of 0, or a full queue (which makes
            // pushInvokeRequest return 0), reads as false.
            return ret != 0;
        }
        // comanda il video al processo grafico: file e lingua servono solo all'apertura
        public int videoCommand(int functionId, string filename, int lang) {
            MessageCreator mc = new MessageCreator();
            // A null filename is sent as an empty string, so calls other than open can pass null.
            // The same string-plus-int layout is used whatever functionId is.
            mc.writeString(filename == null ? "" : filename);
            mc.writeInt(lang);
            return invokeFuctionByMMF(functionId, mc.getByteArray());
        }
        // crea uno sprite come immagine estratta da una fonte di caratteri f
        public int createNewFontSprite(String filename, int totx, int toty, int frames, int zlevel, bool alphaChannel, byte display) {
            MessageCreator mc = new MessageCreator();
            mc.writeString(filename); // 40byte
            mc.writeInt(totx);// 4byte
            mc.writeInt(toty);// 4byte 
            mc.writeUInt((uint)frames);// 4byte 
            mc.writeInt(zlevel);// 4byte
            mc.writeBool(alphaChannel);// 1byte
            mc.writeByte(display);// 1byte
            byte[] invokeData = mc.getByteArray();

            // Same payload layout as createNewSpriteWithImage; only the request type differs.
            int id = invokeFuctionByMMF(InvokeInfo.INVOKE_CREATE_SPRITE_FONT, invokeData);
            if (id < 0) {
                Rennoro.Program.ErrorAndQuit("Errore nella creazione dello sprite");
            }
            return id;
        }
        // manda una richiesta di invocazione al processo in background
        private int invokeFuctionByMMF(int functionId, byte[] data) {
            // pushInvokeRequest treats this value as a count of 3 ms sleeps, so the wait lasts
            // about 9 seconds before it throws.
            int timeout = 3000;
            return invokeMMF.pushInvokeRequest(functionId, data, timeout);
        }

        #region Metodi di configurazione dello sprite

        public void setSpriteSize(uint id, int width, int height) {
            // Every setter in this region follows this pattern: it writes straight into the shared
            // sprite record and ignores ids with no record.
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                si.width = width;
                si.height = height;
            }
        }
        public void setSpritePos(uint id, int x, int y) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {

                si.x = x;
                si.y = y;
            }
        }
        public void setSpriteOffset(uint id, int offX, int offY) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                si.offsetX = offX;
                si.offsetY = offY;
            }
        }
        public void setSpriteAlpha(uint id, byte alpha) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                si.alpha = alpha;
            }
        }
        public void setSpriteVisible(uint id, bool visible) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                si.visible = visible;
            }
        }

        public void setSpriteFrame(uint id, int frame) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                // Negative frame numbers wrap to large unsigned values through the cast.
                si.curFrame = (uint)frame;
            }
        }
        /* modifica display field dello sprite */
        public void setDisplay(uint id, byte display) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                si.display = display;
            }
        }
        public void setOverlays(uint id, int overlays) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                si.overlays = overlays;
            }
        }
        public void setSpriteZoom(uint id, int zoomX, int zoomY) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                si.zoomX = zoomX;
                si.zoomY = zoomY;
            }
        }

         #endregion

        #region Metodi di ritorno degli attributi sprite
        
        /// <summary>
        /// Every getter returns 0, or false for visibility, when the id has no record, so an
        /// unknown sprite cannot be told apart from one holding zero.
        /// </summary>
        public int getSpriteWidth(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.width;
            }
            return 0;
        }
        public int getSpriteHeight(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.height;
            }
            return 0;
        }
        public int getSpritePosX(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.x;
            }
            return 0;
        }
        public int getSpritePosY(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.y;
            }
            return 0;
        }
        public int getSpriteOffsetX(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.offsetX;
            }
            return 0;
        }
        public int getSpriteOffsetY(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.offsetY;
            }
            return 0;
        }
        public byte getSpriteAlpha(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.alpha;
            }
            return 0;
        }
        public bool getSpriteVisible(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.visible;
            }
            return false;

        }
        public uint getSpriteFrame(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.curFrame;
            }
            return 0;
        }
        public byte getDisplay(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.display;
            }
            return 0;

        }
        public int getSpriteFlags(uint id) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                return si.flags;
            }
            return 0;
        }


        #endregion

        public void setSpriteFlags(uint id, int flags) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                si.flags = flags;
            }

        }
        /* gestione animazioni e anti aliasing */
        public void doSpriteAnimation(
            uint id,
            int duration,
            int x, int y,
            int offx, int offy,
            int w, int h,
            int a) {
               

            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                // The parameters go into the sprite record unchanged; ANIM_NO_OP is the marker
                // value available to callers for a field.
                si.setAnimationParam(duration, x, y, offx, offy, w, h, a);
            }
        }
        /* dilatazione dell'area touch */
        public void extendTouchArea(uint id, int addx, int addy) {
            SpriteInfo si = spritesMMF.getSpriteInfo(id);
            if (si != null) {
                // Stored unchanged in the sprite's extendTouch fields.
                si.extendTouch_x = addx;
                si.extendTouch_y = addy;
            }
        }
        
        /// <summary>
        /// Converts the ARGB color here, so callers always pass ARGB. The request is only queued
        /// and needs no reply.
        /// </summary>
        public void refillRect(uint id, RectParam rectParam) {
            //converto il colore in un formato percepibile da Windows
            rectParam.color = colorARGBtoCOLORREF(rectParam.color);
            textRectMMF.pushRectRequest(id, rectParam);
        }
        
        /* rect holds the two end points (x,y)-(w,h); the graphics process fills rects only,
           so the line goes as a staircase of filled rects, pen pixels thick */
        public void drawLine(uint id, RectParam rect, int pen) {
            int dx = rect.w - rect.x, dy = rect.h - rect.y;
            // Splits the line into up to 16 steps, about one step per pen width along the shorter
            // axis. From (0,0) to (40,10) with pen 2: min(40,10)/2 = 5 steps, the first covering x
            // 0..8, y 0..2. A purely horizontal or vertical line gets n = 1, so a single rect is
            // drawn.
            int n = Math.Max(1, Math.Min(16, Math.Min(Math.Abs(dx), Math.Abs(dy)) / Math.Max(1, pen)));
            for (int i = 0; i < n; i++) {
                // Integer interpolation ties step ends to step starts, and with i + 1 = n the end
                // is exactly (w,h), so no gap or overshoot builds up.
                int x0 = rect.x + dx * i / n, y0 = rect.y + dy * i / n;
                int x1 = rect.x + dx * (i + 1) / n, y1 = rect.y + dy * (i + 1) / n;
                RectParam r = rect;
                r.x = Math.Min(x0, x1);
                r.y = Math.Min(y0, y1);
                // Segments are normalised to a top-left corner plus a positive size, and each side
                // is at least pen wide, so steep or flat steps still show as a stroke.
                r.w = Math.Max(Math.Abs(x1 - x0), pen);
                r.h = Math.Max(Math.Abs(y1 - y0), pen);
                // Each step goes through refillRect, which converts the color to COLORREF order
                // for that request.
                refillRect(id, r);
            }
        }

        /// <summary>
        /// Text and background colors are both converted before queueing; the other text/rect draw
        /// methods do the same for every color they carry.
        /// </summary>
        public void drawText(uint idDest, TextParam textParam) {
            textParam.txtCol = colorARGBtoCOLORREF(textParam.txtCol);
            textParam.bkgCol = colorARGBtoCOLORREF(textParam.bkgCol);
            textRectMMF.pushTextRequest(idDest, textParam);
        }
        public void drawTextRefillRect(uint idDest, TextParam textParam, RectParam rectParam) {
            textParam.txtCol = colorARGBtoCOLORREF(textParam.txtCol);
            textParam.bkgCol = colorARGBtoCOLORREF(textParam.bkgCol);
            rectParam.color = colorARGBtoCOLORREF(rectParam.color);
            textRectMMF.pushTextRectRequest(idDest, textParam, rectParam);
        }
        public void drawTextRefillRect(uint idDest, TextParam textParam, RectParam rectParam, PictParam pictParam) {
            textParam.txtCol = colorARGBtoCOLORREF(textParam.txtCol);
            textParam.bkgCol = colorARGBtoCOLORREF(textParam.bkgCol);
            rectParam.color = colorARGBtoCOLORREF(rectParam.color);
            textRectMMF.pushTextRectRequest(idDest, textParam, rectParam, pictParam);
        }
        public void drawTextPictRect(uint idDest, TextParam textParam, PictParam pictParam) {
            textParam.txtCol = colorARGBtoCOLORREF(textParam.txtCol);
            textParam.bkgCol = colorARGBtoCOLORREF(textParam.bkgCol);
            textRectMMF.pushTextPictRequest(idDest, textParam, pictParam);
        }
        public void drawPictRect(uint idDest, PictParam pictParam) {
            // Picture requests carry no color, so nothing is converted.
            textRectMMF.pushPictRequest(idDest, pictParam);
        }
        public void drawPictRect(uint idDest, RectParam rectParam, PictParam pictParam) {
            rectParam.color = colorARGBtoCOLORREF(rectParam.color);
            textRectMMF.pushPictRequest(idDest, rectParam, pictParam);
        }
        
        public bool getEvent(out EVENT_INFO eInfo) {
            // Fields are zeroed first because an out parameter must be assigned on every path,
            // including the false returns.
            eInfo.type = 0;
            eInfo.sprtId = 0;
            eInfo.p1 = 0;
            eInfo.p2 = 0;
            try {
                byte[] data;
                // popEvent returns false on an empty queue. The four ints must be read in the
                // order the writer of each event laid them out.
                if (eventsMMF.popEvent(out data)) {
                    MessageParser mp = new MessageParser(data);
                    eInfo.type = mp.readInt();// ret
                    eInfo.sprtId = mp.readInt();// ret
                    eInfo.p1 = mp.readInt();// ret
                    eInfo.p2 = mp.readInt();// ret

                    return true;
                }
            }
            catch {
                
            }

            // Reached both for an empty queue and for any exception while reading, which the empty
            // catch swallows.
            return false;
        }
        public bool setEvent(EVENT_INFO eInfo) {
            try {
                MessageCreator mp = new MessageCreator();

                mp.writeInt(eInfo.type);// 4 byte
                mp.writeInt(eInfo.sprtId);// 4 byte
                mp.writeInt(eInfo.p1);// 4 byte
                mp.writeInt(eInfo.p2);// 4 byte
                // A fifth zero int is appended, so pushed events are 20 bytes, while getEvent
                // reads only the first four ints.
                mp.writeInt(0);// 4 byte

                byte[] data = mp.getByteArray();
                eventsMMF.pushEvent(data);

                return true;
            }
            catch {
                
            }
            return false;
        }
        public void drawCdgCommand(uint id, byte instruction, byte[] cdgData) {
            // The instruction and data bytes are queued unchanged, with no color conversion.
            cdgMMF.pushCDGRequest(id, instruction, cdgData);
        }

        #region private
        // riordina il colore cambiando la posizione delle componenti
        //da ARGB (hex) a ABGR (formato COLORREF con alpha)
        private uint colorARGBtoCOLORREF(uint color) {

            // Example: 0x80FF8000 splits into alpha 0x80, r 0xFF, g 0x80, b 0x00 and is rebuilt as
            // 0x800080FF. Alpha stays on top and red and blue trade places.
            byte alpha = (byte)((color & TRANSPARENT_COLOR) >> 24);
            byte r = (byte)((color & 0x00ff0000) >> 16);
            byte g = (byte)((color & 0x0000ff00) >> 8);
            byte b = (byte)((color & 0x000000ff) >> 0);

            uint cRef = ((uint)alpha << 24) + ((uint)b << 16) + ((uint)g << 8) + ((uint)r << 0);

            return cRef;
        }
        #endregion
        #endregion
    }
}
