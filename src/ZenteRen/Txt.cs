/*
 * Keeps three in-memory text tables, each mapping an int key to a string, and returns the string
 * for a Text value from whichever table the current language names. The shared languages map
 * starts null. CurrentLanguage, AvailableLanguages and Get each check it first and call Init if it
 * is still null, so the tables are built once, on first use, in a single pass. After that, Get
 * turns its argument into an int and looks it up in the table that currentLanguage names. Get
 * returns one fixed fallback string when either the language or the key is missing.
 */
using System.Collections.Generic;
using IrasBasic;

namespace ZenteRen
{
    /// <summary>
    /// Every field and member is static, so all callers share one set of tables and one current
    /// language, and an instance of Txt holds no data of its own.
    /// </summary>
    public class Txt
    {

        /// <summary>
        /// Outer key is a table name, a string from A.HI.C. The inner map goes from an int key to
        /// the text shown for it. While the field is null the tables have not been built yet, and
        /// each public accessor uses that null as its cue to call Init.
        /// </summary>
        private static Dictionary<string, Dictionary<int, string>> languages;
        /// <summary>
        /// Holds the name of the table that Get reads. It stays null until Init picks a starting
        /// value or the CurrentLanguage setter assigns one. It is matched against the keys of
        /// languages with the default string comparer, which is ordinal and case-sensitive.
        /// </summary>
        private static string currentLanguage;

