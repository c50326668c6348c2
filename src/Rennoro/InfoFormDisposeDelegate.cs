/*
 * Parameterless, void callback type with no sender or event arguments.
 */
namespace Rennoro
{
    public delegate void InfoFormDisposeDelegate();
}
