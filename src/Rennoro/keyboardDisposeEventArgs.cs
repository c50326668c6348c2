/*
 * KeyboardDisposeDelegate: void callback taking a single Boolean named ok.
 */
using System;

namespace Rennoro
{
    public delegate void KeyboardDisposeDelegate(Boolean ok);
}
