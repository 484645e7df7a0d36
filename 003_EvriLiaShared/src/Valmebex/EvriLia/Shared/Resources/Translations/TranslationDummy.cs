/*
 * An empty class with only a no-argument constructor, holding no state or behavior.
 */
namespace Valmebex.EvriLia.Shared.Resources.Translations
{
    public class TranslationDummy
    {
        public TranslationDummy()
        {

        }
    }
}
