/*
 * EndEncodingHandler reports its outcome through boolEventArgs beside the sender.
 */
namespace Rennoro
{
    public delegate void EndEncodingHandler(object sender, boolEventArgs e);
}
