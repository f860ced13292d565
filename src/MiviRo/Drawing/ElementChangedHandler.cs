/*
 * Signature for callbacks that receive the Element that changed.
 */
namespace MiviRo.Drawing
{
    public delegate void ElementChangedHandler(Element element);
}
