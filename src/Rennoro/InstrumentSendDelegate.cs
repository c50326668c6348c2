/*
 * Callback taking channel, bank and program-change numbers, all as ints.
 */
namespace Rennoro
{
    public delegate void InstrumentSendDelegate(int channel, int bank, int prgChg);
}
