/*
 * Event model differing from its base only by the Terminal component label.
 */
namespace ValnoLia.Shell.Models
{
    public class TerminalEventModel : CommonEventModel
    {
        public TerminalEventModel()
        {
            Component = "Terminal";
        }
    }
}
