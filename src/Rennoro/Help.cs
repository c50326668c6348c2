/*
 * Context help. It loads code|title|description lines from a per-language file into listaDescr and
 * records which GUI element maps to which help code in listaHelp. It answers lookups by code, by
 * screen point or by panel key. Each lookup returns the first description with the matching code,
 * or a new Help_descr with code set to "" when none matches. changeLang reloads the descriptions
 * but keeps the element registrations.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

namespace Rennoro {
    class Help {
        public struct Help_elem {
            public GUI.GUIBase  element;
            public string  help_code;
        }
        public struct Help_descr {
            public String code;
            public String title;
            public String descr;
        }

        private ArrayList listaHelp;
        private ArrayList listaDescr;

        /// <summary>
        /// Set by callers to choose the help text for the record key; both are cleared each time
        /// the file is loaded.
        /// </summary>
        public bool isEditText;
        public bool isEditMarker;


        public Help() {
            
            Help_descr h = new Help_descr();
            string[] ss;
            // Language 0 selects ENG and 1 selects ITA; any other value keeps the ITA default.
            String file="ITA";            
            switch (Setup.lang) {
                //ENG
                case 0: file="ENG"; break;

                    //ITA
                case 1: file="ITA"; break;
                    

            }
            // The file is in the lang folder under MediaBrowser.ApplicationPathDir and is read as
            // UTF-8.
            StreamReader sr = new System.IO.StreamReader( 
                                    System.IO.Path.Combine(MediaBrowser.ApplicationPathDir, "lang\\" + file + ".dik"), Encoding.UTF8);
            listaDescr = new ArrayList();
            listaHelp = new ArrayList();

            
            //read all file
            string text = sr.ReadToEnd();

            //for each line
            foreach(string line in text.Split(new Char [] {'\n', '\r'})) {
                // Splitting on both \n and \r leaves empty pieces between CR and LF; those are
                // skipped.
                if (line == null || line.Equals("")) continue;
                // Each line needs at least three |-separated fields, or the indexing below throws;
                // extra fields are ignored.
                ss = line.Split(new Char [] { '|' });              

                h.code = ss[0];                
                h.title = ss[1];                
                h.descr = ss[2];

                // Help_descr is a struct, so Add boxes a copy and reusing h for each line is
                // harmless.
                listaDescr.Add(h);
            }
            
            this.isEditText   = false;
            this.isEditMarker = false;            
            sr.Close();

        }

        public void changeLang() {
            Help_descr h = new Help_descr();
            string[] ss;
            String file = "ITA";
            switch (Setup.lang)
            {
                //ENG
                case 0: file = "ENG"; break;

                //ITA
                case 1: file = "ITA"; break;


            }
            StreamReader sr = new System.IO.StreamReader(
                                   System.IO.Path.Combine(MediaBrowser.ApplicationPathDir, "lang\\" + file + ".dik"), Encoding.UTF8);
            // Only the descriptions are replaced; listaHelp and its element bindings survive the
            // language change.
            listaDescr = new ArrayList();


            //read all file
            string text = sr.ReadToEnd();

            //for each line
            foreach (string line in text.Split(new Char[] { '\n', '\r' }))
            {
                if (line == null || line.Equals("")) continue;
                ss = line.Split(new Char[] { '|' });

                h.code = ss[0];
                h.title = ss[1];
                h.descr = ss[2];

                listaDescr.Add(h);
            }

            this.isEditText = false;
            this.isEditMarker = false;
            sr.Close();
        }

        public void add(GUI.GUIBase el, string help_c) {
            Help_elem h = new Help_elem();

            h.element   = el;
            h.help_code = help_c;

            listaHelp.Add(h);
        }

        /// <summary>
        /// Help_elem is a struct, so the changed copy has to be written back into the list. An
        /// element that is not registered yet is appended, as in add.
        /// </summary>
        public void change(GUI.GUIBase el, string help_c) {
            Help_elem h = new Help_elem();
            for (int i = 0; i < listaHelp.Count; i++) {
                h = (Help_elem)listaHelp[i];
                if (h.element == el) {
                    h.help_code = help_c;
                    listaHelp[i] = h;
                    return;
                }
            }            
            h.element   = el;
            h.help_code = help_c;

            listaHelp.Add(h);
        }

        public Help_descr getByCode(string code) {
            Help_descr h = new Help_descr();
            for (int i = 0; i < listaDescr.Count; i++) {
                h = (Help_descr)listaDescr[i];
                if (h.code.Equals(code)) {
                    return h;
                }
            }
            h = new Help_descr();
            h.code = "";
            return h;
        }

        /// <summary>
        /// The first visible registered element whose rectangle contains the point wins, with
        /// inclusive edges, using each element's getPosX/getPosY/getCurW/getCurH. Later elements
        /// that overlap it are never checked.
        /// </summary>
        public Help_descr checkHelp(int x, int y) {
            Help_elem h;
            Help_descr d = new Help_descr();
            string code="";

            for (int i = 0; i < listaHelp.Count; i++) {
                h = (Help_elem)listaHelp[i];

                //check if destY and destX is in element range
                if ( (x >= h.element.getPosX() && x <= (h.element.getPosX() + h.element.getCurW()) )
                  && (y >= h.element.getPosY() && y <= (h.element.getPosY() + h.element.getCurH()) )
                  && h.element.isVisible() ) {

                    code = h.help_code;
                    break;
                }

            }
            for (int i = 0; i < listaDescr.Count; i++)
            {
                d = (Help_descr)listaDescr[i];
                if (d.code.Equals(code))
                {
                    return d;
                }
            }
            d = new Help_descr();
            d.code = "";
            return d;
        }

        public Help_descr checkHelp(Panel.keyCode k) {
            Help_descr h = new Help_descr();
            string code="";
            
            switch (k) {
                case Panel.keyCode.KENTER: code = "enter"; break;
                case Panel.keyCode.KDN: code = "down"; break;
                case Panel.keyCode.KUP: code = "up"; break;
                case Panel.keyCode.KPLAY: code = "play"; break;
                case Panel.keyCode.KSTOP: code = "stop"; break;
                case Panel.keyCode.KBPM_INC: code = "speedpiu"; break;
                case Panel.keyCode.KBPM_DEC: code = "speedmeno"; break;
                case Panel.keyCode.KDJ: code = "dj"; break;
                case Panel.keyCode.KGOTO: code = "goto"; break;
                case Panel.keyCode.KKEY_DEC: code = "keymeno"; break;
                case Panel.keyCode.KKEY_INC: code = "keypiu"; break;
                // Help for the record key depends on context, checked in this order: record form
                // visible, marker editing, text editing, then the main view.
                case Panel.keyCode.KREC:
                    if (Program.recForm.isVisible()) code = "recmainrec";
                    else if (isEditMarker) code = "recmar";
                    else if (isEditText) code = "rectext";
                    else code = "recmain";
                    break;
                case Panel.keyCode.KSMOOTH: code = "smooth"; break;
                case Panel.keyCode.KHARMONIZER: code = "harmonizer"; break;
                case Panel.keyCode.KMMUTE: code = "melodymute"; break;
                case Panel.keyCode.KBAR_SEARCH: code = "search"; break;

            }

            for (int i = 0; i < listaDescr.Count; i++)
            {
                h = (Help_descr)listaDescr[i];
                if (h.code.Equals(code))
                {                    
                    return h;
                }
            }
            h = new Help_descr();
            h.code = "";
            return h;
        }
 
    }
}
