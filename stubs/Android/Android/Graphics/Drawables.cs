// Stand-in for Android (Mono.Android): Android.Graphics.Drawables, kept as descriptions (resource id, colour); nothing is drawn.
using System;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public int Alpha { get; set; } = 255;

        public interface ICallback : IJavaObject, IDisposable
        {
            void InvalidateDrawable(Drawable who);

            void ScheduleDrawable(Drawable who, Java.Lang.IRunnable what, long when);

            void UnscheduleDrawable(Drawable who, Java.Lang.IRunnable what);
        }
    }

    /// <summary>A drawable from the app's resources, known by its id (stand-in).</summary>
    public class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; }

        public string Name
        {
            get { return Android.Content.Res.ResourceTable.NameOfAny(ResourceId); }
        }

        public override string ToString()
        {
            return "@drawable/" + (Name ?? ResourceId.ToString());
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override string ToString()
        {
            return Color.ToString();
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>
        /// The resources argument is ignored here; Android uses it to set the bitmap's target
        /// density.
        /// </summary>
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }

    public class GradientDrawable : Drawable
    {
        public GradientDrawable()
        {
        }

        public Color Color { get; private set; }

        public float CornerRadius { get; private set; }

        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        public void SetColor(int argb)
        {
            Color = new Color(argb);
        }

        /// <summary>
        /// Only the default colour is kept here, not the per-state colours Android keeps.
        /// </summary>
        public void SetColor(Android.Content.Res.ColorStateList colorStateList)
        {
            Color = new Color(colorStateList?.DefaultColor ?? 0);
        }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public void SetStroke(int width, Android.Content.Res.ColorStateList colorStateList)
        {
            StrokeWidth = width;
            StrokeColor = new Color(colorStateList?.DefaultColor ?? 0);
        }
    }
}
