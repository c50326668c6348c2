/*
 * ProgressConversionHandler reports progress through intEventArgs beside the sender.
 */
namespace Rennoro
{
    public delegate void ProgressConversionHandler(object sender, intEventArgs e);
}
