/*
 * Position-bar callback passing a sender, an Int32 value and a Boolean reject directly, without an
 * EventArgs.
 */
using System;

namespace Rennoro
{
    public delegate void OnMovedPosBarHandler(object sender, Int32 val, Boolean reject);
}
