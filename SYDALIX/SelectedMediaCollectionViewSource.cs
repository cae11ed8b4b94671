using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace SYDALIX
{
    /// <summary>
    /// The pictures and videos chosen for upload, in the order they were added.
    /// </summary>
    public class SelectedMediaCollectionViewSource
    {
        public List<CustomMedia> items = new List<CustomMedia>();

        public void AddImage(ImageData image)
        {
            Add(image, false);
        }

        public void AddVideo(ImageData video)
        {
            Add(video, true);
        }

        private void Add(ImageData media, bool isVideo)
        {
            // Null, and an ImageData already in the list, are ignored, so one item is never listed
            // twice.
            if (media == null || items.Exists(item => item.Media == media))
            {
                return;
            }
            // The flag is set on the ImageData itself.
            media.IsVideo = isVideo;
            items.Add(new CustomMedia(media));
        }
    }

    /// <summary>
    /// A chosen picture or video; FetchData hands over its data, reading the file first when only its path is known.
    /// </summary>
    public class CustomMedia
    {
        public ImageData Media { get; }

        public CustomMedia(ImageData media)
        {
            Media = media;
        }

        public void FetchData(Action<ImageData> completion)
        {
            // Data already held: completion runs at once on the calling thread. Otherwise it runs
            // on a pool thread.
            if (Media.Stream != null && Media.Stream.Length > 0)
            {
                completion?.Invoke(Media);
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    // Reads only when Url names an existing file. If reading fails, Stream keeps
                    // its previous value.
                    if (!string.IsNullOrEmpty(Media.Url) && File.Exists(Media.Url))
                    {
                        Media.Stream = File.ReadAllBytes(Media.Url);
                        Media.Length = Media.Stream.Length;
                    }
                }
                catch (Exception)
                {
                }
                // Completion gets null when there is still no data.
                completion?.Invoke(Media.Stream != null ? Media : null);
            });
        }
    }
}
