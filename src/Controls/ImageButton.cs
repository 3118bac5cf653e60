using System.Windows.Controls;

namespace Zenvitor.ZenneVex.Controls
{
    /// <summary>
    /// The arrow buttons of FlipView; their look comes from the FlipView template.
    /// </summary>
    public class ImageButton : Button
    {
    }
}
