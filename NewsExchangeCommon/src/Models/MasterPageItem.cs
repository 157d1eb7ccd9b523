/*
 * Plain data holder pairing a title and icon source string with a Type.
 */
using System;
using Xamarin.Forms;

namespace NewsExchangeCommon.Models
{
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
