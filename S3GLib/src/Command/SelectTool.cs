/*
 * Command that stores a tool number and passes it to the driver's selectTool as toolIndex when
 * run.
 */
using S3GLib.Drivers;

namespace S3GLib.Command
{
    public class SelectTool : DriverCommand
    {
        private int toolNumber;

        public SelectTool(int toolNumber)
        {
            this.toolNumber = toolNumber;
        }

        public override void run(Driver driver)
        {
            driver.selectTool(toolNumber);
        }
    }
}
