/*
 * Carries a row index and its content object to AddItem and MoveItem handlers; both are set once
 * at construction and exposed read-only.
 */
using System;

namespace GUI
{
    public class AddItemEventArgs : EventArgs
    {
        private int _n;
        private object _o;
        public AddItemEventArgs(int n, object data)
        {
            _n = n;
            _o = data;
        }
        public int Index 
        {
            get { return this._n; }
        }
        public  object selectedObject
        {
            get { return this._o; }
        }
    }
}
