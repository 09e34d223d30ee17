/*
 * Declares file access for the app: streams from resources embedded in the core assembly, checks
 * that a file exists, file and photo picking through Xamarin.Essentials FileResult, and opening a
 * file for viewing.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MivoVik.Core.Services
{
    public interface IMediaService
    {
        Stream GetEmbedStreamFromCore(string path);
        bool FileExists(string path);
        Task<Stream> OpenReadAsync(FileResult fileResult);
        Task<FileResult> PickFileAsync(PickOptions options = null);
        Task<IEnumerable<FileResult>> PickMultipleFileAsync(PickOptions options = null);
        Task OpenFile(string path);
        Task<FileResult> PickPhotoAsync();
    }
}
