/*
 * Printer event whose PaperStatus fills the extra placeholder that LoggerEvent appends for
 * printers.
 */
namespace ValnoLia.Shell.Models
{
    public class PrinterEventModel : CommonEventModel
    {
        public PrinterEventModel()
        {
            Component = "Printer";
        }
        public string PaperStatus { get; set; }
    }
}
