/*
 * Optional date range; either bound may be null.
 */
using System;

namespace NewsExchangeCommon.Models
{
    public class OutlookFilters
    {
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }
}
