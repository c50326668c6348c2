/*
 * Sits between the graphics library and the GUI objects. inputListener_proc takes at most one
 * event per call from GraphicLib and routes it by type to the mouse-down, double-click, keyboard
 * or video-status event. Mouse events are dropped unless the sprite is in the modal ID list, when
 * one is set. Key hits are tagged with the ID of the object that currently has focus. Every mouse
 * and keyboard input is passed to RennoroKeyLogger before any filtering. The video methods send
 * open, play/pause and close commands through the same GraphicLib instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Rennoro;

namespace GUI
{
    class GUIController
    {
        /// <summary>
        /// Left null when init() fails. close, the video commands and inputListener_proc all
        /// dereference it.
        /// </summary>
        public GraphicLib graphic;

        /// <summary>
        /// The object that currently has keyboard focus. Its ID becomes the sender of keyHitEvent,
        /// or -1 when this is null.
        /// </summary>
        private GUIBase currentActiveObj; 
        /// <summary>
        /// Bit masks for the flags word of a keyboard event. charFromScanCode tests the shift,
        /// AltGr, caps lock and num lock bits.
        /// </summary>
        private const int KEYB_FLAG_SHIFT = 0x0001;
        private const int KEYB_FLAG_CTRL = 0x0002;
        private const int KEYB_FLAG_ALTGR = 0x0004;
        private const int KEYB_FLAG_CAPSLOCK = 0x0008;
        private const int KEYB_FLAG_NUMLOCK = 0x0010;
        /// <summary>
        /// When non-null, only sprites whose IDs are in the list receive mouse-down and
        /// double-click events. When null, every sprite gets them.
        /// </summary>
        private List<int> modalObjIDs;

	    public GUIController()
        {
            graphic = new GraphicLib();
            
            bool initOK = graphic.init();
            if (!initOK)
            {
                graphic = null;
                return;
            }        
            currentActiveObj = null;
            modalObjIDs = null;
        }

        public void close()
        {
            graphic.deinit();
        }

        public delegate void langEventHandler(object sender, int e);
        public event langEventHandler langChange;

        /// <summary>
        /// The previous holder loses focus through removeFocus before the new one is stored, even
        /// when the same object is passed again. Passing null leaves no object with focus.
        /// </summary>
        public void setActiveGUIObj(GUIBase guibase)
        {
            if(currentActiveObj != null)
            {
                currentActiveObj.removeFocus();
            }
            currentActiveObj = guibase;
        }

        /// <summary>
        /// Clears focus only when the given object is the current holder, so an object that no
        /// longer has focus cannot clear another object's focus.
        /// </summary>
        public void removeActiveGUIObj(GUIBase guibase)
        {
            if (currentActiveObj == guibase)
            {
                currentActiveObj = null;
            }
        }

        public GUIBase getActiveGUIObj()
        {
            return currentActiveObj;
        }

        /// <summary>
        /// The caller's list is stored by reference, so later changes to it change the filter. Pass
        /// null to end the modal state.
        /// </summary>
        public void setModalGUIObj(List<int> modalObj)
        {
            modalObjIDs = modalObj;
        }

        public void inputListener_proc()
        {
            GraphicLib.EVENT_INFO evInfo;
            // When getEvent reports no event, the call returns without effect. Any event type
            // other than the four below is ignored.
            bool hasEvent = graphic.getEvent(out evInfo);
            if (hasEvent)
            {
                switch (evInfo.type)
                {
                    case 1000:
                        sendMouseDownEvent(evInfo.sprtId, evInfo.p1, evInfo.p2);
                        break;
                    case 1004:
                        sendMouseDoubleClickEvent(evInfo.sprtId, evInfo.p1, evInfo.p2);
                        break;
                    case 1003:
                        // For keyboard events, p1 is the scan code and p2 is the modifier flags
                        // word.
                        sendKeyboardHitEvent(evInfo.p1, evInfo.p2);
                        break;
                    case 1005:
                        // Handlers run synchronously on the thread that calls inputListener_proc.
                        if (videoStatusEvent != null) videoStatusEvent((PLAY_STATUS)evInfo.p1);
                        break;
                }
            }
        }

        public void onLangChanged(int l)
        {
            if (langChange != null) langChange(this, l);
        }

        /// <summary>
        /// The graphics process plays the video; it answers the open with 0 when it opened the file.
        /// Event 1005 carries the new PLAY_STATUS in p1.
        /// </summary>
        public delegate void VideoStatusEventHandler(PLAY_STATUS status);
        public event VideoStatusEventHandler videoStatusEvent;

        public int openVideo(string path, int lang)
        {
            return graphic.videoCommand(InvokeInfo.INVOKE_VIDEO_OPEN, path, lang);
        }

        public void play_pauseVideo()
        {
            graphic.videoCommand(InvokeInfo.INVOKE_VIDEO_PLAY_PAUSE, null, 0);
        }

        public void closeVideo()
        {
            graphic.videoCommand(InvokeInfo.INVOKE_VIDEO_CLOSE, null, 0);
        }

        #region Event Callback Notification

        public delegate void IntKeyHitEventHandler(int sender, int keyCode, char keyChar);
        public event IntKeyHitEventHandler keyHitEvent;

        public delegate void IntMouseDownEventHandler(int sender, int x, int y);
        public event IntMouseDownEventHandler mouseDownEvent;
        public event IntMouseDownEventHandler mouseDoubleClickEvent;

        private void sendMouseDownEvent(int sprtId, int x, int y)
        {
            // The click is logged with the tick count before the modal check, so clicks that the
            // modal filter drops still appear in the log.
            Rennoro.RennoroKeyLogger.AddLogMouseDown(sprtId, x, y, Environment.TickCount);
            if (modalObjIDs != null)
            {
                if (!modalObjIDs.Contains(sprtId))
                {
                    return ;
                }
            }
            if (mouseDownEvent != null)
            {
                mouseDownEvent(sprtId, x, y);
            }
        }
        private void sendMouseDoubleClickEvent(int sprtId, int x, int y)
        {
            Rennoro.RennoroKeyLogger.AddLogMouseDoubleClick(sprtId, x, y, Environment.TickCount);
            if (modalObjIDs != null)
            {
                if (!modalObjIDs.Contains(sprtId))
                {
                    return;
                }
            }
            if (mouseDoubleClickEvent != null)
            {
                mouseDoubleClickEvent(sprtId, x, y);
            }
        }
        private void sendKeyboardHitEvent(int kcode, int flags)
        {
            // The character is derived before logging, so the log holds both the scan code and the
            // resulting character. Keyboard events bypass the modal filter.
            char character = charFromScanCode(kcode, flags);
            Rennoro.RennoroKeyLogger.AddLogKeyboard(kcode, character, Environment.TickCount);
            int actObjId = -1;
            if (currentActiveObj != null)
            {
                actObjId = (int)currentActiveObj.getID();
            }
            if (keyHitEvent != null)
            {
                keyHitEvent(actObjId, kcode, character);
            }
        }

        private char charFromScanCode(int kcode, int flags)
        {
            // Each flag is true when its bit is set in flags, and the CTRL bit is not passed on.
            // Example: flags 0x0009 gives shift and caps lock.
            bool shift = (flags & KEYB_FLAG_SHIFT) == 0 ? false : true;
            bool altgr = (flags & KEYB_FLAG_ALTGR) == 0 ? false : true;
            bool capslock = (flags & KEYB_FLAG_CAPSLOCK) == 0 ? false : true;
            bool numlock = (flags & KEYB_FLAG_NUMLOCK) == 0 ? false : true;
            return Scancodes.getCharForScanCode(kcode, shift, altgr, capslock, numlock);
        }
        #endregion
    }
}
