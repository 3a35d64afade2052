using System.IO;

namespace PSTConverterWizard
{
    public enum OPIMType
    {
        Directory,
        MBox
    }

    /// <summary>
    /// Writes the OPIM index: one record a line, "type<TAB>name", in the file "opim.index" of the
    /// directory that holds the entry.
    /// </summary>
    public static class RGE
    {
        public static void WriteOPIM(string path, OPIMType type)
        {
            // The callers join paths with '\', so both separators split the path here.
            int iPos = path.LastIndexOfAny(new char[] { '\\', '/' });

            string strParentPath = path.Substring(0, iPos);

            string strName = path.Substring(iPos + 1);

            File.AppendAllText(strParentPath + "\\" + "opim.index", type + "\t" + strName + "\n");
        }
    }
}
