/*
 * Search filter and paging state. The lists start empty, Limit defaults to 10 and Offset to 0, and
 * the strings and dates stay null until set.
 */
using System;
using System.Collections.Generic;

namespace NewsExchangeCommon.Models
{
    public class SearchFilters
    {
        public string SelectedSource { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public List<string> SelectedCategories { get; set; } = new List<string>();
        public List<string> SelectedTransmissionTypes { get; set; } = new List<string>();
        public int Limit { get; set; } = 10;
        public int Offset { get; set; }
        public string StartCdnId { get; set; }
        public string IncludeNonDiffused { get; set; }
        public string Search { get; set; }
    }
}
