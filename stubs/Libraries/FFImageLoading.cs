// Stand-in for the Xamarin.FFImageLoading package: ImageService.Instance.LoadUrl/LoadFile/LoadStream(...).Into(imageView)
// records the image source on the ImageView (ImageService.GetSource; a URL or file also as ImageView.ImageUri) and draws nothing.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Widget;

namespace FFImageLoading.Work
{
    public enum ImageSource
    {
        Filepath,
        Url,
        ApplicationBundle,
        CompiledResource,
        Stream,
        EmbeddedResource
    }

    /// <summary>
    /// A load that has been handed to the service.
    /// </summary>
    public interface IScheduledWork
    {
        bool IsCancelled { get; }

        bool IsCompleted { get; }

        void Cancel();
    }

    /// <summary>
    /// What to load and how: built by ImageService.Load..., finished by Into.
    /// </summary>
    public class TaskParameter : IDisposable
    {
        internal TaskParameter(ImageSource source, string path, Func<CancellationToken, Task<Stream>> stream)
        {
            Source = source;
            Path = path;
            Stream = stream;
        }

        public ImageSource Source { get; private set; }

        public string Path { get; private set; }

        public Func<CancellationToken, Task<Stream>> Stream { get; private set; }

        internal Action OnSuccessAction { get; private set; }

        internal Action<Exception> OnErrorAction { get; private set; }

        internal Action<IScheduledWork> OnFinishAction { get; private set; }

        public TaskParameter Retry(int retryCount = 0, int millisecondDelay = 0)
        {
            // Both arguments are ignored; nothing is fetched here, so nothing is retried.
            return this;
        }

        public TaskParameter Success(Action action)
        {
            OnSuccessAction = action;
            return this;
        }

        public TaskParameter Error(Action<Exception> action)
        {
            OnErrorAction = action;
            return this;
        }

        public TaskParameter Finish(Action<IScheduledWork> action)
        {
            OnFinishAction = action;
            return this;
        }

        public override string ToString()
        {
            return Source == ImageSource.Stream ? "stream" : Source.ToString().ToLowerInvariant() + ":" + Path;
        }

        public void Dispose()
        {
        }
    }

    internal sealed class ScheduledWork : IScheduledWork
    {
        public bool IsCancelled { get; private set; }

        public bool IsCompleted { get; set; }

        public void Cancel()
        {
            IsCancelled = true;
        }
    }
}

namespace FFImageLoading
{
    using FFImageLoading.Work;

    /// <summary>
    /// The image service. Loads are recorded, not fetched or decoded.
    /// </summary>
    public class ImageService
    {
        private static readonly ImageService instance = new ImageService();
        private static readonly ConditionalWeakTable<ImageView, TaskParameter> sources = new ConditionalWeakTable<ImageView, TaskParameter>();

        public static ImageService Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The last load put into this ImageView (null when none), e.g. for the Device's screen text.
        /// </summary>
        public static TaskParameter GetSource(ImageView imageView)
        {
            TaskParameter parameter;
            return imageView != null && sources.TryGetValue(imageView, out parameter) ? parameter : null;
        }

        public TaskParameter LoadUrl(string url, TimeSpan? cacheDuration = null)
        {
            // The cache duration is ignored, as nothing is fetched or cached.
            return new TaskParameter(ImageSource.Url, url, null);
        }

        public TaskParameter LoadFile(string filepath)
        {
            return new TaskParameter(ImageSource.Filepath, filepath, null);
        }

        public TaskParameter LoadStream(Func<CancellationToken, Task<Stream>> stream)
        {
            return new TaskParameter(ImageSource.Stream, null, stream);
        }

        /// <summary>
        /// The whole load runs on the caller's thread, so the success, error and finish callbacks
        /// have all run before Into returns; the library loads in the background and calls them
        /// later.
        /// </summary>
        internal static IScheduledWork Put(TaskParameter parameter, ImageView imageView)
        {
            var work = new ScheduledWork();
            try
            {
                if (imageView != null)
                {
                    sources.AddOrUpdate(imageView, parameter);
                    if (parameter.Path != null && parameter.Source != ImageSource.Stream)
                    {
                        imageView.SetImageURI(Android.Net.Uri.Parse(parameter.Path));
                    }
                }
                work.IsCompleted = true;
                parameter.OnSuccessAction?.Invoke();
            }
            catch (Exception e)
            {
                parameter.OnErrorAction?.Invoke(e);
            }
            parameter.OnFinishAction?.Invoke(work);
            return work;
        }
    }

    /// <summary>
    /// Into / IntoAsync for Android image views.
    /// </summary>
    public static class TaskParameterExtensions
    {
        public static IScheduledWork Into(this TaskParameter parameters, ImageView imageView)
        {
            return ImageService.Put(parameters, imageView);
        }

        public static Task IntoAsync(this TaskParameter parameters, ImageView imageView)
        {
            // The returned task is already complete, and a failure inside the load reaches only
            // the Error callback, never the task.
            ImageService.Put(parameters, imageView);
            return Task.CompletedTask;
        }
    }
}
