/*
 * Keeps a list of downloadable resource files that is cached across app runs in preferences. The
 * constructor restores the list from a Base64 string of Deflate-compressed JSON. When asked to
 * reload, RetriveAllFiles fetches the directory from the server, writes it back in that same
 * format and merges the new entries into the in-memory list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MivoVik.Core.DataModel;

namespace MivoVik.Core.Services
{
    public class RemoteFileService : IRemoteFileService
    {
        #region Properties
        private List<ResourceFile> FileCollection { get; set; }
        public IProxyService ProxyService { get; private set; }
        public IAppPreferenceService AppPreferenceService { get; private set; }
        #endregion
        public RemoteFileService(IProxyService proxyService, IAppPreferenceService appPreferenceService)
        {
            // Starts empty, so a missing or empty cached value leaves an empty list rather than
            // null.
            FileCollection = new List<ResourceFile>();
            this.ProxyService = proxyService;
            AppPreferenceService = appPreferenceService;

            string filesCompressed = AppPreferenceService.GetConfig("FileCollection", "");
            if(!string.IsNullOrEmpty(filesCompressed))
            {
                byte[] bytes = Convert.FromBase64String(filesCompressed);

                // Raw Deflate data without a header is read here, matching the format
                // RetriveAllFiles writes, so changing one side requires changing the other.
                using (var memStreamCompress = new MemoryStream(bytes))
                using (var defStream = new DeflateStream(memStreamCompress, CompressionMode.Decompress))
                using (var memStream = new MemoryStream())
                {
                    defStream.CopyTo(memStream);
                    memStream.Flush();
                    bytes = memStream.ToArray();

                    string fileStr = Encoding.UTF8.GetString(bytes);

                    var filesCached = JsonConvert.DeserializeObject<List<ResourceFile>>(fileStr);
                    FileCollection = new List<ResourceFile>(filesCached);
                }
            }
        }
        #region File download
        async Task<List<ResourceFile>> GetAllFiles()
        {
            var url = AppConstants.ServicePaths.GetDirectory ?? "";
            return await ProxyService.PostAsync<List<ResourceFile>>(url);
        }

        public async Task<List<ResourceFile>> RetriveAllFiles(bool forceReload)
        {
            if (forceReload)
            {
                var files = await GetAllFiles();

                // A failed fetch returns null and leaves both the stored cache and the in-memory
                // list unchanged.
                if (files == null)
                    return null;

                string filesStr = JsonConvert.SerializeObject(files);

                //Compress files
                using (var memStreamCompress = new MemoryStream())
                using (var defStream = new DeflateStream(memStreamCompress, CompressionMode.Compress))
                {
                    using (var memStream = new MemoryStream(Encoding.UTF8.GetBytes(filesStr)))
                    {
                        memStream.CopyTo(defStream);
                    }
                    defStream.Flush();
                    // The Deflate stream must be closed before the buffer is read, so that its
                    // final block is written; MemoryStream.ToArray still works after its stream is
                    // closed.
                    defStream.Close();
                    string fileCompressed = Convert.ToBase64String(memStreamCompress.ToArray());
                    AppPreferenceService.SetConfig("FileCollection", fileCompressed);
                }

                // An entry is added only when no cached entry has the same ID, FileType and
                // FileName. Existing entries therefore stay as they are, and entries the server no
                // longer lists remain in memory, while the stored cache holds only the fresh list.
                foreach (var file in files)
                {
                    var fileFound = FileCollection.Find(f => f.ID == file.ID && f.FileType == file.FileType && f.FileName == file.FileName);

                    if (fileFound == null)
                    {
                        FileCollection.Add(file);
                    }
                }
            }

            // Without forceReload this is whatever was restored or merged earlier, which may be
            // empty.
            return FileCollection;
        }

        #endregion
    }
}
