/*
 * Holds one menu entry's title, image resource id and color string, all set through the
 * constructor.
 */
namespace SYDALIX.Controller.HomeActivity
{
    public class MenuItem
    {
        public int imageRes { get; set; }
        public string title { get; set; }
        public string color { get; set; }

        public MenuItem(string title, int imageRes, string color)
        {
            this.imageRes = imageRes;
            this.title = title;
            this.color = color;
        }
    }
}
