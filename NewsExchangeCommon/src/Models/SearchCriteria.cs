/*
 * Search parameters. Both lists start empty rather than null, so callers can add to them without
 * checks.
 */
using System;
using System.Collections.Generic;

namespace NewsExchangeCommon.Models
{
    public class SearchCriteria
    {
        public string Source { get; set; }
        public DateTime? StartDT { get; set; }
        public DateTime? EndDT { get; set; }
        public List<string> Categories { get; set; } = new List<string>();
        public List<string> TransmissionTypes { get; set; } = new List<string>();
    }
}
