/*
 * Event data carrying one InterfaceMessageCode for handlers to read through Code.
 */
using System;

namespace Rennoro
{
    public class interfaceMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Assigned only in the constructor and never changed afterward.
        /// </summary>
        private InterfaceMessageCode _code;
        
         public interfaceMessageEventArgs(InterfaceMessageCode code)
         {
            _code = code;
         }
         public InterfaceMessageCode Code { get { return _code; } }
    }
}
