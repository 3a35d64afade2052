/*
 * Rewrites a string in place by running a fixed, ordered chain of substring replacements on it,
 * choosing one of two chains by which marker strings the input contains. Every search and
 * replacement value is looked up by number from StringTable, so the behaviour depends on that
 * table's contents. Each step assigns back into the ref argument, so the caller sees the text as
 * it stands after the last step that finished. Any exception stops the chain silently.
 */
using System;
using System.Windows.Forms;
using A;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        #region private stuff

        /// <summary>
        /// Changes the caller's string through the ref parameter and returns nothing. The first
        /// branch runs only when either of two markers appears and a third marker is also present.
        /// The else-if branch runs only when neither of the first two markers appears and its own
        /// marker appears after position 0. If the first two markers match but the third does not,
        /// the text is left as it was and the else-if branch is not tried.
        /// </summary>
        private void CleanEncodedText(ref string text)
        {
            // The empty catch swallows every exception, including the NullReferenceException
            // thrown by IndexOf when text is null, so a null input stays null. If a lookup or a
            // Replace call throws partway through, text keeps every replacement assigned before
            // that point and the remaining steps are skipped.
            try
            {
                // Both marker tests use OrdinalIgnoreCase, but String.Replace(string, string)
                // below compares ordinally and case-sensitively. Input can therefore enter this
                // branch through a marker in a different case and still not match the replacement
                // patterns that expect a given case. The ">= 0" test accepts a marker at index 0.
                if (text.IndexOf(StringTable.Get(34972), 0, StringComparison.OrdinalIgnoreCase) >= 0 || text.IndexOf(StringTable.Get(34993), 0, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // This overload takes no StringComparison, so it uses the current culture's
                    // comparison rules instead of the ordinal ones used one line above. Its result
                    // can therefore depend on the machine's culture settings.
                    if (text.IndexOf(StringTable.Get(35004), 0) >= 0)
                    {
                        // Each Replace returns a new string and scans the whole current text, so
                        // the chain costs roughly one full pass per step. Order matters: a later
                        // step sees the output of every earlier step, and a pattern created by one
                        // replacement can be matched or removed by a later one. Reordering steps
                        // can change the result.
                        text = text.Replace(StringTable.Get(35007), "");
                        text = text.Replace(StringTable.Get(35020), StringTable.Get(35033));
                        text = text.Replace(StringTable.Get(35036), StringTable.Get(35049));
                        text = text.Replace(StringTable.Get(35052), StringTable.Get(35065));
                        text = text.Replace(StringTable.Get(35068), StringTable.Get(35081));
                        text = text.Replace(StringTable.Get(35084), StringTable.Get(35097));
                        text = text.Replace(StringTable.Get(35100), StringTable.Get(35113));
                        text = text.Replace(StringTable.Get(35116), StringTable.Get(35129));
                        text = text.Replace(StringTable.Get(35132), StringTable.Get(35145));
                        text = text.Replace(StringTable.Get(35148), StringTable.Get(35161));
                        text = text.Replace(StringTable.Get(35164), StringTable.Get(35177));
                        text = text.Replace(StringTable.Get(35180), StringTable.Get(35193));
                        text = text.Replace(StringTable.Get(35196), StringTable.Get(35209));
                        // A replacement with "" deletes every occurrence of the looked-up pattern.
                        // Text on either side of each removed occurrence becomes adjacent, which
                        // the later steps may then match.
                        text = text.Replace(StringTable.Get(35212), "");
                        text = text.Replace(StringTable.Get(35225), StringTable.Get(35238));
                        text = text.Replace(StringTable.Get(35241), StringTable.Get(35254));
                        text = text.Replace(StringTable.Get(35257), StringTable.Get(35270));
                        text = text.Replace(StringTable.Get(35273), StringTable.Get(35286));
                        text = text.Replace(StringTable.Get(35289), StringTable.Get(35302));
                        text = text.Replace(StringTable.Get(35305), StringTable.Get(35318));
                        text = text.Replace(StringTable.Get(35321), StringTable.Get(35334));
                        text = text.Replace(StringTable.Get(35337), StringTable.Get(35350));
                        text = text.Replace(StringTable.Get(35353), StringTable.Get(35366));
                        text = text.Replace(StringTable.Get(35369), StringTable.Get(35382));
                        text = text.Replace(StringTable.Get(35385), StringTable.Get(35398));
                        text = text.Replace(StringTable.Get(35401), StringTable.Get(35414));
                        text = text.Replace(StringTable.Get(35417), StringTable.Get(35430));
                        text = text.Replace(StringTable.Get(35433), StringTable.Get(35446));
                        text = text.Replace(StringTable.Get(35449), StringTable.Get(35462));
                        text = text.Replace(StringTable.Get(35465), StringTable.Get(35478));
                        text = text.Replace(StringTable.Get(35481), StringTable.Get(35494));
                        text = text.Replace(StringTable.Get(35497), StringTable.Get(35510));
                        text = text.Replace(StringTable.Get(35513), StringTable.Get(35526));
                        text = text.Replace(StringTable.Get(35529), StringTable.Get(35542));
                        text = text.Replace(StringTable.Get(35545), StringTable.Get(35558));
                        text = text.Replace(StringTable.Get(35561), StringTable.Get(35574));
                        text = text.Replace(StringTable.Get(35577), StringTable.Get(35590));
                        text = text.Replace(StringTable.Get(35593), StringTable.Get(35606));
                        text = text.Replace(StringTable.Get(35609), StringTable.Get(35622));
                        text = text.Replace(StringTable.Get(35625), StringTable.Get(35638));
                        text = text.Replace(StringTable.Get(35641), StringTable.Get(35654));
                        text = text.Replace(StringTable.Get(35657), StringTable.Get(35670));
                        text = text.Replace(StringTable.Get(35673), StringTable.Get(35686));
                        text = text.Replace(StringTable.Get(35689), StringTable.Get(35702));
                        text = text.Replace(StringTable.Get(35705), StringTable.Get(35718));
                        text = text.Replace(StringTable.Get(35721), StringTable.Get(35734));
                        text = text.Replace(StringTable.Get(35737), StringTable.Get(35750));
                        text = text.Replace(StringTable.Get(35753), StringTable.Get(35766));
                        text = text.Replace(StringTable.Get(35769), StringTable.Get(35782));
                        text = text.Replace(StringTable.Get(35785), StringTable.Get(35798));
                        text = text.Replace(StringTable.Get(35801), StringTable.Get(35814));
                        text = text.Replace(StringTable.Get(35817), StringTable.Get(35830));
                        text = text.Replace(StringTable.Get(35833), StringTable.Get(35846));
                        text = text.Replace(StringTable.Get(35849), StringTable.Get(35862));
                        text = text.Replace(StringTable.Get(35865), StringTable.Get(35878));
                        // Another deletion in the middle of the chain. Only the mapping steps
                        // after it see the text without this pattern.
                        text = text.Replace(StringTable.Get(35881), "");
                        text = text.Replace(StringTable.Get(35894), StringTable.Get(35907));
                        text = text.Replace(StringTable.Get(35910), StringTable.Get(35923));
                        text = text.Replace(StringTable.Get(35926), StringTable.Get(35939));
                        text = text.Replace(StringTable.Get(35942), StringTable.Get(35955));
                        text = text.Replace(StringTable.Get(35958), StringTable.Get(35971));
                        text = text.Replace(StringTable.Get(35974), StringTable.Get(35987));
                        text = text.Replace(StringTable.Get(35990), StringTable.Get(36003));
                        text = text.Replace(StringTable.Get(36006), StringTable.Get(36019));
                        text = text.Replace(StringTable.Get(36022), StringTable.Get(36035));
                        text = text.Replace(StringTable.Get(36038), StringTable.Get(36051));
                        text = text.Replace(StringTable.Get(36054), StringTable.Get(36067));
                        text = text.Replace(StringTable.Get(36070), StringTable.Get(36083));
                        text = text.Replace(StringTable.Get(36086), StringTable.Get(36099));
                        text = text.Replace(StringTable.Get(36102), StringTable.Get(36115));
                        text = text.Replace(StringTable.Get(36118), StringTable.Get(36131));
                        text = text.Replace(StringTable.Get(36134), StringTable.Get(36147));
                        text = text.Replace(StringTable.Get(36150), StringTable.Get(36163));
                        text = text.Replace(StringTable.Get(36166), StringTable.Get(36179));
                        text = text.Replace(StringTable.Get(36182), StringTable.Get(36195));
                        text = text.Replace(StringTable.Get(36198), StringTable.Get(36211));
                        text = text.Replace(StringTable.Get(36214), StringTable.Get(36227));
                        text = text.Replace(StringTable.Get(36230), StringTable.Get(36243));
                        text = text.Replace(StringTable.Get(36246), StringTable.Get(36259));
                        text = text.Replace(StringTable.Get(36262), StringTable.Get(36275));
                        text = text.Replace(StringTable.Get(36278), StringTable.Get(36291));
                        text = text.Replace(StringTable.Get(36294), StringTable.Get(36307));
                        text = text.Replace(StringTable.Get(36310), StringTable.Get(36323));
                        text = text.Replace(StringTable.Get(36326), StringTable.Get(36339));
                        text = text.Replace(StringTable.Get(36342), StringTable.Get(36355));
                        text = text.Replace(StringTable.Get(36358), StringTable.Get(36371));
                        text = text.Replace(StringTable.Get(36374), StringTable.Get(36387));
                        text = text.Replace(StringTable.Get(36390), StringTable.Get(36403));
                        text = text.Replace(StringTable.Get(36406), StringTable.Get(36419));
                        text = text.Replace(StringTable.Get(36422), StringTable.Get(36435));
                        text = text.Replace(StringTable.Get(36438), StringTable.Get(36451));
                        text = text.Replace(StringTable.Get(36454), StringTable.Get(36467));
                        text = text.Replace(StringTable.Get(36470), StringTable.Get(36483));
                        text = text.Replace(StringTable.Get(36486), StringTable.Get(36499));
                        text = text.Replace(StringTable.Get(36502), StringTable.Get(36515));
                        text = text.Replace(StringTable.Get(36518), StringTable.Get(36531));
                        text = text.Replace(StringTable.Get(36534), StringTable.Get(36553));
                        text = text.Replace(StringTable.Get(36556), "");
                        text = text.Replace(StringTable.Get(36575), "");
                        text = text.Replace(StringTable.Get(17551), StringTable.Get(433));
                    }
                }
                else if (text.IndexOf(StringTable.Get(30472), 0) > 0)
                {
                    // The else-if marker must sit after index 0: "> 0" rejects a match at the very
                    // start. For example, if IndexOf returns 0, this whole branch is skipped and
                    // text is returned unchanged. A missing marker returns -1, which also fails
                    // the test.
                    text = text.Replace(StringTable.Get(36578), StringTable.Get(36575));
                    text = text.Replace(StringTable.Get(36589), StringTable.Get(35798));
                    text = text.Replace(StringTable.Get(36600), StringTable.Get(35814));
                    text = text.Replace(StringTable.Get(36611), StringTable.Get(35830));
                    text = text.Replace(StringTable.Get(36622), StringTable.Get(35846));
                    text = text.Replace(StringTable.Get(36633), StringTable.Get(35862));
                    text = text.Replace(StringTable.Get(36644), StringTable.Get(35878));
                    text = text.Replace(StringTable.Get(36655), StringTable.Get(35907));
                    text = text.Replace(StringTable.Get(36666), StringTable.Get(35923));
                    text = text.Replace(StringTable.Get(36677), StringTable.Get(35939));
                    text = text.Replace(StringTable.Get(36688), StringTable.Get(35955));
                    text = text.Replace(StringTable.Get(36699), StringTable.Get(35971));
                    text = text.Replace(StringTable.Get(36710), "");
                    text = text.Replace(StringTable.Get(36721), StringTable.Get(36035));
                    text = text.Replace(StringTable.Get(36732), StringTable.Get(36051));
                    text = text.Replace(StringTable.Get(36743), StringTable.Get(36067));
                    text = text.Replace(StringTable.Get(36754), StringTable.Get(36083));
                    text = text.Replace(StringTable.Get(36765), StringTable.Get(36099));
                    text = text.Replace(StringTable.Get(36776), StringTable.Get(36115));
                    text = text.Replace(StringTable.Get(36787), "");
                    text = text.Replace(StringTable.Get(36798), StringTable.Get(36147));
                    text = text.Replace(StringTable.Get(36809), StringTable.Get(36163));
                    text = text.Replace(StringTable.Get(36820), StringTable.Get(35670));
                    text = text.Replace(StringTable.Get(36831), StringTable.Get(36179));
                    text = text.Replace(StringTable.Get(36842), StringTable.Get(36195));
                    text = text.Replace(StringTable.Get(36853), StringTable.Get(36211));
                    text = text.Replace(StringTable.Get(36864), StringTable.Get(36227));
                    text = text.Replace(StringTable.Get(36875), StringTable.Get(36243));
                    text = text.Replace(StringTable.Get(36886), StringTable.Get(36259));
                    text = text.Replace(StringTable.Get(36897), StringTable.Get(36275));
                    text = text.Replace(StringTable.Get(36908), StringTable.Get(36575));
                    text = text.Replace(StringTable.Get(36919), StringTable.Get(36307));
                    text = text.Replace(StringTable.Get(36930), StringTable.Get(36323));
                    text = text.Replace(StringTable.Get(36941), StringTable.Get(36339));
                    text = text.Replace(StringTable.Get(36952), StringTable.Get(36355));
                    text = text.Replace(StringTable.Get(36963), StringTable.Get(36371));
                    text = text.Replace(StringTable.Get(36974), StringTable.Get(36387));
                    text = text.Replace(StringTable.Get(36985), "");
                    text = text.Replace(StringTable.Get(36996), StringTable.Get(36419));
                    text = text.Replace(StringTable.Get(37007), StringTable.Get(36435));
                    text = text.Replace(StringTable.Get(37018), StringTable.Get(36451));
                    text = text.Replace(StringTable.Get(37029), StringTable.Get(36467));
                    text = text.Replace(StringTable.Get(37040), StringTable.Get(36483));
                    text = text.Replace(StringTable.Get(37051), StringTable.Get(36531));
                    // A run of deletions follows, interleaved with a few mappings. Each deletion
                    // removes all occurrences of its pattern, so the mappings placed after it
                    // cannot match text that depended on it.
                    text = text.Replace(StringTable.Get(37062), "");
                    text = text.Replace(StringTable.Get(37073), "");
                    text = text.Replace(StringTable.Get(37084), "");
                    text = text.Replace(StringTable.Get(37095), "");
                    text = text.Replace(StringTable.Get(37106), "");
                    text = text.Replace(StringTable.Get(37117), "");
                    text = text.Replace(StringTable.Get(37128), "");
                    text = text.Replace(StringTable.Get(37139), StringTable.Get(35177));
                    text = text.Replace(StringTable.Get(37150), "");
                    text = text.Replace(StringTable.Get(37161), "");
                    // Unlike most steps, this target and several below (for example keys 7988,
                    // 30285 and 32828) come from table entries outside the block of keys the chain
                    // otherwise uses.
                    text = text.Replace(StringTable.Get(37172), StringTable.Get(15189));
                    text = text.Replace(StringTable.Get(37183), "");
                    text = text.Replace(StringTable.Get(37194), "");
                    text = text.Replace(StringTable.Get(37205), "");
                    text = text.Replace(StringTable.Get(37216), "");
                    text = text.Replace(StringTable.Get(37227), "");
                    text = text.Replace(StringTable.Get(37238), "");
                    text = text.Replace(StringTable.Get(37249), "");
                    text = text.Replace(StringTable.Get(37260), "");
                    text = text.Replace(StringTable.Get(37271), "");
                    text = text.Replace(StringTable.Get(37282), StringTable.Get(35430));
                    text = text.Replace(StringTable.Get(37293), "");
                    text = text.Replace(StringTable.Get(37304), "");
                    text = text.Replace(StringTable.Get(37315), "");
                    // From here the branch mostly maps patterns to new targets that the first
                    // branch does not write. Because these steps run after all the earlier
                    // deletions, they act on the already-reduced text.
                    text = text.Replace(StringTable.Get(37326), StringTable.Get(37337));
                    text = text.Replace(StringTable.Get(37340), StringTable.Get(7988));
                    text = text.Replace(StringTable.Get(37351), StringTable.Get(37362));
                    text = text.Replace(StringTable.Get(37365), StringTable.Get(37376));
                    text = text.Replace(StringTable.Get(37379), StringTable.Get(17551));
                    text = text.Replace(StringTable.Get(37390), StringTable.Get(37401));
                    text = text.Replace(StringTable.Get(37406), StringTable.Get(37417));
                    text = text.Replace(StringTable.Get(37420), StringTable.Get(30285));
                    text = text.Replace(StringTable.Get(37431), StringTable.Get(37442));
                    text = text.Replace(StringTable.Get(37445), StringTable.Get(37456));
                    text = text.Replace(StringTable.Get(37459), StringTable.Get(37470));
                    // The replacement written here is the same table entry that the else-if
                    // condition searches for. After this step the text contains that marker
                    // wherever the pattern occurred, and this does not affect the current call
                    // because the condition was already evaluated.
                    text = text.Replace(StringTable.Get(37473), StringTable.Get(30472));
                    text = text.Replace(StringTable.Get(37484), StringTable.Get(32828));
                    text = text.Replace(StringTable.Get(37495), StringTable.Get(30291));
                    text = text.Replace(StringTable.Get(37506), StringTable.Get(30572));
                    text = text.Replace(StringTable.Get(37517), StringTable.Get(35004));
                    text = text.Replace(StringTable.Get(37528), StringTable.Get(30419));
                    text = text.Replace(StringTable.Get(37539), StringTable.Get(37550));
                    text = text.Replace(StringTable.Get(37553), StringTable.Get(37564));
                    text = text.Replace(StringTable.Get(37567), StringTable.Get(37578));
                    text = text.Replace(StringTable.Get(37581), "");
                    text = text.Replace(StringTable.Get(37592), StringTable.Get(37603));
                    text = text.Replace(StringTable.Get(37606), StringTable.Get(37617));
                    text = text.Replace(StringTable.Get(37620), StringTable.Get(35542));
                    text = text.Replace(StringTable.Get(37631), StringTable.Get(37642));
                    text = text.Replace(StringTable.Get(37645), StringTable.Get(37656));
                    text = text.Replace(StringTable.Get(37659), StringTable.Get(37670));
                    text = text.Replace(StringTable.Get(37673), StringTable.Get(37684));
                    text = text.Replace(StringTable.Get(37687), StringTable.Get(37698));
                    text = text.Replace(StringTable.Get(37701), StringTable.Get(35734));
                    text = text.Replace(StringTable.Get(36875), StringTable.Get(36243));
                    text = text.Replace(StringTable.Get(37712), StringTable.Get(37723));
                    text = text.Replace(StringTable.Get(37726), StringTable.Get(37737));
                    text = text.Replace(StringTable.Get(37740), StringTable.Get(37751));
                    text = text.Replace(StringTable.Get(37754), StringTable.Get(37765));
                    text = text.Replace(StringTable.Get(37768), StringTable.Get(37779));
                    text = text.Replace(StringTable.Get(37782), StringTable.Get(37793));
                    text = text.Replace(StringTable.Get(37796), StringTable.Get(37807));
                    text = text.Replace(StringTable.Get(37810), StringTable.Get(37821));
                    text = text.Replace(StringTable.Get(37824), StringTable.Get(37835));
                    text = text.Replace(StringTable.Get(37838), StringTable.Get(37849));
                    text = text.Replace(StringTable.Get(37852), StringTable.Get(35987));
                    text = text.Replace(StringTable.Get(37863), StringTable.Get(37874));
                    text = text.Replace(StringTable.Get(37592), StringTable.Get(37603));
                }
            }
            catch { }
        }
        #endregion
    }
}
