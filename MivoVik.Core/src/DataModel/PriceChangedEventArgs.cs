/*
 * Event data giving a total's previous and new values as decimals.
 */
using System;

namespace MivoVik.Core.DataModel
{
    public class PriceChangedEventArgs : EventArgs
    {
        public decimal OldPrice { get; set; }

        public decimal NewPrice { get; set; }
    }
}
