/*
 * encoderEventHandler: void callback receiving a sender and encoderEventArgs.
 */
namespace Rennoro
{
    public delegate void encoderEventHandler(object sender, encoderEventArgs e);
}
