/*
 * Exception type with no added data, identified by its type alone.
 */
using System;

namespace NewsExchangeCommon.Models.Exceptions
{
    public class NotFoundException : Exception
    {
        public NotFoundException() : base() { }
    }
}
