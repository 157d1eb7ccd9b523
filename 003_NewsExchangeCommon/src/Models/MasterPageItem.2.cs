using System;

namespace NewsExchangeCommon.Models
{
    /// <summary>
    /// TargetType holds a Type, not an instance; nothing is constructed by this class.
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
