/*
 * dataReadyHandler takes sliderEventArgs, the same shape as sliderEventHandler.
 */
namespace Rennoro
{
    public delegate void dataReadyHandler(object sender, sliderEventArgs e);
}