        /// <summary>
        /// Has no access modifier, so it is private. It is reached only through the null checks on
        /// languages in this class, which keeps it to one run in the usual flow. It builds all
        /// three tables and may set the starting language, but it never clears a language that is
        /// already set.
        /// </summary>
        static void Init()
        {
            // The outer map is assigned before any table is filled. If a later Add throws,
            // languages is already non-null but only partly filled, and later calls do not run
            // Init again because their null checks now pass.
            languages = new Dictionary<string, Dictionary<int, string>>();

            // The int value of A.II.C(9741) is compared to zero. For any non-zero value this
            // branch is skipped, and currentLanguage keeps its earlier value, which is null on the
            // first run.
            if (A.II.C(9741) == 0)
            {
                // The argument here is the same as the one that names the first table just below.
                // So when the branch runs, the starting language is exactly that table's name, and
                // Get reads from it without anyone calling the setter.
                currentLanguage = A.HI.C(16066);
            }

            // The table is registered in the outer map before it is filled. Because languages
            // stores a reference to it, the Add calls below are visible through languages as soon
            // as they run.
            Dictionary<int, string> first = new Dictionary<int, string>();
            languages.Add(A.HI.C(16066), first);

            // Each entry keys the table by the int that A.II.C returns and stores the string from
            // A.HI.C as its text. Dictionary.Add throws ArgumentException on a duplicate key, so
            // two arguments that give the same int would stop Init here. The arguments step by 4,
            // from 9745 up to 10645, which gives 226 entries.
            first.Add(A.II.C(9745), A.HI.C(16071));
            first.Add(A.II.C(9749), A.HI.C(16086));
            first.Add(A.II.C(9753), A.HI.C(16103));
            // Shares its value argument, 16103, with the entry above it. Values may repeat across
            // keys; only the int keys have to be unique within a table.
            first.Add(A.II.C(9757), A.HI.C(16103));
            first.Add(A.II.C(9761), A.HI.C(16122));
            first.Add(A.II.C(9765), A.HI.C(16127));
            first.Add(A.II.C(9769), A.HI.C(16142));
            first.Add(A.II.C(9773), A.HI.C(16151));
            first.Add(A.II.C(9777), A.HI.C(16170));
            first.Add(A.II.C(9781), A.HI.C(16253));
            first.Add(A.II.C(9785), A.HI.C(16439));
            first.Add(A.II.C(9789), A.HI.C(16629));
            first.Add(A.II.C(9793), A.HI.C(16676));
            first.Add(A.II.C(9797), A.HI.C(16695));
            first.Add(A.II.C(9801), A.HI.C(16718));
            first.Add(A.II.C(9805), A.HI.C(16733));
            first.Add(A.II.C(9809), A.HI.C(16752));
            first.Add(A.II.C(9813), A.HI.C(16767));
            first.Add(A.II.C(9817), A.HI.C(16782));
            first.Add(A.II.C(9821), A.HI.C(16813));
            first.Add(A.II.C(9825), A.HI.C(16856));
            first.Add(A.II.C(9829), A.HI.C(16931));
            first.Add(A.II.C(9833), A.HI.C(17022));
            first.Add(A.II.C(9837), A.HI.C(17099));
            first.Add(A.II.C(9841), A.HI.C(17158));
            first.Add(A.II.C(9845), A.HI.C(17213));
            first.Add(A.II.C(9849), A.HI.C(17250));
            first.Add(A.II.C(9853), A.HI.C(17291));
            first.Add(A.II.C(9857), A.HI.C(17304));
            first.Add(A.II.C(9861), A.HI.C(17311));
            first.Add(A.II.C(9865), A.HI.C(17366));
            first.Add(A.II.C(9869), A.HI.C(17413));
            first.Add(A.II.C(9873), A.HI.C(17424));
            first.Add(A.II.C(9877), A.HI.C(17451));
            // The value argument may come from well outside the range its neighbours use; only the
            // key argument keeps the steady step of 4.
            first.Add(A.II.C(9881), A.HI.C(3629));
            first.Add(A.II.C(9885), A.HI.C(17532));
            first.Add(A.II.C(9889), A.HI.C(17543));
            first.Add(A.II.C(9893), A.HI.C(17568));
            first.Add(A.II.C(9897), A.HI.C(17583));
            first.Add(A.II.C(9901), A.HI.C(17610));
            first.Add(A.II.C(9905), A.HI.C(17641));
            first.Add(A.II.C(9909), A.HI.C(3599));
            first.Add(A.II.C(9913), A.HI.C(17670));
            first.Add(A.II.C(9917), A.HI.C(17689));
            first.Add(A.II.C(9921), A.HI.C(17712));
            first.Add(A.II.C(9925), A.HI.C(17761));
            first.Add(A.II.C(9929), A.HI.C(17804));
            first.Add(A.II.C(9933), A.HI.C(17839));
            first.Add(A.II.C(9937), A.HI.C(17882));
            first.Add(A.II.C(9941), A.HI.C(17913));
            first.Add(A.II.C(9945), A.HI.C(17964));
            first.Add(A.II.C(9949), A.HI.C(18007));
            first.Add(A.II.C(9953), A.HI.C(18050));
            first.Add(A.II.C(9957), A.HI.C(18091));
            first.Add(A.II.C(9961), A.HI.C(18102));
            first.Add(A.II.C(9965), A.HI.C(18127));
            first.Add(A.II.C(9969), A.HI.C(3588));
            first.Add(A.II.C(9973), A.HI.C(18146));
            first.Add(A.II.C(9977), A.HI.C(18163));
            first.Add(A.II.C(9981), A.HI.C(18204));
            first.Add(A.II.C(9985), A.HI.C(18237));
            first.Add(A.II.C(9989), A.HI.C(18455));
            first.Add(A.II.C(9993), A.HI.C(18661));
            first.Add(A.II.C(9997), A.HI.C(18895));
            first.Add(A.II.C(10001), A.HI.C(19117));
            first.Add(A.II.C(10005), A.HI.C(19154));
            first.Add(A.II.C(10009), A.HI.C(19177));
            first.Add(A.II.C(10013), A.HI.C(19202));
            first.Add(A.II.C(10017), A.HI.C(19207));
            first.Add(A.II.C(10021), A.HI.C(19224));
            first.Add(A.II.C(10025), A.HI.C(19261));
            first.Add(A.II.C(10029), A.HI.C(19310));
            first.Add(A.II.C(10033), A.HI.C(19361));
            first.Add(A.II.C(10037), A.HI.C(9784));
            first.Add(A.II.C(10041), A.HI.C(19414));
            first.Add(A.II.C(10045), A.HI.C(19453));
            first.Add(A.II.C(10049), A.HI.C(19490));
            first.Add(A.II.C(10053), A.HI.C(19531));
            first.Add(A.II.C(10057), A.HI.C(19562));
            first.Add(A.II.C(10061), A.HI.C(19581));
            first.Add(A.II.C(10065), A.HI.C(19562));
            first.Add(A.II.C(10069), A.HI.C(19602));
            first.Add(A.II.C(10073), A.HI.C(19645));
            first.Add(A.II.C(10077), A.HI.C(19662));
            first.Add(A.II.C(10081), A.HI.C(19677));
            first.Add(A.II.C(10085), A.HI.C(19712));
            // Reuses the value arguments of earlier entries in this table: 16122 as before, and
            // then 16142 and 16767 on the next lines. These keys therefore return the same text as
            // those earlier keys.
            first.Add(A.II.C(10089), A.HI.C(16122));
            first.Add(A.II.C(10093), A.HI.C(16142));
            first.Add(A.II.C(10097), A.HI.C(16767));
            first.Add(A.II.C(10101), A.HI.C(19310));
            first.Add(A.II.C(10105), A.HI.C(19858));
            first.Add(A.II.C(10109), A.HI.C(19893));
            first.Add(A.II.C(10113), A.HI.C(19986));
            first.Add(A.II.C(10117), A.HI.C(20029));
            first.Add(A.II.C(10121), A.HI.C(20066));
            first.Add(A.II.C(10125), A.HI.C(20101));
            first.Add(A.II.C(10129), A.HI.C(20138));
            first.Add(A.II.C(10133), A.HI.C(20201));
            first.Add(A.II.C(10137), A.HI.C(20250));
            first.Add(A.II.C(10141), A.HI.C(20313));
            first.Add(A.II.C(10145), A.HI.C(20445));
            first.Add(A.II.C(10149), A.HI.C(20575));
            first.Add(A.II.C(10153), A.HI.C(20707));
            first.Add(A.II.C(10157), A.HI.C(20766));
            first.Add(A.II.C(10161), A.HI.C(20881));
            first.Add(A.II.C(10165), A.HI.C(20938));
            first.Add(A.II.C(10169), A.HI.C(20995));
            first.Add(A.II.C(10173), A.HI.C(21050));
            first.Add(A.II.C(10177), A.HI.C(21095));
            first.Add(A.II.C(10181), A.HI.C(21134));
            first.Add(A.II.C(10185), A.HI.C(21191));
            first.Add(A.II.C(10189), A.HI.C(21230));
            first.Add(A.II.C(10193), A.HI.C(21299));
            first.Add(A.II.C(10197), A.HI.C(21354));
            first.Add(A.II.C(10201), A.HI.C(21411));
            first.Add(A.II.C(10205), A.HI.C(21418));
            first.Add(A.II.C(10209), A.HI.C(21457));
            first.Add(A.II.C(10213), A.HI.C(21534));
            first.Add(A.II.C(10217), A.HI.C(21597));
            first.Add(A.II.C(10221), A.HI.C(7210));
            first.Add(A.II.C(10225), A.HI.C(7220));
            first.Add(A.II.C(10229), A.HI.C(21662));
            first.Add(A.II.C(10233), A.HI.C(21677));
            first.Add(A.II.C(10237), A.HI.C(21726));
            first.Add(A.II.C(10241), A.HI.C(21759));
            first.Add(A.II.C(10245), A.HI.C(21772));
            first.Add(A.II.C(10249), A.HI.C(8485));
            first.Add(A.II.C(10253), A.HI.C(5064));
            first.Add(A.II.C(10257), A.HI.C(5389));
            first.Add(A.II.C(10261), A.HI.C(8458));
            first.Add(A.II.C(10265), A.HI.C(21831));
            first.Add(A.II.C(10269), A.HI.C(21838));
            first.Add(A.II.C(10273), A.HI.C(21869));
            first.Add(A.II.C(10277), A.HI.C(21894));
            first.Add(A.II.C(10281), A.HI.C(21911));
            first.Add(A.II.C(10285), A.HI.C(19261));
            first.Add(A.II.C(10289), A.HI.C(21940));
            first.Add(A.II.C(10293), A.HI.C(21977));
            first.Add(A.II.C(10297), A.HI.C(22012));
            first.Add(A.II.C(10301), A.HI.C(22051));
            first.Add(A.II.C(10305), A.HI.C(22118));
            first.Add(A.II.C(10309), A.HI.C(22183));
            first.Add(A.II.C(10313), A.HI.C(22194));
            first.Add(A.II.C(10317), A.HI.C(22255));
            first.Add(A.II.C(10321), A.HI.C(22274));
            first.Add(A.II.C(10325), A.HI.C(22353));
            first.Add(A.II.C(10329), A.HI.C(22380));
            first.Add(A.II.C(10333), A.HI.C(22413));
            first.Add(A.II.C(10337), A.HI.C(22452));
            first.Add(A.II.C(10341), A.HI.C(22515));
            first.Add(A.II.C(10345), A.HI.C(22538));
            first.Add(A.II.C(10349), A.HI.C(22579));
            first.Add(A.II.C(10353), A.HI.C(22596));
            first.Add(A.II.C(10357), A.HI.C(22693));
            first.Add(A.II.C(10361), A.HI.C(22716));
            first.Add(A.II.C(10365), A.HI.C(22831));
            first.Add(A.II.C(10369), A.HI.C(22844));
            first.Add(A.II.C(10373), A.HI.C(22925));
            first.Add(A.II.C(10377), A.HI.C(23006));
            first.Add(A.II.C(10381), A.HI.C(23043));
            first.Add(A.II.C(10385), A.HI.C(23112));
            first.Add(A.II.C(10389), A.HI.C(22255));
            first.Add(A.II.C(10393), A.HI.C(23227));
            first.Add(A.II.C(10397), A.HI.C(23282));
            first.Add(A.II.C(10401), A.HI.C(23409));
            first.Add(A.II.C(10405), A.HI.C(23444));
            first.Add(A.II.C(10409), A.HI.C(23515));
            first.Add(A.II.C(10413), A.HI.C(23534));
            first.Add(A.II.C(10417), A.HI.C(23573));
            first.Add(A.II.C(10421), A.HI.C(23636));
            first.Add(A.II.C(10425), A.HI.C(23659));
            first.Add(A.II.C(10429), A.HI.C(23885));
            first.Add(A.II.C(10433), A.HI.C(24251));
            first.Add(A.II.C(10437), A.HI.C(24609));
            first.Add(A.II.C(10441), A.HI.C(24646));
            first.Add(A.II.C(10445), A.HI.C(24675));
            first.Add(A.II.C(10449), A.HI.C(24726));
            first.Add(A.II.C(10453), A.HI.C(24813));
            first.Add(A.II.C(10457), A.HI.C(24934));
            first.Add(A.II.C(10461), A.HI.C(24957));
            first.Add(A.II.C(10465), A.HI.C(21894));
            first.Add(A.II.C(10469), A.HI.C(25078));
            first.Add(A.II.C(10473), A.HI.C(25127));
            first.Add(A.II.C(10477), A.HI.C(25152));
            first.Add(A.II.C(10481), A.HI.C(25245));
            first.Add(A.II.C(10485), A.HI.C(25254));
            first.Add(A.II.C(10489), A.HI.C(25295));
            first.Add(A.II.C(10493), A.HI.C(25322));
            first.Add(A.II.C(10497), A.HI.C(25337));
            first.Add(A.II.C(10501), A.HI.C(19581));
            first.Add(A.II.C(10505), A.HI.C(22831));
            first.Add(A.II.C(10509), A.HI.C(25344));
            first.Add(A.II.C(10513), A.HI.C(21894));
            first.Add(A.II.C(10517), A.HI.C(25245));
            first.Add(A.II.C(10521), A.HI.C(25357));
            first.Add(A.II.C(10525), A.HI.C(25370));
            first.Add(A.II.C(10529), A.HI.C(25457));
            first.Add(A.II.C(10533), A.HI.C(25544));
            first.Add(A.II.C(10537), A.HI.C(25557));
            first.Add(A.II.C(10541), A.HI.C(25570));
            first.Add(A.II.C(10545), A.HI.C(25585));
            first.Add(A.II.C(10549), A.HI.C(25628));
            first.Add(A.II.C(10553), A.HI.C(25673));
            first.Add(A.II.C(10557), A.HI.C(25794));
            first.Add(A.II.C(10561), A.HI.C(25813));
            first.Add(A.II.C(10565), A.HI.C(25828));
            first.Add(A.II.C(10569), A.HI.C(25881));
            first.Add(A.II.C(10573), A.HI.C(25968));
            first.Add(A.II.C(10577), A.HI.C(25997));
            first.Add(A.II.C(10581), A.HI.C(26068));
            first.Add(A.II.C(10585), A.HI.C(26151));
            first.Add(A.II.C(10589), A.HI.C(26206));
            first.Add(A.II.C(10593), A.HI.C(26259));
            first.Add(A.II.C(10597), A.HI.C(26350));
            first.Add(A.II.C(10601), A.HI.C(26415));
            first.Add(A.II.C(10605), A.HI.C(26452));
            first.Add(A.II.C(10609), A.HI.C(26483));
            first.Add(A.II.C(10613), A.HI.C(26540));
            first.Add(A.II.C(10617), A.HI.C(26585));
            first.Add(A.II.C(10621), A.HI.C(26680));
            first.Add(A.II.C(10625), A.HI.C(26820));
            first.Add(A.II.C(10629), A.HI.C(26857));
            first.Add(A.II.C(10633), A.HI.C(26898));
            first.Add(A.II.C(10637), A.HI.C(26983));
            first.Add(A.II.C(10641), A.HI.C(27004));
            first.Add(A.II.C(10645), A.HI.C(27011));

            // The second table follows the same pattern. Its key arguments continue the step of 4,
            // from 10649 to 11549, again 226 entries. If A.HI.C(27020) gave the same string as the
            // first table's name, languages.Add would throw ArgumentException and the second table
            // would never be registered.
            Dictionary<int, string> second = new Dictionary<int, string>();
            languages.Add(A.HI.C(27020), second);

            second.Add(A.II.C(10649), A.HI.C(27025));
            second.Add(A.II.C(10653), A.HI.C(27038));
            second.Add(A.II.C(10657), A.HI.C(27053));
            second.Add(A.II.C(10661), A.HI.C(27066));
            second.Add(A.II.C(10665), A.HI.C(27077));
            second.Add(A.II.C(10669), A.HI.C(27084));
            second.Add(A.II.C(10673), A.HI.C(27097));
            second.Add(A.II.C(10677), A.HI.C(27102));
            second.Add(A.II.C(10681), A.HI.C(27111));
            second.Add(A.II.C(10685), A.HI.C(27146));
            second.Add(A.II.C(10689), A.HI.C(27322));
            second.Add(A.II.C(10693), A.HI.C(27502));
            second.Add(A.II.C(10697), A.HI.C(27539));
            second.Add(A.II.C(10701), A.HI.C(27558));
            second.Add(A.II.C(10705), A.HI.C(27583));
            second.Add(A.II.C(10709), A.HI.C(27594));
            // Uses the same value argument, 16752, as one entry in the first table. That key's
            // counterpart returns identical text in both languages whenever A.HI.C gives the same
            // string for the same argument.
            second.Add(A.II.C(10713), A.HI.C(16752));
            second.Add(A.II.C(10717), A.HI.C(27613));
            second.Add(A.II.C(10721), A.HI.C(27628));
            second.Add(A.II.C(10725), A.HI.C(27657));
            second.Add(A.II.C(10729), A.HI.C(27694));
            second.Add(A.II.C(10733), A.HI.C(27747));
            second.Add(A.II.C(10737), A.HI.C(27806));
            second.Add(A.II.C(10741), A.HI.C(27847));
            second.Add(A.II.C(10745), A.HI.C(27900));
            second.Add(A.II.C(10749), A.HI.C(27923));
            second.Add(A.II.C(10753), A.HI.C(27948));
            second.Add(A.II.C(10757), A.HI.C(27985));
            second.Add(A.II.C(10761), A.HI.C(27998));
            second.Add(A.II.C(10765), A.HI.C(28009));
            second.Add(A.II.C(10769), A.HI.C(28050));
            second.Add(A.II.C(10773), A.HI.C(28089));
            second.Add(A.II.C(10777), A.HI.C(28098));
            second.Add(A.II.C(10781), A.HI.C(28121));
            second.Add(A.II.C(10785), A.HI.C(28198));
            second.Add(A.II.C(10789), A.HI.C(28215));
            second.Add(A.II.C(10793), A.HI.C(28236));
            second.Add(A.II.C(10797), A.HI.C(28267));
            second.Add(A.II.C(10801), A.HI.C(28278));
            second.Add(A.II.C(10805), A.HI.C(28305));
            second.Add(A.II.C(10809), A.HI.C(28332));
            second.Add(A.II.C(10813), A.HI.C(28357));
            second.Add(A.II.C(10817), A.HI.C(28368));
            second.Add(A.II.C(10821), A.HI.C(3791));
            second.Add(A.II.C(10825), A.HI.C(28389));
            second.Add(A.II.C(10829), A.HI.C(28446));
            second.Add(A.II.C(10833), A.HI.C(28481));
            second.Add(A.II.C(10837), A.HI.C(28514));
            second.Add(A.II.C(10841), A.HI.C(28563));
            second.Add(A.II.C(10845), A.HI.C(28596));
            second.Add(A.II.C(10849), A.HI.C(28631));
            second.Add(A.II.C(10853), A.HI.C(28684));
            second.Add(A.II.C(10857), A.HI.C(28749));
            second.Add(A.II.C(10861), A.HI.C(28802));
            second.Add(A.II.C(10865), A.HI.C(28833));
            second.Add(A.II.C(10869), A.HI.C(28876));
            second.Add(A.II.C(10873), A.HI.C(28909));
            second.Add(A.II.C(10877), A.HI.C(28918));
            second.Add(A.II.C(10881), A.HI.C(28933));
            second.Add(A.II.C(10885), A.HI.C(28962));
            second.Add(A.II.C(10889), A.HI.C(28981));
            second.Add(A.II.C(10893), A.HI.C(29167));
            second.Add(A.II.C(10897), A.HI.C(29341));
            second.Add(A.II.C(10901), A.HI.C(29551));
            // This and the next three entries reuse value arguments 19117, 19154, 19177 and 19202
            // from the first table, in the same order.
            second.Add(A.II.C(10905), A.HI.C(19117));
            second.Add(A.II.C(10909), A.HI.C(19154));
            second.Add(A.II.C(10913), A.HI.C(19177));
            second.Add(A.II.C(10917), A.HI.C(19202));
            second.Add(A.II.C(10921), A.HI.C(29749));
            second.Add(A.II.C(10925), A.HI.C(29766));
            second.Add(A.II.C(10929), A.HI.C(29789));
            second.Add(A.II.C(10933), A.HI.C(29828));
            second.Add(A.II.C(10937), A.HI.C(29877));
            second.Add(A.II.C(10941), A.HI.C(9784));
            second.Add(A.II.C(10945), A.HI.C(29920));
            second.Add(A.II.C(10949), A.HI.C(29957));
            second.Add(A.II.C(10953), A.HI.C(29998));
            second.Add(A.II.C(10957), A.HI.C(30033));
            second.Add(A.II.C(10961), A.HI.C(30066));
            second.Add(A.II.C(10965), A.HI.C(30083));
            second.Add(A.II.C(10969), A.HI.C(30066));
            second.Add(A.II.C(10973), A.HI.C(30094));
            second.Add(A.II.C(10977), A.HI.C(30135));
            second.Add(A.II.C(10981), A.HI.C(30150));
            second.Add(A.II.C(10985), A.HI.C(30169));
            second.Add(A.II.C(10989), A.HI.C(30184));
            // These three entries reuse value arguments that appear near the top of this same
            // table (27077, 27097, 27613). The pattern matches the repeated block in the first
            // table.
            second.Add(A.II.C(10993), A.HI.C(27077));
            second.Add(A.II.C(10997), A.HI.C(27097));
            second.Add(A.II.C(11001), A.HI.C(27613));
            second.Add(A.II.C(11005), A.HI.C(30311));
            second.Add(A.II.C(11009), A.HI.C(30350));
            second.Add(A.II.C(11013), A.HI.C(30397));
            second.Add(A.II.C(11017), A.HI.C(30470));
            second.Add(A.II.C(11021), A.HI.C(30517));
            second.Add(A.II.C(11025), A.HI.C(30546));
            second.Add(A.II.C(11029), A.HI.C(30573));
            second.Add(A.II.C(11033), A.HI.C(30602));
            second.Add(A.II.C(11037), A.HI.C(30677));
            second.Add(A.II.C(11041), A.HI.C(30738));
            second.Add(A.II.C(11045), A.HI.C(30801));
            second.Add(A.II.C(11049), A.HI.C(30902));
            second.Add(A.II.C(11053), A.HI.C(31001));
            second.Add(A.II.C(11057), A.HI.C(31102));
            second.Add(A.II.C(11061), A.HI.C(31165));
            second.Add(A.II.C(11065), A.HI.C(31290));
            second.Add(A.II.C(11069), A.HI.C(31329));
            second.Add(A.II.C(11073), A.HI.C(31368));
            second.Add(A.II.C(11077), A.HI.C(31405));
            second.Add(A.II.C(11081), A.HI.C(31450));
            second.Add(A.II.C(11085), A.HI.C(31481));
            second.Add(A.II.C(11089), A.HI.C(31524));
            second.Add(A.II.C(11093), A.HI.C(31563));
            second.Add(A.II.C(11097), A.HI.C(31610));
            second.Add(A.II.C(11101), A.HI.C(31643));
            second.Add(A.II.C(11105), A.HI.C(31678));
            second.Add(A.II.C(11109), A.HI.C(31687));
            second.Add(A.II.C(11113), A.HI.C(31700));
            second.Add(A.II.C(11117), A.HI.C(30546));
            second.Add(A.II.C(11121), A.HI.C(30573));
            second.Add(A.II.C(11125), A.HI.C(31741));
            second.Add(A.II.C(11129), A.HI.C(31748));
            second.Add(A.II.C(11133), A.HI.C(31757));
            second.Add(A.II.C(11137), A.HI.C(31766));
            second.Add(A.II.C(11141), A.HI.C(31813));
            second.Add(A.II.C(11145), A.HI.C(31836));
            second.Add(A.II.C(11149), A.HI.C(27847));
            second.Add(A.II.C(11153), A.HI.C(31849));
            second.Add(A.II.C(11157), A.HI.C(31858));
            second.Add(A.II.C(11161), A.HI.C(31869));
            second.Add(A.II.C(11165), A.HI.C(31886));
            second.Add(A.II.C(11169), A.HI.C(31909));
            second.Add(A.II.C(11173), A.HI.C(31918));
            second.Add(A.II.C(11177), A.HI.C(31943));
            second.Add(A.II.C(11181), A.HI.C(3571));
            second.Add(A.II.C(11185), A.HI.C(31960));
            second.Add(A.II.C(11189), A.HI.C(31989));
            second.Add(A.II.C(11193), A.HI.C(32028));
            second.Add(A.II.C(11197), A.HI.C(32055));
            second.Add(A.II.C(11201), A.HI.C(32080));
            second.Add(A.II.C(11205), A.HI.C(32109));
            second.Add(A.II.C(11209), A.HI.C(32174));
            second.Add(A.II.C(11213), A.HI.C(22183));
            second.Add(A.II.C(11217), A.HI.C(32237));
            // 22255 serves as the value again later in this table, and also serves in the first
            // table. One value argument can back several keys in several tables.
            second.Add(A.II.C(11221), A.HI.C(22255));
            second.Add(A.II.C(11225), A.HI.C(32282));
            second.Add(A.II.C(11229), A.HI.C(32375));
            second.Add(A.II.C(11233), A.HI.C(22380));
            second.Add(A.II.C(11237), A.HI.C(32400));
            second.Add(A.II.C(11241), A.HI.C(32413));
            second.Add(A.II.C(11245), A.HI.C(32450));
            second.Add(A.II.C(11249), A.HI.C(32465));
            second.Add(A.II.C(11253), A.HI.C(32494));
            second.Add(A.II.C(11257), A.HI.C(32511));
            second.Add(A.II.C(11261), A.HI.C(32594));
            second.Add(A.II.C(11265), A.HI.C(32613));
            second.Add(A.II.C(11269), A.HI.C(22831));
            second.Add(A.II.C(11273), A.HI.C(32730));
            second.Add(A.II.C(11277), A.HI.C(32807));
            second.Add(A.II.C(11281), A.HI.C(32884));
            second.Add(A.II.C(11285), A.HI.C(32919));
            second.Add(A.II.C(11289), A.HI.C(32972));
            second.Add(A.II.C(11293), A.HI.C(22255));
            second.Add(A.II.C(11297), A.HI.C(33073));
            second.Add(A.II.C(11301), A.HI.C(33126));
            second.Add(A.II.C(11305), A.HI.C(33209));
            second.Add(A.II.C(11309), A.HI.C(33220));
            second.Add(A.II.C(11313), A.HI.C(33301));
            second.Add(A.II.C(11317), A.HI.C(33318));
            second.Add(A.II.C(11321), A.HI.C(33349));
            second.Add(A.II.C(11325), A.HI.C(33400));
            second.Add(A.II.C(11329), A.HI.C(33443));
            second.Add(A.II.C(11333), A.HI.C(33641));
            second.Add(A.II.C(11337), A.HI.C(33955));
            second.Add(A.II.C(11341), A.HI.C(34223));
            second.Add(A.II.C(11345), A.HI.C(34258));
            second.Add(A.II.C(11349), A.HI.C(34297));
            second.Add(A.II.C(11353), A.HI.C(34344));
            second.Add(A.II.C(11357), A.HI.C(34427));
            second.Add(A.II.C(11361), A.HI.C(34518));
            second.Add(A.II.C(11365), A.HI.C(34541));
            second.Add(A.II.C(11369), A.HI.C(3571));
            second.Add(A.II.C(11373), A.HI.C(34630));
            second.Add(A.II.C(11377), A.HI.C(34671));
            second.Add(A.II.C(11381), A.HI.C(34698));
            second.Add(A.II.C(11385), A.HI.C(25245));
            second.Add(A.II.C(11389), A.HI.C(34783));
            second.Add(A.II.C(11393), A.HI.C(34816));
            second.Add(A.II.C(11397), A.HI.C(34843));
            second.Add(A.II.C(11401), A.HI.C(34854));
            second.Add(A.II.C(11405), A.HI.C(34861));
            second.Add(A.II.C(11409), A.HI.C(34872));
            second.Add(A.II.C(11413), A.HI.C(10131));
            second.Add(A.II.C(11417), A.HI.C(34885));
            second.Add(A.II.C(11421), A.HI.C(34902));
            second.Add(A.II.C(11425), A.HI.C(34911));
            second.Add(A.II.C(11429), A.HI.C(34924));
            second.Add(A.II.C(11433), A.HI.C(35001));
            second.Add(A.II.C(11437), A.HI.C(35076));
            second.Add(A.II.C(11441), A.HI.C(35085));
            second.Add(A.II.C(11445), A.HI.C(35096));
            second.Add(A.II.C(11449), A.HI.C(35109));
            second.Add(A.II.C(11453), A.HI.C(35162));
            second.Add(A.II.C(11457), A.HI.C(34541));
            second.Add(A.II.C(11461), A.HI.C(35199));
            second.Add(A.II.C(11465), A.HI.C(35216));
            second.Add(A.II.C(11469), A.HI.C(35233));
            second.Add(A.II.C(11473), A.HI.C(35290));
            second.Add(A.II.C(11477), A.HI.C(35385));
            second.Add(A.II.C(11481), A.HI.C(35404));
            second.Add(A.II.C(11485), A.HI.C(35461));
            second.Add(A.II.C(11489), A.HI.C(35530));
            second.Add(A.II.C(11493), A.HI.C(35587));
            second.Add(A.II.C(11497), A.HI.C(35634));
            second.Add(A.II.C(11501), A.HI.C(35679));
            second.Add(A.II.C(11505), A.HI.C(35750));
            second.Add(A.II.C(11509), A.HI.C(35777));
            second.Add(A.II.C(11513), A.HI.C(35806));
            second.Add(A.II.C(11517), A.HI.C(35861));
            second.Add(A.II.C(11521), A.HI.C(35902));
            second.Add(A.II.C(11525), A.HI.C(35981));
            second.Add(A.II.C(11529), A.HI.C(36123));
            second.Add(A.II.C(11533), A.HI.C(36140));
            second.Add(A.II.C(11537), A.HI.C(36183));
            // The last three entries use the same value arguments, 26983, 27004 and 27011, as the
            // last three entries of the first table.
            second.Add(A.II.C(11541), A.HI.C(26983));
            second.Add(A.II.C(11545), A.HI.C(27004));
            second.Add(A.II.C(11549), A.HI.C(27011));

            // Unlike the other two, this third table stores A.HI.C(36263) for nearly every key,
            // and a literal empty string for a few. Its key arguments run from 11553 to 12453 in
            // steps of 4, 226 entries.
            Dictionary<int, string> third = new Dictionary<int, string>();
            // The third table name must differ from the other two as a string, or languages.Add
            // throws ArgumentException.
            languages.Add(A.HI.C(36254), third);

            // The value argument is the same on almost every line of this table, so Get returns
            // one shared text for most keys whenever this language is current.
            third.Add(A.II.C(11553), A.HI.C(36263));
            third.Add(A.II.C(11557), A.HI.C(36263));
            third.Add(A.II.C(11561), A.HI.C(36263));
            third.Add(A.II.C(11565), A.HI.C(36263));
            third.Add(A.II.C(11569), A.HI.C(36263));
            third.Add(A.II.C(11573), A.HI.C(36263));
            third.Add(A.II.C(11577), A.HI.C(36263));
            third.Add(A.II.C(11581), A.HI.C(36263));
            third.Add(A.II.C(11585), A.HI.C(36263));
            third.Add(A.II.C(11589), A.HI.C(36263));
            third.Add(A.II.C(11593), A.HI.C(36263));
            third.Add(A.II.C(11597), A.HI.C(36263));
            third.Add(A.II.C(11601), A.HI.C(36263));
            third.Add(A.II.C(11605), A.HI.C(36263));
            third.Add(A.II.C(11609), A.HI.C(36263));
            third.Add(A.II.C(11613), A.HI.C(36263));
            third.Add(A.II.C(11617), A.HI.C(36263));
            third.Add(A.II.C(11621), A.HI.C(36263));
            third.Add(A.II.C(11625), A.HI.C(36263));
            third.Add(A.II.C(11629), A.HI.C(36263));
            third.Add(A.II.C(11633), A.HI.C(36263));
            third.Add(A.II.C(11637), A.HI.C(36263));
            third.Add(A.II.C(11641), A.HI.C(36263));
            third.Add(A.II.C(11645), A.HI.C(36263));
            third.Add(A.II.C(11649), A.HI.C(36263));
            third.Add(A.II.C(11653), A.HI.C(36263));
            third.Add(A.II.C(11657), A.HI.C(36263));
            third.Add(A.II.C(11661), A.HI.C(36263));
            third.Add(A.II.C(11665), A.HI.C(36263));
            third.Add(A.II.C(11669), A.HI.C(36263));
            third.Add(A.II.C(11673), A.HI.C(36263));
            third.Add(A.II.C(11677), A.HI.C(36263));
            third.Add(A.II.C(11681), A.HI.C(36263));
            third.Add(A.II.C(11685), A.HI.C(36263));
            third.Add(A.II.C(11689), A.HI.C(36263));
            third.Add(A.II.C(11693), A.HI.C(36263));
            third.Add(A.II.C(11697), A.HI.C(36263));
            third.Add(A.II.C(11701), A.HI.C(36263));
            third.Add(A.II.C(11705), A.HI.C(36263));
            third.Add(A.II.C(11709), A.HI.C(36263));
            third.Add(A.II.C(11713), A.HI.C(36263));
            third.Add(A.II.C(11717), A.HI.C(36263));
            third.Add(A.II.C(11721), A.HI.C(36263));
            third.Add(A.II.C(11725), A.HI.C(36263));
            third.Add(A.II.C(11729), A.HI.C(36263));
            third.Add(A.II.C(11733), A.HI.C(36263));
            third.Add(A.II.C(11737), A.HI.C(36263));
            third.Add(A.II.C(11741), A.HI.C(36263));
            third.Add(A.II.C(11745), A.HI.C(36263));
            third.Add(A.II.C(11749), A.HI.C(36263));
            third.Add(A.II.C(11753), A.HI.C(36263));
            third.Add(A.II.C(11757), A.HI.C(36263));
            third.Add(A.II.C(11761), A.HI.C(36263));
            third.Add(A.II.C(11765), A.HI.C(36263));
            third.Add(A.II.C(11769), A.HI.C(36263));
            third.Add(A.II.C(11773), A.HI.C(36263));
            third.Add(A.II.C(11777), A.HI.C(36263));
            third.Add(A.II.C(11781), A.HI.C(36263));
            third.Add(A.II.C(11785), A.HI.C(36263));
            third.Add(A.II.C(11789), A.HI.C(36263));
            third.Add(A.II.C(11793), A.HI.C(36263));
            // This key and the two after it map to an empty string rather than to A.HI.C(36263).
            // Because the keys are present, Get returns the empty string for them, not the
            // A.HI.C(36274) fallback it uses for missing keys.
            third.Add(A.II.C(11797), "");
            third.Add(A.II.C(11801), "");
            third.Add(A.II.C(11805), "");
            third.Add(A.II.C(11809), A.HI.C(36263));
            third.Add(A.II.C(11813), A.HI.C(36263));
            third.Add(A.II.C(11817), A.HI.C(36263));
            third.Add(A.II.C(11821), A.HI.C(36263));
            third.Add(A.II.C(11825), A.HI.C(36263));
            third.Add(A.II.C(11829), A.HI.C(36263));
            third.Add(A.II.C(11833), A.HI.C(36263));
            third.Add(A.II.C(11837), A.HI.C(36263));
            third.Add(A.II.C(11841), A.HI.C(36263));
            third.Add(A.II.C(11845), A.HI.C(36263));
            third.Add(A.II.C(11849), A.HI.C(36263));
            third.Add(A.II.C(11853), A.HI.C(36263));
            third.Add(A.II.C(11857), A.HI.C(36263));
            third.Add(A.II.C(11861), A.HI.C(36263));
            third.Add(A.II.C(11865), A.HI.C(36263));
            third.Add(A.II.C(11869), A.HI.C(36263));
            third.Add(A.II.C(11873), A.HI.C(36263));
            third.Add(A.II.C(11877), A.HI.C(36263));
            third.Add(A.II.C(11881), A.HI.C(36263));
            third.Add(A.II.C(11885), A.HI.C(36263));
            third.Add(A.II.C(11889), A.HI.C(36263));
            third.Add(A.II.C(11893), A.HI.C(36263));
            third.Add(A.II.C(11897), A.HI.C(36263));
            third.Add(A.II.C(11901), A.HI.C(36263));
            third.Add(A.II.C(11905), A.HI.C(36263));
            third.Add(A.II.C(11909), A.HI.C(36263));
            third.Add(A.II.C(11913), A.HI.C(36263));
            third.Add(A.II.C(11917), A.HI.C(36263));
            third.Add(A.II.C(11921), A.HI.C(36263));
            third.Add(A.II.C(11925), A.HI.C(36263));
            third.Add(A.II.C(11929), A.HI.C(36263));
            third.Add(A.II.C(11933), A.HI.C(36263));
            third.Add(A.II.C(11937), A.HI.C(36263));
            third.Add(A.II.C(11941), A.HI.C(36263));
            third.Add(A.II.C(11945), A.HI.C(36263));
            third.Add(A.II.C(11949), A.HI.C(36263));
            third.Add(A.II.C(11953), A.HI.C(36263));
            third.Add(A.II.C(11957), A.HI.C(36263));
            third.Add(A.II.C(11961), A.HI.C(36263));
            third.Add(A.II.C(11965), A.HI.C(36263));
            third.Add(A.II.C(11969), A.HI.C(36263));
            third.Add(A.II.C(11973), A.HI.C(36263));
            third.Add(A.II.C(11977), A.HI.C(36263));
            third.Add(A.II.C(11981), A.HI.C(36263));
            third.Add(A.II.C(11985), A.HI.C(36263));
            third.Add(A.II.C(11989), A.HI.C(36263));
            third.Add(A.II.C(11993), A.HI.C(36263));
            third.Add(A.II.C(11997), A.HI.C(36263));
            third.Add(A.II.C(12001), A.HI.C(36263));
            // This key also maps to an empty string, with the same effect on Get as the empty
            // entries above.
            third.Add(A.II.C(12005), "");
            third.Add(A.II.C(12009), A.HI.C(36263));
            third.Add(A.II.C(12013), A.HI.C(36263));
            third.Add(A.II.C(12017), A.HI.C(36263));
            third.Add(A.II.C(12021), A.HI.C(36263));
            third.Add(A.II.C(12025), A.HI.C(36263));
            third.Add(A.II.C(12029), A.HI.C(36263));
            third.Add(A.II.C(12033), A.HI.C(36263));
            third.Add(A.II.C(12037), A.HI.C(36263));
            third.Add(A.II.C(12041), A.HI.C(36263));
            third.Add(A.II.C(12045), A.HI.C(36263));
            third.Add(A.II.C(12049), A.HI.C(36263));
            third.Add(A.II.C(12053), A.HI.C(36263));
            third.Add(A.II.C(12057), A.HI.C(36263));
            third.Add(A.II.C(12061), A.HI.C(36263));
            third.Add(A.II.C(12065), A.HI.C(36263));
            third.Add(A.II.C(12069), A.HI.C(36263));
            third.Add(A.II.C(12073), A.HI.C(36263));
            third.Add(A.II.C(12077), A.HI.C(36263));
            third.Add(A.II.C(12081), A.HI.C(36263));
            third.Add(A.II.C(12085), A.HI.C(36263));
            third.Add(A.II.C(12089), A.HI.C(36263));
            third.Add(A.II.C(12093), A.HI.C(36263));
            third.Add(A.II.C(12097), A.HI.C(36263));
            third.Add(A.II.C(12101), A.HI.C(36263));
            third.Add(A.II.C(12105), A.HI.C(36263));
            third.Add(A.II.C(12109), A.HI.C(36263));
            third.Add(A.II.C(12113), A.HI.C(36263));
            third.Add(A.II.C(12117), A.HI.C(36263));
            third.Add(A.II.C(12121), A.HI.C(36263));
            third.Add(A.II.C(12125), A.HI.C(36263));
            third.Add(A.II.C(12129), A.HI.C(36263));
            third.Add(A.II.C(12133), A.HI.C(36263));
            third.Add(A.II.C(12137), A.HI.C(36263));
            third.Add(A.II.C(12141), A.HI.C(36263));
            third.Add(A.II.C(12145), A.HI.C(36263));
            third.Add(A.II.C(12149), A.HI.C(36263));
            third.Add(A.II.C(12153), A.HI.C(36263));
            third.Add(A.II.C(12157), A.HI.C(36263));
            third.Add(A.II.C(12161), A.HI.C(36263));
            third.Add(A.II.C(12165), A.HI.C(36263));
            third.Add(A.II.C(12169), A.HI.C(36263));
            third.Add(A.II.C(12173), A.HI.C(36263));
            third.Add(A.II.C(12177), A.HI.C(36263));
            third.Add(A.II.C(12181), A.HI.C(36263));
            third.Add(A.II.C(12185), A.HI.C(36263));
            third.Add(A.II.C(12189), A.HI.C(36263));
            third.Add(A.II.C(12193), A.HI.C(36263));
            // Three more keys in a row map to an empty string.
            third.Add(A.II.C(12197), "");
            third.Add(A.II.C(12201), "");
            third.Add(A.II.C(12205), "");
            third.Add(A.II.C(12209), A.HI.C(36263));
            third.Add(A.II.C(12213), A.HI.C(36263));
            third.Add(A.II.C(12217), A.HI.C(36263));
            third.Add(A.II.C(12221), A.HI.C(36263));
            third.Add(A.II.C(12225), A.HI.C(36263));
            third.Add(A.II.C(12229), A.HI.C(36263));
            third.Add(A.II.C(12233), A.HI.C(36263));
            // This entry and the next are the last empty-string values in the table. Every entry
            // after them maps to A.HI.C(36263) again.
            third.Add(A.II.C(12237), "");
            third.Add(A.II.C(12241), "");
            third.Add(A.II.C(12245), A.HI.C(36263));
            third.Add(A.II.C(12249), A.HI.C(36263));
            third.Add(A.II.C(12253), A.HI.C(36263));
            third.Add(A.II.C(12257), A.HI.C(36263));
            third.Add(A.II.C(12261), A.HI.C(36263));
            third.Add(A.II.C(12265), A.HI.C(36263));
            third.Add(A.II.C(12269), A.HI.C(36263));
            third.Add(A.II.C(12273), A.HI.C(36263));
            third.Add(A.II.C(12277), A.HI.C(36263));
            third.Add(A.II.C(12281), A.HI.C(36263));
            third.Add(A.II.C(12285), A.HI.C(36263));
            third.Add(A.II.C(12289), A.HI.C(36263));
            third.Add(A.II.C(12293), A.HI.C(36263));
            third.Add(A.II.C(12297), A.HI.C(36263));
            third.Add(A.II.C(12301), A.HI.C(36263));
            third.Add(A.II.C(12305), A.HI.C(36263));
            third.Add(A.II.C(12309), A.HI.C(36263));
            third.Add(A.II.C(12313), A.HI.C(36263));
            third.Add(A.II.C(12317), A.HI.C(36263));
            third.Add(A.II.C(12321), A.HI.C(36263));
            third.Add(A.II.C(12325), A.HI.C(36263));
            third.Add(A.II.C(12329), A.HI.C(36263));
            third.Add(A.II.C(12333), A.HI.C(36263));
            third.Add(A.II.C(12337), A.HI.C(36263));
            third.Add(A.II.C(12341), A.HI.C(36263));
            third.Add(A.II.C(12345), A.HI.C(36263));
            third.Add(A.II.C(12349), A.HI.C(36263));
            third.Add(A.II.C(12353), A.HI.C(36263));
            third.Add(A.II.C(12357), A.HI.C(36263));
            third.Add(A.II.C(12361), A.HI.C(36263));
            third.Add(A.II.C(12365), A.HI.C(36263));
            third.Add(A.II.C(12369), A.HI.C(36263));
            third.Add(A.II.C(12373), A.HI.C(36263));
            third.Add(A.II.C(12377), A.HI.C(36263));
            third.Add(A.II.C(12381), A.HI.C(36263));
            third.Add(A.II.C(12385), A.HI.C(36263));
            third.Add(A.II.C(12389), A.HI.C(36263));
            third.Add(A.II.C(12393), A.HI.C(36263));
            third.Add(A.II.C(12397), A.HI.C(36263));
            third.Add(A.II.C(12401), A.HI.C(36263));
            third.Add(A.II.C(12405), A.HI.C(36263));
            third.Add(A.II.C(12409), A.HI.C(36263));
            third.Add(A.II.C(12413), A.HI.C(36263));
            third.Add(A.II.C(12417), A.HI.C(36263));
            third.Add(A.II.C(12421), A.HI.C(36263));
            third.Add(A.II.C(12425), A.HI.C(36263));
            third.Add(A.II.C(12429), A.HI.C(36263));
            third.Add(A.II.C(12433), A.HI.C(36263));
            third.Add(A.II.C(12437), A.HI.C(36263));
            third.Add(A.II.C(12441), A.HI.C(36263));
            third.Add(A.II.C(12445), A.HI.C(36263));
            third.Add(A.II.C(12449), A.HI.C(36263));
            // Init makes no check across tables. Each table holds exactly the keys its own Add
            // calls give it, and a key missing from the current table only shows up later, as the
            // fallback string from Get.
            third.Add(A.II.C(12453), A.HI.C(36263));
        }

