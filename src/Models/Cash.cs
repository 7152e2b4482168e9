/*
 * Defines a cash drawer event tagged with its component name, and a one-string message holder.
 */
namespace ValnoLia.Shell.Models
{
    public class CashDrawerEventModel : CommonEventModel
    {
        public CashDrawerEventModel()
        {
            Component = "CashDrawer";
        }
    }

    public class ComundaMessage
    {
        public string Message { get; set; }
    }
}
