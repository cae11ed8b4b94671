// Stand-in for the phone: the Device does Android's part for the app. It reads the app assembly's manifest and its
// [Application] and [Activity(MainLauncher = true)] classes, creates the Application, starts the launcher activity,
// pumps the main-thread queue, shows the current screen as text and takes a user's typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android
{
    public class Device
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public Device(Assembly app, string dataFolder = null)
        {
            App = app;
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "sydalix-device");
        }

        public Assembly App { get; }

        public string DataFolder { get; }

        /// <summary>How long (real milliseconds) the main queue must stay idle before a step is over.</summary>
        public int QuietMillis { get; set; } = 400;

        /// <summary>The longest a step waits for the app to settle (real milliseconds).</summary>
        public int StepTimeoutMillis { get; set; } = 20000;

        public Activity Current
        {
            get { return ActivityStack.Top; }
        }

        /// <summary>The app's own folder: HOME (so MyDocuments) and Android's data folder point into it.</summary>
        public void Prepare()
        {
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", DataFolder);
            Application.DataFolder = Path.Combine(DataFolder, "data");
            ResourceTable.AppAssembly = App;
            ReadManifest();
        }

        /// <summary>Android's start: the Application, then the launcher activity.</summary>
        public Activity Start()
        {
            Prepare();
            MainThreadQueue.BindToCurrentThread();
            var types = App.GetTypes();
            var appType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
            if (appType != null)
            {
                Application.Create(appType);
            }
            var launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (launcher == null)
            {
                throw new InvalidOperationException("The app has no [Activity(MainLauncher = true)]");
            }
            ActivityStack.Launch(launcher);
            Settle();
            return Current;
        }

        private void ReadManifest()
        {
            using (var stream = App.GetManifestResourceStream("AndroidManifest.xml"))
            {
                if (stream == null)
                {
                    return;
                }
                var manifest = XDocument.Load(stream).Root;
                PackageManager.PackageNameValue = (string)manifest.Attribute("package") ?? PackageManager.PackageNameValue;
                PackageManager.VersionName = (string)manifest.Attribute(AndroidNs + "versionName") ?? PackageManager.VersionName;
                int code;
                if (int.TryParse((string)manifest.Attribute(AndroidNs + "versionCode"), out code))
                {
                    PackageManager.VersionCode = code;
                }
            }
        }

        /// <summary>The activities that Android would start by name: the app's [Activity] classes.</summary>
        public Type FindActivity(string name)
        {
            return App.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttribute<ActivityAttribute>() != null && (t.Name == name || t.FullName == name));
        }

        #region Main thread

        /// <summary>Runs the main queue until it has been idle for QuietMillis (background work posts back to it).</summary>
        public void Settle()
        {
            var started = DateTime.UtcNow;
            var idleSince = DateTime.UtcNow;
            while ((DateTime.UtcNow - started).TotalMilliseconds < StepTimeoutMillis)
            {
                if (MainThreadQueue.RunPending() > 0)
                {
                    idleSince = DateTime.UtcNow;
                    continue;
                }
                if ((DateTime.UtcNow - idleSince).TotalMilliseconds >= QuietMillis)
                {
                    return;
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>Lets time pass on the device's clock (delayed posts become due), then settles.</summary>
        public void Wait(long millis)
        {
            Settle();
            MainThreadQueue.AdvanceTime(millis);
            Settle();
        }

        /// <summary>Pumps until the condition holds or the time is up; true when it holds.</summary>
        public bool WaitUntil(Func<bool> condition, int timeoutMillis = 20000)
        {
            var started = DateTime.UtcNow;
            while ((DateTime.UtcNow - started).TotalMilliseconds < timeoutMillis)
            {
                MainThreadQueue.RunPending();
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return condition();
        }

        #endregion

        #region Hardware

        /// <summary>The phone's network: what the connectivity services report.</summary>
        public bool Network
        {
            get { return Android.Net.ConnectivityManager.IsConnected; }
            set
            {
                Android.Net.ConnectivityManager.IsConnected = value;
                Settle();
            }
        }

        /// <summary>A finger on the sensor: answers the pending fingerprint authentication.</summary>
        public void Fingerprint(bool recognised)
        {
            Android.Hardware.Fingerprints.FingerprintManager.Touch(recognised);
            Settle();
        }

        /// <summary>The phone's position (latitude, longitude): the location listeners get it.</summary>
        public void Location(double latitude, double longitude)
        {
            Android.Locations.LocationManager.SetLocation(latitude, longitude);
            Settle();
        }

        /// <summary>The user speaks to the open speech recogniser: its caller gets the text as the recognised result.</summary>
        public void Say(string text)
        {
            var request = ActivityStack.PendingExternal.LastOrDefault(r => r.Intent.Action == Android.Speech.RecognizerIntent.ActionRecognizeSpeech);
            if (request == null)
            {
                throw new InvalidOperationException("No speech recogniser is listening");
            }
            var data = new Intent().PutStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults, new List<string> { text });
            MainThreadQueue.RunOnMainThread(() => request.Complete(Result.Ok, data));
            Settle();
        }

        /// <summary>
        /// The user takes or picks a picture: answers the app's pending camera, gallery or document-picker request as
        /// Android does. The camera writes the file to the output URI the app asked for; a gallery or document picker
        /// hands back a content URI whose stream is the file.
        /// </summary>
        public void Picture(string file)
        {
            var request = ActivityStack.PendingExternal.LastOrDefault(r => PictureIntent(r.Intent) != null);
            if (request == null)
            {
                throw new InvalidOperationException("No camera, gallery or document picker is open");
            }
            var intent = PictureIntent(request.Intent);
            Intent data = null;
            if (intent.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                var output = (Android.Net.Uri)intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput);
                if (output == null)
                {
                    // No output named: the camera answers with the picture as the result's thumbnail ("data").
                    var extras = new Bundle();
                    extras.PutValue("data", Android.Graphics.BitmapFactory.DecodeFile(file));
                    data = new Intent().PutExtras(extras);
                }
                else
                {
                    File.Copy(file, ContentResolver.FilePathOf(output), true);
                }
            }
            else
            {
                data = new Intent();
                data.Data = Android.Net.Uri.Parse("content://media/external/images/media/" + (++pictureCount));
                ContentResolver.RegisterContentFile(data.Data, Path.GetFullPath(file));
            }
            MainThreadQueue.RunOnMainThread(() => request.Complete(Result.Ok, data));
            Settle();
        }

        private int pictureCount;

        /// <summary>The camera, gallery or document-picker intent of a request, or of the chooser that offers it; else null.</summary>
        private static Intent PictureIntent(Intent intent)
        {
            var offered = new List<Intent> { intent };
            if (intent.Action == Intent.ActionChooser)
            {
                offered.AddRange((intent.GetParcelableArrayExtra(Intent.ExtraInitialIntents) ?? new Android.OS.IParcelable[0]).OfType<Intent>());
                offered.Add(intent.GetParcelableExtra(Intent.ExtraIntent) as Intent);
            }
            var pickers = new[] { Android.Provider.MediaStore.ActionImageCapture, Intent.ActionGetContent, Intent.ActionPick, Intent.ActionOpenDocument };
            return offered.FirstOrDefault(i => i != null && pickers.Contains(i.Action));
        }

        #endregion

        #region Android's services

        /// <summary>A push message reaches the phone: Android broadcasts it to the app (its package name as the action) with its title and body.</summary>
        public void Notify(string title, string body)
        {
            Context.SendBroadcastFrom(null, new Intent(PackageManager.PackageNameValue).PutExtra("title", title).PutExtra("body", body));
            Settle();
        }

        /// <summary>Play services hand the app a new push token: Firebase's instance-id event goes to the app's service for it.</summary>
        public void RefreshToken(string token)
        {
            StartService(new Intent("com.google.firebase.INSTANCE_ID_EVENT").PutExtra("token", token));
        }

        /// <summary>Play services run the app's scheduled task with that tag, as when it falls due; the result the task gives.</summary>
        public int RunTask(string tag)
        {
            var result = new TaskResult();
            StartService(new Intent("com.google.android.gms.gcm.ACTION_TASK_READY").PutExtra("tag", tag).PutExtra("callback", result));
            if (!WaitUntil(() => result.Code != null, StepTimeoutMillis))
            {
                throw new InvalidOperationException("The task '" + tag + "' gave no result");
            }
            return result.Code.Value;
        }

        /// <summary>Android starts the app's [Service] whose [IntentFilter] takes the intent's action.</summary>
        private void StartService(Intent intent)
        {
            var type = App.GetTypes().FirstOrDefault(t => typeof(Service).IsAssignableFrom(t) && t.GetCustomAttribute<ServiceAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            if (type == null)
            {
                throw new InvalidOperationException("No service of the app takes " + intent.Action);
            }
            intent.SetClass(Application.Context, type);
            Application.Context.StartService(intent);
            Settle();
        }

        private sealed class TaskResult : ResultReceiver
        {
            public TaskResult() : base(null)
            {
            }

            public int? Code { get; private set; }

            protected override void OnReceiveResult(int resultCode, Bundle resultData)
            {
                Code = resultCode;
            }
        }

        #endregion

        #region Finding views

        private IEnumerable<View> Roots()
        {
            foreach (var dialog in Dialog.Showing.Reverse())
            {
                var root = dialog.Window?.DecorView;
                if (root != null)
                {
                    yield return root;
                }
            }
            var top = Current;
            if (top?.Window?.DecorView != null)
            {
                yield return top.Window.DecorView;
            }
        }

        private static IEnumerable<View> Walk(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return view;
            var group = view as ViewGroup;
            if (group != null)
            {
                // A pager's page on screen comes before the pages beside it.
                var page = (group as AndroidX.ViewPager.Widget.ViewPager)?.CurrentPageView;
                foreach (var child in group.Children.OrderBy(c => c == page ? 0 : 1).ToList())
                {
                    foreach (var v in Walk(child))
                    {
                        yield return v;
                    }
                }
            }
        }

        public static string IdName(View view)
        {
            return view.Id > 0 ? ResourceTable.NameOfAny(view.Id) : null;
        }

        /// <summary>The shown view with that id name (an open dialog first, then the current screen).</summary>
        public View Find(string idName)
        {
            foreach (var root in Roots())
            {
                var view = Walk(root).FirstOrDefault(v => IdName(v) == idName);
                if (view != null)
                {
                    return view;
                }
            }
            return null;
        }

        public T Find<T>(string idName) where T : View
        {
            return Find(idName) as T;
        }

        /// <summary>The shown view whose text is that text (for buttons without an id).</summary>
        public View FindByText(string text)
        {
            foreach (var root in Roots())
            {
                var view = Walk(root).OfType<TextView>().FirstOrDefault(v => string.Equals(v.Text, text, StringComparison.OrdinalIgnoreCase));
                if (view != null)
                {
                    return view;
                }
            }
            return null;
        }

        #endregion

        #region Commands

        public void Tap(string idName)
        {
            var view = Find(idName) ?? FindByText(idName);
            if (view == null)
            {
                throw new InvalidOperationException("No view '" + idName + "' on the screen");
            }
            MainThreadQueue.RunOnMainThread(() => Touch(view));
            Settle();
        }

        /// <summary>
        /// A touch on the view, as Android dispatches it: the view takes it when it takes touches, else its nearest parent
        /// that does; a list view takes the touches of its items as an item click (a recycler view leaves them to the item).
        /// </summary>
        private static void Touch(View view)
        {
            for (var v = view; v != null && !(v is AndroidX.RecyclerView.Widget.RecyclerView); v = v.Parent as View)
            {
                if (v.TakesTouch)
                {
                    v.Tap();
                    return;
                }
                var list = v.Parent as AdapterView;
                if (list != null)
                {
                    list.TapItem(list.IndexOfChild(v));
                    return;
                }
            }
            view.Tap();
        }

        public void Type(string idName, string text)
        {
            TypeInto(Find<TextView>(idName), idName, text);
        }

        /// <summary>Types into the field with the inner id inside item n of a list.</summary>
        public void Type(string listIdName, int index, string innerIdName, string text)
        {
            TypeInto(Walk(ItemView(listIdName, index)).OfType<TextView>().FirstOrDefault(v => IdName(v) == innerIdName), innerIdName, text);
        }

        private void TypeInto(TextView view, string idName, string text)
        {
            if (view == null)
            {
                throw new InvalidOperationException("No text field '" + idName + "' on the screen");
            }
            view.RequestFocus();
            view.Text = text;
            Settle();
        }

        /// <summary>Taps item n of a list, or the view with the inner id inside that item.</summary>
        public void Item(string listIdName, int index, string innerIdName = null)
        {
            var list = Find(listIdName);
            var adapterView = list as AdapterView;
            if (adapterView != null && innerIdName == null)
            {
                adapterView.TapItem(index);
            }
            else
            {
                var item = ItemView(listIdName, index);
                var target = innerIdName == null ? item : Walk(item).FirstOrDefault(v => IdName(v) == innerIdName);
                if (target == null)
                {
                    throw new InvalidOperationException("No view '" + innerIdName + "' in item " + index + " of '" + listIdName + "'");
                }
                Touch(target);
            }
            Settle();
        }

        /// <summary>The shown item n of a list.</summary>
        private View ItemView(string listIdName, int index)
        {
            var list = Find(listIdName) as ViewGroup;
            if (list == null)
            {
                throw new InvalidOperationException("No list '" + listIdName + "' on the screen");
            }
            return list.Children.Where(c => c.Visibility == ViewStates.Visible).ToList()[index];
        }

        public void DialogButton(string text)
        {
            var button = Dialog.Showing.Reverse().OfType<AlertDialog>().SelectMany(d => d.Buttons)
                .FirstOrDefault(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
            if (button == null)
            {
                throw new InvalidOperationException("No dialog button '" + text + "'");
            }
            button.Tap();
            Settle();
        }

        public void Menu(string title)
        {
            var popup = AndroidX.AppCompat.View.Menu.MenuPopupHelper.Showing.LastOrDefault();
            if (popup != null)
            {
                popup.Pick(title);
                Settle();
                return;
            }
            var menu = Current?.OptionsMenu as Android.Views.Menu;
            var item = menu?.FindItemByTitle(title);
            if (item == null)
            {
                throw new InvalidOperationException("No menu item '" + title + "'");
            }
            Current.PerformOptionsItemSelected(item);
            Settle();
        }

        /// <summary>Taps item n of the open list popup (a drop-down menu).</summary>
        public void Popup(int index)
        {
            var popup = AndroidX.AppCompat.Widget.ListPopupWindow.Showing.LastOrDefault();
            if (popup == null)
            {
                throw new InvalidOperationException("No popup list is open");
            }
            popup.ItemViews[index].Tap();
            Settle();
        }

        /// <summary>Scrolls a list to its end, as the user's swipe does.</summary>
        public void Scroll(string listIdName)
        {
            var list = Find<AndroidX.RecyclerView.Widget.RecyclerView>(listIdName);
            if (list == null)
            {
                throw new InvalidOperationException("No list '" + listIdName + "' on the screen");
            }
            MainThreadQueue.RunOnMainThread(() => list.SmoothScrollToPosition((list.GetAdapter()?.ItemCount ?? 1) - 1));
            Settle();
        }

        public void Back()
        {
            var dialog = Dialog.Showing.LastOrDefault();
            if (dialog != null)
            {
                dialog.Cancel();
            }
            else
            {
                Current?.OnBackPressed();
            }
            Settle();
        }

        /// <summary>Starts a registered activity by name, as `am start` does.</summary>
        public Activity StartActivity(string name)
        {
            var type = FindActivity(name);
            if (type == null)
            {
                throw new InvalidOperationException("No registered activity '" + name + "'");
            }
            ActivityStack.Launch(type);
            Settle();
            return Current;
        }

        /// <summary>Runs one typed command; false for quit.</summary>
        public bool Run(string line)
        {
            var parts = (line ?? "").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            string arg = parts.Length > 1 ? parts[1] : null;
            string rest = parts.Length > 2 ? parts[2] : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "tap":
                    Tap(parts.Length > 2 ? arg + " " + rest : arg);
                    break;
                case "type":
                    var typeArgs = rest.Split(new[] { ' ' }, 3);
                    var typeList = Find(arg);
                    int typeIndex;
                    if (typeArgs.Length > 1 && int.TryParse(typeArgs[0], out typeIndex) && (typeList is AdapterView || typeList is AndroidX.RecyclerView.Widget.RecyclerView))
                    {
                        Type(arg, typeIndex, typeArgs[1], typeArgs.Length > 2 ? typeArgs[2] : "");
                    }
                    else
                    {
                        Type(arg, rest);
                    }
                    break;
                case "item":
                    var itemArgs = rest.Split(' ');
                    Item(arg, int.Parse(itemArgs[0]), itemArgs.Length > 1 ? itemArgs[1] : null);
                    break;
                case "menu":
                    Menu(parts.Length > 2 ? arg + " " + rest : arg);
                    break;
                case "popup":
                    Popup(int.Parse(arg));
                    break;
                case "dialog":
                    DialogButton(parts.Length > 2 ? arg + " " + rest : arg);
                    break;
                case "back":
                    Back();
                    break;
                case "picture":
                    Picture(parts.Length > 2 ? arg + " " + rest : arg);
                    break;
                case "notify":
                    var message = (parts.Length > 2 ? arg + " " + rest : arg).Split('|');
                    Notify(message[0].Trim(), message.Length > 1 ? message[1].Trim() : "");
                    break;
                case "token":
                    RefreshToken(arg);
                    break;
                case "task":
                    Console.WriteLine("task " + arg + ": " + RunTask(arg));
                    break;
                case "say":
                    Say(parts.Length > 2 ? arg + " " + rest : arg);
                    break;
                case "scroll":
                    Scroll(arg);
                    break;
                case "wait":
                    Wait(arg == null ? 1000 : long.Parse(arg));
                    break;
                case "start":
                    StartActivity(arg);
                    break;
                case "fingerprint":
                    Fingerprint(arg == "ok");
                    break;
                case "location":
                    Location(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture), double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "network":
                    Network = arg == "on";
                    break;
                case "quit":
                    return false;
                default:
                    throw new InvalidOperationException("Unknown command '" + parts[0] + "'");
            }
            return true;
        }

        #endregion

        #region Screen

        /// <summary>The current screen as text: each shown view with its id, type and text or state; dialogs and toasts.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            var top = Current;
            text.AppendLine("== " + (top == null ? "(no activity)" : top.GetType().Name));
            if (top?.Window?.DecorView != null)
            {
                Describe(top.Window.DecorView, text, 0);
            }
            foreach (var dialog in Dialog.Showing)
            {
                var alert = dialog as AlertDialog;
                text.AppendLine("-- dialog: " + alert?.Title + (string.IsNullOrEmpty(alert?.Message) ? "" : " | " + alert.Message));
                if (dialog.Window?.DecorView != null)
                {
                    Describe(dialog.Window.DecorView, text, 1);
                }
            }
            foreach (var popup in AndroidX.AppCompat.Widget.ListPopupWindow.Showing)
            {
                text.AppendLine("-- popup list:");
                for (int i = 0; i < popup.ItemViews.Count; i++)
                {
                    text.AppendLine("  [" + i + "]");
                    Describe(popup.ItemViews[i], text, 2);
                }
            }
            foreach (var popup in AndroidX.AppCompat.View.Menu.MenuPopupHelper.Showing)
            {
                text.AppendLine("-- menu: " + string.Join(" | ", popup.Menu.VisibleItems.Select(i => i.Title())));
            }
            var toast = Toast.Current;
            if (toast != null)
            {
                text.AppendLine("-- toast: " + toast.Text);
            }
            return text.ToString();
        }

        private static void Describe(View view, StringBuilder text, int depth)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            string line = Line(view);
            if (line != null)
            {
                text.Append(new string(' ', depth * 2)).AppendLine(line);
            }
            var group = view as ViewGroup;
            if (group == null)
            {
                return;
            }
            bool isList = view is AdapterView || view is AndroidX.RecyclerView.Widget.RecyclerView;
            var children = group.Children.ToList();
            for (int i = 0; i < children.Count; i++)
            {
                if (isList)
                {
                    text.Append(new string(' ', (depth + 1) * 2)).AppendLine("[" + i + "]");
                }
                Describe(children[i], text, depth + (line != null || isList ? 1 : 0) + (isList ? 1 : 0));
            }
        }

        private static string Line(View view)
        {
            string id = IdName(view);
            string state = null;
            var textView = view as TextView;
            if (textView != null)
            {
                state = "\"" + textView.Text + "\"";
                if (string.IsNullOrEmpty(textView.Text) && !string.IsNullOrEmpty(textView.Hint))
                {
                    state = "hint \"" + textView.Hint + "\"";
                }
                var check = view as CompoundButton;
                if (check != null)
                {
                    state += check.Checked ? " [x]" : " [ ]";
                }
            }
            var image = view as ImageView;
            if (image != null && image.ImageResource != 0)
            {
                state = "image " + ResourceTable.NameOfAny(image.ImageResource);
            }
            if (view.Alpha < 1f)
            {
                state += " (faded)";
            }
            if (id == null && state == null)
            {
                return null;
            }
            if (!view.Enabled)
            {
                state += " (disabled)";
            }
            return (id ?? "-") + " " + view.GetType().Name + (state == null ? "" : " " + state);
        }

        #endregion
    }
}
