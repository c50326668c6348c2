/*
 * sliderEventHandler takes sliderEventArgs, the same shape as dataReadyHandler.
 */
namespace Rennoro
{
    public delegate void sliderEventHandler(object sender, sliderEventArgs e);
}
