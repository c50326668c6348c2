/*
 * Value struct holding one account's id, names, email and subscription data; end_sub is kept as a
 * string.
 */
namespace Rennoro
{
    public struct UserInfos
    {
        public int id;
        public string name;
        public string surname;
        public string email;
        public int subscription;
        public string end_sub;
    }
}
