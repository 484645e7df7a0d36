/*
 * Empty class in the translations namespace; it has no members.
 */
namespace GarriTix.Resources.Translations;

public class TranslationDummy
{
}