        /// <summary>
        /// System language code that selects English, and the names of the German and English
        /// tables, as the background service sets them.
        /// </summary>
        public const string CultureEN = "en";
        /// <summary>
        /// Being const, this value is compiled into any code that uses it. Changing it means
        /// recompiling those callers. It selects a table only if it equals a table name from Init
        /// exactly, with the same case.
        /// </summary>
        public const string CurrentLanguageEN = "en";
        /// <summary>
        /// As with the value above, assigning this to CurrentLanguage selects a table only on an
        /// exact, case-sensitive match with one of the A.HI.C table names. Otherwise every Get call
        /// returns the fallback string.
        /// </summary>
        public const string CurrentLanguageDE = "de";

        /// <summary>
        /// Reads and writes the shared currentLanguage field. It makes sure Init has run before
        /// either access.
        /// </summary>
        public static string CurrentLanguage
        {
            // Running Init on the first read lets a caller who has never set a language see the
            // value Init chose, such as the first table's name when A.II.C(9741) is zero.
            get
            {
                if (languages == null)
                {
                    Init();
                }
                return currentLanguage;
            }
            // Init runs before the assignment below. If it did not, the value set here could later
            // be overwritten when a read or Get ran Init and took the branch that sets
            // currentLanguage.
            set
            {
                if (languages == null)
                {
                    Init();
                }
                // The value is not checked against the table names. A string that names no table
                // is stored as given, and from then on Get returns the fallback for every key
                // until a matching name is set.
                currentLanguage = value;
            }
        }

