using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MivoVik.Core.DataModel
{
    /// <summary>
    /// Observable list of transportation details with a title, for grouped display. The constructor
    /// copies the given items in.
    /// </summary>
    public class TransportationDataGroup : ObservableCollection<TransportationDetail>
    {
        public TransportationDataGroup(IEnumerable<TransportationDetail> collection, string title):base(collection)
        {
            Title = title;
        }

        public string Title { get; set; }
    }
}
