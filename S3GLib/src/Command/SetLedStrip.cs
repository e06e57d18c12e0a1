/*
 * Command that stores a System.Drawing Color and an effect id, and passes both to the driver's
 * setLedStrip when run.
 */
using S3GLib.Drivers;
using System.Drawing;

namespace S3GLib.Command
{
    public class SetLedStrip : DriverCommand
    {
        private Color color;
        private int effectId;

        public SetLedStrip(Color color, int effectId)
        {
            this.color = color;
            this.effectId = effectId;
        }

        public override void run(Driver driver)
        {
            driver.setLedStrip(color, effectId);
        }
    }
}
