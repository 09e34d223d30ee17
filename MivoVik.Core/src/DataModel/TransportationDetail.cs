/*
 * One shipped item with its serial, product and a link. Its properties carry no JSON names, so
 * they bind by their own names. OpenUrlCommand is created once and opens Url in the platform
 * browser.
 */
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.WebBrowser;
using Newtonsoft.Json;

namespace MivoVik.Core.DataModel
{
    public class TransportationDetail
    {
		public string SerialID { get; set; }

		public string Serial { get; set; }

		public string ProductName { get; set; }

		public string SnID { get; set; }

		public string ItemSent { get; set; }

        public string Url { get; set; }

        MvxAsyncCommand openUrlCommand;
        [JsonIgnore]
        public ICommand OpenUrlCommand 
        {
            get
            {
                // The browser task is resolved when the command runs, not when it is created, and
                // Url is read at that moment.
                openUrlCommand = openUrlCommand ?? new MvxAsyncCommand(async () => {
                    var task = Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>();
                    task.ShowWebPage(Url);
                });
                return openUrlCommand;
            }
        }
    }
}