        /// <summary>
        /// Lists the names of the built tables, building them first if needed.
        /// </summary>
        public static List<string> AvailableLanguages
        {
            get
            {
                if (languages == null)
                {
                    Init();
                }
                // A new list is built on each call. Callers can add to it or remove from it
                // without changing the tables, and a later call does not see their changes. After
                // a full Init run it holds three names.
                List<string> list = new List<string>();
                // Order follows the enumeration order of the Dictionary keys. The Dictionary type
                // does not promise that order, so callers should not rely on a position in the
                // list.
                foreach (string language in languages.Keys)
                {
                    list.Add(language);
                }

                // The returned list is a copy taken at call time. It is not refreshed if later
                // code changes the tables.
                return list;
            }
        }

        /// <summary>
        /// The debugger steps over this method rather than into it. Stepping into a Get call during
        /// debugging therefore lands in the caller's next line, not inside the lookup.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static string Get(Text text)
        {
            // This guard gives Get the same lazy build as the properties. Get can be the first
            // member ever called and still find the tables filled.
            if (languages == null)
            {
                Init();
            }
            // Checks the outer map first. If currentLanguage names no table, both inner lookups
            // are skipped and control goes straight to the fallback at the end.
            if (languages.ContainsKey(currentLanguage))
            {
                // The argument becomes a key through an int cast. The cast value must equal the
                // int that A.II.C gave for that entry in Init, or this check fails and the
                // fallback is returned.
                if (languages[currentLanguage].ContainsKey((int)text))
                {
                    // Returns the stored text for the key as it is. In the third table that can be
                    // the shared A.HI.C(36263) text or an empty string.
                    return languages[currentLanguage][(int)text];
                }
            }
            // The same fallback covers both a missing language and a missing key, so a caller
            // cannot tell the two cases apart from the returned string.
            return A.HI.C(36274);
        }
    }
}
