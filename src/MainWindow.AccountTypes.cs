/*
 * Picks the wizard's account-type texts: a switch on the form's iAccountType fills seven
 * caller-supplied strings with values fetched from ProtectedStrings by numeric key. Nothing is
 * returned; results come back only through the ref parameters, so the caller decides the defaults.
 */
using System.Windows.Forms;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Every parameter is ref, so the caller must initialize each one; any parameter a case
        /// does not assign keeps the caller's value.
        /// </summary>
        private void GetAccountTypeTexts(ref string heading, ref string description, ref string firstField, ref string secondField, ref string extraField, ref string thirdField, ref string footer)
        {
            // iAccountType values outside 0 to 7 match no case and leave all seven strings exactly
            // as passed in.
            switch (iAccountType)
            {
                // Case 0 is the only branch that assigns extraField; in cases 1 to 7 it keeps
                // whatever the caller supplied.
                case 0:
                    heading = ProtectedStrings.Get(28595);
                    description = ProtectedStrings.Get(28630);
                    firstField = ProtectedStrings.Get(28651);
                    secondField = ProtectedStrings.Get(28674);
                    extraField = ProtectedStrings.Get(28693);
                    thirdField = ProtectedStrings.Get(28724);
                    footer = ProtectedStrings.Get(28737);
                    break;
                case 1:
                    heading = ProtectedStrings.Get(28768);
                    description = ProtectedStrings.Get(28805);
                    firstField = ProtectedStrings.Get(28842);
                    secondField = ProtectedStrings.Get(28869);
                    thirdField = ProtectedStrings.Get(28890);
                    footer = ProtectedStrings.Get(14213);
                    break;
                // Case 2 shares its thirdField key, 29009, with cases 4 and 5, so changing that
                // entry changes all three account types.
                case 2:
                    heading = ProtectedStrings.Get(28911);
                    description = ProtectedStrings.Get(28946);
                    firstField = ProtectedStrings.Get(28969);
                    secondField = ProtectedStrings.Get(28992);
                    thirdField = ProtectedStrings.Get(29009);
                    footer = ProtectedStrings.Get(29026);
                    break;
                case 3:
                    heading = ProtectedStrings.Get(29043);
                    description = ProtectedStrings.Get(29084);
                    firstField = ProtectedStrings.Get(29121);
                    secondField = ProtectedStrings.Get(29156);
                    thirdField = ProtectedStrings.Get(29173);
                    footer = ProtectedStrings.Get(29194);
                    break;
                // Cases 4 and 5 use the same thirdField key (29009) and footer key (29275) and
                // differ only in heading, description and the first two fields.
                case 4:
                    heading = ProtectedStrings.Get(29213);
                    description = ProtectedStrings.Get(29236);
                    firstField = ProtectedStrings.Get(29249);
                    secondField = ProtectedStrings.Get(29262);
                    thirdField = ProtectedStrings.Get(29009);
                    footer = ProtectedStrings.Get(29275);
                    break;
                case 5:
                    heading = ProtectedStrings.Get(29294);
                    description = ProtectedStrings.Get(29331);
                    firstField = ProtectedStrings.Get(29346);
                    secondField = ProtectedStrings.Get(29359);
                    thirdField = ProtectedStrings.Get(29009);
                    footer = ProtectedStrings.Get(29275);
                    break;
                // Case 6 reuses thirdField key 29173 from case 3, so editing that text affects
                // both.
                case 6:
                    heading = ProtectedStrings.Get(29370);
                    description = ProtectedStrings.Get(29385);
                    firstField = ProtectedStrings.Get(29416);
                    secondField = ProtectedStrings.Get(29447);
                    thirdField = ProtectedStrings.Get(29173);
                    footer = ProtectedStrings.Get(29458);
                    break;
                // Case 7 is the highest type handled; a new type needs its own case here, or it
                // falls through to the caller's defaults.
                case 7:
                    heading = ProtectedStrings.Get(29475);
                    description = ProtectedStrings.Get(29494);
                    firstField = ProtectedStrings.Get(29513);
                    secondField = ProtectedStrings.Get(29530);
                    thirdField = ProtectedStrings.Get(29551);
                    footer = ProtectedStrings.Get(29570);
                    break;
            }
        }
    }
}
