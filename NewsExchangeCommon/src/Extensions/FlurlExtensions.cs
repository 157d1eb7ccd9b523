/*
 * Turns a SearchFilters object into query parameters on a Flurl request, with one named constant
 * per parameter. Selected categories and transmission types arrive as displayed names and are
 * mapped back to their codes through the NamedObjectExtensions display-name tables, then joined
 * with commas. Dates are sent in UTC in a fixed format, and numbers and strings are added only
 * when set. Each SetQueryParam result is reassigned to request, and that request is returned so
 * calls can chain.
 */
using Flurl;
using Flurl.Http;
using NewsExchangeCommon.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NewsExchangeCommon.Extensions
{
    public static class FlurlExtensions
    {
        public const string NEWS_CATEGORIES_PARAM = "categories";
        public const string NEWS_SOURCES_PARAM = "sources";
        public const string NEWS_TRANSMISSION_TYPES_PARAM = "transmissionTypes";
        public const string NEWS_START_PARAM = "startDate";
        public const string NEWS_STOP_PARAM = "stopDate";
        public const string NEWS_LIMIT_PARAM = "limit";
        public const string NEWS_OFFSET_PARAM = "offset";
        public const string NEWS_START_CDNID_PARAM = "startCdnid";
        public const string NEWS_SEARCH_PARAM = "text";
        public const string NEWS_INCLUDE_NON_DIFFUSED = "includeNonDiffused";

        /// <summary>
        /// searchFilters itself must not be null. Each filter is checked on its own, and a filter
        /// that is null, empty or not positive leaves its parameter off the query.
        /// </summary>
        public static IFlurlRequest WithSearchFilters(this IFlurlRequest request, SearchFilters searchFilters)
        {
            if (searchFilters.SelectedCategories != null && searchFilters.SelectedCategories.Count > 0)
            {
                var categories = new List<string>();
                foreach (var name in searchFilters.SelectedCategories)
                {
                    // This is a reverse lookup from displayed name to code. With the table mapping
                    // "MIDDLEEAST" to "MIDDLE-EAST", selecting "MIDDLE-EAST" and "AFRICA" sends
                    // "MIDDLEEAST,AFRICA", because names missing from the table pass through
                    // unchanged. If two codes share a displayed name, FirstOrDefault takes
                    // whichever comes first.
                    if (NamedObjectExtensions.DisplayedNameCategories.Values.Contains(name))
                    {
                        var key = NamedObjectExtensions.DisplayedNameCategories.Where(arg => arg.Value.Equals(name)).FirstOrDefault();
                        categories.Add(key.Key);
                    } else
                    {
                        categories.Add(name);
                    }
                }
                request = request.SetQueryParam(NEWS_CATEGORIES_PARAM, string.Join(",", categories));
            }

            if (searchFilters.SelectedSource != null)
            {
                // Only one source can be selected, so joining a one-element array yields the
                // source itself, with no comma.
                request = request.SetQueryParam(NEWS_SOURCES_PARAM, string.Join(",", new string[] { searchFilters.SelectedSource }));
            }

            if (searchFilters.SelectedTransmissionTypes != null && searchFilters.SelectedTransmissionTypes.Count > 0)
            {
                var transmissionTypes = new List<string>();
                foreach (var name in searchFilters.SelectedTransmissionTypes)
                {
                    if (NamedObjectExtensions.DisplayedNameTransmissionTypes.Values.Contains(name))
                    {
                        // Same reverse mapping as for categories, so a selected "NE#" is sent as
                        // "NE_D".
                        var key = NamedObjectExtensions.DisplayedNameTransmissionTypes.Where(arg => arg.Value.Equals(name)).FirstOrDefault();
                        transmissionTypes.Add(key.Key);
                    }
                    else
                    {
                        transmissionTypes.Add(name);
                    }
                }
                request = request.SetQueryParam(NEWS_TRANSMISSION_TYPES_PARAM, string.Join(",", transmissionTypes));
            }

            if (searchFilters.FromDate != null)
            {
                // Two-digit year, day first, with literal 'T' and 'z', in UTC. 5 March 2024 14:07:09
                // UTC becomes "05/03/24T14:07:09z" in any culture.
                request = request.SetQueryParam(NEWS_START_PARAM, searchFilters.FromDate?.ToUniversalTime().ToString("dd/MM/yy'T'HH:mm:ss'z'", CultureInfo.InvariantCulture));
            }

            if (searchFilters.ToDate != null)
            {
                // The stop date uses the same UTC format as the start date.
                request = request.SetQueryParam(NEWS_STOP_PARAM, searchFilters.ToDate?.ToUniversalTime().ToString("dd/MM/yy'T'HH:mm:ss'z'", CultureInfo.InvariantCulture));
            }

            // A zero or negative limit or offset counts as unset, so the server default applies.
            if (searchFilters.Limit > 0)
            {
                request = request.SetQueryParam(NEWS_LIMIT_PARAM, searchFilters.Limit);
            }

            if (searchFilters.Offset > 0)
            {
                request = request.SetQueryParam(NEWS_OFFSET_PARAM, searchFilters.Offset);
            }

            if (!string.IsNullOrEmpty(searchFilters.StartCdnId))
            {
                request = request.SetQueryParam(NEWS_START_CDNID_PARAM, searchFilters.StartCdnId);
            }

            if (!string.IsNullOrEmpty(searchFilters.Search))
            {
                // Flurl encodes query values, so the text is set as it is.
                request = request.SetQueryParam(NEWS_SEARCH_PARAM, searchFilters.Search);
            }

            // IncludeNonDiffused is a string and is passed on exactly as given whenever it is not
            // empty.
            if (!string.IsNullOrEmpty(searchFilters.IncludeNonDiffused))
            {
                request = request.SetQueryParam(NEWS_INCLUDE_NON_DIFFUSED, searchFilters.IncludeNonDiffused);
            }

            return request;
        }
    }
}
