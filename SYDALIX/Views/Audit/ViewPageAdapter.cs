/*
 * Feeds a ViewPager a fixed set of fragments with tab titles. Callers register each fragment and
 * its title through addFragment, which keeps the two lists index-aligned, so position n gives the
 * nth fragment and the nth title. Count follows the fragment list, and the remaining overrides
 * defer to the base pager adapter.
 */
using System.Collections.Generic;
using Android.Views;
using AndroidX.Fragment.App;
using Java.Lang;
using AndroidX.ViewPager.Widget;

namespace SYDALIX.Views.Audit
{
    public class ViewPageAdapter : FragmentPagerAdapter
    {
        public List<Java.Lang.String> TabTitle = new List<Java.Lang.String>();
        public List<Fragment> FragmentList = new List<Fragment>();
        public ViewPageAdapter(FragmentManager fm) : base(fm)
        {

        }

        /// <summary>
        /// Appends the title and the fragment together to keep the indexes aligned; pages added
        /// after the pager is attached are not picked up until NotifyDataSetChanged is called.
        /// </summary>
        public void addFragment(Fragment fragment, Java.Lang.String title)
        {
            TabTitle.Add(title);
            FragmentList.Add(fragment);
        }

        public override int Count { get => FragmentList.Count; }

        public override void DestroyItem(ViewGroup container, int position, Object @object)
        {
            base.DestroyItem(container, position, @object);
        }

        /// <summary>
        /// An out-of-range position throws ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            return FragmentList[position];
        }

        public override int GetItemPosition(Object @object)
        {
            return base.GetItemPosition(@object);
        }

        /// <summary>
        /// Java.Lang.String implements ICharSequence, so the stored title is returned as is.
        /// </summary>
        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return TabTitle[position];
        }

        public override Object InstantiateItem(ViewGroup container, int position)
        {
            return base.InstantiateItem(container, position);
        }

        public override bool IsViewFromObject(View view, Object @object)
        {
            return base.IsViewFromObject(view, @object);
        }
    }
}
