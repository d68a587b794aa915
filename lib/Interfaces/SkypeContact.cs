/*
 * A contact's name and URI, the type SearchContact passes to its callback.
 */
namespace Interfaces
{
    public class SkypeContact
    {
        public string Name { get; set; }
        public string Uri { get; set; }
    }
}
