/*
 * Value struct pairing a patch's display name with its file name.
 */
namespace Rennoro
{
    public struct PatchInfos
    {
        public string Name;
        public string FileName;
    }
}
