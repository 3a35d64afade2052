// The program's own hidden string table. Its data is not part of this repository and is not decoded
// here: each key gives a marked placeholder made from it, e.g. "<34972>", in the manner of the
// "<...>" placeholders the other files hold.
namespace A
{
    internal static class StringTable
    {
        public static string Get(int key)
        {
            return "<" + key + ">";
        }
    }
}
