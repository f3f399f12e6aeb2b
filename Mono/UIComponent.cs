/*
 * Marker subclass of UIBase that the manager's generic methods require as their type constraint.
 */
namespace Mono
{
    public class UIComponent : UIBase
    {
    }
}
