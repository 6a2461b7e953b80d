// Stand-in for Unity's web requests (UnityEngine.Networking.UnityWebRequest, UnityWebRequestTexture, UnityWebRequestMultimedia, DownloadHandlerTexture, DownloadHandlerAudioClip): file:// addresses are read from disk.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequest(string url) { this.url = url; }

        // The file is read at once and the operation reports done; a file that cannot be read
        // leaves the download handler empty, so GetContent gives null.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
                downloadHandler?.Receive(path, File.ReadAllBytes(path));
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            var op = new UnityWebRequestAsyncOperation();
            op.Complete();
            return op;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public abstract class DownloadHandler
    {
        internal abstract void Receive(string path, byte[] data);
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D texture;
        internal override void Receive(string path, byte[] data)
        {
            texture = new Texture2D(2, 2);
            texture.LoadImage(data);
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        AudioClip clip;
        // No sound is decoded: the clip is a blank one named after the file.
        internal override void Receive(string path, byte[] data) => clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), 1, 1, 44100, false);
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.clip;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip() };
    }
}
