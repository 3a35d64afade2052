// The program's own hidden strings. Their data is not part of this repository and is not decoded
// here: each key gives a marked placeholder made from it, e.g. "<28595>", in the manner of the
// "<...>" placeholders the other files hold.
namespace PSTConverterWizard
{
    internal static class ProtectedStrings
    {
        public static string Get(int key)
        {
            return "<" + key + ">";
        }
    }
}
