using Common;
using FairyGUI;

namespace Core
{
    public static class FGUIObjectHelper
    {
        /// <summary>
        /// Gives every object of the view's tree (the view included) whose data holds a
        /// language-table ID the text of that ID in the player's language.
        /// </summary>
        public static void SetLanguage(this GComponent view)
        {
            SetText(view);
            for (int i = 0; i < view.numChildren; i++)
            {
                GObject child = view.GetChildAt(i);
                if (child is GComponent component)
                {
                    SetLanguage(component);
                }
                else
                {
                    SetText(child);
                }
            }
        }

        private static void SetText(GObject obj)
        {
            if (obj.data is int id || (obj.data != null && int.TryParse(obj.data.ToString(), out id)))
            {
                obj.text = LanguageHelper.GetLanguage(id);
            }
        }
    }
}
