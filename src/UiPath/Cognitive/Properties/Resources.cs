/*
 * Gives the UiPath_Cognitive resource class a second name, Resources, and adds nothing to it.
 */
namespace UiPath.Cognitive.Properties
{
    internal class Resources : UiPath_Cognitive
    {
    }
}
