/*
 * Plain data item holding a title, an image path and a category.
 */
namespace Network
{
    internal class ClassNetworkItem
    {
        public string Title { get; set; }
        public string ImagePath { get; set; }
        public string Categorie { get; set; }
    }
}
