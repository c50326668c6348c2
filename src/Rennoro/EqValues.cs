/*
 * Holds three equaliser band levels as bytes, each limited to 0–255.
 */
namespace Rennoro
{
    public struct EqValues
    {
        public byte Low, Mid, High;
    }
}
