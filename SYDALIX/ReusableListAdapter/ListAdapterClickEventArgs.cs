/*
 * Carries a click's view, adapter position, optional sub-position and edit action from list
 * holders to adapter callbacks.
 */
namespace SYDALIX.ReusableListAdapter
{
    public class ListAdapterClickEventArgs : System.EventArgs
    {
        public object Sender;
        public ListAdapterClickEventArgs ListAdapterClickEventArg;
        public Android.Views.View View
        {
            get; set;
        }

        public int Position
        {
            get; set;
        }
        public int SubPosition
        {
            get; set;
        }
        public EditAction action
        {
            get; set;
        }


    }

}
