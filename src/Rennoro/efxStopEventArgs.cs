/*
 * EfxStopHandler: parameterless-style notification carrying a sender and emptyEventArgs.
 */
namespace Rennoro
{
    public delegate void EfxStopHandler(object sender, emptyEventArgs e);
}
