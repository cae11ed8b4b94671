/*
 * Realm-stored menu node with a link URL, display label, element key and icon id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix.Models.Home
{
    /// <summary>
    /// Home page menu model.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class HomePageMenuModel : RealmObject
    {
        /// <summary>
        /// Both child lists hold this same node type, so menus can nest to any depth.
        /// </summary>
        public IList<HomePageMenuModel> Elements { get; }
        public IList<HomePageMenuModel> SubTypes { get; }
        public string Url { get; set; }
        public string DisplayName { get; set; }
        public string ElementKey { get; set; }
        public string IconId { get; set; }
    }
}
