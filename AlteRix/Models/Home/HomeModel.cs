/*
 * Realm-stored home page data: company name and logo, a linked menu tree, and a result type with
 * message and errors, kept one record per Tag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix.Models.Home
{
    /// <summary>
    /// Home model.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class HomeModel : RealmObject
    {
        public HomePageMenuModel MenuModel { get; set; }
        public string CompanyName { get; set; }
        public string CompanyLogo { get; set; }
        public string ResultType { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Getter-only because Realm supplies and manages to-many lists; items are added to it, not
        /// assigned.
        /// </summary>
        public IList<ErrorsModel> Errors { get; }
        [PrimaryKey]
        public string Tag { get; set; }
    }
}
