/*
 * Holds the static tables that decide how category, source and transmission-type codes are shown:
 * code-to-displayed-name maps, blacklists of codes to hide, and sort ranks keyed by displayed
 * name. Extension methods read these tables to pull Qcodes from lists, rename a single item,
 * filter out blacklisted items and sort displayed names by rank. FlurlExtensions also reads the
 * name maps in reverse to turn selected names back into codes, so editing a name changes both what
 * is shown and what is sent. The maps and lists are settable and shared by every caller.
 */
using NewsExchangeCommon.Models.Realm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NewsExchangeCommon.Extensions
{
    public static class NamedObjectExtensions
    {
        #region Named lists

        /// <summary>
        /// Keyed by Qcode and valued by displayed name. If two keys share one value, a reverse
        /// lookup of that value finds only the first.
        /// </summary>
        public static Dictionary<string, string> DisplayedNameCategories { get; set; } = new Dictionary<string, string>()
        {
            { "MIDDLEEAST", "MIDDLE-EAST" },
            { "LOOK", "LOOK!" },
            { "CONSTRUCTIVE_STORIES", "CONSTRUCTIVE" },
            { "MAIN_STORY", "MAIN STORY"},
            { "FOREIGN_COVERAGE", "FOREIGN COVERAGE"},
            { "MIGRANT_CRISIS", "MIGRANT CRISIS"},
            { "AUSTRALASIA", "ASIA-PACIFIC" },
            { "FEATURES", "FEATURE" },
            { "UK_EUREFERENDUM", "UK EU REFERENDUM" },
            { "EURO_2016", "EURO 2016" },
            { "NO_BILLAG", "NO BILLAG" },
            { "WORLD_WARICENTENARY", "WORLD WAR CENTENARY" },
            { "RIO_OLYMPICGAMES", "RIO OLYMPIC GAMES" }
        };

        /// <summary>
        /// Empty, so every source is shown under its own Qcode.
        /// </summary>
        public static Dictionary<string, string> DisplayedNameSources { get; set; } = new Dictionary<string, string>()
        {

        };

        public static Dictionary<string, string> DisplayedNameTransmissionTypes { get; set; } = new Dictionary<string, string>()
        {
            { "NE_D", "NE#" }
        };

        #endregion

        #region Blacklists

        /// <summary>
        /// DisplayedCategories matches these exactly and case-sensitively against Category.Qcode,
        /// and drops any category that matches.
        /// </summary>
        public static List<string> BlacklistedCategories { get; set; } = new List<string>()
        {
            "EBU_EDIT",
            "EBU_SCRIPT",
            "ALSO_SHOWINERNO",
            "NEWS",
            "SPORTS"
        };

        /// <summary>
        /// Empty, so DisplayedSources keeps every source.
        /// </summary>
        public static List<string> BlacklistedSources { get; set; } = new List<string>()
        {
            
        };

        public static List<string> BlacklistedTransmissionTypes { get; set; } = new List<string>()
        {
            "WF",
            "WFC",
            "WFD",
            "SNEC",
            "NEC"
        };

        #endregion

        #region Order Lists

        /// <summary>
        /// Ranks are keyed by displayed names, not codes (for example "ASIA-PACIFIC", not
        /// "AUSTRALASIA"), so OrderCategories matches its inputs as displayed names. Each rank must
        /// be unique and below MaxOrderCategoriesList; otherwise two names share a slot and one of
        /// them is lost.
        /// </summary>
        public static readonly Dictionary<string, int> OrderCategoriesList = new Dictionary<string, int>()
        {
            { "AFRICA", 1 },
            { "AMERICAS", 2 },
            { "ASIA-PACIFIC", 3 },
            { "EUROPE", 4 },
            { "MIDDLE-EAST", 5 },
            { "MAIN STORY", 10 },
            { "BUSINESS", 20 },
            { "CULTURE", 21 },
            { "SCIENCE", 22 },
            { "MIGRANT CRISIS", 23 },
            { "LOOK!", 30 },
            { "FEATURE", 31 },
            { "LIGHTER", 32 },
            { "FOREIGN COVERAGE", 40 },
            { "CONSTRUCTIVE", 41 },
            { "UGC", 42 },
        };

        /// <summary>
        /// The first slot given to names missing from the rank table. Later unknown names take 51,
        /// 52 and so on, after every ranked name.
        /// </summary>
        public static readonly int MaxOrderCategoriesList = 50;

        /// <summary>
        /// Also keyed by displayed name: "NE#" is the displayed form of the code "NE_D".
        /// </summary>
        public static readonly Dictionary<string, int> OrderTransmissionTypesList = new Dictionary<string, int>()
        {
            { "ELTATIA", 1 },
            { "SPORT", 2 },
            { "EVF", 3 },
            { "NE", 4 },
            { "NE#", 5 },
            { "SNE", 6 },
            { "YNE", 7 },
            { "ERNO", 8 },
            { "ERNM", 9 },
            { "ERNE", 10 },
            { "EVNX", 11 },
            { "ENS", 12 },
        };

        public static readonly int MaxOrderTransmissionTypesList = 50;

        #endregion
        
        /// <summary>
        /// Projects each item's Qcode in list order, keeping null Qcodes as they are.
        /// </summary>
        public static List<string> QCodes(this IList<Category> categories)
        {
            return categories.Select(cat => cat.Qcode).ToList();
        }

        /// <summary>
        /// Equals is called on the argument, so a null qcode throws NullReferenceException, while
        /// an item with a null Qcode simply does not match.
        /// </summary>
        public static bool ContainsQCodes(this IList<Category> categories, string qcode)
        {
            return categories.Any(cat => qcode.Equals(cat.Qcode));
        }

        public static List<string> QCodes(this IList<Source> sources)
        {
            return sources.Select(cat => cat.Qcode).ToList();
        }

        public static bool ContainsQCodes(this IList<Source> sources, string qcode)
        {
            return sources.Any(cat => qcode.Equals(cat.Qcode));
        }

        public static List<string> QCodes(this IList<TransmissionType> transmissionTypes)
        {
            return transmissionTypes.Select(cat => cat.Qcode).ToList();
        }

        public static bool ContainsQCodes(this IList<TransmissionType> transmissionTypes, string qcode)
        {
            return transmissionTypes.Any(cat => qcode.Equals(cat.Qcode));
        }

        /// <summary>
        /// Falls back to the raw Qcode when the map has no entry: "MIDDLEEAST" shows as
        /// "MIDDLE-EAST", while "AFRICA" stays "AFRICA".
        /// </summary>
        public static string DisplayedCategoryName(this Category category)
        {
            if (DisplayedNameCategories.ContainsKey(category.Qcode))
            {
                return DisplayedNameCategories[category.Qcode];
            }
            return category.Qcode;
        }

        public static string DisplayedSourceName(this Source source)
        {
            if (DisplayedNameSources.ContainsKey(source.Qcode))
            {
                return DisplayedNameSources[source.Qcode];
            }
            return source.Qcode;
        }

        public static string DisplayedTransmissionTypeName(this TransmissionType transmissionType)
        {
            if (DisplayedNameTransmissionTypes.ContainsKey(transmissionType.Qcode))
            {
                return DisplayedNameTransmissionTypes[transmissionType.Qcode];
            }
            return transmissionType.Qcode;
        }

        /// <summary>
        /// Builds a new list eagerly, so later changes to the blacklist do not alter a result
        /// already returned.
        /// </summary>
        public static IEnumerable<Category> DisplayedCategories(this IEnumerable<Category> categories)
        {
            var ret = new List<Category>();
            foreach(var cat in categories)
            {
                if(!BlacklistedCategories.Contains(cat.Qcode))
                {
                    ret.Add(cat);
                }
            }
            return ret;
        }

        public static IEnumerable<Source> DisplayedSources(this IEnumerable<Source> sources)
        {
            var ret = new List<Source>();
            foreach (var cat in sources)
            {
                if (!BlacklistedSources.Contains(cat.Qcode))
                {
                    ret.Add(cat);
                }
            }
            return ret;
        }

        public static IEnumerable<TransmissionType> DisplayedTransmissionTypes(this IEnumerable<TransmissionType> transmissionTypes)
        {
            var ret = new List<TransmissionType>();
            foreach (var cat in transmissionTypes)
            {
                if (!BlacklistedTransmissionTypes.Contains(cat.Qcode))
                {
                    ret.Add(cat);
                }
            }
            return ret;
        }

        /// <summary>
        /// Sorts names by rank. For example, inputs "UGC", "ZZZ", "AFRICA", "QQQ" take slots 42,
        /// 50, 1 and 51 and come out as "AFRICA", "UGC", "ZZZ", "QQQ". Unknown names keep their
        /// input order after every ranked name.
        /// </summary>
        public static IEnumerable<string> OrderCategories(this IEnumerable<string> inputs)
        {
            var ret = new List<string>();
            var tmpList = new Dictionary<int, string>();
            int i = MaxOrderCategoriesList;

            foreach (var input in inputs)
            {
                if (OrderCategoriesList.ContainsKey(input))
                {
                    // A repeated ranked name overwrites its own slot, so duplicates collapse to
                    // one entry. Repeated unknown names each get a new slot, so all of them are
                    // kept.
                    tmpList[OrderCategoriesList[input]] = input;
                }
                else
                {
                    tmpList[i] = input;
                    i++;
                }
            }

            // Dictionary enumeration order is not sorted order, so the keys are sorted explicitly.
            foreach (var newI in tmpList.Keys.OrderBy(key => key))
            {
                ret.Add(tmpList[newI]);
            }

            return ret;
        }

        /// <summary>
        /// Uses the same slotting as OrderCategories with transmission-type ranks: "NE#", "XYZ",
        /// "ELTATIA" come out as "ELTATIA", "NE#", "XYZ".
        /// </summary>
        public static IEnumerable<string> OrderTransmissionTypes(this IEnumerable<string> inputs)
        {
            var ret = new List<string>();
            var tmpList = new Dictionary<int, string>();
            int i = MaxOrderTransmissionTypesList;

            foreach (var input in inputs)
            {
                if (OrderTransmissionTypesList.ContainsKey(input))
                {
                    tmpList[OrderTransmissionTypesList[input]] = input;
                }
                else
                {
                    tmpList[i] = input;
                    i++;
                }
            }

            foreach (var newI in tmpList.Keys.OrderBy(key => key))
            {
                ret.Add(tmpList[newI]);
            }

            return ret;
        }
    }
}
