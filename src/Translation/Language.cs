/*
 * Plain data pairing a language's display name with a culture string, with no behavior.
 */
namespace PeldeLio.Translation
{
    public class Language
    {
        public string Name { get; set; }
        public string Culture { get; set; }
    }

}
