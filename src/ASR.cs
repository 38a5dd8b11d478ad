/*
 * Uploads a media file's bytes as a multipart form POST to a configured URL and turns the JSON
 * reply into a Transcript of timed segments and tokens. Control runs from TranscribeFile, which
 * reads the file, through TranscribeFileBytes, which parses, to UploadFileBytesAsync, which makes
 * the HTTP call and returns the raw body. Each Transcriber reuses one HttpClient for all its
 * calls.
 */
using System;
using System.Net.Http;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ALBELOR.ASR
{
    public class Segment
    {
        public int T0 { get; set; }
        public int T1 { get; set; }
        public string Text { get; set; }
        public Token[] Tokens { get; set; }
    }

    public class Token
    {
        public string Text { get; set; }
        public double Confidence { get; set; }
        public int T0 { get; set; }
        public int T1 { get; set; }
    }

    public class Transcriber
    {
        /// <summary>
        /// Shared by every upload from this instance and never disposed here.
        /// </summary>
        HttpClient TheClient = new HttpClient();
        string Url;
        public Transcriber(string url)
        {
            Url = url;
        }
        public async Task<Transcript> TranscribeFile(string file)
        {
            byte[] fileBytes = await File.ReadAllBytesAsync(file);

            return await TranscribeFileBytes(fileBytes);
        }
        public async Task<Transcript> TranscribeFileBytes(byte[] fileBytes)
        {
            // TranscribeFileBytes passes no content type, so every upload through it is labelled
            // video/mp4.
            return JsonConvert.DeserializeObject<Transcript>(
                await UploadFileBytesAsync(fileBytes)
            );
        }
        public async Task<string> UploadFileBytesAsync(byte[] fileBytes, string contentType = "video/mp4")
        {
            using (var form = new MultipartFormDataContent())
            {
                var fileContent = new ByteArrayContent(fileBytes);

                fileContent.Headers.Add("Content-Type", contentType);

                // The form part is named "file" and has no file name.
                form.Add(fileContent, "file");

                HttpResponseMessage httpResponse = await TheClient.PostAsync(Url, form);

                // A non-2xx status throws HttpRequestException, so an error body is never parsed
                // as a Transcript.
                httpResponse.EnsureSuccessStatusCode();

                return await httpResponse.Content.ReadAsStringAsync();
            }
        }
    }

    public class Transcript
    {
        public string Backend { get; set; }
        public double Duration { get; set; }
        public Segment[] Segments { get; set; }
        public string Text { get; set; }
    }
}
