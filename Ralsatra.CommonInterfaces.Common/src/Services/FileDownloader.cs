using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;

namespace Ralsatra.CommonInterfaces.Common.Services
{
    public class FileDownloader : IFileDownloader
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<FileDownloader> _logger;

        public FileDownloader(HttpClient httpClient, ILogger<FileDownloader> logger)
        {
            _httpClient = httpClient;
            _logger = logger;
        }

        public async Task<byte[]> DownloadFile(string url)
        {
            try
            {
                using var response = await _httpClient.GetAsync(url);
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogWarning($"Downloading '{url}' returned {(int)response.StatusCode}");
                    return null;
                }

                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Downloading '{url}' failed");
                return null;
            }
        }
    }
}
